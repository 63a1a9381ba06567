/*
 * Carries an elevator group number and a move time in one reliable message. An Int32 and a Single
 * follow the base header and are read back in the same order.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessageMoveElevator : NetMessage
    {
        public int ElevatorGroup;
        public float TimeToMove;

        public MessageMoveElevator()
        {
            // Group 2 and time 0 are what gets sent when the sender changes neither field.
            ElevatorGroup = 2;
            TimeToMove = 0;
            type = (byte)MessageType.MOVEELEVATOR;
            reliable = (byte)MessageReliability.RELIABLE;
        }

        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);

            packetWriter.Write(ElevatorGroup);
            packetWriter.Write(TimeToMove);

            return packetWriter;
        }

        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);

            ElevatorGroup = packetReader.ReadInt32();
            TimeToMove = packetReader.ReadSingle();
        }
    }
}
