/*
 * Shows a row of three thumbnail previews (previous, current, next) for one position in the image
 * or video background list held by GlobalVariables. ShowPageCarousel maps every file to its
 * thumbnail path through ThumbnailCache, then fills or hides each slot with LoadPreviewImage and
 * HideImage. A static flag set by SetPageRowActive is shared by all instances and decides whether
 * a slot's parent is shown whenever a slot loads or hides. Loaded textures are scaled to fit a
 * unit square by aspect ratio.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;

public class TexturePreview : MonoBehaviour
{
    public UnityEngine.UI.RawImage PreviousImage;
    public UnityEngine.UI.RawImage CurrentImage;
    public UnityEngine.UI.RawImage NextImage;
    /// <summary>
    /// Static, so every instance shares it; it starts false, and slots stay hidden until
    /// SetPageRowActive(true) has been called.
    /// </summary>
    private static bool previewsActive;
    public void SetPageRowActive(bool active)
    {
        previewsActive = active;
        PreviousImage.transform.parent.gameObject.SetActive(active);
        CurrentImage.transform.parent.gameObject.SetActive(active);
        NextImage.transform.parent.gameObject.SetActive(active);
    }
    public void ShowImage(UnityEngine.UI.RawImage image)
    {
        // Enables the image as it stands, without loading a texture.
        image.transform.parent.gameObject.SetActive(previewsActive);
        image.enabled = true;
    }
    public void ShowPageCarousel(int index, bool isVideo = false)
    {
        if (isVideo)
        {
            if (GlobalVariables.Instance.VideoBackgroundFiles == null)
            {
                SetPageRowActive(false);
                return;
            }
        }
        if (!isVideo)
        {
            if (GlobalVariables.Instance.ImageBackgroundFiles == null)
            {
                SetPageRowActive(false);
                return;
            }
        }
        string[] files = isVideo ? GlobalVariables.Instance.VideoBackgroundFiles : GlobalVariables.Instance.ImageBackgroundFiles;
        int itemsInFolder = files.Length;
        List<string> thumbPaths = new List<string>();
        foreach (string filePath in files)
        {
            thumbPaths.Add(ThumbnailCache.GetThumbnailPath(filePath));
        }
        // Indexes below -1 are raised to -1, meaning no current item. With -1, the previous slot's
        // parent is turned off, the current slot is hidden, and the next slot shows thumbnail 0.
        // With 0, the previous slot is hidden but its parent follows the row flag.
        int current = index < -1 ? -1 : index;
        if (current - 1 >= 0)
        {
            LoadPreviewImage(PreviousImage, thumbPaths[current - 1]);
        }
        else if (current - 1 == -1)
        {
            HideImage(PreviousImage);
        }
        else
        {
            PreviousImage.transform.parent.gameObject.SetActive(false);
        }
        if (current == -1)
        {
            HideImage(CurrentImage);
        }
        else
        {
            LoadPreviewImage(CurrentImage, thumbPaths[current]);
        }
        // On the last item, the next slot's whole parent is turned off instead of following the
        // row flag.
        if (current + 1 <= itemsInFolder - 1)
        {
            LoadPreviewImage(NextImage, thumbPaths[current + 1]);
        }
        else
        {
            NextImage.transform.parent.gameObject.SetActive(false);
        }
    }
    public void LoadPreviewImage(UnityEngine.UI.RawImage image, string imagePath)
    {
        // LoadImage resizes this 1x1 texture to the decoded image's size.
        Texture2D texture = new Texture2D(1, 1, GraphicsFormat.R8G8B8A8_SRGB, TextureCreationFlags.None);

        if (File.Exists(imagePath) && ImageConversion.LoadImage(texture, File.ReadAllBytes(imagePath)))
        {
            texture.Apply();
            image.enabled = true;
            image.transform.parent.gameObject.SetActive(previewsActive);
            // The longer side gets scale 1: a 200x100 image gives ratio 2 and scale (1, 0.5),
            // while 100x200 gives ratio 0.5 and scale (0.5, 1).
            float ratio = (float)texture.width / texture.height;
            float scaleX = ratio > 1f ? 1f : ratio;
            float scaleY = ratio > 1f ? 1f / ratio : 1f;
            // The texture shown before is released, as each call makes a new one.
            Destroy(image.texture);
            image.texture = texture;
            image.transform.localScale = new Vector3(scaleX, scaleY, 1f);
        }
        else
        {
            // A missing or undecodable file disables only the image and leaves its parent
            // following the row state; the unused texture is released.
            Destroy(texture);
            HideImage(image);
        }
    }
    public void HideImage(UnityEngine.UI.RawImage image)
    {
        image.transform.parent.gameObject.SetActive(previewsActive);
        image.enabled = false;
    }
}
