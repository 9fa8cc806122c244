/*
 * Draws a lane background behind the notes as either a still image or a looping video, and scrolls
 * it by writing a scale/offset vector into the sprite renderer's material property block. Awake
 * picks the highway entry and caches components. Start reads those and runs after it: it sets up
 * the video or the image and subscribes to the fade manager. Each Update moves the texture offset
 * forward with song time and note speed, and keeps the video paused or playing along with the
 * game. Fade callbacks stretch the object's length and recompute the tiling.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Video;

public class HighwayScroll : MonoBehaviour, FadeListener
{
    [SerializeField]
    private BasePlayer player;

    public FadeTarget Kind => FadeTarget.Highway;
    FadeTarget FadeListener.FadeTarget => Kind;
    void FadeListener.SetFade(float near, float far, float fadeDistance, float fadeCloseDistance) => ResizeHighwayDefault(near, far, fadeDistance, fadeCloseDistance);

    [SerializeField]
    private TrackFadeManager fadeManager;

    /// <summary>
    /// Index into GlobalVariables.Instance.Highways, resolved in Awake.
    /// </summary>
    private int currentHighwaySetting = -1;
    private SpriteRenderer highwaySprite;
    /// <summary>
    /// Accumulated scroll offset written to the vector's w component, wrapped at 100.
    /// </summary>
    private double offsetStartTime;
    /// <summary>
    /// Holds the songTime seen on the previous scrolling Update, used to compute the per-frame
    /// delta.
    /// </summary>
    private double previousSecondsPerBeat;
    private float currentBeatsPerMinute;
    private GameManager gameManagerScript;
    private float playerNoteSpeed;
    private VideoPlayer highwayVideoPlayer;
    private Color highwayColor = Color.white;
    private bool highwayScroll = true;
    private MaterialPropertyBlock highwayMaterialPropertyBlock;
    private int scaleOffsetPropertyID;
    /// <summary>
    /// x and y are texture scale and w is scroll offset; z is not set in this class.
    /// </summary>
    private Vector4 scaleOffsetVector;
    private float playbackSpeed = 1;
    private HighwayData highwayData;
    /// <summary>
    /// Update resumes the video only while this is false and then sets it, so each pause is
    /// followed by at most one Play call.
    /// </summary>
    private bool videoIsPaused;

    private void Start()
    {
        if (player.ChartData.ModChart.HasModChartModifier) 
            gameObject.SetActive(false);

        playerNoteSpeed = player.ChartData.ModChart.noteSpeed.CurrentValue;
        scaleOffsetVector.x = 1;
        // Tiling is localScale.y times sprite height in units, divided by 6; a 2000 px sprite at
        // 1000 ppu with scale 3 gives 3 × 2 / 6 = 1.
        scaleOffsetVector.y = DirectoryHighwayPixelLength(highwaySprite.sprite);

        if (highwayData.isVideoHighway)
        {
            if (highwayData.isResource)
            {
                highwayVideoPlayer.clip = Resources.Load<VideoClip>(highwayData.path + "/highway");
            }
            else
            {
                highwayVideoPlayer.url = Path.Combine(highwayData.path, "highway.webm");
            }


            highwayVideoPlayer.Prepare();
            // LoadHighwayVideo sets the texture wrap mode and starts playback once preparation
            // finishes.
            highwayVideoPlayer.prepareCompleted += LoadHighwayVideo;
            highwayVideoPlayer.isLooping = true;
            highwayVideoPlayer.skipOnDrop = false;
            float scaleType = highwayData.videoHighwaySettings.scalePlaybackSpeedWithNoteSpeed ? playerNoteSpeed : 1f;
            // A speed of 2 scaled by note speed 10 would be 20 and is clamped to 15.
            playbackSpeed = Mathf.Min(highwayData.videoHighwaySettings.playbackSpeed * scaleType, 15f);
            highwayVideoPlayer.playbackSpeed = playbackSpeed;
            highwayScroll = highwayData.videoHighwaySettings.highwayScrollingEnabled == true;
            highwayColor = BitOps.HexToRGBA(highwayData.videoHighwaySettings.color.CurrentValue, (float)highwayData.videoHighwaySettings.highwayTransparency);
           
            if (highwayData.videoHighwaySettings.scaleFullHighwayLength == true)
            {
                // A y of 1 shows the video once across the whole length instead of tiling it.
                scaleOffsetVector.y = 1f;
            }
        }
        else
        {
            highwayVideoPlayer.enabled = false;
            PreloadAndConvertHighway();
        }
        highwaySprite.color = highwayColor;
        // The scene must contain an object with exactly this name carrying a GameManager.
        gameManagerScript = GameObject.Find("Game Manager").GetComponent<GameManager>();
        offsetStartTime = 0d;
        fadeManager.SubscribeListener(this);
        // The block is read back before setting the vector so other per-renderer properties
        // already on it are kept.
        highwaySprite.GetPropertyBlock(highwayMaterialPropertyBlock);
        highwayMaterialPropertyBlock.SetVector(scaleOffsetPropertyID, scaleOffsetVector);
        highwaySprite.SetPropertyBlock(highwayMaterialPropertyBlock);
    }

    void Awake()
    {
        // GetHighwayIndex returns -1 when the chart's highway name has no match.
        currentHighwaySetting = GlobalVariables.Instance.GetHighwayIndex((string) player.ChartData.ModChart.highwayName);
        if (currentHighwaySetting == -1)
        {
            // The integer Random.Range excludes its upper bound, so this is always a valid index
            // into a non-empty list.
            currentHighwaySetting = UnityEngine.Random.Range(0, GlobalVariables.Instance.Highways.Count);
        }

        highwayData = GlobalVariables.Instance.Highways[currentHighwaySetting];

        highwayVideoPlayer = GetComponent<VideoPlayer>();
        highwaySprite = GetComponent<SpriteRenderer>();
        highwayMaterialPropertyBlock = new MaterialPropertyBlock();
        scaleOffsetPropertyID = Shader.PropertyToID("_TextureScaleOffset");
    }

    private void Update()
    {
        if (highwayScroll)
        {
            double timeDelta = gameManagerScript.songTime - previousSecondsPerBeat;
            // The same divide-by-6 unit as the tiling; a 0.5 s step at note speed 12 adds 1.0.
            offsetStartTime += timeDelta * playerNoteSpeed / 6d;
            if (offsetStartTime > 100d)
            {
                // Removing a whole 100 keeps the value small for the float cast without shifting a
                // repeating texture.
                offsetStartTime -= 100d;
            }

            scaleOffsetVector.w = (float)offsetStartTime;
            highwaySprite.GetPropertyBlock(highwayMaterialPropertyBlock);
            highwayMaterialPropertyBlock.SetVector(scaleOffsetPropertyID, scaleOffsetVector);
            highwaySprite.SetPropertyBlock(highwayMaterialPropertyBlock);
            // On the first scrolling frame the delta is measured from 0.
            previousSecondsPerBeat = gameManagerScript.songTime;
        }

        if (highwayData.isVideoHighway)
        {
            if (player.gameManager.isPaused)
            {
                if (!highwayVideoPlayer.isPaused)
                {
                    // The flag is cleared so the next unpaused frame calls Play again.
                    highwayVideoPlayer.Pause();
                    videoIsPaused = false;
                    return;
                }
            }
            else if (highwayVideoPlayer.isPaused && !videoIsPaused)
            {
                videoIsPaused = true;
                highwayVideoPlayer.Play();
                if (player.gameManager.songTimer.isRestarting)
                {
                    // A restarting song also rewinds the video to its start.
                    highwayVideoPlayer.time = 0d;
                }
            }
        }
    }

    /// <summary>
    /// Reached through FadeListener.SetFade, with far passed as noteSpawnerBeatPosition; only that
    /// argument is used. With far 12, z 2 and a sprite 2 units tall, the Y scale becomes 5. The new
    /// tiling reaches the material on the next scrolling Update.
    /// </summary>
    public void ResizeHighwayDefault(float previousSecondsPerBeat, float noteSpawnerBeatPosition, float screenSize, float originalScreenSizeMultiplier)
    {
        var spriteHeight = highwaySprite.sprite.rect.height;
        var noteSize = spriteHeight / highwaySprite.sprite.pixelsPerUnit;
        var scaleLength = (noteSpawnerBeatPosition - transform.localPosition.z) / noteSize;
        transform.localScale = new Vector3(
            transform.localScale.x,
            scaleLength,
            1f);

        scaleOffsetVector.x = 1f;
        scaleOffsetVector.y = DirectoryHighwayPixelLength(highwaySprite.sprite);
    }

    private void LoadHighwayVideo(VideoPlayer source)
    {
        if (highwayData.videoHighwaySettings.mirroredRepeat == true)
        {
            source.texture.wrapMode = TextureWrapMode.Mirror;
        }
        else
        {
            source.texture.wrapMode = TextureWrapMode.Repeat;
        }

        source.Play();
    }

    private void PreloadAndConvertHighway()
    {
        // A song-folder image overrides the selected highway only when SongHighway is on and the
        // song is not encrypted.
        if (GlobalVariables.Instance.SongHighway && !GlobalVariables.Instance.CurrentSong.isEnc == true)
        {
            string[] fileList = BitOps.GetFiles(GlobalVariables.Instance.CurrentSong.folderPath, ".png|.jpg|.jpeg", SearchOption.TopDirectoryOnly);
            foreach (string str in fileList)
            {
                // The first file named "highway" in any case, with any of the listed extensions,
                // is used, and the default texture is skipped.
                if (Path.GetFileNameWithoutExtension(str).ToLowerInvariant() == "highway")
                {
                    ApplyHighwayTexture(GlobalVariables.LoadTexture(str));
                    return;
                }
            }
        }
        // Fallback when no song image applies: the texture of the selected highway entry.
        ApplyHighwayTexture(GlobalVariables.Instance.GetHighwayTexture(currentHighwaySetting, false));
        return;
    }

    private float DirectoryHighwayPixelLength(Sprite spriteToCheck)
    {
        var spriteHeight = spriteToCheck.rect.height;
        var noteSize = spriteHeight / spriteToCheck.pixelsPerUnit;
        return transform.localScale.y * noteSize / 6;
    }

    public void ApplyHighwayTexture(Texture2D sprite)
    {
        // A null texture leaves the current sprite and tiling unchanged.
        if (sprite == null)
        {
            return;
        }        

        sprite.wrapMode = TextureWrapMode.Repeat;
        // Pixels per unit make the sprite 0.96 units wide: 960 px gives 1000 ppu. The pivot is
        // bottom-centre, so the sprite grows away from its base.
        int PPU = (Mathf.RoundToInt((float)sprite.width / 0.96f));
        Sprite imageToSprite = Sprite.Create(sprite, new Rect(0.0f, 0.0f, sprite.width, sprite.height), new Vector2(0.5f, 0), PPU);
        highwaySprite.sprite = imageToSprite;
        scaleOffsetVector.x = 1f;
        scaleOffsetVector.y = DirectoryHighwayPixelLength(imageToSprite);
    }
}
