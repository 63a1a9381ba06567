/*
 * Network message carrying a map index, a tile position (tx, ty) and a mark flag; it has type
 * MARKASMINE and is both sent and forwarded as RELIABLE.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageMarkAsMine : NetMessage
    {
        public int map;
        public int tx, ty;
        public bool mark;

        public MessageMarkAsMine()
        {
            map = 0;
            tx = 0;
            ty = 0;
            mark = false;

            type = (byte)MessageType.MARKASMINE;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            packetWriter.Write(mark);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            // Fields are read in the order WritePacket writes them after the base header, three
            // Int32 values and then a Boolean, so a change on one side needs the same change on
            // the other.
            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
            mark = packetReader.ReadBoolean();
        }
    }
}
