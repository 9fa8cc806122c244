// Stands in for the game's online server (not part of this repository): a plain loopback server for
// the project's own CHNet protocol, on LiteNetLib. It answers discovery, accepts a connection whose
// version hash and password match, assigns slots, relays the lobby's packets between peers, moves the
// lobby through its menus and reports peers leaving. Message and menu numbers mirror
// src/CHNet/NetMessageType.cs and src/CHNet/MenuAction.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;

namespace LoopbackServer
{
	public sealed class LobbyServer : INetEventListener, IDisposable
	{
		// NetMessageType
		const byte Connected = 0, Leave = 1, ProfileUpdate = 2, SongAvailability = 3, SyncStart = 4, MenuEvent = 5,
			PeerDisconnected = 6, GameModeChanged = 7, ChatMessage = 8, Latency = 9, LobbyStatus = 10, ChartSettings = 11,
			HostChanged = 12, PlayerSelection = 13, SongStart = 14, PlayerUpdate = 15, PlaybackState = 16, SongStop = 17,
			SongRequest = 18, PlayerReady = 19, HashRequest = 20, PageBatch = 21, SongSelect = 22;

		// MenuAction
		const byte OnlineMenu = 0, SongSelectMenu = 1, PlayerSelectionMenu = 2, Gameplay = 3, Results = 4, Exit = 5, Play = 6,
			EndSong = 7, NextSong = 8, RetryCancel = 9, Back = 10, EndShow = 11;

		// DenyReason
		const byte ServerFull = 0, ServerFull2 = 1, NoPlayersToSpectate = 2, WrongServerVersion = 3, Closed = 4, WrongServerPassword = 5;

		public const string DiscoveryRequestTag = "CHNET_DISCOVERY";
		public const string DiscoveryAnswerTag = "CHNET_SERVER";
		const byte StartSignal = 5;
		const byte NoHost = 255;

		sealed class Peer
		{
			public NetPeer Net;
			public byte Slot;
			public bool Spectator;
			public byte[] Profile = new byte[0];
			public int HashCount;
			public List<string> Hashes = new List<string>();
			public List<byte[]> RawHashes = new List<byte[]>();
			public bool Synced;
			public bool AvailabilitySent;
		}

		readonly NetManager manager;
		readonly Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
		readonly HashSet<int> ready = new HashSet<int>();
		readonly HashSet<byte> finished = new HashSet<byte>();
		readonly Thread thread;
		volatile bool running;
		byte menu = OnlineMenu;
		bool songStarted;
		byte host = NoHost;
		byte? resultsChoice;
		DateTime nextLatency = DateTime.UtcNow;

		public string Name { get; }
		public string VersionHash { get; }
		public string Password { get; }
		public int Port { get; }
		public byte Mode { get; set; } = 2;
		public int MaxPlayers { get; set; } = 4;
		public int MaxSpectators { get; set; } = 4;
		public ushort TickRate { get; set; } = 30;

		public int PlayerCount => peers.Values.Count(p => !p.Spectator);
		public int SpectatorCount => peers.Values.Count(p => p.Spectator);

		/// <summary>Starts a server on 127.0.0.1:port, polled on its own thread until Stop.</summary>
		public static LobbyServer Start(int port, string versionHash, string password = "", string name = "Loopback server")
		{
			return new LobbyServer(port, versionHash, password, name);
		}

		LobbyServer(int port, string versionHash, string password, string name)
		{
			VersionHash = versionHash ?? "";
			Password = password ?? "";
			Name = name;
			manager = new NetManager(this)
			{
				ChannelsCount = 2,
				UnconnectedMessagesEnabled = true,
				BroadcastReceiveEnabled = true,
				IPv6Enabled = false,
				AutoRecycle = true
			};
			if (!manager.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, port))
			{
				throw new SocketException((int)SocketError.AddressAlreadyInUse);
			}
			Port = manager.LocalPort;
			running = true;
			thread = new Thread(Run) { IsBackground = true, Name = "LobbyServer" };
			thread.Start();
		}

		void Run()
		{
			while (running)
			{
				lock (peers)
				{
					try
					{
						manager.PollEvents();
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("LobbyServer: " + e.Message);
					}
					if (DateTime.UtcNow >= nextLatency)
					{
						nextLatency = DateTime.UtcNow.AddSeconds(1);
						SendLatencies();
					}
				}
				Thread.Sleep(5);
			}
		}

		public void Stop()
		{
			if (!running)
			{
				return;
			}
			running = false;
			thread.Join();
			manager.Stop();
		}

