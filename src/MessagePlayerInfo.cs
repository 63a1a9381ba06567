using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public class MessagePlayerInfo : NetMessage
    {
        public float[] x = new float[global.MAX_PLAYERS];
        public float[] y = new float[global.MAX_PLAYERS];
        public float[] z = new float[global.MAX_PLAYERS];
        public uint[] keys = new uint[global.MAX_PLAYERS];

        public MessagePlayerInfo()
        {
            type = (byte)MessageType.PLAYERINFO;
            reliable = (byte)MessageReliability.UNRELIABLE;
            forward = (byte)MessageReliability.UNRELIABLE;
        }

        public void Fill(int player, float nx, float ny, float nz, uint nkeys)
        {
            #if XBOX
            x[player] = nx;
            y[player] = ny;
            z[player] = nz;
            #else
            x[player] = (float)nx;
            y[player] = (float)ny;
            z[player] = (float)nz;
            #endif
            keys[player] = nkeys;
        }

        public float GetX(int player)
        {
            #if XBOX
            return (float)x[player];
            #else
            return (float)x[player];
            #endif
        }
        public float GetY(int player)
        {
            #if XBOX
            return (float)y[player];
            #else
            return (float)y[player];
            #endif
        }
        public float GetZ(int player)
        {
            #if XBOX
            return (float)z[player];
            #else
            return (float)z[player];
            #endif
        }
        public uint GetKeys(int player)
        {
            return keys[player];
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            for (int i = 0; i < global.MAX_PLAYERS; i++)
                packetWriter.Write(x[i]);
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                packetWriter.Write(y[i]);
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                packetWriter.Write(z[i]);
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                packetWriter.Write(keys[i]);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            for (int i = 0; i < global.MAX_PLAYERS; i++)
                x[i] = packetReader.ReadSingle();
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                y[i] = packetReader.ReadSingle();
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                z[i] = packetReader.ReadSingle();
            for (int i = 0; i < global.MAX_PLAYERS; i++)
                keys[i] = packetReader.ReadUInt32();
        }
    }
}
