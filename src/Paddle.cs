/*
 * Moves a paddle vertically within MinY and MaxY, driven by AI, a remote player slot or the arrow
 * keys. Start caches the transform and start position and picks the controlling player, and Update
 * then builds a new position each frame and writes it back. Control and Update both depend on the
 * values Start sets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Paddle : MonoBehaviour
{
    private Vector2 startPosition;

    private Transform cachedTransform;

    public bool UseFirstPlayer;

    private bool isAutoControlled;

    public Transform Target;

    public float MoveSpeed;

    public float AutoSpeed;

    public float MaxY;

    public float MinY;

    private PlayerSlot player;

    public Camera SceneCamera;

    /// <summary>
    /// Must run after Start, because the cached transform and start position are set there.
    /// </summary>
    public void RestorePosition()
    {
        cachedTransform.localPosition = startPosition;
    }

    public void ResetPosition()
    {
        cachedTransform.localPosition = startPosition;
    }

    public void Reset()
    {
        cachedTransform.localPosition = startPosition;
    }

    public void ReturnToStart()
    {
        cachedTransform.localPosition = startPosition;
    }

    public void SnapBackToStart()
    {
        cachedTransform.localPosition = startPosition;
    }

    private void Start()
    {
        cachedTransform = transform;
        startPosition = cachedTransform.localPosition;
        PlayerSlot firstPlayer = null;
        PlayerSlot secondPlayer = null;
        if (GlobalVariables.Instance)
        {
            // Takes the first two remote-controlled entries among slots 0–3, in slot order.
            for (int i = 0; i < 4; i++)
            {
                PlayerSlot slot = GlobalVariables.Instance.Players[i];
                if (slot != null && slot.IsRemoteControlled)
                {
                    if (firstPlayer == null)
                    {
                        firstPlayer = slot;
                    }
                    else if (secondPlayer == null)
                    {
                        secondPlayer = slot;
                    }
                }
            }
        }
        // The first-player paddle never becomes AI; with no remote slot, player stays null and
        // Update falls back to the keyboard.
        if (UseFirstPlayer)
        {
            player = firstPlayer;
            return;
        }
        player = secondPlayer;
        // The second paddle runs AI when fewer than two remote slots were found.
        isAutoControlled = secondPlayer == null;
    }

    private void Update()
    {
        Vector2 position = cachedTransform.localPosition;
        if (isAutoControlled)
        {
            if (!Target)
            {
                // Searches by name every frame until the ball is found. The paddle does not move
                // on frames without a target.
                GameObject ball = GameObject.Find("Ball(Clone)");
                if (ball)
                {
                    Target = ball.transform;
                }
            }
            else if (Target.localPosition.y > position.y)
            {
                // The random factor scales each step to 70–100% of full speed; for example,
                // AutoSpeed 10 with deltaTime 0.02 gives a step between 0.14 and 0.2.
                position.y = Mathf.Clamp(position.y + AutoSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
            else if (Target.localPosition.y < position.y)
            {
                position.y = Mathf.Clamp(position.y - AutoSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
        }
        else if (player != null)
        {
            // Both early returns skip the position write at the end of Update.
            if (player.RewiredPlayer.GetButtonDown(1))
            {
                SceneManager.LoadScene("Main Menu");
                return;
            }
            if (player.RewiredPlayer.GetButtonDown(2))
            {
                // Toggles between a solid-colour clear and no clearing.
                SceneCamera.clearFlags = SceneCamera.clearFlags == CameraClearFlags.SolidColor ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
                return;
            }
            if (player.RewiredPlayer.GetButton(5))
            {
                position.y = Mathf.Clamp(position.y + MoveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
            else if (player.RewiredPlayer.GetButton(14))
            {
                position.y = Mathf.Clamp(position.y - MoveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                position.y = Mathf.Clamp(position.y + MoveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                position.y = Mathf.Clamp(position.y - MoveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), MinY, MaxY);
            }
            // This check runs after the arrow-key move, so the return discards that frame's
            // movement.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                SceneCamera.clearFlags = SceneCamera.clearFlags == CameraClearFlags.SolidColor ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
                return;
            }
        }
        // Only the y value changes; x stays as read at the start of Update.
        cachedTransform.localPosition = position;
    }
}