		public void Dispose() => Stop();

		// ---- joining and leaving

		public void OnConnectionRequest(ConnectionRequest request)
		{
			NetDataReader r = request.Data;
			string version, password;
			bool spectator;
			if (!r.TryGetString(out version) || !r.TryGetString(out password) || !r.TryGetBool(out spectator))
			{
				request.Reject();
				return;
			}
			byte deny = 255;
			if (version != VersionHash) deny = WrongServerVersion;
			else if (Password.Length > 0 && password != Password) deny = WrongServerPassword;
			else if (spectator && PlayerCount == 0) deny = NoPlayersToSpectate;
			else if (spectator && SpectatorCount >= MaxSpectators) deny = ServerFull2;
			else if (!spectator && menu != OnlineMenu && menu != SongSelectMenu) deny = Closed;
			else if (!spectator && PlayerCount >= MaxPlayers) deny = ServerFull;
			if (deny != 255)
			{
				NetDataWriter reason = new NetDataWriter();
				reason.Put(deny);
				request.Reject(reason);
				return;
			}
			Peer peer = new Peer { Spectator = spectator };
			if (!spectator) peer.Profile = r.GetBytesWithLength();
			peer.Slot = FreeSlot(spectator);
			peer.Net = request.Accept();
			peers[peer.Net.Id] = peer;
		}

		byte FreeSlot(bool spectator)
		{
			byte slot = spectator ? (byte)MaxPlayers : (byte)0;
			while (peers.Values.Any(p => p.Slot == slot)) slot++;
			return slot;
		}

		public void OnPeerConnected(NetPeer netPeer)
		{
			Peer peer;
			if (!peers.TryGetValue(netPeer.Id, out peer)) return;
			if (!peer.Spectator && (host == NoHost || !IsPlayerSlot(host)))
			{
				host = peer.Slot;
				SendToAll(Packet(HostChanged, w => w.Put(host)), peer);
			}
			Send(peer, Packet(Connected, w => { w.Put(peer.Slot); w.Put(host == NoHost ? peer.Slot : host); w.Put(Mode); w.Put(TickRate); }));
			foreach (Peer other in peers.Values.Where(p => p != peer && !p.Spectator))
			{
				Send(peer, ProfilePacket(other, false));
			}
			if (!peer.Spectator)
			{
				// A new player makes every client start its availability scan over.
				SendToAll(ProfilePacket(peer, false), peer);
				foreach (Peer other in peers.Values) other.AvailabilitySent = false;
			}
			SendToAll(Packet(LobbyStatus, w => w.Put(SpectatorCount)));
			if (menu != OnlineMenu)
			{
				Send(peer, Packet(Leave, w => w.Put(menu)));
			}
		}

		public void OnPeerDisconnected(NetPeer netPeer, DisconnectInfo disconnectInfo)
		{
			Peer peer;
			if (!peers.TryGetValue(netPeer.Id, out peer)) return;
			peers.Remove(netPeer.Id);
			ready.Remove(netPeer.Id);
			if (!peer.Spectator)
			{
				SendToAll(Packet(PeerDisconnected, w => w.Put(peer.Slot)));
			}
			if (peer.Slot == host)
			{
				Peer next = peers.Values.Where(p => !p.Spectator).OrderBy(p => p.Slot).FirstOrDefault()
					?? peers.Values.OrderBy(p => p.Slot).FirstOrDefault();
				host = next != null ? next.Slot : NoHost;
				if (next != null) SendToAll(Packet(HostChanged, w => w.Put(host)));
			}
			SendToAll(Packet(LobbyStatus, w => w.Put(SpectatorCount)));
			if (!peer.Spectator)
			{
				foreach (Peer other in peers.Values) other.AvailabilitySent = false;
				SendAvailability();
			}
			CheckReady();
		}

		bool IsPlayerSlot(byte slot) => peers.Values.Any(p => !p.Spectator && p.Slot == slot);

		// ---- messages

