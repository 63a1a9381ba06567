/*
 * Carries a gamertag string and a name string in one reliable message that is also marked for
 * reliable forwarding. The base header goes first, then the two strings, and ReadPacket takes them
 * back in that same order.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageChangeName : NetMessage
    {
        public string gamertag;
        public string name;

        public MessageChangeName()
        {
            type = (byte)MessageType.CHANGENAME;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            // ReadPacket reads these strings in this order, so swapping them here would swap
            // gamertag and name on the receiver.
            packetWriter.Write(gamertag);
            packetWriter.Write(name);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            gamertag = packetReader.ReadString();
            name = packetReader.ReadString();
        }
    }
}
