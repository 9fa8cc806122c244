// Stand-in for the Unity engine (UnityEngine.Rendering, UnityEngine.Experimental.Rendering): command buffers,
// camera events, sorting groups and texture formats. Nothing is drawn; a command buffer keeps the list of blits it
// was given. Not the engine; written from the game's calls.
using System.Collections.Generic;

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

	/// <summary>A recorded list of commands; nothing runs them.</summary>
	public class CommandBuffer
	{
		public string name = "";

		/// <summary>The blits recorded, as (source, destination, material) (inspection).</summary>
		public readonly List<(BuiltinRenderTextureType source, Texture dest, Material material)> Blits = new List<(BuiltinRenderTextureType, Texture, Material)>();

		public void Blit(BuiltinRenderTextureType source, Texture dest, Material mat)
		{
			Blits.Add((source, dest, mat));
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
