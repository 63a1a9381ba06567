/*
 * Sends a requested team index reliably as one Int32 after the base header, with its forward mark
 * set to unreliable. ReadPacket reads the index back.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageRequestChangeTeam : NetMessage
    {
        public int newteam;

        public MessageRequestChangeTeam()
        {
            type = (byte)MessageType.REQUESTCHANGETEAM;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.UNRELIABLE;

            // Team 0 is requested when the sender never sets newteam.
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
