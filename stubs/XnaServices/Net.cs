// Stand-in for the console's network sessions over LIVE and System Link (XNA 4.0
// Microsoft.Xna.Framework.Net). No other machine and no LIVE service exist here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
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
        public bool IsHost { get { throw new NotImplementedException(); } }
        public bool IsLocal { get { throw new NotImplementedException(); } }
        public bool IsGuest { get { throw new NotImplementedException(); } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        public SignedInGamer SignedInGamer { get { throw new NotImplementedException(); } }
        public bool IsDataAvailable { get { throw new NotImplementedException(); } }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            throw new NotImplementedException();
        }

        public void SendData(PacketWriter data, SendDataOptions options)
        {
            throw new NotImplementedException();
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            throw new NotImplementedException();
        }

        public void SendPartyInvites()
        {
            throw new NotImplementedException();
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
    }

    public class AvailableNetworkSession
    {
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

    public sealed class NetworkSession : IDisposable
    {
#pragma warning disable 67
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;
#pragma warning restore 67

        public GamerCollection<NetworkGamer> AllGamers { get { throw new NotImplementedException(); } }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { throw new NotImplementedException(); } }
        public bool IsHost { get { throw new NotImplementedException(); } }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }

        public void Update()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            throw new NotImplementedException();
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            throw new NotImplementedException();
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException();
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            throw new NotImplementedException();
        }

        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new NotImplementedException();
        }
    }
}
