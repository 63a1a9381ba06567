/*
 * Carries a map index, tile coordinates and a one-byte power-up value, and is sent reliably. Three
 * Int32 values follow the base header and then the byte, and ReadPacket reads them in that order.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageGrabPowerUp : NetMessage
    {
        public int map;
        public int tx, ty;
        /// <summary>
        /// The constructor leaves powerup at its default, so 0 is sent if the sender never sets it.
        /// </summary>
        public byte powerup;

        public MessageGrabPowerUp()
        {
            type = (byte)MessageType.GRABPOWERUP;
            reliable = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            packetWriter.Write(powerup);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
            powerup = packetReader.ReadByte();
        }
    }
}
