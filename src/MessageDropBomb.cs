/*
 * Describes a bomb by map, tile coordinates, range and time to explode, and is sent reliably.
 * WritePacket writes four Int32 values and then one Single after the base header. ReadPacket must
 * read the same types in the same order, or every later field shifts.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageDropBomb : NetMessage
    {
        public int map;
        public int tx, ty;
        public int range;
        public float TimeToExplode;

        public MessageDropBomb()
        {
            map = 0;
            tx = 0;
            ty = 0;
            TimeToExplode = 0;

            type = (byte)MessageType.DROPBOMB;
            reliable = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            packetWriter.Write(range);
            // TimeToExplode is written as a 4-byte float and read back with ReadSingle.
            packetWriter.Write(TimeToExplode);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
            range = packetReader.ReadInt32();
            TimeToExplode = packetReader.ReadSingle();
        }
    }
}
