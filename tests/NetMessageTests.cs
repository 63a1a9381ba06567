/*
 * Writes a bomb request with a PacketWriter and loads its bytes into the shared packet reader. It
 * then checks that the message factory rebuilds a MessageRequestBomb with its type and all five
 * fields unchanged.
 */
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace CymeVan.Tests
{
    public class NetMessageTests
    {
        [Fact]
        public void MessageReadBackThroughTheFactoryKeepsTypeAndFields()
        {
            PacketWriter writer = new PacketWriter();
            MessageRequestBomb sent = new MessageRequestBomb { player = 3, map = 1, tx = 7, ty = 4, range = 2 };
            sent.WritePacket(writer);

            XNANetMessages.packetReader.SetData(writer.TakeData());
            MessageRequestBomb read = Assert.IsType<MessageRequestBomb>(XNANetMessages.CreateNetMessage(XNANetMessages.packetReader));

            Assert.Equal(MessageType.REQUESTBOMB, read.type);
            Assert.Equal((3, 1, 7, 4, 2), (read.player, read.map, read.tx, read.ty, read.range));
        }
    }
}
