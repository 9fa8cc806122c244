// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the application's folders and settings,
// the screen, Resources (files under the game's Resources folder and assets that the start program registers),
// and scene loading handed to the scene builders that the start program registers. Not the engine; written from
// the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum FullScreenMode
	{
		ExclusiveFullScreen,
		FullScreenWindow,
		Windowed
	}

	public enum OperatingSystemFamily
	{
		MacOSX,
		Windows,
		Linux
	}

	public static class Application
	{
		/// <summary>The game's data folder; the game's root folder is the one above it. Set by the start program.</summary>
		public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");

		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");

		public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "game-cache");

		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static bool isEditor => false;

		public static int targetFrameRate = -1;

		/// <summary>The addresses the game asked to open, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Debug.Log("Open URL: " + url);
		}
	}

	public struct Resolution
	{
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width = 1920;

		public static int height = 1080;

		public static FullScreenMode fullScreenMode = FullScreenMode.Windowed;

		public static int sleepTimeout;

		public static Resolution currentResolution => new Resolution { refreshRate = 60 };

		public static void SetResolution(int width, int height, FullScreenMode mode)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreenMode = mode;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount;

		public static int antiAliasing;
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Environment.MachineName;

		public static string operatingSystem => Environment.OSVersion.ToString();

		public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Linux;

		public static int processorCount => Environment.ProcessorCount;

		public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();

		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);

		public static string graphicsDeviceName => "none";

		public static int graphicsDeviceID => 0;

		public static int graphicsDeviceVendorID => 0;

		public static string graphicsDeviceType => "Null";

		public static string graphicsDeviceVersion => "none";

		public static string graphicsDeviceVendor => "none";

		public static int graphicsMemorySize => 0;
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	public static class Resources
	{
		/// <summary>The folder the game's Resources are read from (copied beside the build).</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>Control: makes an asset (a prefab hierarchy, a texture) loadable under a path.
		/// A registered GameObject leaves the scene and becomes a template that only Instantiate copies.</summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				go.isAsset = true;
				foreach (GameObject g in go.Walk(true))
				{
					GameObject.All.Remove(g);
				}
			}
			registered[path.TrimEnd('/')] = asset;
		}

		static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file).OrderBy(f => f).FirstOrDefault();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
				{
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = path.TrimEnd('/');
			List<Object> found = registered.Where(r => (r.Key == prefix || r.Key.StartsWith(prefix + "/")) && type.IsInstanceOfType(r.Value)).OrderBy(r => r.Key).Select(r => r.Value).ToList();
			string dir = Path.Combine(Folder, prefix);
			if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
			{
				found.AddRange(Directory.GetFiles(dir).OrderBy(f => f).Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }));
			}
			return found.ToArray();
		}
	}

	/// <summary>Integers the game sets; nothing reads them back, so none is kept.</summary>
	public static class PlayerPrefs
	{
		public static void SetInt(string key, int value)
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		/// <summary>Control: builders of the scenes by name, registered by the start program or a test.</summary>
		public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

		static string pending;

		static string active = "";

		public static Scene GetActiveScene()
		{
			return new Scene { name = active };
		}

		/// <summary>Loads at the end of the frame: every object not kept with DontDestroyOnLoad goes, then the builder runs.</summary>
		public static void LoadScene(string sceneName)
		{
			pending = sceneName;
		}

		/// <summary>Control: loads a scene at once.</summary>
		public static void LoadNow(string sceneName)
		{
			pending = null;
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.persistent)
				{
					go.DestroyNow();
				}
			}
			active = sceneName;
			Debug.Log("Scene loaded: " + sceneName);
			if (Builders.TryGetValue(sceneName, out Action build))
			{
				build();
			}
			else
			{
				Debug.LogWarning("No scene named " + sceneName);
			}
		}

		internal static void RunPendingLoad()
		{
			if (pending != null)
			{
				LoadNow(pending);
			}
		}
	}
}
