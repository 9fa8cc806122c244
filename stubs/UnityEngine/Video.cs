// Stand-in for the Unity engine (UnityEngine.Video): a video player with no decoder. Prepare completes on the next
// frame and raises prepareCompleted; while playing, time runs with the engine's unscaled clock times the playback
// speed; at the end of a clip of known length loopPointReached is raised and the player loops or stops. Not the
// engine; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public readonly string originalPath;

		public readonly double length;
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		static readonly List<VideoPlayer> players = new List<VideoPlayer>();

		static VideoPlayer()
		{
			EngineLoop.BeforeUpdate += Tick;
		}

		string source = "";

		VideoClip videoClip;

		int preparingSince = -1;

		bool prepared;

		bool playing;

		bool paused;

		double position;

		public bool isLooping;

		public float playbackSpeed = 1f;

		public bool skipOnDrop = true;

		public bool playOnAwake = true;

		public event EventHandler prepareCompleted;

		public event EventHandler loopPointReached;

		public VideoPlayer()
		{
			players.Add(this);
		}

		public string url
		{
			get { return source; }
			set
			{
				if (source != value)
				{
					source = value ?? "";
					Unload();
				}
			}
		}

		public VideoClip clip
		{
			get { return videoClip; }
			set
			{
				if (videoClip != value)
				{
					videoClip = value;
					Unload();
				}
			}
		}

		/// <summary>The frame the player shows into; its size is unknown without a decoder.</summary>
		public Texture texture { get; private set; }

		public bool isPlaying => playing && !paused;

		public bool isPaused => paused;

		/// <summary>Seconds: the clip's length when one is known, else 0.</summary>
		public double length => videoClip ? videoClip.length : 0;

		public double time
		{
			get { return position; }
			set { position = value < 0 ? 0 : value; }
		}

		void Unload()
		{
			prepared = false;
			playing = false;
			paused = false;
			position = 0;
			texture = null;
			preparingSince = -1;
		}

		public void Prepare()
		{
			if (!prepared && preparingSince < 0)
			{
				preparingSince = Time.frameCount;
			}
		}

		public void Play()
		{
			Prepare();
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			if (playing || prepared)
			{
				paused = true;
			}
		}

		static void Tick()
		{
			players.RemoveAll(p => p.destroyed);
			foreach (VideoPlayer p in players.ToArray())
			{
				if (p.gameObject != null && p.isActiveAndEnabled)
				{
					p.Step();
				}
			}
		}

		void Step()
		{
			if (!prepared && preparingSince >= 0 && Time.frameCount > preparingSince)
			{
				preparingSince = -1;
				prepared = true;
				texture = new RenderTexture(0, 0, 0, RenderTextureFormat.ARGB32);
				prepareCompleted?.Invoke(this);
				return;
			}
			if (!prepared || !playing || paused)
			{
				return;
			}
			position += Time.unscaledDeltaTime * playbackSpeed;
			double end = length;
			if (end > 0 && position >= end)
			{
				if (isLooping)
				{
					position %= end;
				}
				else
				{
					position = end;
					playing = false;
				}
				loopPointReached?.Invoke(this);
			}
		}

		protected internal override void OnCloned(Object source)
		{
			// Handlers are not part of a copy.
			prepareCompleted = null;
			loopPointReached = null;
		}
	}
}
