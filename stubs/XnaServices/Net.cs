// Stand-in for the console's network sessions over LIVE and System Link (XNA 4.0
// Microsoft.Xna.Framework.Net). No other machine and no LIVE service exist here: sessions are
// hosted inside this process, and packets pass between their gamers in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream())
        {
        }

        /// <summary>Hands out what was written and empties the writer, as a send does.</summary>
        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream())
        {
        }

        /// <summary>The length of the whole packet.</summary>
        public int Length { get { return (int)BaseStream.Length; } }

        /// <summary>Replaces the contents with one received packet, as a receive does.</summary>
        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder,
    }

    public enum NetworkSessionType
    {
        SystemLink,
        PlayerMatch,
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {
        }
    }

    public class NetworkGamer : Gamer
    {
        internal readonly int m_Id;

        internal NetworkGamer(int id, string gamertag, bool isHost)
        {
            m_Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
        }

        public bool IsHost { get; private set; }
        public virtual bool IsLocal { get { return false; } }
        public bool IsGuest { get { return false; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession m_Session;
        readonly Queue<KeyValuePair<byte[], int>> m_Inbox = new Queue<KeyValuePair<byte[], int>>();

        internal LocalNetworkGamer(NetworkSession session, int id, SignedInGamer signedInGamer, bool isHost)
            : base(id, signedInGamer.Gamertag, isHost)
        {
            m_Session = session;
            SignedInGamer = signedInGamer;
        }

        public override bool IsLocal { get { return true; } }
        public SignedInGamer SignedInGamer { get; private set; }
        public bool IsDataAvailable { get { return m_Inbox.Count > 0; } }

        /// <summary>Replaces the reader's contents with the next packet; sender is one of AllGamers.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], int> packet = m_Inbox.Dequeue();
            data.SetData(packet.Key);
            sender = m_Session.FindGamer(packet.Value);
            return packet.Key.Length;
        }

        /// <summary>Queues the packet for every gamer in the session, this machine's included.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // options is ignored here: every packet is delivered once and in send order. In XNA, a
            // send with None or InOrder may be lost, and one with None may arrive out of order.
            m_Session.Send(data.TakeData(), m_Id, -1);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            m_Session.Send(data.TakeData(), m_Id, recipient.m_Id);
        }

        /// <summary>No party exists here (PartySize is 0), so there is nobody to invite.</summary>
        public void SendPartyInvites()
        {
        }

        internal void Deliver(byte[] data, int senderId)
        {
            m_Inbox.Enqueue(new KeyValuePair<byte[], int>(data, senderId));
        }
    }

    public class NetworkSessionProperties
    {
        readonly int?[] m_Values = new int?[8];

        public int? this[int index]
        {
            get { return m_Values[index]; }
            set { m_Values[index] = value; }
        }

        /// <summary>Every property the search sets has the same value here.</summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; search != null && i < m_Values.Length; i++)
                if (search[i] != null && search[i] != m_Values[i])
                    return false;
            return true;
        }
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession m_Host;

        internal AvailableNetworkSession(NetworkSession host)
        {
            m_Host = host;
        }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions)
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// One machine's view of a session. The sessions live in this process: the host's view is
    /// listed for BeginFind, and each join adds a view whose local gamers are the signed-in
    /// gamers. Packets and events wait in each view until its Update.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        static readonly List<NetworkSession> s_Hosted = new List<NetworkSession>();
        static int s_LastGamerId;

        readonly List<NetworkSession> m_Machines;
        readonly NetworkSessionType m_Type;
        readonly NetworkSessionProperties m_Properties;
        readonly int m_MaxGamers;
        readonly GamerCollection<NetworkGamer> m_AllGamers = new GamerCollection<NetworkGamer>();
        readonly GamerCollection<LocalNetworkGamer> m_LocalGamers = new GamerCollection<LocalNetworkGamer>();
        readonly List<KeyValuePair<byte[], int[]>> m_Incoming = new List<KeyValuePair<byte[], int[]>>();
        readonly Queue<Action> m_Events = new Queue<Action>();
        bool m_Ended;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
