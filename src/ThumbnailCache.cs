using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using StbImageWriteSharp;
using UnityEngine.Video;

/// <summary>
/// Small PNG previews of background images and videos, kept in the thumbnail folder under a name made from the source path.
/// Videos are not decoded here: their preview is a blank placeholder.
/// </summary>
public class ThumbnailCache
{
	private const int Width = 320;

	private const int Height = 180;

	private static ThumbnailCache instance;

	public static ThumbnailCache Instance => instance ?? (instance = new ThumbnailCache());

	public static string GetThumbnailPath(string sourcePath)
	{
		byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(sourcePath)));
		return Path.Combine(BitOps.GetThumbnailFolder(), HashHelper.ToHexString(hash) + ".png");
	}

	public void Prepare()
	{
		BitOps.EnsureDirectory(BitOps.GetThumbnailFolder());
	}

	public void CreateImageThumbnail(string sourcePath)
	{
		using SLImage image = new SLImage(File.ReadAllBytes(sourcePath));
		if (!image.IsValid())
		{
			return;
		}
		image.Resize(Width, Height);
		Write(sourcePath, image.Pixels);
	}

	public IEnumerator CreateVideoThumbnails(string[] sourcePaths, VideoClip[] clips)
	{
		foreach (string sourcePath in sourcePaths)
		{
			Write(sourcePath, new byte[Width * Height * 4]);
			yield return null;
		}
		foreach (VideoClip clip in clips)
		{
			Write(clip.originalPath, new byte[Width * Height * 4]);
			yield return null;
		}
	}

	private static void Write(string sourcePath, byte[] pixels)
	{
		using FileStream stream = File.Create(GetThumbnailPath(sourcePath));
		new ImageWriter().WritePng(pixels, Width, Height, ColorComponents.RedGreenBlueAlpha, stream);
	}
}
