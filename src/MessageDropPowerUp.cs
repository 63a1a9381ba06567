/*
 * Carries a map index, tile coordinates and a one-byte power-up value, and is sent reliably. After
 * the base header come map, tx and ty as Int32 values and then the byte, and ReadPacket reads them
 * in that order.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageDropPowerUp : NetMessage
    {
        public int map;
        public int tx, ty;
        public byte powerup;

        public MessageDropPowerUp()
        {
            type = (byte)MessageType.DROPPOWERUP;
            reliable = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            // Only one byte is written here and ReadByte takes it back, so at most 256 power-up
            // values can be told apart.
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
