/*
 * Drains incoming network packets for the session and turns them into NetMessage objects, which
 * are handed to BombMessages.ProcessMessages along with the sender's place in the session.
 * CreateNetMessage reads a type number from the shared packetReader, builds the matching message
 * and lets it read its own fields, so every packet starts with that number. HandleMachineLeft
 * passes a departing gamer's tag to BombMessages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public static class XNANetMessages
    {
        /// <summary>
        /// One reader is reused for every packet, and each ReceiveData refills it before
        /// CreateNetMessage reads from it.
        /// </summary>
        public static PacketReader packetReader = new PacketReader();

        public static void HandleMachineLeft(NetworkSession networkSession, NetworkGamer gamer)
        {
            BombMessages.GamerLeftGame(gamer.Gamertag);
        }

		public static void DealWithIncomingMessages(NetworkSession networkSession)
        {
            bool isFirst = true;

            // Loops over all locally controlled gamers, and checks whether
            // they have any data waiting to be read.
			foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                // Every local gamer's queue is drained, but only the first local gamer's packets
                // are made into messages; later gamers' packets are read and dropped.
                while (localGamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    // Read a single network packet.
                    localGamer.ReceiveData(packetReader, out sender);

                    // A gamer who left after sending has no sender and no machine to answer, and
                    // its players are already gone, so its packet is dropped.
                    if (sender == null)
                        continue;

                    if (isFirst)
                    {
                        // Create a single message out of the packet.
                        NetMessage message = CreateNetMessage(packetReader);
						
						int remoteIndex = -1;
						// remoteIndex is -1 for the host and otherwise the sender's position in
						// AllGamers, for example 2 for B in [host, A, B]; a sender missing from
						// the list would get AllGamers.Count.
						if (!sender.IsHost)
						{
							int i = 0;
							for (; i < networkSession.AllGamers.Count; ++i)
							{
								if (networkSession.AllGamers[i] == sender)
								{
									break;
								}
							}
							remoteIndex = i;
						}

						// An unknown type gives null, and that packet is skipped.
						if (message != null)
						{
							BombMessages.ProcessMessages( message, remoteIndex );
						}
                    }
                }
                // The flag is cleared only after the first gamer's queue is finished, so it holds
                // for that gamer's whole loop.
                isFirst = false;
            }
        }

        public static NetMessage CreateNetMessage(PacketReader reader)
        {
            // The type number comes first; the chosen message's ReadPacket then reads the rest of
            // the packet.
            uint theMessageType = packetReader.ReadUInt32();

            NetMessage m = null;

            // Each NETMESSAGES value maps to one message class, so a new message needs a case
            // here.
            switch ( (NETMESSAGES) theMessageType )
            {
                case NETMESSAGES.NM_Welcome:
                    m = new MessageWelcome(); break;
                case NETMESSAGES.NM_AddPlayer:
                    m = new MessageAddPlayer();  break;
                case NETMESSAGES.NM_PlayerJoined:
                    m = new MessagePlayerJoined();  break;
                case NETMESSAGES.NM_RemovePlayer:
                    m = new MessageRemovePlayer(); break;
                case NETMESSAGES.NM_PlayerLeft:
                    m = new MessagePlayerLeft(); break;
                case NETMESSAGES.NM_RequestGameState:
                    m = new MessageRequestGameState(); break;
                case NETMESSAGES.NM_GameInfo:
                    m = new MessageGameInfo(); break;
                case NETMESSAGES.NM_StartGame:
                    m = new MessageStartGame();  break;
                case NETMESSAGES.NM_RoundEnded:
                    m = new MessageRoundEnded(); break;
                case NETMESSAGES.NM_SetOnFire:
                    m = new MessageSetOnFire(); break;
                case NETMESSAGES.NM_PlayerMove:
                    m = new MessagePlayerMove(); break;
                case NETMESSAGES.NM_RequestBomb:
                    m = new MessageRequestBomb(); break;
                case NETMESSAGES.NM_DropBomb:
                    m = new MessageDropBomb(); break;
                case NETMESSAGES.NM_MoveElevator:
                    m = new MessageMoveElevator(); break;
                case NETMESSAGES.NM_GrabPowerUp:
                    m = new MessageGrabPowerUp(); break;
                case NETMESSAGES.NM_DropPowerUp:
                    m = new MessageDropPowerUp(); break;
                case NETMESSAGES.NM_BombFlood:
                    m = new MessageBombFlood(); break;
                case NETMESSAGES.NM_GasCloud:
                    m = new MessageGasCloud(); break;
                case NETMESSAGES.NM_PlayerInfo:
                    m = new MessagePlayerInfo(); break;
                case NETMESSAGES.NM_PlayerDead:
                    m = new MessagePlayerDead(); break;
				case NETMESSAGES.NM_PlayerReset:
					m = new MessagePlayerReset(); break;
                case NETMESSAGES.NM_RequestChangeTeam:
                    m = new MessageRequestChangeTeam(); break;
                case NETMESSAGES.NM_ChangeTeam:
                    m = new MessageChangeTeam(); break;
                case NETMESSAGES.NM_ChangeName:
                    m = new MessageChangeName(); break;
				case NETMESSAGES.NM_MarkAsMine:
					m = new MessageMarkAsMine(); break;
				// An unlisted type asserts and leaves m null, and nothing more is read from the
				// packet.
				default:
					MyAssert.assert(false);
					break;
			}

            if (m == null)
            {
                return null;
            }

            m.ReadPacket(packetReader);

            return m;
        }
    }
}