		public void OnNetworkReceive(NetPeer netPeer, NetPacketReader reader, byte channel, DeliveryMethod method)
		{
			Peer peer;
			if (!peers.TryGetValue(netPeer.Id, out peer) || reader.AvailableBytes == 0) return;
			byte[] data = reader.GetRemainingBytes();
			switch (data[0])
			{
				case ChatMessage:
					if (peer.Spectator) return;
					data[1] = peer.Slot;
					SendToAll(data, null, channel, method);
					break;
				case ProfileUpdate:
					data[1] = peer.Slot;
					NetDataReader profile = new NetDataReader(data, 2, data.Length);
					if (!profile.GetBool()) peer.Profile = profile.GetBytesWithLength();
					SendToAll(data, peer, channel, method);
					break;
				case MenuEvent:
					data[1] = peer.Slot;
					SendToAll(data, null, channel, method);
					// On the player selection a second press takes the ready back.
					if (menu == PlayerSelectionMenu && ready.Contains(netPeer.Id)) ready.Remove(netPeer.Id);
					else ready.Add(netPeer.Id);
					CheckReady();
					break;
				case PlayerSelection:
				case SongStart:
				case PlaybackState:
				case SongStop:
					data[1] = peer.Slot;
					SendToAll(data, peer, channel, method);
					break;
				case PlayerUpdate:
					data[1] = peer.Slot;
					SendToAll(data, peer, channel, method);
					finished.Add(peer.Slot);
					CheckReady();
					break;
				case Leave:
					if (peer.Slot != host || data.Length < 2) return;
					// On the results the host's pick of the next song or song select waits for every player's ready.
					if (menu == Results && (data[1] == NextSong || data[1] == RetryCancel))
					{
						resultsChoice = data[1];
						CheckReady();
					}
					else ChangeMenu(data[1]);
					break;
				case GameModeChanged:
					if (peer.Slot != host || data.Length < 2) return;
					Mode = data[1];
					SendToAll(data, null, channel, method);
					break;
				case ChartSettings:
					if (peer.Slot == host) SendToAll(data, peer, channel, method);
					break;
				case PlayerReady:
					SendToAll(data, null, channel, method);
					break;
				case HashRequest:
					ReadHashRequest(peer, data);
					break;
				case PageBatch:
					ReadPage(peer, data);
					break;
				case SongSelect:
					RequestSong(peer, data);
					break;
			}
		}

		/// <summary>
		/// Sends a menu change to every client, then the menu that follows an action.
		/// </summary>
		void ChangeMenu(byte action)
		{
			if (action == NextSong)
			{
				// The lobby enters gameplay first, whose menu loads the setlist's next song.
				ChangeMenu(Gameplay);
			}
			SendToAll(Packet(Leave, w => w.Put(action)));
			if (action <= Results)
			{
				menu = action;
				ready.Clear();
				finished.Clear();
				songStarted = false;
				resultsChoice = null;
				return;
			}
			switch (action)
			{
				case Play:
					ChangeMenu(Gameplay);
					break;
				case EndSong:
					ChangeMenu(Results);
					break;
				case Exit:
				case Back:
					ChangeMenu(OnlineMenu);
					break;
				case RetryCancel:
					// From song select the lobby goes on to player selection; from the results, back to song select.
					ChangeMenu(menu == SongSelectMenu ? PlayerSelectionMenu : SongSelectMenu);
					break;
				case EndShow:
					ChangeMenu(SongSelectMenu);
					break;
			}
		}

		/// <summary>
		/// Moves the lobby on once everyone it waits for is ready: every player picked on the
		/// selection screen, every client loaded the song, every player sent final stats, every player
		/// continued from the results (to where the host picked).
		/// </summary>
		void CheckReady()
		{
			List<Peer> players = peers.Values.Where(p => !p.Spectator).ToList();
			if (players.Count == 0) return;
			bool playersReady = players.All(p => ready.Contains(p.Net.Id));
			if (menu == PlayerSelectionMenu && playersReady)
			{
				ChangeMenu(Play);
			}
			else if (menu == Gameplay && !songStarted && peers.Keys.All(ready.Contains))
			{
				songStarted = true;
				ready.Clear();
				SendToAll(Packet(SongStart, w => { w.Put(StartSignal); w.Put(0); w.Put(0); w.Put(0); w.Put(0f); w.Put(0f); w.Put(false); w.Put(0); }));
			}
			else if (menu == Gameplay && songStarted && players.All(p => finished.Contains(p.Slot)))
			{
				ChangeMenu(EndSong);
			}
			else if (menu == Results && playersReady && resultsChoice.HasValue)
			{
				ChangeMenu(resultsChoice.Value);
			}
		}

		// ---- song library sync and requests

		void ReadHashRequest(Peer peer, byte[] data)
		{
			NetDataReader r = new NetDataReader(data, 1, data.Length);
			r.GetBytes(new byte[16], 16);
			peer.HashCount = r.GetInt();
			peer.Hashes.Clear();
			peer.RawHashes.Clear();
			peer.Synced = false;
			if (peer.HashCount <= 0)
			{
				FinishSync(peer);
				return;
			}
			Send(peer, Packet(SyncStart, w => { }));
		}

