using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    /// <summary>
    /// Floods a whole row or column with bombs, sent reliably so every board matches.
    /// </summary>
    public class MessageBombFlood : NetMessage
    {
        public int typeofflood; //a row or a colomn
        public int placement; //the top tile of the colomn or left tile of the row/column

        public MessageBombFlood()
        {
            type = (byte)MessageType.BOMBFLOOD;
            reliable = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(typeofflood);
            packetWriter.Write(placement);

            return packetWriter;
        }

        /// <summary>
        /// typeofflood is read first, then placement, the same order as written.
        /// </summary>
        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            typeofflood = packetReader.ReadInt32();
            placement = packetReader.ReadInt32();
        }
    }
}
