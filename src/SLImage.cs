using System;
using StbImageSharp;
using Unity.Collections;
using UnityEngine;

/// <summary>
/// A decoded PNG or JPEG image (through the StbImageSharp decoder) as RGBA pixels, copied out bottom row first as textures
/// hold them.
/// </summary>
public class SLImage : IDisposable
{
	private byte[] pixels;

	private int width;

	private int height;

	public SLImage(byte[] data)
	{
		try
		{
			ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			pixels = image.Data;
			width = image.Width;
			height = image.Height;
		}
		catch (Exception)
		{
			pixels = null;
		}
	}

	public bool IsValid()
	{
		return pixels != null;
	}

	/// <summary>
	/// The RGBA bytes, top row first.
	/// </summary>
	internal byte[] Pixels => pixels;

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	/// <summary>
	/// Scales the image to the given size, nearest pixel.
	/// </summary>
	public void Resize(int newWidth, int newHeight)
	{
		if (!IsValid() || newWidth <= 0 || newHeight <= 0 || (newWidth == width && newHeight == height))
		{
			return;
		}
		byte[] scaled = new byte[newWidth * newHeight * 4];
		for (int y = 0; y < newHeight; y++)
		{
			for (int x = 0; x < newWidth; x++)
			{
				Buffer.BlockCopy(pixels, ((y * height / newHeight) * width + x * width / newWidth) * 4, scaled, (y * newWidth + x) * 4, 4);
			}
		}
		pixels = scaled;
		width = newWidth;
		height = newHeight;
	}

	public void CopyPixelsTo(NativeArray<Color32> target)
	{
		for (int y = 0; y < height; y++)
		{
			int row = (height - 1 - y) * width * 4;
			for (int x = 0; x < width; x++)
			{
				int i = row + x * 4;
				target[y * width + x] = new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
			}
		}
	}

	public void CopyTo(NativeArray<Color32> target)
	{
		CopyPixelsTo(target);
	}

	public void Dispose()
	{
		pixels = null;
	}
}