		void ReadPage(Peer peer, byte[] data)
		{
			NetDataReader r = new NetDataReader(data, 1, data.Length);
			int count = r.GetByte();
			for (int i = 0; i < count; i++)
			{
				byte[] hash = new byte[16];
				r.GetBytes(hash, 16);
				peer.RawHashes.Add(hash);
				peer.Hashes.Add(Convert.ToBase64String(hash));
			}
			if (!peer.Synced && peer.Hashes.Count >= peer.HashCount)
			{
				FinishSync(peer);
			}
		}

		void FinishSync(Peer peer)
		{
			peer.Synced = true;
			SendAvailability();
		}

		/// <summary>
		/// Once every player's library is known, tells each synced client that has not heard it since its
		/// last scan reset which of its songs every player has (the whole library, in library order).
		/// </summary>
		void SendAvailability()
		{
			List<Peer> players = peers.Values.Where(p => !p.Spectator).ToList();
			if (!players.All(p => p.Synced)) return;
			List<HashSet<string>> libraries = players.Select(p => new HashSet<string>(p.Hashes)).ToList();
			foreach (Peer target in peers.Values.Where(p => p.Synced && !p.AvailabilitySent))
			{
				target.AvailabilitySent = true;
				Send(target, Packet(SongAvailability, w =>
				{
					w.Put(target.Hashes.Count);
					foreach (string hash in target.Hashes) w.Put(libraries.All(l => l.Contains(hash)));
				}));
			}
		}

		void RequestSong(Peer peer, byte[] data)
		{
			NetDataReader r = new NetDataReader(data, 1, data.Length);
			int index = r.GetInt();
			ushort speed = r.GetUShort();
			if (index < 0 || index >= peer.RawHashes.Count) return;
			byte[] hash = peer.RawHashes[index];
			SendToAll(Packet(SongRequest, w => { w.Put(hash); w.Put(peer.Slot); w.Put(speed); }));
		}

		// ---- discovery and latency

		public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
		{
			string tag;
			if (!reader.TryGetString(out tag) || tag != DiscoveryRequestTag) return;
			NetDataWriter w = new NetDataWriter();
			w.Put(DiscoveryAnswerTag);
			w.Put(Name);
			w.Put(Mode);
			w.Put(PlayerCount);
			w.Put(MaxPlayers);
			w.Put(SpectatorCount);
			w.Put(MaxSpectators);
			w.Put(Password.Length > 0);
			w.Put((menu == OnlineMenu || menu == SongSelectMenu) && PlayerCount < MaxPlayers);
			w.Put(VersionHash);
			manager.SendUnconnectedMessage(w, remoteEndPoint);
		}

		void SendLatencies()
		{
			if (peers.Count == 0) return;
			short[] latencies = new short[MaxPlayers];
			foreach (Peer p in peers.Values.Where(p => !p.Spectator && p.Slot < MaxPlayers))
			{
				latencies[p.Slot] = (short)Math.Min(p.Net.Ping, short.MaxValue);
			}
			SendToAll(Packet(Latency, w => w.PutArray(latencies)));
		}

		public void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }
		public void OnNetworkError(IPEndPoint endPoint, SocketError socketError) { }
		public void OnMessageDelivered(NetPeer peer, object userData) { }
		public void OnNtpResponse(NtpPacket packet) { }
		public void OnPeerAddressChanged(NetPeer peer, IPEndPoint previousAddress) { }

		// ---- sending

		static byte[] Packet(byte type, Action<NetDataWriter> write)
		{
			NetDataWriter w = new NetDataWriter();
			w.Put(type);
			write(w);
			return w.CopyData();
		}

		byte[] ProfilePacket(Peer peer, bool update)
		{
			return Packet(ProfileUpdate, w => { w.Put(peer.Slot); w.Put(update); w.PutBytesWithLength(peer.Profile); });
		}

		static void Send(Peer peer, byte[] data, byte channel = 0, DeliveryMethod method = DeliveryMethod.ReliableOrdered)
		{
			peer.Net.Send(data, channel, method);
		}

		void SendToAll(byte[] data, Peer except = null, byte channel = 0, DeliveryMethod method = DeliveryMethod.ReliableOrdered)
		{
			foreach (Peer p in peers.Values)
			{
				if (p != except) Send(p, data, channel, method);
			}
		}
	}
}
