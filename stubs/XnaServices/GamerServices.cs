// Stand-in for the console's gamer services (XNA 4.0 Microsoft.Xna.Framework.GamerServices):
// profiles and sign-in, the Guide (trial state, marketplace, on-screen keyboard), rich presence
// and avatars. No console service exists here: a sign-in makes a local profile named after this
// machine's user, the trial check always answers unpaid, the keyboard reads a line from the
// console and avatars are never drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>Numbered as the game's raw presence values expect (46 at the menu, 48 paused).</summary>
    public enum GamerPresenceMode
    {
        None = 0,
        AtMenu = 46,
        Paused = 48,
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection() : base(new List<T>())
        {
        }

        internal void Add(T gamer)
        {
            Items.Add(gamer);
        }

        internal void Remove(T gamer)
        {
            Items.Remove(gamer);
        }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection s_SignedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get { return s_SignedInGamers; } }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPresence m_Presence = new GamerPresence();
        readonly GamerPrivileges m_Privileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>Signed in to the in-process stand-in of LIVE sessions (Net.cs).</summary>
        public bool IsSignedInToLive { get { return true; } }

        public GamerPresence Presence { get { return m_Presence; } }

        public GamerPrivileges Privileges { get { return m_Privileges; } }

        public int PartySize { get { return 0; } }

        public static event EventHandler<SignedInEventArgs> SignedIn;

#pragma warning disable 67 // nothing here signs a profile out
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore 67

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public static class Guide
    {
        static bool s_IsTrialMode = true;

        /// <summary>Unpaid on every start; no purchase completes here, only a test may set it.</summary>
        public static bool IsTrialMode
        {
            get { return s_IsTrialMode; }
            internal set { s_IsTrialMode = value; }
        }

        public static bool IsVisible { get; private set; }

        /// <summary>Signs in one local profile on the first controller that has none.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                bool taken = false;
                foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
                    taken |= signedIn.PlayerIndex == index;
                if (!taken)
                {
                    SignedInGamer gamer = new SignedInGamer(Environment.UserName, index);
                    Gamer.SignedInGamers.Add(gamer);
                    SignedInGamer.RaiseSignedIn(gamer);
                    return;
                }
            }
        }

        /// <summary>There is no marketplace to reach: the purchase never completes.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>Reads one line from the console; end of input means cancelled (null).</summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            IsVisible = true;
            Console.WriteLine(title);
            Console.WriteLine(description);
            Task<string> task = Task.Factory.StartNew(delegate (object s)
            {
                string line = Console.ReadLine();
                IsVisible = false;
                return line;
            }, state);
            if (callback != null)
                task.ContinueWith(delegate (Task<string> t) { callback(t); });
            return task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public enum AvatarAnimationPreset
    {
        FemaleIdleCheckNails,
    }

    public class AvatarDescription
    {
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }

    /// <summary>Never drawn by the game; it only holds the matrices it is given.</summary>
    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription description)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
    }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }
}
