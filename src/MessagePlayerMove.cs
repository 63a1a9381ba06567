/*
 * Carries one player's position and a keys value, sent unreliably and marked for unreliable
 * forwarding. Three Singles and a UInt32 follow the base header and are read back in the same
 * order.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public class MessagePlayerMove : NetMessage
    {
        /// <summary>
        /// This flag is neither written nor read. It stays on the sending object only and is false
        /// on every received message.
        /// </summary>
        public bool ignoremachinecheck;

        public float x, y, z;
        public uint keys;

        public MessagePlayerMove()
        {
            ignoremachinecheck = false;

            // Until they are set, -1 is sent for each coordinate and 0 for keys.
            x = -1f;
            y = -1f;
            z = -1f;
            keys = 0;

            type = (byte)MessageType.PLAYERMOVE;
            reliable = (byte)MessageReliability.UNRELIABLE;
            forward = (byte)MessageReliability.UNRELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(x);
            packetWriter.Write(y);
            packetWriter.Write(z);
            packetWriter.Write(keys);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            x = packetReader.ReadSingle();
            y = packetReader.ReadSingle();
            z = packetReader.ReadSingle();
            keys = packetReader.ReadUInt32();
        }
    }
}
