/*
 * Defines the network messages exchanged between machines in a session. Each subclass fixes a
 * numeric type and a reliability flag in its constructor, appends its own fields after the base
 * header in WritePacket, and reads them back in the same order in ReadPacket. Sending goes through
 * NetMessage.Send, which serializes into the shared packet writer on global.m_ActiveGameInfo and
 * hands it to the first local gamer. A sender that is not the game server is routed to the host
 * unless the message is marked forward. With no network session the message skips serialization
 * and goes straight to BombMessages.ProcessMessages, and callers then release it with
 * SAFE_REDUCEREFANDDELETE.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class NetMessage
    {
        /// <summary>
        /// Flag compared with 1 in Send: 1 selects ReliableInOrder delivery, and any other value
        /// selects plain InOrder.
        /// </summary>
        public int reliable;
        /// <summary>
        /// Starts at 1 in the constructor and is lowered by SAFE_REDUCEREFANDDELETE, so one create,
        /// send and release sequence leaves it at 0.
        /// </summary>
        public int refcount;
        /// <summary>
        /// When 1, a machine that is not the game server still sends straight to the given gamer or
        /// to everyone, instead of only to the host.
        /// </summary>
        public int forward;
        /// <summary>
        /// Defaults to 255 and is serialized right after type in every message.
        /// </summary>
        public int player;
        public int packetid; // used to make sure we don't process an out of order packet we've already processed!
        public int padding; // used for padding
        public int type;

		/// <summary>
		/// Only decrements the refcount of the message passed in; nothing else is released here,
		/// and callers pass the message itself after sending it.
		/// </summary>
		public void SAFE_REDUCEREFANDDELETE(NetMessage x)
        {
            x.refcount--;
        }
        public NetMessage()
        {
			reliable = 0;
			refcount = 1;
			forward = 0;
			player = 255;
			packetid = 0;
			type = 0;
		}
        /// <summary>
        /// Uses the host machine number as an index into the session's AllGamers list.
        /// </summary>
        public virtual void SendToHost()
        {
            Send(global.m_ActiveGameInfo.m_HostMachineNumber);
        }
        /// <summary>
        /// -1 stands for no specific recipient.
        /// </summary>
        public virtual void Send()
        {
            Send(-1);
        }
		public virtual void Send(int clienttosendto)
		{
			// -1 becomes a null gamer, which Send(NetworkGamer) turns into a send to every gamer
			// in the session; any other value indexes AllGamers directly and must be in range.
			if (clienttosendto == -1)
			{
				Send((NetworkGamer)null);
			}
			else
			{
				Send(global.m_ActiveGameInfo.m_NetworkSession.AllGamers[clienttosendto]);
			}
		}
		public virtual void Send(NetworkGamer gamer)
		{
			if (global.m_ActiveGameInfo.m_NetworkSession != null)
			{
				// The same writer instance is reused for every message, so the packet is written
				// immediately before SendData consumes it.
				PacketWriter writer = global.m_ActiveGameInfo.m_PacketWriter;
				writer = WritePacket(writer);

				SendDataOptions options;
				if (reliable == 1)
				{
					options = SendDataOptions.ReliableInOrder;
				}
				else
				{
					options = SendDataOptions.InOrder;
				}

				// if you are the creator of this message
				if (global.m_ActiveGameInfo.m_GameServer || forward == 1)
				{
					if (gamer == null)
					{
						// With no recipient argument, the session delivers the packet to all
						// gamers.
						global.m_ActiveGameInfo.m_NetworkSession.LocalGamers[0].SendData(writer, options);
					}
					else
					{
						global.m_ActiveGameInfo.m_NetworkSession.LocalGamers[0].SendData(writer, options, gamer);
					}
				}
				else
				{
					// A client sending an unforwarded message ignores the gamer argument and sends
					// only to the host's entry in AllGamers. For example, a MessageAddPlayer sent
					// by a client always goes to the host first.
					global.m_ActiveGameInfo.m_NetworkSession.LocalGamers[0].SendData(writer, options, global.m_ActiveGameInfo.m_NetworkSession.AllGamers[(int)(global.m_ActiveGameInfo.m_HostMachineNumber)]);
				}
			}
            else
            {
                // in single player mode, just process the messages now!
                BombMessages.ProcessMessages(this, -1);
            }
		}
        /// <summary>
        /// Writes the common header, type then player, both as ints; subclasses call this first and
        /// append their fields, so the read order must mirror it.
        /// </summary>
        public virtual PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter.Write(type);
            packetWriter.Write(player);
			return packetWriter;
        }
        /// <summary>
        /// Starts at player rather than type, so the type int written first must already have been
        /// read off the stream before this is called.
        /// </summary>
        public virtual void ReadPacket(PacketReader packetReader)
        {
            player = (int)packetReader.ReadUInt32();
        }
    }

    /// <summary>
    /// Type 101, reliable; carries one machine number after the header.
    /// </summary>
    public class MessageWelcome : NetMessage
    {
        public int machinenumber;
        public MessageWelcome()
        {
            type = 101;
			reliable = 1;
		}
        public override PacketWriter WritePacket(PacketWriter packetWriter)
        {
            packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(machinenumber);
			return packetWriter;
        }
        public override void ReadPacket(PacketReader packetReader)
        {
            base.ReadPacket(packetReader);
			machinenumber = packetReader.ReadInt32();
        }
    }
	/// <summary>
	/// Type 104, reliable; a request to add a player, whose team and position bytes default to the
	/// 255 sentinels below.
	/// </summary>
	public class MessageAddPlayer : NetMessage
	{
		/// <summary>
		/// These sentinels fit in a byte so they can be stored in the byte team and position
		/// fields; RANDOM_POSITION sits just below ANY_POSITION.
		/// </summary>
		public const int NO_TEAM = 255;
		public const int ANY_POSITION = 255;
		public const int RANDOM_POSITION = 254;

		public string gamertag;
		public string name;
		public int controllernum;
		public byte team;
		public byte position;
		public int machinenumber;

		public MessageAddPlayer()
		{
			type = 104;
			reliable = 1;
			team = NO_TEAM;
			position = ANY_POSITION;
			machinenumber = 0;
		}
		/// <summary>
		/// Field order must match ReadPacket exactly: two strings, an int, two bytes, then an int.
		/// </summary>
		public override PacketWriter WritePacket(PacketWriter packetWriter)
		{
			packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(gamertag);
			packetWriter.Write(name);
			packetWriter.Write(controllernum);
			packetWriter.Write(team);
			packetWriter.Write(position);
			packetWriter.Write(machinenumber);
			return packetWriter;
		}
		public override void ReadPacket(PacketReader packetReader)
		{
			base.ReadPacket(packetReader);
			gamertag = packetReader.ReadString();
			name = packetReader.ReadString();
			controllernum = packetReader.ReadInt32();
			team = packetReader.ReadByte();
			position = packetReader.ReadByte();
			machinenumber = packetReader.ReadInt32();
		}
	}
	/// <summary>
	/// Type 105, reliable; describes a joined player with score, names, colour, team, owning
	/// machine and controller.
	/// </summary>
	public class MessagePlayerJoined : NetMessage
	{
		public int score;
		public string gamertag;
		public string name;
		public int playercolor;
		public int playerteam;
		public int machinewhocontrolsit;
		public int controllernum;

		public MessagePlayerJoined()
		{
			type = 105;
			reliable = 1;
		}
		public override PacketWriter WritePacket(PacketWriter packetWriter)
		{
			packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(score);
			packetWriter.Write(gamertag);
			packetWriter.Write(name);
			packetWriter.Write(playercolor);
			packetWriter.Write(playerteam);
			packetWriter.Write(machinewhocontrolsit);
			packetWriter.Write(controllernum);
			return packetWriter;
		}
		public override void ReadPacket(PacketReader packetReader)
		{
			base.ReadPacket(packetReader);
			score = packetReader.ReadInt32();
			gamertag = packetReader.ReadString();
			name = packetReader.ReadString();
			playercolor = packetReader.ReadInt32();
			playerteam = packetReader.ReadInt32();
			machinewhocontrolsit = packetReader.ReadInt32();
			controllernum = packetReader.ReadInt32();
		}
	}
	/// <summary>
	/// Type 106, reliable; carries a controller number after the header.
	/// </summary>
	public class MessageRemovePlayer : NetMessage
	{
		public int controllernum;
		public MessageRemovePlayer()
		{
			type = 106;
			reliable = 1;
		}
		public override PacketWriter WritePacket(PacketWriter packetWriter)
		{
			packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(controllernum);
			return packetWriter;
		}
		public override void ReadPacket(PacketReader packetReader)
		{
			base.ReadPacket(packetReader);
			controllernum = packetReader.ReadInt32();
		}
	}
	/// <summary>
	/// Type 107 with forward set, so even a client's Send() goes to every gamer rather than only to
	/// the host; the header's player field is its whole payload.
	/// </summary>
	public class MessagePlayerLeft : NetMessage
	{
		public MessagePlayerLeft()
		{
			type = 107;
			reliable = 1;
			forward = 1;
		}
	}
	/// <summary>
	/// Type 108, reliable; header only.
	/// </summary>
	public class MessageRequestGameState : NetMessage
	{
		public MessageRequestGameState()
		{
			type = 108;
			reliable = 1;
		}
	}

	/// <summary>
	/// Type 109, reliable; a full board snapshot made of dimensions and offsets, two z/x/y byte
	/// grids, round settings, packed elevators and one spawn point per player slot.
	/// </summary>
	public class MessageGameInfo : NetMessage
	{
        public byte gametype;
        public byte nummaps;
		public byte mapwidth;
		public byte mapheight;
		public int level2z;
		public int playareax;
		public int playareay;
		public int boardoffsetx;
		public int boardoffsety;
		public int map0offsety;
		public byte[, ,] blocks;
		public byte[, ,] bits;
		public float currenttime;
		public bool roundstarted;
		public bool teamgame;
		public int timelimit;
		public bool ghostmode;
		public bool fluidmode;
		public bool droppowerupsmode;
		public byte numelevators;
		public byte[] elevatormap;
		public byte[] elevatortx;
		public byte[] elevatorty;
		public byte[] elevatorindex;
		public byte[] spawnmap;
		public byte[] spawntx;
		public byte[] spawnty;

		public MessageGameInfo()
		{
			type = 109;
			reliable = 1;
		}
		public override PacketWriter WritePacket(PacketWriter packetWriter)
		{
			packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(gametype);
			packetWriter.Write(nummaps);
			packetWriter.Write(mapwidth);
			packetWriter.Write(mapheight);
			packetWriter.Write(level2z);
			packetWriter.Write(playareax);
			packetWriter.Write(playareay);
			packetWriter.Write(boardoffsetx);
			packetWriter.Write(boardoffsety);
			packetWriter.Write(map0offsety);
			// The writer sizes these loops from the global NUM_MAPS, MAP_WIDTH and MAP_HEIGHT,
			// while ReadPacket uses the received nummaps, mapwidth and mapheight. The sender must
			// set those three bytes to the same values, or the reader misreads every field after
			// the grids.
			for (int z = 0; z < global.m_ActiveGameInfo.NUM_MAPS; z++)
			{
				for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
				{
					for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
					{
						packetWriter.Write(blocks[z, x, y]);
					}
				}
			}
			for (int z = 0; z < global.m_ActiveGameInfo.NUM_MAPS; z++)
			{
				for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
				{
					for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
					{
						packetWriter.Write(bits[z, x, y]);
					}
				}
			}
			packetWriter.Write(currenttime);
			packetWriter.Write(roundstarted);
			packetWriter.Write(teamgame);
			packetWriter.Write(timelimit);
			packetWriter.Write(ghostmode);
			packetWriter.Write(fluidmode);
			packetWriter.Write(droppowerupsmode);
			packetWriter.Write(numelevators);
			// Each elevator takes three bytes, and the first packs elevatormap into bit 0 and
			// elevatorindex above it. For example, map 1 and index 3 give 1 | 6 = 7, which
			// ReadPacket splits back into 7 & 1 = 1 and 7 >> 1 = 3. This round-trips only for map
			// values 0 or 1 and indices below 128.
			for (int i = 0; i < numelevators; i++)
			{
				byte data = elevatormap[i];
				data |= (byte)(elevatorindex[i] << 1);
				packetWriter.Write(data);
				packetWriter.Write(elevatortx[i]);
				packetWriter.Write(elevatorty[i]);
			}
			// Spawn data always takes MAX_PLAYERS entries of three bytes, however many players
			// exist, so all three arrays need at least that many entries.
			for (int i = 0; i < global.MAX_PLAYERS; i++)
			{
				packetWriter.Write(spawnmap[i]);
				packetWriter.Write(spawntx[i]);
				packetWriter.Write(spawnty[i]);
			}
			return packetWriter;
		}
		public override void ReadPacket(PacketReader packetReader)
		{
			base.ReadPacket(packetReader);
			gametype = packetReader.ReadByte();
			nummaps = packetReader.ReadByte();
			mapwidth = packetReader.ReadByte();
			mapheight = packetReader.ReadByte();
			level2z = packetReader.ReadInt32();
			playareax = packetReader.ReadInt32();
			playareay = packetReader.ReadInt32();
			boardoffsetx = packetReader.ReadInt32();
			boardoffsety = packetReader.ReadInt32();
			map0offsety = packetReader.ReadInt32();
			// Grids are reallocated from the received sizes, replacing any earlier contents.
			blocks = new byte[nummaps, mapwidth, mapheight];
			bits = new byte[nummaps, mapwidth, mapheight];
			for (int z = 0; z < nummaps; z++)
			{
				for (int x = 0; x < mapwidth; x++)
				{
					for (int y = 0; y < mapheight; y++)
					{
						blocks[z, x, y] = packetReader.ReadByte();
					}
				}
			}
			for (int z = 0; z < nummaps; z++)
			{
				for (int x = 0; x < mapwidth; x++)
				{
					for (int y = 0; y < mapheight; y++)
					{
						bits[z, x, y] = packetReader.ReadByte();
					}
				}
			}
			currenttime = packetReader.ReadSingle();
			roundstarted = packetReader.ReadBoolean();
			teamgame = packetReader.ReadBoolean();
			timelimit = packetReader.ReadInt32();
			ghostmode = packetReader.ReadBoolean();
			fluidmode = packetReader.ReadBoolean();
			droppowerupsmode = packetReader.ReadBoolean();
			numelevators = packetReader.ReadByte();
			// Arrays are sized to exactly numelevators, which may be zero, giving empty arrays.
			elevatormap = new byte[numelevators];
			elevatortx = new byte[numelevators];
			elevatorty = new byte[numelevators];
			elevatorindex = new byte[numelevators];
			for (int i = 0; i < numelevators; i++)
			{
				byte data = packetReader.ReadByte();
				elevatormap[i] = (byte)(data&1);
				elevatorindex[i] = (byte)(data >> 1);
				elevatortx[i] = packetReader.ReadByte();
				elevatorty[i] = packetReader.ReadByte();
			}
			spawnmap = new byte[global.MAX_PLAYERS];
			spawntx = new byte[global.MAX_PLAYERS];
			spawnty = new byte[global.MAX_PLAYERS];
			for (int i = 0; i < global.MAX_PLAYERS; i++)
			{
				spawnmap[i] = packetReader.ReadByte();
				spawntx[i] = packetReader.ReadByte();
				spawnty[i] = packetReader.ReadByte();
			}
		}
	}

	/// <summary>
	/// Type 110, reliable; carries an optional packet frequency.
	/// </summary>
	public class MessageStartGame : NetMessage
	{
		public float packetfreq;
		public MessageStartGame()
		{
			type = 110;
			reliable = 1;
		}
		public override PacketWriter WritePacket(PacketWriter packetWriter)
		{
			packetWriter = base.WritePacket(packetWriter);
			packetWriter.Write(packetfreq);
			return packetWriter;
		}
		public override void ReadPacket(PacketReader packetReader)
		{
			base.ReadPacket(packetReader);
			// 12 bytes is the 4-byte type, the 4-byte player and the 4-byte float together. A
			// shorter packet without the float leaves packetfreq at its current value, which is 0
			// on a new instance.
			if (packetReader.Length == 12)
			{
				packetfreq = packetReader.ReadSingle();
			}
		}
    }
}
