using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageMarkAsMine : NetMessage
    {
        public MessageMarkAsMine()
        {
            m_messagetype = (uint)NETMESSAGES.NM_MarkAsMine;
        }
        /// <summary>
        /// The sender ID is a 64-bit value, so it must be written and read as an Int64.
        /// </summary>
        public long m_OrigSenderID;
        /// <summary>
        /// The base header comes first, then the original sender's ID.
        /// </summary>
        public override void WritePacket(PacketWriter writer)
        {
            base.WritePacket(writer);
            writer.Write(m_OrigSenderID);
        }
        public override void ReadPacket(PacketReader reader)
        {
            base.ReadPacket(reader);
            m_OrigSenderID = reader.ReadInt64();
        }
    }
}
