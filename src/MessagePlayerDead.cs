/*
 * Reports a player death reliably, marked for reliable forwarding. One Int32 flag is written after
 * the base header and read back by ReadPacket.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessagePlayerDead : NetMessage
    {
        public int wasghost; //if it was ta ghost we don't want to incrament the player death count

        public MessagePlayerDead()
        {
            type = (byte)MessageType.PLAYERDEAD;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.RELIABLE;

            // The flag defaults to 1, so a sender must set it to 0 for the death to go out as a
            // non-ghost one.
            wasghost = 1;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(wasghost);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            wasghost = packetReader.ReadInt32();
        }
    }
}