#pragma warning disable 67 // nothing here starts a game through the session
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;
#pragma warning restore 67
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>Joins this machine's signed-in gamers to the machines already in the session.</summary>
        NetworkSession(List<NetworkSession> machines, NetworkSessionType type, NetworkSessionProperties properties,
            int maxLocalGamers, int maxGamers)
        {
            m_Machines = machines;
            m_Type = type;
            m_Properties = properties ?? new NetworkSessionProperties();
            m_MaxGamers = maxGamers;
            if (Gamer.SignedInGamers.Count == 0)
                throw new GamerPrivilegeException();
            if (machines.Count > 0 && machines[0].m_AllGamers.Count + Math.Min(maxLocalGamers, Gamer.SignedInGamers.Count) > maxGamers)
                throw new NetworkException("The session is full.");

            if (machines.Count > 0)
                foreach (NetworkGamer gamer in machines[0].m_AllGamers)
                    Join(new NetworkGamer(gamer.m_Id, gamer.Gamertag, gamer.IsHost));
            for (int i = 0; i < Gamer.SignedInGamers.Count && i < maxLocalGamers; i++)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(this, ++s_LastGamerId, Gamer.SignedInGamers[i], machines.Count == 0 && i == 0);
                m_LocalGamers.Add(local);
                foreach (NetworkSession machine in machines)
                    machine.Join(new NetworkGamer(local.m_Id, local.Gamertag, local.IsHost));
                Join(local);
            }
            machines.Add(this);
        }

        void Join(NetworkGamer gamer)
        {
            m_AllGamers.Add(gamer);
            m_Events.Enqueue(delegate ()
            {
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(gamer));
            });
        }

        public GamerCollection<NetworkGamer> AllGamers { get { return m_AllGamers; } }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return m_LocalGamers; } }
        public bool IsHost { get { return m_Machines.Count > 0 && m_Machines[0] == this; } }
        /// <summary>
        /// Stored only: a leaving host always ends the session here, whereas XNA with this set
        /// picks a new host and the session goes on.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        /// <summary>
        /// Also stored only; neither BeginFind nor BeginJoin checks it, whereas in XNA a false
        /// value keeps a game in progress closed to joiners.
        /// </summary>
        public bool AllowJoinInProgress { get; set; }

        internal NetworkGamer FindGamer(int id)
        {
            foreach (NetworkGamer gamer in m_AllGamers)
                if (gamer.m_Id == id)
                    return gamer;
            return null;
        }

        internal void Send(byte[] data, int senderId, int recipientId)
        {
            foreach (NetworkSession machine in m_Machines)
                machine.m_Incoming.Add(new KeyValuePair<byte[], int[]>(data, new[] { senderId, recipientId }));
        }

        /// <summary>Delivers the packets sent since the last Update, then raises the events.</summary>
        public void Update()
        {
            foreach (KeyValuePair<byte[], int[]> packet in m_Incoming)
                foreach (LocalNetworkGamer local in m_LocalGamers)
                    if (packet.Value[1] == -1 || packet.Value[1] == local.m_Id)
                        local.Deliver(packet.Key, packet.Value[0]);
            m_Incoming.Clear();
            while (m_Events.Count > 0)
                m_Events.Dequeue()();
        }

        /// <summary>The host's leaving ends the session for all; anyone else's removes its gamers.</summary>
        public void Dispose()
        {
            if (m_Ended)
                return;
            m_Ended = true;
            s_Hosted.Remove(this);
            bool host = IsHost;
            m_Machines.Remove(this);
            foreach (NetworkSession machine in m_Machines)
            {
                if (host)
                {
                    machine.m_Events.Enqueue(delegate ()
                    {
                        if (machine.SessionEnded != null)
                            machine.SessionEnded(machine, new NetworkSessionEndedEventArgs());
                    });
                    continue;
                }
                foreach (LocalNetworkGamer local in m_LocalGamers)
                {
                    NetworkGamer gamer = machine.FindGamer(local.m_Id);
                    machine.m_AllGamers.Remove(gamer);
                    machine.m_Events.Enqueue(delegate ()
                    {
                        if (machine.GamerLeft != null)
                            machine.GamerLeft(machine, new GamerLeftEventArgs(gamer));
                    });
                }
            }
        }

        /// <summary>
        /// Runs the operation at once on the calling thread, so the result is already complete and
        /// the callback has already run by the time a Begin call returns; in XNA these operations
        /// finish later in the background. Any exception is held in the task and thrown from the
        /// matching End call.
        /// </summary>
        static IAsyncResult Complete<T>(Func<T> operation, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            try
            {
                source.SetResult(operation());
            }
            catch (Exception e)
            {
                source.SetException(e);
            }
            if (callback != null)
                callback(source.Task);
            return source.Task;
        }

        static T End<T>(IAsyncResult result)
        {
            try
            {
                return ((Task<T>)result).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return Complete(delegate ()
            {
                NetworkSession session = new NetworkSession(new List<NetworkSession>(), sessionType, sessionProperties, maxLocalGamers, maxGamers);
                s_Hosted.Add(session);
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>Lists the sessions hosted here of that type, with room, whose properties match.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return Complete(delegate ()
            {
                List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                foreach (NetworkSession host in s_Hosted)
                    if (host.m_Type == sessionType && host.m_AllGamers.Count + maxLocalGamers <= host.m_MaxGamers &&
                        host.m_Properties.Matches(searchProperties))
                        found.Add(new AvailableNetworkSession(host));
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Complete(delegate ()
            {
                NetworkSession host = availableSession.m_Host;
                if (host.m_Ended)
                    throw new NetworkException("The session has ended.");
                return new NetworkSession(host.m_Machines, host.m_Type, host.m_Properties, 4, host.m_MaxGamers);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>No invitation reaches this machine, so there is never one to join.</summary>
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new NetworkException("No invitation has been accepted.");
        }
    }
}
