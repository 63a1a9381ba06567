/*
 * Sends a new team index reliably as one Int32 after the base header, marked for reliable
 * forwarding. ReadPacket reads it back from the same position.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageChangeTeam : NetMessage
    {
        public int newteam;

        public MessageChangeTeam()
        {
            type = (byte)MessageType.CHANGETEAM;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.RELIABLE;

            // Team 0 is sent when the sender never sets newteam.
            newteam = 0;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(newteam);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            newteam = packetReader.ReadInt32();
        }
    }
}
