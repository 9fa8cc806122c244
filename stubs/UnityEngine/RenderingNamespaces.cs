// Stand-in for the Unity engine (UnityEngine.Rendering, UnityEngine.Experimental.Rendering): command buffers,
// camera events, sorting groups and texture formats. Nothing is drawn. Not the engine; written from the game's calls.

namespace UnityEngine.Rendering
{
	public enum CameraEvent
	{
		BeforeImageEffects = 12
	}

	public enum BuiltinRenderTextureType
	{
		CameraTarget = 2
	}

	/// <summary>A list of commands for a camera; nothing keeps or runs them.</summary>
	public class CommandBuffer
	{
		public string name = "";

		public void Blit(BuiltinRenderTextureType source, Texture dest, Material mat)
		{
		}
	}

	public class SortingGroup : Behaviour
	{
		public int sortingLayerID;
	}
}

namespace UnityEngine.Experimental.Rendering
{
	public enum GraphicsFormat
	{
		R8G8B8A8_SRGB = 8
	}

	[System.Flags]
	public enum TextureCreationFlags
	{
		None = 0,
		MipChain = 1
	}
}
