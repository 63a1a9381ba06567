/*
 * Carries a map index, tile coordinates and a power value, and is sent reliably. Four Int32 values
 * follow the base header, and ReadPacket reads them back in the same order.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageGasCloud : NetMessage
    {
        public int map;
        public int tx, ty;
        public int power;

        public MessageGasCloud()
        {
            type = (byte)MessageType.GASCLOUD;
            reliable = (byte)MessageReliability.RELIABLE;
            // Power starts at 5, so a sender that only sets the position still sends 5. A received
            // message overwrites it with the value that was sent.
            power = 5;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(map);
            packetWriter.Write(tx);
            packetWriter.Write(ty);
            packetWriter.Write(power);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            map = packetReader.ReadInt32();
            tx = packetReader.ReadInt32();
            ty = packetReader.ReadInt32();
            power = packetReader.ReadInt32();
        }
    }
}
