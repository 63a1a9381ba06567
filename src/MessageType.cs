/*
 * Gives the network code names for the numbers a NetMessage carries as its type. Most names copy a
 * NETMESSAGES value through a cast, a few are second names for a value listed just above them, and
 * a last block is plain numbers from 200 up that do not come from the enum.
 */
namespace CymeVan
{
    /// <summary>
    /// Message type numbers for NetMessage.type. They are the NETMESSAGES numbers, which the
    /// receiver and the replays read, so a sender's name and the receiver's name for one message
    /// are the same number. The *RESPONSE, PLAYERISDEAD and MARKEDASMINE* names are never sent.
    /// </summary>
    public static class MessageType
    {
        public const int WELCOME = (int)NETMESSAGES.NM_Welcome;
        public const int ADDPLAYER = (int)NETMESSAGES.NM_AddPlayer;
        public const int PLAYERJOINED = (int)NETMESSAGES.NM_PlayerJoined;
        public const int PLAYERLEFT = (int)NETMESSAGES.NM_PlayerLeft;
        public const int REQUESTGAMESTATE = (int)NETMESSAGES.NM_RequestGameState;
        /// <summary>
        /// GAMESTATE is the number of NM_GameInfo, and PLAYERRESPAWN further down is that of
        /// NM_PlayerReset, so search the enum by those names.
        /// </summary>
        public const int GAMESTATE = (int)NETMESSAGES.NM_GameInfo;
        public const int STARTGAME = (int)NETMESSAGES.NM_StartGame;
        public const int ROUNDENDED = (int)NETMESSAGES.NM_RoundEnded;
        /// <summary>
        /// QUITROUND, MOVEPLAYER, RESPAWN and MARKEDASMINEREQUEST each equal the name on the line
        /// above, so a switch on the type can list only one name of each pair; using both as cases
        /// would be a duplicate case label and would not compile.
        /// </summary>
        public const int QUITROUND = ROUNDENDED;
        public const int SETONFIRE = (int)NETMESSAGES.NM_SetOnFire;
        public const int PLAYERMOVE = (int)NETMESSAGES.NM_PlayerMove;
        public const int MOVEPLAYER = PLAYERMOVE;
        public const int REQUESTBOMB = (int)NETMESSAGES.NM_RequestBomb;
        public const int DROPBOMB = (int)NETMESSAGES.NM_DropBomb;
        public const int MOVEELEVATOR = (int)NETMESSAGES.NM_MoveElevator;
        public const int GRABPOWERUP = (int)NETMESSAGES.NM_GrabPowerUp;
        public const int DROPPOWERUP = (int)NETMESSAGES.NM_DropPowerUp;
        public const int BOMBFLOOD = (int)NETMESSAGES.NM_BombFlood;
        public const int GASCLOUD = (int)NETMESSAGES.NM_GasCloud;
        public const int PLAYERINFO = (int)NETMESSAGES.NM_PlayerInfo;
        public const int PLAYERDEAD = (int)NETMESSAGES.NM_PlayerDead;
        public const int PLAYERRESPAWN = (int)NETMESSAGES.NM_PlayerReset;
        public const int RESPAWN = PLAYERRESPAWN;
        public const int REQUESTCHANGETEAM = (int)NETMESSAGES.NM_RequestChangeTeam;
        public const int CHANGETEAM = (int)NETMESSAGES.NM_ChangeTeam;
        public const int CHANGENAME = (int)NETMESSAGES.NM_ChangeName;
        public const int MARKASMINE = (int)NETMESSAGES.NM_MarkAsMine;
        public const int MARKEDASMINEREQUEST = MARKASMINE;

        /// <summary>
        /// These numbers are not tied to NETMESSAGES, so an enum value of 200 or more would share
        /// its number with a name here; check the enum before adding to either.
        /// </summary>
        public const int ADDPLAYERRESPONSE = 200;
        public const int PLAYERJOINEDRESPONSE = 201;
        public const int PLAYERLEFTRESPONSE = 202;
        public const int PLAYERISDEAD = 203;
        public const int REQUESTGAMESTATERESPONSE = 204;
        public const int DROPBOMB_RESPONSE = 205;
        public const int MOVEELEVATOR_RESPONSE = 206;
        public const int MARKEDASMINE = 207;
        public const int MARKEDASMINEFAILED = 208;
    }
}
