/*
 * Serves and bounces a 2D pong ball. Start caches its components and serves. Each serve picks a
 * look through SetImage and sets a launch velocity, and OnCollisionEnter2D rewrites that velocity
 * on paddle, wall and goal hits. randomStart holds the velocity the code steers; it is written to
 * the rigidbody and never read back from it. If the audio manager was ready at Start, hits and
 * goals also play sound cues.
 */
using UnityEngine;
using System.Linq;

public class Ball : MonoBehaviour
{ 
    public PongersGame Game;
    public float SpeedX; 
    public float BounceSpread; 
    Vector2 randomStart;  

    float deathGiggleDeg; 

    public float XLimit;
    public float YLimit;

    Rigidbody2D rb2d;

    public Sprite[] Sprites; 

    bool shouldTurn;

    SpriteRenderer spriteRenderer;
     
    Transform ballTransform;

    CircleCollider2D circleCollider2D;

    int currentImageAfterRandomAmount;
    public int PickLimit;
    public GameObject Highlight;

    public SpriteRenderer OutlineRenderer;
    public SpriteRenderer FillRenderer;

    bool canDoExtraSongRelatedThings;

    bool m_StartClosestToRightSide = true;

    void Start()
    {
        // Checked only once, so the audio manager becoming ready later never enables the cues.
        canDoExtraSongRelatedThings = BassAudioManager.Instance != null && BassAudioManager.Instance.isInitialized; 
        rb2d = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        circleCollider2D = GetComponent<CircleCollider2D>();

        ballTransform = transform;  
        
        DecideNextSide();
    }
     
    void Update()
    {
        if (!shouldTurn)
            return; 
        
        // The per-frame rotation grows by 0.4 every second, so the spin speeds up steadily while
        // shouldTurn holds.
        deathGiggleDeg += 0.4f * Time.deltaTime;

        ballTransform.Rotate(Vector3.forward, deathGiggleDeg);
    }

    void DecideNextSide()
    {
        SetImage();

        // Read before the reset to the origin: if the ball ended on the right, later serves go
        // left, and the other way round.
        var startRight = ballTransform.localPosition.x > 0; 

        ballTransform.localPosition = Vector2.zero;

        // Only the first serve picks its direction at random.
        randomStart.x = m_StartClosestToRightSide ? Random.value > 0.5f ? SpeedX : -SpeedX : !startRight ? SpeedX : -SpeedX;
        // Vertical speed falls in [-YLimit/2 + 0.1, YLimit/2 + 0.1], so YLimit 4 gives -1.9 to
        // 2.1.
        randomStart.y = -(YLimit / 2f) + Random.value * YLimit + 0.1f; 

        rb2d.velocity = randomStart;

        m_StartClosestToRightSide = false;
    }

    void BallHidder()
    {
        spriteRenderer.enabled = false;
         
        Highlight.SetActive(true);

        // Range(0, 5) yields 0 to 4, so both palette arrays need at least five entries.
        var index = Random.Range(0, 5);
        FillRenderer.color =  ColorPalette.FillColors[index];
        OutlineRenderer.color =  ColorPalette.OutlineColors[index];
    }

    void OnCollisionEnter2D(Collision2D hitInfo)
    {
        if (hitInfo.collider.CompareTag("Player"))
        {
            // Offset from the paddle's centre, quartered: a hit 2 units above gives 0.5, which is
            // then scaled by BounceSpread.
            var difference = ballTransform.localPosition.y - hitInfo.collider.transform.localPosition.y;
            difference /= 4f;

            // Reverses direction and speeds up by 30% on each paddle hit until the clamp below
            // caps it at XLimit.
            randomStart.x *= -1.3f;

            // True for every negative offset as well, so hits below centre also get the ±0.2
            // jitter.
            if (difference < 0.01f)
            {
                difference += Random.Range(-0.2f, 0.2f);
            }

            randomStart.y = BounceSpread * difference;

            if (canDoExtraSongRelatedThings)
                BassAudioManager.Instance.PlayStemSimple((AudioCue)Random.Range(5, 9));
        }
         
        if (hitInfo.collider.CompareTag("Untagged"))
        {
            randomStart.y *= -1;

            if (canDoExtraSongRelatedThings)
                BassAudioManager.Instance.PlayStemSimple((AudioCue)Random.Range(5, 9));
        }

        if (hitInfo.collider.CompareTag("Respawn"))
        {
            Game.AddPoint(ballTransform.localPosition.x > 0);
            DecideNextSide();

            if (canDoExtraSongRelatedThings)
                BassAudioManager.Instance.PlayStemSimple(AudioCue.SongFail); 

            // Returning skips the clamping, so the fresh serve velocity stays as set.
            return;
        }
          
        // Clamps keep the sign and cap the size, e.g. XLimit 10 turns -13 into -10.
        if (randomStart.x < 0)
        { 
            randomStart.x = Mathf.Clamp(randomStart.x, -XLimit, 0);
        }
        else
        { 
            randomStart.x = Mathf.Clamp(randomStart.x, 0, XLimit);
        }

        if (randomStart.y < 0)
        { 
            randomStart.y = Mathf.Clamp(randomStart.y, -YLimit, 0);
        }
        else
        { 
            randomStart.y = Mathf.Clamp(randomStart.y, 0, YLimit);
        }

        rb2d.velocity = randomStart;
         
    }
    
    void SetImage()
    {
        var amountToRandomFrom = 0;

        // Because of short-circuiting, the counter advances only when a cache exists. Cached
        // sprites stay in the pool until PickLimit such calls pass without a built-in pick
        // resetting it.
        if (GlobalVariables.Instance != null && GlobalVariables.Instance.SpriteCache != null && currentImageAfterRandomAmount++ < PickLimit)
        {
            amountToRandomFrom = GlobalVariables.Instance.SpriteCache.Count;
        }
        
        amountToRandomFrom += Sprites.Length;

        // The int overload excludes the upper bound: -1 hides the ball, 0 to Sprites.Length-1 are
        // built-in, and the rest index the cache. With 3 sprites and 2 cached the range is -1 to
        // 4.
        var randomApplication = Random.Range(-1, amountToRandomFrom);
         
        // Includes the hidden case -1, so indexes -1 to 4 spin.
        shouldTurn = randomApplication <= 4;
        deathGiggleDeg = 0;

        rb2d.freezeRotation = !shouldTurn;

        // Clears any rotation left over from a spinning serve.
        ballTransform.localRotation = Quaternion.identity;

        if (randomApplication == -1)
        {
            BallHidder();
            return;
        }

        spriteRenderer.enabled = true; 
        Highlight.SetActive(false);

        if (randomApplication >= Sprites.Length)
        {
            randomApplication -= Sprites.Length;

            spriteRenderer.sprite = GlobalVariables.Instance.SpriteCache.Values.ElementAt(randomApplication);
            circleCollider2D.offset = new Vector2(0.32f, 0.32f);
        }
        else
        {
            spriteRenderer.sprite = Sprites[randomApplication];
            currentImageAfterRandomAmount = 0;
            circleCollider2D.offset = Vector2.zero;
        }           
    }
}
