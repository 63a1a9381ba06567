/*
 * Carries a map index and tile coordinates reliably, marked for reliable forwarding. Three Int32
 * values follow the base header, and ReadPacket reads them back in the same order, map first.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageSetOnFire : NetMessage
    {
        /// <summary>
        /// The constructor sets none of these, so any field left unset is sent as 0.
        /// </summary>
        public int map;
        public int tx, ty;

        public MessageSetOnFire()
        {
            type = (byte)MessageType.SETONFIRE;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
        }
    }
}
