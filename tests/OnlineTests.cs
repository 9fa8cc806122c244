using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CHNet;
using LiteNetLib;
using LiteNetLib.Utils;
using LoopbackServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Online play through the lobby menu of the Main Menu scene, against the loopback server on 127.0.0.1 (a port chosen
/// free at run time). The game is one client; the other is a raw client speaking the protocol through the game's own
/// packet classes (the lobby is static, so a second game client cannot share the process).
/// </summary>
public class OnlineTests : IDisposable
{
	readonly List<LobbyServer> servers = new List<LobbyServer>();

	RawClient raw;

	public void Dispose()
	{
		raw?.Net.Stop();
		OnlineLobby.Instance?.ResetSession();
		servers.ForEach(s => s.Stop());
	}

	[Fact]
	public void TwoClientsJoinFromTheServerListAndChat()
	{
		LobbyServer server = StartWithServer("pw");
		JoinFromList(server, "pw");
		raw = new RawClient(server.Port, GlobalVariables.Instance.VersionHash, "pw", "Raw");
		Until(() => GlobalVariables.Instance.Players[1].Entity != null);

		Fill("ChatInput", "hello there");
		Input.Press(KeyCode.Return);
		Input.Release(KeyCode.Return);
		Until(() => raw.Chats.Contains("hello there"));
		raw.Send(new ChatPacket { Message = "hi back" });
		Until(() => ChatLog().Contains("Raw: hi back"));
		Assert.Contains(GlobalVariables.Instance.Players[0].Entity.playerName.CurrentValue + ": hello there", ChatLog());

		// Leaving the lobby frees the other player's seat, so a song played alone starts.
		ScreenPrinter.Click("Leave");
		Until(() => CHNetManager.Instance.IsIdle && !FadeBehaviour.Instance.IsFading && SceneManager.GetActiveScene().name == "Main Menu");
		TestGame.Printed("click Play", "frames 2", "tap A", "frames 2", "tap A");
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay");
	}

	/// <summary>
	/// Leaving after spectating gives the seat back as the primary player, so an offline song pauses.
	/// </summary>
	[Fact]
	public void AfterSpectatingAndLeavingAnOfflineSongPauses()
	{
		LobbyServer server = StartWithServer("");
		raw = new RawClient(server.Port, GlobalVariables.Instance.VersionHash, "", "Raw");
		Until(() => raw.Net.ConnectedPeersCount == 1 && Texts().Any(t => t.name == "Name" && t.text == server.Name));
		TestGame.Printed("tap D");
		Until(() => CHNetManager.Instance.IsConnected);
		ScreenPrinter.Click("Leave");
		Until(() => CHNetManager.Instance.IsIdle && !FadeBehaviour.Instance.IsFading && SceneManager.GetActiveScene().name == "Main Menu");
		TestGame.Printed("click Play", "frames 2", "tap A", "frames 2", "tap A");
		TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GameManager>()?.songTime > 1);
		TestGame.Printed("tap Return");
		Assert.True(UnityEngine.Object.FindObjectOfType<GameManager>().isPaused);
	}

	[Fact]
	public void ASongRequestedByTheOtherClientIsAddedToTheSetlist()
	{
		LobbyServer server = StartWithServer("");
		JoinFromList(server, null);
		raw = new RawClient(server.Port, GlobalVariables.Instance.VersionHash, "", "Raw");
		Until(() => GlobalVariables.Instance.Players[1].Entity != null);
		ScreenPrinter.Click("SongSelect");
		Until(() => OnlineLobby.Instance.GetCurrentHandler() is MultiplayerSongSelect);

		raw.Send(new HashRequest { ʿʳʶʹʴʼʿʿˁʾʷ = 1 });
		raw.Send(new PageBatch { ʳˁʸʴʹʾʺʸʴʸʹ = 1, ʷʲʶʶˁˁˀʳʸʺʺ = SongLibrary.ʵʴʵʻˀʵʶˁʲˁʶ(0, 1) });
		raw.Send(new SongSelectRequest { SongIndex = 0, SongSpeed = 150 });
		Until(() => SongLibrary.Playlist.Count == 1);
		Assert.Equal("Requested", SongLibrary.Playlist[0].Name.Value);
		Assert.Equal(150, SongLibrary.PlaylistSpeeds[0]);
		Assert.Equal("Raw", SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ[0]);
	}

	/// <summary>
	/// Both players ready on the player selection, the song starts on the server's signal, the other player's live score
	/// shows on its track (its solo passing with no exception) and the results show both players' final stats, then both
	/// leave the results for a next round with an empty setlist.
	/// </summary>
	[Fact]
	public void BothPlayersReadyPlayTheSongAndSeeEachOthersScoreAndResults()
	{
		List<string> exceptions = new List<string>();
		Action<LogType, string> sink = Debug.Sink;
		Debug.Sink = (type, message) => { if (type == LogType.Exception) exceptions.Add(message); sink(type, message); };
		LobbyServer server = StartWithServer("", notes: 8, seconds: 6, solo: true);
		JoinFromList(server, null);
		raw = new RawClient(server.Port, GlobalVariables.Instance.VersionHash, "", "Raw");
		Until(() => GlobalVariables.Instance.Players[1].Entity != null);
		ScreenPrinter.Click("SongSelect");
		Until(() => OnlineLobby.Instance.GetCurrentHandler() is MultiplayerSongSelect);
		raw.Send(new HashRequest { ʿʳʶʹʴʼʿʿˁʾʷ = 1 });
		raw.Send(new PageBatch { ʳˁʸʴʹʾʺʸʴʸʹ = 1, ʷʲʶʶˁˁˀʳʸʺʺ = SongLibrary.ʵʴʵʻˀʵʶˁʲˁʶ(0, 1) });
		raw.Send(new SongSelectRequest { SongIndex = 0, SongSpeed = 100 });
		Until(() => SongLibrary.Playlist.Count == 1);
		ScreenPrinter.Click("Start");
		Until(() => OnlineLobby.Instance.GetCurrentHandler() is PlayerSelectionScreen);
		PlayerSelectionMenu[] seats = UnityEngine.Object.FindObjectsOfType<PlayerSelectionMenu>().OrderBy(s => s.PlayerIndex).ToArray();
		Assert.Equal(2, seats.Length);

		raw.Send(new MenuEventArgs());
		Input.Press(KeyCode.A);
		Input.Release(KeyCode.A);
		Until(() => OnlineLobby.Instance.GetCurrentHandler() is GameplayController && UnityEngine.Object.FindObjectOfType<GameManager>()?.players?.Length > 1);
		raw.Send(new MenuEventArgs());
		GameManager manager = UnityEngine.Object.FindObjectOfType<GameManager>();
		Until(() => manager.songTime > 0);
		raw.Send(new SongStartPacket { Score = 1234, Life = 0.5f });
		Until(() => manager.players[1].Score == 1234);
		Assert.Equal(0, manager.players[0].Score);

		// The other player finishes last; its highlighted option comes in the same poll that opens the results.
		Until(() => manager.isEnding);
		TestGame.Run(0.2f);
		System.Threading.Thread.Sleep(300);
		raw.Send(new PlayerUpdate { Stats = new PlayerStats { score = 1234, totalNotes = 2, notesHit = 2 } });
		raw.Send(new PlayerSelectionPacket { Selection = 1 });
		System.Threading.Thread.Sleep(300);
		Until(() => SceneManager.GetActiveScene().name == "EndOfSong" && OnlineLobby.Instance.GetCurrentHandler() is MultiplayerResults);
		TestGame.Run(0.1f);
		Assert.StartsWith("Raw\nScore 1234\n", Texts().Single(t => t.name == "Player 2").text);
		Assert.StartsWith(GlobalVariables.Instance.Players[0].Entity.playerName.CurrentValueNoTags + "\nScore 0\n", Texts().Single(t => t.name == "Player 1").text);

		// The other player continues from the results; the host's confirm, with no next song, takes the lobby to song select.
		raw.Send(new MenuEventArgs());
		Until(() => Texts().Single(t => t.name == "Status" && t.transform.parent.name == "Player 2").text == "Ready" && !FadeBehaviour.Instance.IsFading);
		Input.Press(KeyCode.A);
		Input.Release(KeyCode.A);
		Until(() => SceneManager.GetActiveScene().name == "Main Menu" && OnlineLobby.Instance.GetCurrentHandler() is MultiplayerSongSelect);
		Debug.Sink = sink;
		Assert.Empty(SongLibrary.Playlist);
		Assert.Empty(exceptions);
	}

	/// <summary>
	/// A wrong version or password is refused with its message; a peer that leaves is reported and its slot freed.
	/// </summary>
	[Fact]
	public void TheServerRefusesAWrongVersionOrPasswordAndReportsAPeerLeaving()
	{
		LobbyServer server = StartWithServer("pw");
		LobbyServer other = LobbyServer.Start(0, "another version");
		servers.Add(other);
		JoinByAddress(other.Port, "");
		Refused("The server runs another version of the game.");
		JoinByAddress(server.Port, "nope");
		Refused("Wrong password.");

		JoinByAddress(server.Port, "pw");
		Until(() => CHNetManager.Instance.IsConnected);
		int players = GlobalVariables.Instance.ChartIndex;
		raw = new RawClient(server.Port, GlobalVariables.Instance.VersionHash, "pw", "Raw");
		Until(() => GlobalVariables.Instance.Players[1].Entity != null);
		Assert.Equal(players + 1, GlobalVariables.Instance.ChartIndex);
		raw.Net.DisconnectAll();
		Until(() => ChatLog().Contains("Left: Raw") && GlobalVariables.Instance.Players[1].Entity == null);
		Assert.Equal(players, GlobalVariables.Instance.ChartIndex);
		Assert.True(CHNetManager.Instance.IsConnected);
	}

	/// <summary>
	/// A refused join ends the session and reloads the main menu; the reason stays in the chat log.
	/// </summary>
	void Refused(string reason)
	{
		Until(() => CHNetManager.Instance.IsIdle && !FadeBehaviour.Instance.IsFading && SceneManager.GetActiveScene().name == "Main Menu");
		OpenOnline();
		Assert.False(CHNetManager.Instance.IsConnected);
		Assert.Contains(reason, ChatLog());
	}

	LobbyServer StartWithServer(string password, int notes = 16, double seconds = 16, bool solo = false)
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Requested", notes: notes, seconds: seconds, solo: solo);
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		LobbyServer server = LobbyServer.Start(0, GlobalVariables.Instance.VersionHash, password);
		servers.Add(server);
		GlobalVariables.Instance.ServerAddresses.CurrentValue = new[] { "127.0.0.1:" + server.Port };
		OpenOnline();
		return server;
	}

	/// <summary>
	/// The main menu's Online button.
	/// </summary>
	static void OpenOnline()
	{
		ScreenPrinter.Click("Online");
		TestGame.Run(0.1f);
	}

	static void JoinFromList(LobbyServer server, string password)
	{
		TestGame.RunUntil(() => Texts().Any(t => t.name == "Name" && t.text == server.Name));
		Input.Press(KeyCode.A);
		Input.Release(KeyCode.A);
		TestGame.Run(0.1f);
		if (password != null)
		{
			Fill("PasswordInput", password);
			ScreenPrinter.Click("Join");
		}
		TestGame.RunUntil(() => CHNetManager.Instance.IsConnected);
	}

	static void JoinByAddress(int port, string password)
	{
		if (!Texts().Any(t => t.name == "Log"))
		{
			OpenOnline();
		}
		ScreenPrinter.Click("JoinByAddress");
		TestGame.Run(0.1f);
		Fill("AddressInput", "127.0.0.1");
		Fill("PortInput", port.ToString());
		Fill("PasswordInput", password);
		ScreenPrinter.Click("Join");
	}

	static void Fill(string field, string text)
	{
		ScreenPrinter.Click(field);
		Input.Type(text);
		TestGame.Run(0.05f);
	}

	static IEnumerable<TMP_Text> Texts()
	{
		return UnityEngine.Object.FindObjectsOfType<TMP_Text>();
	}

	static string ChatLog()
	{
		TMP_Text log = Texts().FirstOrDefault(t => t.name == "Log");
		return log != null ? log.text : "";
	}

	void Until(Func<bool> condition)
	{
		TestGame.RunUntil(() =>
		{
			raw?.Net.PollEvents();
			return condition();
		});
	}

	/// <summary>
	/// A second client: connects with the game's connect payload and keeps the chat lines it receives.
	/// </summary>
	sealed class RawClient
	{
		public readonly NetManager Net;

		public readonly List<string> Chats = new List<string>();

		readonly NetPeer server;

		public RawClient(int port, string version, string password, string name)
		{
			EventBasedNetListener listener = new EventBasedNetListener();
			listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
			{
				if ((NetMessageType)reader.GetByte() == NetMessageType.ChatMessage)
				{
					ChatPacket chat = new ChatPacket();
					chat.Deserialize(reader);
					Chats.Add(chat.Message);
				}
				reader.Recycle();
			};
			Net = new NetManager(listener) { ChannelsCount = 2 };
			Net.Start();
			PlayerEntity entity = new PlayerEntity();
			entity.playerName.CurrentValue = name;
			ProfilePacket profile = new ProfilePacket();
			profile.WriteProfile(entity);
			NetDataWriter writer = new NetDataWriter();
			writer.Put(version);
			writer.Put(password);
			writer.Put(false);
			writer.PutBytesWithLength(profile.Data);
			server = Net.Connect("127.0.0.1", port, writer);
		}

		public void Send(INetMessage message)
		{
			NetDataWriter writer = new NetDataWriter();
			writer.Put((byte)message.MessageType);
			message.Serialize(writer);
			server.Send(writer, 0, DeliveryMethod.ReliableOrdered);
		}
	}
}
