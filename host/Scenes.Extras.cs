// The Main Menu's extras (the cheat codes' NoteBomber, the news panel, the update notice), the credits scene and the
// Pong scene the "AprilFools" code loads.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Where the news and the latest version are served: this machine (a run serves news.json and version.json there).
	/// </summary>
	public static string ServiceUrl = "http://127.0.0.1:8000/";

	static partial void MainMenuExtras()
	{
		GameObject bomber = Root("NoteBomber");
		bomber.AddComponent<KeyboardJoin>();
		NoteBomber noteBomber = bomber.AddComponent<NoteBomber>();
		noteBomber.MenuPanel = Child("NoteBomberPanel", bomber, true);
		noteBomber.MenuPanel.AddComponent<Text>().text = "Note Bomber";
		noteBomber.MenuPanel.SetActive(false);
		noteBomber.PlainSprite = Dot("Note");
		noteBomber.FirstImage = SpinningNote("Note1", bomber);
		noteBomber.SecondImage = SpinningNote("Note2", bomber);
		noteBomber.ThirdImage = SpinningNote("Note3", bomber);

		GameObject panel = Root("News");
		News news = panel.AddComponent<News>();
		news.NewsUrl = ServiceUrl + "news.json";
		news.ScrollView = panel.AddComponent<ScrollRect>();
		news.Content = (RectTransform)Child("Content", panel, true).transform;
		news.NormalColor = Color.gray;
		news.HighlightColor = Color.yellow;
		news.ItemTemplate = Child("Item", news.Content.gameObject, true);
		news.ItemTemplate.AddComponent<Image>();
		Child("Date", news.ItemTemplate, true).AddComponent<TextMeshProUGUI>();
		Child("Title", news.ItemTemplate, true).AddComponent<TextMeshProUGUI>();
		panel.AddComponent<NewsLoader>();

		GameObject build = Root("BuildCheck");
		build.AddComponent<Text>().enabled = false;
		BuildCheck check = build.AddComponent<BuildCheck>();
		check.VersionUrl = ServiceUrl + "version.json";
		check.CurrentMajor = 1;
		check.CurrentMinor = 22;
		build.AddComponent<BuildHyperlink>();
	}

	static partial void Credits()
	{
		GameObject credits = Root("Credits");
		TextMeshProUGUI text = Child("CreditsText", credits, true).AddComponent<TextMeshProUGUI>();
		Set(credits.AddComponent<LocalizeCredits>(), "creditsText", text);
		credits.AddComponent<CreditsMenu>();
	}

	static partial void Pongers()
	{
		Resources.Register("Pongers/Ball", PongBall());
		Camera camera = Root("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.clearFlags = CameraClearFlags.SolidColor;
		Solid("TopWall", 0f, 5f, 20f, 1f, "Untagged");
		Solid("BottomWall", 0f, -5f, 20f, 1f, "Untagged");
		Solid("LeftGoal", -9.5f, 0f, 1f, 12f, "Respawn");
		Solid("RightGoal", 9.5f, 0f, 1f, 12f, "Respawn");
		PongPaddle("LeftPaddle", -8f, true, camera);
		PongPaddle("RightPaddle", 8f, false, camera);

		GameObject root = Root("Pongers");
		PongersGame game = root.AddComponent<PongersGame>();
		game.BallPrefab = (GameObject)Resources.Load("Pongers/Ball");
		game.PointsToWin = 5;
		game.MaxBalls = 3;
		game.LeftScoreText = Child("LeftScore", root, true).AddComponent<TextMeshProUGUI>();
		game.RightScoreText = Child("RightScore", root, true).AddComponent<TextMeshProUGUI>();
		game.LeftScoreText.text = game.RightScoreText.text = "0";
		game.SpinEffectObject = Child("Spin", root);
		game.SpinEffectObject.AddComponent<SpriteRenderer>().sprite = Dot("Logo");
		game.SpinEffectObject.SetActive(false);
		game.GameOverPanel = Child("GameOver", root, true);
		game.StatusText = Child("Status", game.GameOverPanel, true).AddComponent<TextMeshProUGUI>();
		game.GameOverPanel.SetActive(false);
	}

	static GameObject PongBall()
	{
		GameObject go = new GameObject("Ball");
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>().radius = 0.25f;
		go.AddComponent<SpriteRenderer>();
		Ball ball = go.AddComponent<Ball>();
		ball.SpeedX = 6f;
		ball.BounceSpread = 8f;
		ball.XLimit = 14f;
		ball.YLimit = 6f;
		ball.PickLimit = 3;
		ball.Sprites = new[] { Dot("Note"), Dot("Star"), Dot("Pick") };
		ball.Highlight = Child("Highlight", go);
		ball.OutlineRenderer = Child("Outline", ball.Highlight).AddComponent<SpriteRenderer>();
		ball.FillRenderer = Child("Fill", ball.Highlight).AddComponent<SpriteRenderer>();
		ball.Highlight.SetActive(false);
		return go;
	}

	static void Solid(string name, float x, float y, float width, float height, string tag)
	{
		GameObject go = Root(name);
		go.tag = tag;
		go.transform.localPosition = new Vector3(x, y, 0f);
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
	}

	static void PongPaddle(string name, float x, bool first, Camera camera)
	{
		GameObject go = Root(name);
		go.tag = "Player";
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 2f);
		go.AddComponent<SpriteRenderer>().sprite = Dot("Paddle");
		Paddle paddle = go.AddComponent<Paddle>();
		paddle.UseFirstPlayer = first;
		paddle.MoveSpeed = 8f;
		paddle.AutoSpeed = 5f;
		paddle.MinY = -3.5f;
		paddle.MaxY = 3.5f;
		paddle.SceneCamera = camera;
	}

	static Image SpinningNote(string name, GameObject parent)
	{
		GameObject go = Child(name, parent, true);
		go.AddComponent<RotateScript>();
		return go.AddComponent<Image>();
	}

	static Sprite Dot(string name)
	{
		Texture2D texture = new Texture2D(4, 4) { name = name };
		return Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// The keyboard's player holds the first slot from the start, as a menu's opening would seat it (BaseMenu.OnEnable):
	/// no menu of this scene is open before the main buttons are used, and the cheat codes follow the occupied slots.
	/// </summary>
	class KeyboardJoin : MonoBehaviour
	{
		void Start()
		{
			PlayerProfileMenu.JoinKeyboardPlayer();
		}
	}

	/// <summary>
	/// The news panel asks for the news when it opens (no script of the game starts it).
	/// </summary>
	class NewsLoader : MonoBehaviour
	{
		void Start()
		{
			News news = GetComponent<News>();
			news.StartCoroutine(news.LoadNews());
		}
	}
}
