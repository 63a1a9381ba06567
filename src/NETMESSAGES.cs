/*
 * Numbers the message types: 0 to 2 are invalid, acknowledge and keep-alive, and the server
 * messages run from 100 to 127. ReplayObject records one of these in its type field.
 */
namespace CymeVan
{
    enum NETMESSAGES
    {
        NM_Invalid = 0,
        NM_Ack = 1,
        NM_KeepAlive = 2,

        //Server Messages
        NM_JoinServer = 100,
        NM_Welcome = 101,
        NM_LeaveServer = 102,
        NM_Goodbye = 103,
        NM_AddPlayer = 104,
        NM_PlayerJoined = 105,
        NM_RemovePlayer = 106,
        NM_PlayerLeft = 107,
        NM_RequestGameState = 108,
        NM_GameInfo = 109,
        NM_StartGame = 110,
        NM_RoundEnded = 111,
        NM_SetOnFire = 112,
        NM_PlayerMove = 113,
        NM_RequestBomb = 114,
        NM_DropBomb = 115,
        NM_MoveElevator = 116,
        NM_GrabPowerUp = 117,
        NM_DropPowerUp = 118,
        NM_BombFlood = 119,
        NM_GasCloud = 120,
        NM_PlayerInfo = 121,
        NM_PlayerDead = 122,
        NM_PlayerReset = 123,

        /// <summary>
        /// Team, name and mine-marking messages continue the same numbering, from 124 to 127.
        /// </summary>
        NM_RequestChangeTeam = 124,
        NM_ChangeTeam = 125,
        NM_ChangeName = 126,
        NM_MarkAsMine = 127,

    };
}
