/*
 * Ends a round with a reliable message that holds a winners byte array, the winning team byte and
 * a host-quit flag. Every winners entry and the team start at 255 until they are set.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageRoundEnded : NetMessage
    {
        public byte[] winners = new byte[global.MAX_PLAYERS];

        public byte teamthatwon;
        public bool hostquitfrommenus; //if it was the host going back to the menu

        public MessageRoundEnded()
        {
            type = (byte)MessageType.ROUNDENDED;
            reliable = (byte)MessageReliability.RELIABLE;

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                winners[i] = byte.MaxValue;
            }
            teamthatwon = byte.MaxValue;
            hostquitfrommenus = false;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            // Write(byte[]) sends the raw bytes without a length, and ReadPacket reads back
            // exactly MAX_PLAYERS bytes. So the array must keep that length, or teamthatwon and
            // the flag are misread.
            packetWriter.Write(winners);
            packetWriter.Write(teamthatwon);
            packetWriter.Write(hostquitfrommenus);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);
            winners = packetReader.ReadBytes(global.MAX_PLAYERS); //each winning team index
            teamthatwon = packetReader.ReadByte();
            hostquitfrommenus = packetReader.ReadBoolean(); //if it was the host going back to the menu
        }
    }
}
