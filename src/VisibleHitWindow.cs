/*
 * Sizes and places the hit-window sprite from player values and latency. Start caches references
 * and destroys the object when the global setting is off. Otherwise it shows the sprite and runs
 * Update once so the first frame is placed.
 */
using UnityEngine;

public class VisibleHitWindow : MonoBehaviour
{
    private Transform cachedTransform;
    public float DepthOffset;
    private BasePlayer player;
    private GameManager gameManager;
    private int noteSpeed;
    void Update()
    {
        cachedTransform.localScale = new Vector3(cachedTransform.localScale.x, player.ʲʳʿˁʿʻˁˀˁʶʿ * noteSpeed);
        // For example, latencies of 0.05 and 0.03 at noteSpeed 10 give z -0.8 plus DepthOffset.
        float zOffset = -(gameManager.visualLatency + gameManager.inputLatency);
        cachedTransform.localPosition = new Vector3(0, 0, zOffset * noteSpeed + DepthOffset);
    }
    void Start()
    {
        cachedTransform = transform;
        player = cachedTransform.parent.GetComponent<BasePlayer>();
        noteSpeed = player.ʾʵʻʳʷʴʼʲʻʶʷ.ʲʼʽʺʿʹʽʻʵʺʶ.noteSpeed.CurrentValue;
        gameManager = player.ˀʹʳʴʸʺʳʴʷʵʽ;
        if (!GlobalVariables.Instance.ShowHitWindow)
        {
            Destroy(gameObject);
            return;
        }
        GetComponent<SpriteRenderer>().enabled = true;
        Update();
    }
}
