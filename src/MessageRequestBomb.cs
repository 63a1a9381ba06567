/*
 * Network message of type REQUESTBOMB carrying a map index, a tile (tx, ty) and a range; it is
 * sent RELIABLE but forwarded UNRELIABLE.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageRequestBomb : NetMessage
    {
        public int map;
        public int tx, ty;
        public int range;

        public MessageRequestBomb()
        {
            map = 0;
            tx = 0;
            ty = 0;
            range = 0;

            type = (byte)MessageType.REQUESTBOMB;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.UNRELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            packetWriter.Write(range);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            // Reads must mirror WritePacket: after the base fields come four Int32 values in the
            // order map, tx, ty, range.
            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
            range = packetReader.ReadInt32();
        }
    }
}
