using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    /// <summary>
    /// This class is in MessageDropBomb.cs but is the bomb request message. The field order in
    /// Write and Read must match exactly.
    /// </summary>
    public class MessageRequestBomb : NetMessage
    {
        public MessageRequestBomb()
        {
            m_messagetype = (uint)NETMESSAGES.NM_RequestBomb;
        }

        public bool m_jump;
        public int m_jumpxcount;
        public int m_jumpycount;
        public int m_burstcount;
        public int m_powercount;

        /// <summary>
        /// Fields are written after the base header in a fixed order: the jump flag, then four
        /// 32-bit counts. ReadPacket must read them in the same sequence.
        /// </summary>
        public override void WritePacket(PacketWriter writer)
        {
            base.WritePacket(writer);
            writer.Write(m_jump);
            writer.Write(m_jumpxcount);
            writer.Write(m_jumpycount);
            writer.Write(m_burstcount);
            writer.Write(m_powercount);
       }
        public override void ReadPacket(PacketReader reader)
        {
            base.ReadPacket(reader);
            m_jump = reader.ReadBoolean();
            m_jumpxcount = reader.ReadInt32();
            m_jumpycount = reader.ReadInt32();
            m_burstcount = reader.ReadInt32();
            m_powercount = reader.ReadInt32();
        }
    }
}
