/*
 * A persistent singleton component that holds the game's shared state: setting objects, four
 * player slots, content folders, the highway catalog, an icon sprite cache and the background file
 * lists. Awake claims the singleton, creates the players and registers all settings before loading
 * settings.ini. Start then sets the folder paths, applies frame rate, poll rate, cursor and MSAA,
 * scans the content folders and sends two analytics events. The content loaders fill the private
 * thumbnail source lists that GenerateThumbnails reads, so they must run first, as
 * RefreshContentFolders orders them. Saving runs the settings commit on a worker thread while a
 * coroutine polls it and toggles an on-screen label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using StrikeCore;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using UnityEngine.Video;

public class GlobalVariables : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run; any later copy destroys its own object, so every reader
	/// shares this one object.
	/// </summary>
	public static GlobalVariables Instance;

	/// <summary>
	/// Static so the worker thread and the coroutine see the same flag. SaveRoutine sets it,
	/// CommitSettings clears it on the worker thread, and SaveRoutine clears it again after the
	/// thread ends.
	/// </summary>
	public static bool IsSaving;

	public object CustomData;

	public SongEntry CurrentSong;

	public ChartSettings Profile;

	public List<PlayerSlot> Players;

	public PlayerSlot PrimaryPlayer;

	public GameMode Mode;

	public int ChartIndex;

	public int PlaylistIndex;

	public string GameVersion;

	/// <summary>
	/// Hex SHA-1 of the version text, computed once in Awake by ComputeVersionHash.
	/// </summary>
	public string VersionHash;

	public bool ShowVideoBackgrounds = false;

	public bool ShowSongVideos = false;

	public bool ShowImageBackgrounds = false;

	public bool PlaylistActive = false;

	public bool SongInfoVisible = false;

	public bool ShowFps;

	public bool HighContrast = false;

	public bool ShowDiscordStatus = false;

	public bool ShowAudioStatus = false;

	/// <summary>
	/// Stays at its previous value, or null, when the image background folder can't be ensured;
	/// LoadImageBackgrounds treats null like an empty list.
	/// </summary>
	public string[] ImageBackgroundFiles;

	public string[] VideoBackgroundFiles;

	public string[] LanguageNames;

	[HideInInspector]
	public string SettingsFilePath;

	public string[] VideoHighwayFiles;

	public string[] IconFiles;

	public string[] SongFiles;

	public ControlMode InputMode;

	public bool IsStarted;

	private Text savingText;

	public string ExportFolder;

	public List<string> ExtraSearchPaths = new List<string>();

	/// <summary>
	/// Keyed by lower-case file name without extension. The first sprite added under a key is kept,
	/// so load order decides precedence.
	/// </summary>
	public Dictionary<string, Sprite> SpriteCache;

	public List<HighwayData> Highways;

	/// <summary>
	/// Image paths (backgrounds and custom image highways) that GenerateThumbnails checks for
	/// existing thumbnails; filled by LoadImageBackgrounds and LoadHighwayCatalog.
	/// </summary>
	private List<string> thumbnailSources = new List<string>();

	private List<string> videoHighwayThumbnailSources = new List<string>();

	/// <summary>
	/// Rebuilt from scratch by BuildSearchPaths. Its entries are lower-cased on case-insensitive
	/// file systems so Contains comparisons match regardless of spelling.
	/// </summary>
	public List<string> SearchPaths = new List<string>();

	public string ScreenshotsFolder;

	public string CustomFolder;

	public float DefaultFontSize = 22f;

	public bool SkipSongScan = false;

	public bool IsFirstLaunch = false;

	public Sprite[] StarSprites;

	public Sprite[] NoteSprites;

	public Sprite[] FlameSprites;

	public Sprite[] MenuSprites;

	/// <summary>
	/// Pipe-separated filter passed to BitOps.GetFiles. It is assigned in Start before
	/// RefreshContentFolders, which depends on it through LoadVideoBackgrounds.
	/// </summary>
	public string VideoExtensions;

	public AnalyticsService Analytics;

	public ColorManager Colors;

	public bool ReduceMotion;

	public string SongsFolder;

	/// <summary>
	/// Starts at the enum's zero value, so the first Update that sees a different mode runs the
	/// sync path and raises FullscreenChanged.
	/// </summary>
	private FullScreenMode lastFullScreenMode;

	/// <summary>
	/// Raised from Update, one handler at a time, whenever the screen's fullscreen mode differs
	/// from the last one seen.
	/// </summary>
	public Action FullscreenChanged;

	public GameSetting GemSize;

	public GameSetting SongSpeed;

	public GameSetting AudioOffset;

	public GameSetting VideoOffset;

	public GameSetting Framerate;

	public GameSetting HighwayPlacement;

	public GameSetting SortFilter;

	public GameSetting AudioDevice;

	public GameSetting LatencyMode;

	public GameSetting AudioBackend;

	/// <summary>
	/// Fourteen slots indexed by instrument number; several slots hold the same object (see
	/// RegisterSettings), so they share one volume.
	/// </summary>
	public GameSetting[] InstrumentVolumes;

	public GameSetting SoundsVolume;

	public GameSetting FreestyleDrumsVolume;

	public GameSetting MenuVolume;

	public GameSetting PreviewVolume;

	public GameSetting MasterVolume;

	public GameSetting MuteVolume;

	public GameSetting WhammySfx;

	public GameSetting PollRate;

	public GameSetting BackgroundImage;

	public GameSetting SongBackgrounds;

	public GameSetting BackgroundVideo;

	public GameSetting SongExport;

	public GameSetting NoFail;

	public GameSetting Particles;

	public GameSetting Flames;

	public GameSetting VSync;

	public GameSetting Msaa;

	public GameSetting GraphicsApi;

	public GameSetting PracticeSp;

	public GameSetting MeasureCountdown;

	public GameSetting AutoScreenshot;

	public GameSetting DefaultSearchBySort;

	public GameSetting DrumPadScrolling;

	public GameSetting FullPlaylist;

	public GameSetting PauseOnFocusLost;

	public GameSetting HighwayShake;

	public GameSetting MuteOnMiss;

	public GameSetting FullscreenMode;

	public GameSetting DebugFps;

	public GameSetting ShowHitWindow;

	public GameSetting HighwaySp;

	public GameSetting HighwayLightning;

	public GameSetting NoteSpColors;

	public GameSetting SongVideos;

	public GameSetting SongDisplay;

	public GameSetting SongHighway;

	public GameSetting MenuBackground;

	public GameSetting NoteAnimation;

	public GameSetting StarAnimation;

	public GameSetting ShowBotScore;

	public GameSetting Language;

	public GameSetting AllowDuplicateSongs;

	public GameSetting EnableCursor;

	public GameSetting EnableLyrics;

	public GameSetting EnableLyricsBackground;

	public GameSetting PracticeDelay;

	public GameSetting DoubleStrumPrevention;

	public GameSetting SustainDropLeniency;

	/// <summary>
	/// Defaults to a one-element array holding null, which BuildSearchPaths skips, so a fresh
	/// install searches only the Songs folder.
	/// </summary>
	public StringArrayGameSetting SongDirectories;

	public StringArrayGameSetting ServerAddresses;

	[NonSerialized]
	public string[] CachedNames;

	[NonSerialized]
	public Vector3Setting HudPosition;

	public StringGameSetting CustomSongExport;

	public StringGameSetting CacheFile;

	public GameSetting ShowRemoteNames;

	public GameSetting OnlineHighwayPlacement;

	public GameSetting OnlyShowLocalPlayers;

	public GameSetting ForceRemoteRighty;

	[NonSerialized]
	public bool Initialized = false;

	/// <summary>
	/// Adds a sprite for each png, jpg or jpeg under the folder, recursing into subfolders. Files
	/// that fail to decode are skipped, and so are names already cached. For example, with Foo.PNG
	/// and foo.jpg both present, whichever GetFiles returns first becomes "foo".
	/// </summary>
	private void LoadIconsFromFolder(string folder)
	{
		// When BitOps.EnsureDirectory reports failure, nothing is loaded from this folder.
		if (!BitOps.EnsureDirectory(folder))
		{
			return;
		}
		string[] array = BitOps.GetFiles(folder, ".png|.jpg|.jpeg", SearchOption.AllDirectories);
		foreach (string text in array)
		{
			Texture2D texture = LoadTexture(text);
			if (!(texture == null))
			{
				Sprite sprite = CreateSprite(texture);
				if (!(sprite == null))
				{
					string iconName = Path.GetFileNameWithoutExtension(text).ToLowerInvariant();
					if (!SpriteCache.ContainsKey(iconName))
					{
						SpriteCache.Add(iconName, sprite);
					}
				}
			}
		}
	}

	/// <summary>
	/// Expands the custom export template: %a artist, %s name plus the speed percent in parentheses
	/// when speed isn't the preset, %n newline, %y year, %g genre, %p playlist, %b album, %c
	/// charter, %l length; tags are then stripped. Replacements run in sequence, so a placeholder
	/// inside an earlier inserted value is also expanded. With the default "%s%n%a%n%c" the result
	/// is name, artist and charter on three lines.
	/// </summary>
	private string FormatSongExport()
	{
		return StringUtils.StripTags(CustomSongExport.CurrentValue.Replace("%a", CurrentSong.Artist.Value).Replace("%s", CurrentSong.Name.Value + (SongSpeed.IsPresetValue ? "" : (" (" + SongSpeed.GetPercentString + ")"))).Replace("%n", Environment.NewLine)
			.Replace("%y", CurrentSong.Year.Value)
			.Replace("%g", CurrentSong.Genre.Value)
			.Replace("%p", CurrentSong.Playlist.Value)
			.Replace("%b", CurrentSong.Album.Value)
			.Replace("%c", CurrentSong.Charter.Value)
			.Replace("%l", CurrentSong.songLength.ToString()), false);
	}

	/// <summary>
	/// Runs either on SaveRoutine's worker thread or directly on first launch from
	/// RegisterSettings; in both cases IsSaving ends false.
	/// </summary>
	private void CommitSettings()
	{
		StrikeCore.Settings.Commit(false);
		IsSaving = false;
	}

	/// <summary>
	/// Null input gives null. Clamp stops edge pixels from wrapping around. The sprite covers the
	/// whole texture with a bottom-left pivot, 100 pixels per unit and a full-rect mesh.
	/// </summary>
	public static Sprite CreateSprite(Texture2D texture)
	{
		if (texture == null)
		{
			return null;
		}
		texture.wrapMode = TextureWrapMode.Clamp;
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f), 100f, 0u, SpriteMeshType.FullRect);
	}

	/// <summary>
	/// Coroutine that shows the label, starts the commit on a worker thread, and then yields every
	/// frame until the thread finishes, so the main thread never blocks on file I/O.
	/// </summary>
	private IEnumerator SaveRoutine()
	{
		IsSaving = true;
		// The label is looked up by name on every save because the scene may have changed since
		// the last one; when it is missing, the label steps are skipped.
		GameObject savingObject = GameObject.Find("SavingText");
		if (savingObject == null)
		{
			savingText = null;
		}
		else
		{
			savingText = savingObject.GetComponent<Text>();
		}
		if (savingText != null)
		{
			savingText.enabled = true;
		}
		// A background thread doesn't keep the process alive, so quitting mid-save isn't held up
		// by it.
		Thread saveThread = new Thread(CommitSettings)
		{
			IsBackground = true
		};
		saveThread.Start();
		// Waits about one 60 Hz frame before polling, then checks IsAlive once per frame.
		yield return new WaitForSeconds(0.016f);
		while (saveThread.IsAlive)
		{
			yield return null;
		}
		IsSaving = false;
		if (savingText != null)
		{
			savingText.enabled = false;
		}
	}

	/// <summary>
	/// The Songs folder is always the first entry. Each configured directory gets both slash kinds
	/// turned into the platform separator, is skipped if it holds an invalid path char, is made
	/// absolute, loses one trailing separator, is lower-cased on case-insensitive systems and is
	/// added once. Example on Windows: "C:/Music/Songs/" becomes "c:\music\songs". SongsFolder must
	/// already be set.
	/// </summary>
	public void BuildSearchPaths()
	{
		SearchPaths.Clear();
		bool caseSensitive = BitOps.IsCaseSensitiveFileSystem();
		SearchPaths.Add(caseSensitive ? SongsFolder : SongsFolder.ToLowerInvariant());
		string[] currentValue = SongDirectories.CurrentValue;
		foreach (string text in currentValue)
		{
			if (text != null)
			{
				string text2 = text.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
				bool hasInvalidChar = false;
				char[] invalidPathChars = Path.GetInvalidPathChars();
				foreach (char invalidChar in invalidPathChars)
				{
					if (text2.Contains(invalidChar))
					{
						hasInvalidChar = true;
					}
				}
				if (hasInvalidChar)
				{
					Debug.Log("Bad char detected, Skipped " + text2);
				}
				else if (text2.Length > 0)
				{
					text2 = Path.GetFullPath(text2);
					if (text2[text2.Length - 1] == Path.DirectorySeparatorChar)
					{
						text2 = text2.Remove(text2.Length - 1, 1);
					}
					string searchPath = ((!caseSensitive) ? text2.ToLowerInvariant() : text2);
					if (!SearchPaths.Contains(searchPath))
					{
						SearchPaths.Add(searchPath);
					}
				}
			}
		}
	}

	/// <summary>
	/// Lives in the parent of the data folder, i.e. beside the executable's folder, not in
	/// persistent data.
	/// </summary>
	public static string GetSettingsFilePath()
	{
		return Path.Combine(Directory.GetParent(Application.dataPath).FullName, "settings.ini");
	}

	/// <summary>
	/// Order matters: Profile, the version hash, players and the localization manager must exist
	/// before RegisterSettings, which reads the language table.
	/// </summary>
	private void Awake()
	{
		Debug.Log(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
		// Only the first instance survives; later copies remove their whole object and skip all setup.
		if (Instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		Instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		Analytics = new AnalyticsService();
		Profile = new ChartSettings();
		// Requires a "version" text resource; its text also feeds the version hash and the
		// settings' GameVersion.
		GameVersion = Resources.Load<TextAsset>("version").text;
		VersionHash = ComputeVersionHash(GameVersion);
		// -1 is Unity's never-sleep value, keeping the display awake during play.
		Screen.sleepTimeout = -1;
		Players = new List<PlayerSlot>
		{
			new PlayerSlot(),
			new PlayerSlot(),
			new PlayerSlot(),
			new PlayerSlot()
		};
		base.gameObject.AddComponent<DiscordController>().Initialize();
		LocalizationManager.Instance = new LocalizationManager();
		RegisterSettings();
	}

	/// <summary>
	/// Null data or an image SLImage rejects yields null. Otherwise a texture of the image's size
	/// in 8-bit sRGB RGBA is created, pixels are copied straight into its raw buffer, and Apply
	/// uploads them. The SLImage is disposed on return.
	/// </summary>
	public static Texture2D DecodeTexture(byte[] data, bool mipChain = false)
	{
		if (data == null)
		{
			return null;
		}
		using SLImage image = new SLImage(data);
		if (!image.IsValid())
		{
			return null;
		}
		TextureCreationFlags textureCreationFlags = (mipChain ? TextureCreationFlags.MipChain : TextureCreationFlags.None);
		Texture2D texture2D = new Texture2D(image.GetWidth(), image.GetHeight(), GraphicsFormat.R8G8B8A8_SRGB, textureCreationFlags);
		NativeArray<Color32> pixels = texture2D.GetRawTextureData<Color32>();
		image.CopyPixelsTo(pixels);
		texture2D.Apply();
		return texture2D;
	}

	/// <summary>
	/// When the folder can't be ensured, the previous file list is kept. An empty or null list
	/// resets the BackgroundVideo setting so it can't point at a missing file.
	/// </summary>
	public void LoadVideoBackgrounds()
	{
		string text = Path.Combine(CustomFolder, "Video Backgrounds");
		if (BitOps.EnsureDirectory(text))
		{
			VideoBackgroundFiles = BitOps.GetFiles(text, VideoExtensions, SearchOption.AllDirectories);
		}
		if (VideoBackgroundFiles == null || VideoBackgroundFiles.Length == 0)
		{
			BackgroundVideo.Reset();
		}
	}

	/// <summary>
	/// Example: PlaylistIndex 2 with a 3-song playlist gives 3 &lt; 3, false, so the last song has
	/// no successor.
	/// </summary>
	public bool HasNextSong
	{
		get
		{
			if (!PlaylistActive)
			{
				return false;
			}
			return PlaylistIndex + 1 < SongLibrary.Playlist.Count;
		}
	}

	public static string GetQuitFilePath()
	{
		return Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Quit");
	}

	/// <summary>
	/// Same pattern as the video loader, but for png/jpg/jpeg; an empty result resets
	/// BackgroundImage.
	/// </summary>
	public void LoadImageBackgrounds()
	{
		string text = Path.Combine(CustomFolder, "Image Backgrounds");
		if (BitOps.EnsureDirectory(text))
		{
			ImageBackgroundFiles = BitOps.GetFiles(text, ".png|.jpg|.jpeg", SearchOption.AllDirectories);
		}
		// Only sources not listed yet are added, so repeated refreshes do not grow the list.
		thumbnailSources.AddRange((ImageBackgroundFiles ?? new string[0]).Except(thumbnailSources).ToArray());
		if (ImageBackgroundFiles == null || ImageBackgroundFiles.Length == 0)
		{
			BackgroundImage.Reset();
		}
	}

	/// <summary>
	/// Image thumbnails are made synchronously here. Video sources (custom video highways and video
	/// backgrounds) are gathered and handed to a coroutine together with the built-in highway
	/// clips. With force, every source is redone; otherwise only sources whose thumbnail file is
	/// missing.
	/// </summary>
	public void GenerateThumbnails(bool force = false)
	{
		ThumbnailCache.Instance.Prepare();
		string thumbnailFolder = BitOps.GetThumbnailFolder();
		if (!Directory.Exists(thumbnailFolder))
		{
			Directory.CreateDirectory(thumbnailFolder);
		}
		// thumbnailSources must already be filled by LoadImageBackgrounds and LoadHighwayCatalog,
		// so this method runs after them.
		foreach (string sourcePath in thumbnailSources)
		{
			string text = ThumbnailCache.GetThumbnailPath(sourcePath);
			if (force || !File.Exists(text))
			{
				ThumbnailCache.Instance.CreateImageThumbnail(sourcePath);
			}
		}
		List<string> list = new List<string>();
		foreach (string sourcePath2 in videoHighwayThumbnailSources)
		{
			string text2 = ThumbnailCache.GetThumbnailPath(sourcePath2);
			if (force || !File.Exists(text2))
			{
				list.Add(sourcePath2);
			}
		}
		string[] array = VideoBackgroundFiles;
		foreach (string sourcePath3 in array)
		{
			string text3 = ThumbnailCache.GetThumbnailPath(sourcePath3);
			if (force || !File.Exists(text3))
			{
				list.Add(sourcePath3);
			}
		}
		VideoClip[] clips = Resources.LoadAll<VideoClip>("Highways/");
		StartCoroutine(ThumbnailCache.Instance.CreateVideoThumbnails(list.ToArray(), clips));
	}

	/// <summary>
	/// "Random" maps to -1. An unknown name falls back to index 0, the first built-in highway, and
	/// duplicate names resolve to the first match. Indices follow LoadHighwayCatalog's add order.
	/// </summary>
	public int GetHighwayIndex(string highwayName)
	{
		if (highwayName == "Random")
		{
			return -1;
		}
		for (int i = 0; i < Highways.Count; i++)
		{
			if (Highways[i].name == highwayName)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Characters outside ASCII are encoded as '?' before hashing, so such text hashes as if it
	/// held question marks.
	/// </summary>
	private static string ComputeVersionHash(string data)
	{
		SHA1 sha1 = SHA1.Create();
		byte[] bytes = Encoding.ASCII.GetBytes(data);
		byte[] hash = sha1.ComputeHash(bytes);
		return HashHelper.ToHexString(hash);
	}

	/// <summary>
	/// Registers two config files and eleven sections, then builds every setting object. Only after
	/// that does it initialize and load stored values, rebuild search paths and mark the object
	/// initialized.
	/// </summary>
	private void RegisterSettings()
	{
		LanguageNames = LocalizationManager.Instance.Table.Languages.Keys.ToArray();
		SettingsFilePath = GetSettingsFilePath();
		string text = Path.Combine(Application.persistentDataPath, "GameColors.ini");
		StrikeCore.Settings.RegisterConfigFileName("gamecolors", text);
		string settingsFile = StrikeCore.Settings.RegisterConfigFileName("settings", GetSettingsFilePath());
		SectionKey sectionKey = StrikeCore.Settings.RegisterSection(settingsFile, "offsets");
		SectionKey sectionKey2 = StrikeCore.Settings.RegisterSection(settingsFile, "video");
		SectionKey sectionKey3 = StrikeCore.Settings.RegisterSection(settingsFile, "streamer");
		SectionKey sectionKey4 = StrikeCore.Settings.RegisterSection(settingsFile, "volume");
		SectionKey sectionKey5 = StrikeCore.Settings.RegisterSection(settingsFile, "audio");
		SectionKey sectionKey6 = StrikeCore.Settings.RegisterSection(settingsFile, "custom");
		SectionKey sectionKey7 = StrikeCore.Settings.RegisterSection(settingsFile, "game");
		SectionKey sectionKey8 = StrikeCore.Settings.RegisterSection(settingsFile, "online");
		SectionKey sectionKey9 = StrikeCore.Settings.RegisterSection(settingsFile, "directories");
		SectionKey sectionKey10 = StrikeCore.Settings.RegisterSection(settingsFile, "servers");
		SectionKey sectionKey11 = StrikeCore.Settings.RegisterSection(settingsFile, "teststuff");
		// Checked before anything is loaded or written, so a first launch can be told apart and
		// have its defaults written out below.
		bool settingsFileExisted = File.Exists(SettingsFilePath);
		AudioOffset = new GameSetting(sectionKey, "audio", 0, -2000, 2000, 1);
		VideoOffset = new GameSetting(sectionKey, "video", 0, -2000, 2000, 1);
		VSync = new GameSetting(sectionKey2, "vsync", Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer);
		// ApplyFrameRate treats any value above 2000 as no cap.
		Framerate = new GameSetting(sectionKey2, "framerate", Screen.currentResolution.refreshRate * 2, 60, 2010, 10);
		Msaa = new GameSetting(sectionKey2, "msaa", 2, 0, 8, 2);
		Particles = new GameSetting(sectionKey2, "particles", true);
		Flames = new GameSetting(sectionKey2, "flames", true);
		NoteAnimation = new GameSetting(sectionKey2, "note_animation", 20, 1, 60, 1);
		StarAnimation = new GameSetting(sectionKey2, "star_animation", 20, 1, 60, 1);
		DebugFps = new GameSetting(sectionKey2, "debug_fps", false);
		// On Windows the default and upper limit are 2 (exclusive fullscreen); elsewhere they are
		// 1. These match the 0/1/2 values that Update and GetStartupScreenMode use.
		FullscreenMode = new GameSetting(sectionKey2, "fullscreen", (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) ? 2 : 1, 0, (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) ? 2 : 1, 1);
		HighwaySp = new GameSetting(sectionKey2, "highway_sp", true);
		HighwayLightning = new GameSetting(sectionKey2, "highway_lightning", true);
		NoteSpColors = new GameSetting(sectionKey2, "note_sp_colors", true);
		SongDisplay = new GameSetting(sectionKey2, "song_display", true);
		// The range is set by how many API bits are set in the available-API mask: for example,
		// three bits give choices 0 to 2.
		GraphicsApi = new GameSetting(sectionKey2, "graphicsapi", 0, 0, BitOps.PopCount((ushort)BitOps.GetAvailableGraphicsApis()) - 1, 1);
		HighwayPlacement = new GameSetting(sectionKey3, "highway_placement", 0, -5, 5, 1);
		SongExport = new GameSetting(sectionKey3, "song_export", false);
		HudPosition = new Vector3Setting(sectionKey3, "hud_position", new Vector3(0.08f, -1.38f, 0f));
		CustomSongExport = new StringGameSetting(sectionKey3, "custom_song_export", "%s%n%a%n%c");
		MenuBackground = new GameSetting(sectionKey2, "menu_background", 1, 0, 14, 1);
		InstrumentVolumes = new GameSetting[14]
		{
			new GameSetting(sectionKey4, "guitar", 100, 0, 100, 5),
			new GameSetting(sectionKey4, "bass", 100, 0, 100, 5),
			new GameSetting(sectionKey4, "rhythm", 100, 0, 100, 5),
			new GameSetting(sectionKey4, "vocals", 100, 0, 100, 5),
			null,
			null,
			new GameSetting(sectionKey4, "drums", 100, 0, 100, 5),
			null,
			null,
			null,
			null,
			new GameSetting(sectionKey4, "keys", 100, 0, 100, 5),
			new GameSetting(sectionKey4, "song", 100, 0, 100, 5),
			new GameSetting(sectionKey4, "crowd", 100, 0, 100, 5)
		};
		// Slots 4 and 5 reuse the vocals setting object, so a change to any of the three applies
		// to all of them.
		InstrumentVolumes[4] = (InstrumentVolumes[5] = InstrumentVolumes[3]);
		// Slots 7 to 10 all reuse the drums setting object at slot 6.
		InstrumentVolumes[7] = (InstrumentVolumes[8] = (InstrumentVolumes[9] = (InstrumentVolumes[10] = InstrumentVolumes[6])));
		SoundsVolume = new GameSetting(sectionKey4, "sounds", 100, 0, 100, 5);
		FreestyleDrumsVolume = new GameSetting(sectionKey4, "freestyle_drums", 100, 0, 100, 5);
		MenuVolume = new GameSetting(sectionKey4, "menu_volume", 50, 0, 100, 5);
		PreviewVolume = new GameSetting(sectionKey4, "preview_volume", 50, 0, 100, 5);
		MasterVolume = new GameSetting(sectionKey4, "master_volume", 50, 0, 100, 5);
		MuteVolume = new GameSetting(sectionKey4, "mute_volume", 50, 0, 100, 5);
		AudioDevice = new GameSetting(sectionKey4, "device", -1, -1, 100, 0);
		AudioBackend = new GameSetting(sectionKey4, "backend", 0, 0, 1, 1);
		LatencyMode = new GameSetting(sectionKey4, "latency_mode", 1, 0, 2, 1);
		WhammySfx = new GameSetting(sectionKey5, "whammy_sfx", true);
		BackgroundImage = new GameSetting(sectionKey6, "background_image", -2, -2, int.MaxValue, 1);
		BackgroundVideo = new GameSetting(sectionKey6, "background_video", -2, -2, int.MaxValue, 1);
		SongBackgrounds = new GameSetting(sectionKey6, "song_backgrounds", false);
		SongVideos = new GameSetting(sectionKey6, "song_videos", false);
		SongHighway = new GameSetting(sectionKey6, "song_highway", false);
		PollRate = new GameSetting(sectionKey7, "poll_rate", Screen.currentResolution.refreshRate * 4, 60, 1000, 5);
		DoubleStrumPrevention = new GameSetting(sectionKey7, "doublestrumprevention", 5, 0, 100, 1);
		NoFail = new GameSetting(sectionKey7, "no_fail", true);
		PauseOnFocusLost = new GameSetting(sectionKey7, "pause_on_focus_lost", true);
		HighwayShake = new GameSetting(sectionKey7, "highway_shake", true);
		// The upper limit follows the number of sort names, so every stored value indexes
		// SongLibrary.SortNames.
		SortFilter = new GameSetting(sectionKey7, "sort_filter", 0, 0, SongLibrary.SortNames.Length - 1, 1);
		GemSize = new GameSetting(sectionKey7, "gem_size", 100, -300, 300, 5);
		FullPlaylist = new GameSetting(sectionKey7, "full_playlist", false);
		AllowDuplicateSongs = new GameSetting(sectionKey7, "allow_duplicate_songs", false);
		DrumPadScrolling = new GameSetting(sectionKey7, "drum_pad_scrolling", true);
		MuteOnMiss = new GameSetting(sectionKey7, "mute_on_miss", true);
		ShowHitWindow = new GameSetting(sectionKey7, "show_hit_window", false);
		ShowBotScore = new GameSetting(sectionKey7, "show_bot_score", true);
		EnableLyrics = new GameSetting(sectionKey7, "enable_lyrics", true);
		EnableLyricsBackground = new GameSetting(sectionKey7, "enable_lyrics_bg", true);
		EnableCursor = new GameSetting(sectionKey7, "enable_cursor", true);
		// Bound to the number of loaded languages so Language.CurrentValue always indexes
		// LanguageNames, as Start and ApplyLanguage rely on.
		Language = new GameSetting(sectionKey7, "language", 0, 0, LanguageNames.Length - 1, 1);
		SongSpeed = new GameSetting(StrikeCore.Settings.NoSection, "song_speed", 100, 10, 5000, 5);
		CacheFile = new StringGameSetting(sectionKey7, "cache_file", "songcache.bin");
		PracticeSp = new GameSetting(sectionKey7, "practice_sp", true);
		PracticeDelay = new GameSetting(sectionKey7, "practice_delay", 2000, 500, 5000, 100);
		MeasureCountdown = new GameSetting(sectionKey7, "measure_countdown", true);
		AutoScreenshot = new GameSetting(sectionKey7, "auto_screenshot", false);
		DefaultSearchBySort = new GameSetting(sectionKey7, "default_search_by_current_sort", false);
		SustainDropLeniency = new GameSetting(sectionKey11, "sustaindropleniency", 5, 0, 100, 1);
		ShowRemoteNames = new GameSetting(sectionKey8, "showremotenames", true);
		OnlineHighwayPlacement = new GameSetting(sectionKey8, "highwayplacement", true);
		OnlyShowLocalPlayers = new GameSetting(sectionKey8, "only_show_local_players", false);
		ForceRemoteRighty = new GameSetting(sectionKey8, "force_remote_righty", false);
		SongsFolder = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Songs");
		BitOps.EnsureDirectory(SongsFolder);
		// The Songs folder must be set and exist before search paths are built below.
		SongDirectories = new StringArrayGameSetting(sectionKey9, "path", new string[1]);
		ServerAddresses = new StringArrayGameSetting(sectionKey10, "server", new string[1]);
		// All settings are constructed before init and load; BuildSearchPaths then reads the
		// loaded SongDirectories.
		StrikeCore.Settings.InitSettings();
		StrikeCore.Settings.Load("settings");
		BuildSearchPaths();
		Initialized = true;
		StrikeCore.Settings.GameVersion = GameVersion;
		// Without a settings file, the defaults are written once, synchronously, on the main
		// thread.
		if (!settingsFileExisted)
		{
			CommitSettings();
		}
		// Applies the stored fullscreen mode at the current window size.
		Screen.SetResolution(Screen.width, Screen.height, GetStartupScreenMode());
		PlayerPrefs.SetInt("triedGraphicsSwitch", 0);
	}

	/// <summary>
	/// Keeps the FullscreenMode setting in step with mode changes made outside the settings menu,
	/// such as a platform shortcut.
	/// </summary>
	private void Update()
	{
		if (Screen.fullScreenMode != lastFullScreenMode)
		{
			lastFullScreenMode = Screen.fullScreenMode;
			// FullScreenWindow maps to 1 and ExclusiveFullScreen to 2; any other mode, including
			// maximized window, maps to 0.
			int modeValue = 0;
			if (lastFullScreenMode == FullScreenMode.FullScreenWindow)
			{
				modeValue = 1;
			}
			else if (lastFullScreenMode == FullScreenMode.ExclusiveFullScreen)
			{
				modeValue = 2;
			}
			if (FullscreenMode.CurrentValue != modeValue)
			{
				FullscreenMode.CurrentValue = modeValue;
			}
			// Each handler is invoked separately through the invocation list.
			if (FullscreenChanged != null)
			{
				Delegate[] invocationList = FullscreenChanged.GetInvocationList();
				foreach (Delegate handler in invocationList)
				{
					handler.DynamicInvoke();
				}
			}
		}
	}

	/// <summary>
	/// Runs after every Awake, so settings are loaded by the time they are applied here.
	/// </summary>
	private void Start()
	{
		Debug.Log(Directory.GetParent(Application.dataPath).FullName);
		VideoExtensions = ".mp4|.avi|.webm|.vp8|.ogv|.mpeg";
		CustomFolder = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Custom");
		ScreenshotsFolder = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Screenshots");
		BitOps.EnsureDirectory(ScreenshotsFolder);
		// At startup the target comes from the monitor refresh rate, not the Framerate setting.
		ApplyFrameRate(true);
		// The joystick refresh rate in the input library is taken from the PollRate setting.
		Rewired.ReInput.configuration.joystickRefreshRate = PollRate.CurrentValue;
		Cursor.visible = (bool)EnableCursor;
		QualitySettings.antiAliasing = Msaa.CurrentValue;
		RefreshContentFolders();
		ApplyLanguage();
		Analytics.Initialize();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("game_version", GameVersion);
		dictionary.Add("uid", SystemInfo.deviceUniqueIdentifier);
		dictionary.Add("os_name", SystemInfo.operatingSystem);
		dictionary.Add("os_family", SystemInfo.operatingSystemFamily);
		dictionary.Add("vsync_enabled", VSync.GetBoolValue);
		dictionary.Add("language", LanguageNames[Language.CurrentValue]);
		dictionary.Add("nofail_enabled", NoFail.GetBoolValue);
		dictionary.Add("highway_shake_enabled", HighwayShake.GetBoolValue);
		dictionary.Add("lowlatency_enabled", LatencyMode.GetBoolValue);
		dictionary.Add("target_framerate", Framerate.CurrentValue);
		AnalyticsEvent.Custom("client_info", dictionary);
		dictionary = new Dictionary<string, object>();
		dictionary.Add("cpu_count", SystemInfo.processorCount);
		dictionary.Add("cpu_name", SystemInfo.processorType);
		dictionary.Add("system_ram", SystemInfo.systemMemorySize);
		dictionary.Add("graphics_name", SystemInfo.graphicsDeviceName);
		dictionary.Add("graphics_devid", SystemInfo.graphicsDeviceID);
		dictionary.Add("graphics_venid", SystemInfo.graphicsDeviceVendorID);
		dictionary.Add("graphics_api", SystemInfo.graphicsDeviceType);
		dictionary.Add("graphics_api_version", SystemInfo.graphicsDeviceVersion);
		dictionary.Add("graphics_vendor", SystemInfo.graphicsDeviceVendor);
		dictionary.Add("graphics_ram", SystemInfo.graphicsMemorySize);
		AnalyticsEvent.Custom("hardware_info", dictionary);
		// When the scan object is missing, a warning is logged and startup continues without
		// scanning.
		if (!SkipSongScan)
		{
			GameObject gameObject = GameObject.Find("SongScan");
			if (gameObject != null)
			{
				gameObject.GetComponent<SongScan>().StartScan(false);
			}
			else
			{
				Debug.LogWarning("Failed to find \"SongScan\" game object. Startup song scanning has been disabled.");
			}
		}
		IsStarted = true;
	}

	/// <summary>
	/// Rebuilds the list in a fixed order: built-in image highways, built-in video highways, custom
	/// video highways, then custom image highways. Indices stored elsewhere depend on this order.
	/// </summary>
	public void LoadHighwayCatalog()
	{
		Highways = new List<HighwayData>();
		string path = Path.Combine(CustomFolder, "Highways");
		string path2 = Path.Combine(CustomFolder, "Video Highways");
		TextAsset textAsset = Resources.Load<TextAsset>("Highways/highways");
		InternalHighwayJsonData internalHighwayJsonData = JsonUtility.FromJson<InternalHighwayJsonData>(textAsset.text);
		// Each entry's name is its file name without extension, and its resource path sits under
		// "Highways/".
		foreach (string highway in internalHighwayJsonData.highways)
		{
			string text = Path.GetFileNameWithoutExtension(highway);
			Highways.Add(new HighwayData
			{
				isResource = true,
				path = "Highways/" + text,
				name = text
			});
		}
		// The video list resource is optional; if it is missing, no built-in video highways are
		// added.
		textAsset = Resources.Load<TextAsset>("Highways/videoHighways");
		if (textAsset != null)
		{
			internalHighwayJsonData = JsonUtility.FromJson<InternalHighwayJsonData>(textAsset.text);
			foreach (string text2 in internalHighwayJsonData.highways)
			{
				HighwayData highwayData = new HighwayData();
				highwayData.isResource = true;
				highwayData.path = "Highways/" + text2;
				highwayData.name = text2;
				highwayData.isVideoHighway = true;
				// Each built-in video highway needs a "config" text resource; its text is
				// registered as an internal config under "highway_" plus the name and loaded at
				// once.
				TextAsset textAsset2 = Resources.Load<TextAsset>(highwayData.path + "/config");
				string configFile = StrikeCore.Settings.RegisterInternalConfigFileName("highway_" + highwayData.name, textAsset2.text);
				VideoHighwaySettings videoHighwaySettings = new VideoHighwaySettings();
				videoHighwaySettings.InitHighwaySettings(configFile);
				highwayData.videoHighwaySettings = videoHighwaySettings;
				StrikeCore.Settings.Load(configFile);
				Highways.Add(highwayData);
			}
		}
		if (BitOps.EnsureDirectory(path2))
		{
			// Every subfolder at any depth counts as a highway if it holds highway.webm. Its
			// config.ini is registered and loaded, and the webm is queued for a thumbnail.
			string[] array = Directory.GetDirectories(path2, "*", SearchOption.AllDirectories);
			foreach (string text3 in array)
			{
				string text4 = Path.Combine(text3, "highway.webm");
				if (!File.Exists(text4))
				{
					continue;
				}
				videoHighwayThumbnailSources.Add(text4);
				HighwayData highwayData2 = new HighwayData();
				highwayData2.isResource = false;
				highwayData2.path = text3;
				highwayData2.isVideoHighway = true;
				// The name is the folder name minus any final dot part, so a folder "My.Highway"
				// is named "My".
				highwayData2.name = Path.GetFileNameWithoutExtension(text3);
				string configFile2 = StrikeCore.Settings.RegisterConfigFileName("highway_" + highwayData2.name, Path.Combine(text3, "config.ini"));
				VideoHighwaySettings videoHighwaySettings2 = new VideoHighwaySettings();
				videoHighwaySettings2.InitHighwaySettings(configFile2);
				highwayData2.videoHighwaySettings = videoHighwaySettings2;
				StrikeCore.Settings.Load(configFile2);
				Highways.Add(highwayData2);
			}
		}
		// Custom image highways are also added to thumbnailSources so GenerateThumbnails can cache
		// their previews.
		if (BitOps.EnsureDirectory(path))
		{
			string[] array3 = BitOps.GetFiles(path, ".png|.jpg|.jpeg", SearchOption.AllDirectories);
			thumbnailSources.AddRange(array3);
			foreach (string text5 in array3)
			{
				string text6 = Path.GetFileNameWithoutExtension(text5);
				Highways.Add(new HighwayData
				{
					isResource = false,
					path = text5,
					name = text6
				});
			}
		}
	}

	/// <summary>
	/// Full video highways return null because they play as video. Built-in image highways always
	/// load from resources, whatever the thumbnail flag. Otherwise the file (or, for thumbnails,
	/// the cached thumbnail of the source) is read and decoded with mipmaps.
	/// </summary>
	public Texture2D GetHighwayTexture(int index, bool thumbnail = false)
	{
		HighwayData highwayData = Instance.Highways[index];
		if (highwayData.isVideoHighway && !thumbnail)
		{
			return null;
		}
		if (highwayData.isResource && !highwayData.isVideoHighway)
		{
			return Resources.Load<Texture2D>(highwayData.path);
		}
		string text = highwayData.path;
		// Thumbnail source for video highways: the built-in clip's originalPath, or highway.webm
		// in the custom folder.
		if (thumbnail)
		{
			if (highwayData.isVideoHighway)
			{
				if (highwayData.isResource)
				{
					text = Resources.Load<VideoClip>(highwayData.path + "/highway").originalPath;
				}
				else
				{
					text = Path.Combine(text, "highway.webm");
				}
			}
			text = ThumbnailCache.GetThumbnailPath(text);
		}
		if (File.Exists(text))
		{
			byte[] data = File.ReadAllBytes(text);
			Texture2D texture = DecodeTexture(data, true);
			if (data != null)
			{
				return texture;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns false when the chosen language is already active. Otherwise it switches the language
	/// and refreshes the localized components found in the scene, returning true.
	/// </summary>
	public bool ApplyLanguage()
	{
		if (LanguageNames[Language.CurrentValue] == LocalizationManager.Instance.CurrentLanguage)
		{
			return false;
		}
		LocalizationManager.Instance.SetLanguage(LanguageNames[Language.CurrentValue]);
		// FindObjectsOfType only returns active objects, so inactive ones keep old text until they
		// refresh themselves.
		foreach (TipLanguage tipLanguage in FindObjectsOfType<TipLanguage>())
		{
			tipLanguage.UpdateLocalizeText();
		}
		foreach (TranslateTextMeshPro translateText in FindObjectsOfType<TranslateTextMeshPro>())
		{
			translateText.UpdateLocalizeText();
		}
		foreach (PlayerProfileMenu profileMenu in FindObjectsOfType<PlayerProfileMenu>())
		{
			profileMenu.Refresh(false);
		}
		return true;
	}

	public bool HasActivePlayer()
	{
		foreach (PlayerSlot slot in Players)
		{
			if (slot.IsRemoteControlled && BotPlayerExtensions.IsBot(slot))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Does nothing unless song export is on. File.Create truncates, so clear=true leaves an empty
	/// currentsong.txt. Any failure, including in formatting, is logged and not rethrown.
	/// </summary>
	public void SaveCurrentSongFile(bool clear)
	{
		if (!(bool)SongExport)
		{
			return;
		}
		try
		{
			string value = FormatSongExport();
			using Stream stream = File.Create(Path.Combine(Directory.GetParent(Application.dataPath).FullName, "currentsong.txt"));
			using StreamWriter streamWriter = new StreamWriter(stream);
			if (!clear)
			{
				streamWriter.Write(value);
			}
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
	}

	/// <summary>
	/// Tries the names in order and returns the first file that exists and decodes; null when none
	/// does.
	/// </summary>
	public static Texture2D FindFirstTexture(string folder, params string[] fileNames)
	{
		foreach (string fileName in fileNames)
		{
			string text = Path.Combine(folder, fileName);
			if (File.Exists(text))
			{
				Texture2D texture2D = LoadTexture(text);
				if ((bool)texture2D)
				{
					return texture2D;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// With no qualifying slot the result is -1 cast to Instrument. One slot gives that slot's
	/// instrument, and a second one gives Band. Example: slots 0 and 2 qualify, so the count
	/// reaches 2 at slot 2 and the loop stops with Band.
	/// </summary>
	public Instrument GetPrimaryInstrument()
	{
		byte slotCount = 0;
		Instrument instrument = ((Instrument)(-1));
		foreach (PlayerSlot slot in Players)
		{
			if (slot.IsRemoteControlled && slot.Entity != null)
			{
				slotCount = (byte)(slotCount + 1);
				if (slotCount > 1)
				{
					instrument = Instrument.Band;
					break;
				}
				instrument = slot.Entity.instrument;
			}
		}
		return instrument;
	}

	/// <summary>
	/// Clears and refills SpriteCache. Because the first entry for a name wins, icons in the icon
	/// cache take precedence over built-in icons, which take precedence over custom folder icons.
	/// </summary>
	public void LoadGameIcons(string folder)
	{
		if (SpriteCache == null)
		{
			SpriteCache = new Dictionary<string, Sprite>();
		}
		else
		{
			SpriteCache.Clear();
		}
		// The persistent icon cache is loaded first so its entries win name clashes.
		LoadIconsFromFolder(Path.Combine(Application.persistentDataPath, "iconCache"));
		foreach (Texture2D texture in Resources.LoadAll("Game Icons/", typeof(Texture2D)))
		{
			string text = texture.name.ToLowerInvariant();
			if (!SpriteCache.ContainsKey(text))
			{
				SpriteCache.Add(text, CreateSprite(texture));
			}
		}
		LoadIconsFromFolder(Path.Combine(CustomFolder, "Game Icons"));
	}

	/// <summary>
	/// VSync on sets one vblank per frame. With useRefreshRate the target is the monitor rate.
	/// Otherwise a Framerate above 2000 (for example 2010) gives -1, meaning no cap, and any other
	/// value is used as is.
	/// </summary>
	public void ApplyFrameRate(bool useRefreshRate)
	{
		QualitySettings.vSyncCount = ((bool)VSync ? 1 : 0);
		if (useRefreshRate)
		{
			Application.targetFrameRate = Screen.currentResolution.refreshRate;
		}
		else if (Framerate.CurrentValue > 2000)
		{
			Application.targetFrameRate = -1;
		}
		else
		{
			Application.targetFrameRate = Framerate.CurrentValue;
		}
	}

	/// <summary>
	/// Turns the 0/1/2 setting into a Unity mode; any other stored value falls back to windowed.
	/// </summary>
	public FullScreenMode GetStartupScreenMode()
	{
		switch (FullscreenMode.CurrentValue)
		{
		case 0:
			return FullScreenMode.Windowed;
		case 1:
			return FullScreenMode.FullScreenWindow;
		case 2:
			return FullScreenMode.ExclusiveFullScreen;
		default:
			return FullScreenMode.Windowed;
		}
	}

	/// <summary>
	/// Starts a coroutine, so it must be called while this object is active.
	/// </summary>
	public void StartSaveSequence()
	{
		StartCoroutine(SaveRoutine());
	}

	/// <summary>
	/// Missing files give null; the texture is decoded without a mip chain.
	/// </summary>
	public static Texture2D LoadTexture(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		byte[] data = File.ReadAllBytes(path);
		return DecodeTexture(data, false);
	}

	/// <summary>
	/// Icons load even when the custom folder can't be ensured; in that case both background
	/// settings are reset and nothing else loads.
	/// </summary>
	public void RefreshContentFolders(bool force = false)
	{
		LoadGameIcons(CustomFolder);
		if (!BitOps.EnsureDirectory(CustomFolder))
		{
			BackgroundImage.Reset();
			BackgroundVideo.Reset();
			return;
		}
		// Order matters: video backgrounds and the highway catalog must be listed before
		// thumbnails are generated, since GenerateThumbnails reads both.
		LoadVideoBackgrounds();
		LoadHighwayCatalog();
		LoadImageBackgrounds();
		GenerateThumbnails(force);
		Colors.LoadColorsFolderSettings();
	}

	/// <summary>
	/// Shape read by JsonUtility from the highway list resources; the field name must match the
	/// JSON key "highways".
	/// </summary>
	[Serializable]
	private class InternalHighwayJsonData
	{
		public string[] highways;
	}
}
