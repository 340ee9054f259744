// The game's start: builds in code the scene that the engine would load, with placeholder sizes
// and colours for the missing art, then runs frames from typed commands and prints after each one
// what the screen shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// No script runs here; Awake and Start wait for the first Engine.Frame, which Main calls after
/// Build.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The scene as the scripts expect it; prefabs are kept out of the running scene.
	/// </summary>
	public static GameController Build()
	{
		// Empties the engine's object, destroy, print and coroutine lists first.
		Engine.NewScene();

		// +x runs right and +z left on screen; the camera stands above the ball, which sits low.
		var mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
		mainCamera.AddComponent<Camera>();
		mainCamera.transform.position = new Vector3(1, 3.05f, 1);
		// Euler turns about x before y, so the camera looks down along (0.61, -0.5, 0.61), between
		// +x and +z.
		mainCamera.transform.rotation = Quaternion.Euler(30, 45, 0);
		mainCamera.AddComponent<CameraFollow>();
		mainCamera.AddComponent<ScreenMaker>();

		// Scaled 3 by 1 by 3 at the origin, its collider spans -1.5 to 1.5 in x and z and -0.5 to
		// 0.5 in y.
		var startBlock = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Block>();
		startBlock.transform.localScale = new Vector3(3, 1, 3);
		startBlock.cube = startBlock.transform;

		var gem = new GameObject("Gem") { tag = "Gem" };
		gem.AddComponent<Collider>().isTrigger = true;
		gem.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// World size is lossyScale, 0.5 × 0.6 = 0.3 per side.
		Child(gem, "Renderer").AddComponent<Renderer>().transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		Child(gem, "Shadow").AddComponent<SpriteRenderer>();
		Child(gem, "Particles").AddComponent<ParticleSystem>();
		var gemText = Label(gem, "+2");
		gemText.enabled = false;
		// With its children out of the running scene, only Instantiate's copies get frames and
		// physics.
		Engine.Prefab(gem);

		var soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
		// AudioSource.Play prints its own object's name, here Click, Switch, Diamond or Fall.
		soundManager.clickSound = Child(soundManager.gameObject, "Click").AddComponent<AudioSource>();
		soundManager.switchSound = Child(soundManager.gameObject, "Switch").AddComponent<AudioSource>();
		soundManager.diamondSound = Child(soundManager.gameObject, "Diamond").AddComponent<AudioSource>();
		soundManager.fallSound = Child(soundManager.gameObject, "Fall").AddComponent<AudioSource>();

		var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
		canvas.sizeDelta = new Vector3(Screen.width, Screen.height);
		var mainMenu = Menu<MainMenu>(canvas);
		mainMenu.titleText = Label(mainMenu.gameObject, "Tap to start");
		var ingameMenu = Menu<IngameMenu>(canvas);
		// CanvasGroup.blocksRaycasts starts true in every menu; Status lists the main menu while
		// it stays true.
		ingameMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;
		ingameMenu.scoreText = Label(ingameMenu.gameObject, "0");
		// Alpha 0 makes Status print score hidden.
		ingameMenu.scoreText.color = new Color(1, 1, 1, 0);
		var gameOverMenu = Menu<GameOverMenu>(canvas);
		gameOverMenu.canvas = canvas;
		gameOverMenu.gameOverLabel = Label(gameOverMenu.gameObject, "Game over");
		gameOverMenu.gameOverWindow = Child(gameOverMenu.gameObject, "Window", true).AddComponent<Image>();
		gameOverMenu.endScoreText = Label(gameOverMenu.gameOverWindow.gameObject, "");
		gameOverMenu.endHighScoreText = Label(gameOverMenu.gameOverWindow.gameObject, "");
		// The cast holds because ui: true made Child swap in a RectTransform.
		gameOverMenu.restartButton = (RectTransform)Child(gameOverMenu.gameObject, "Restart", true).transform;
		gameOverMenu.shareButton = (RectTransform)Child(gameOverMenu.gameObject, "Share", true).transform;
		gameOverMenu.rateButton = (RectTransform)Child(gameOverMenu.gameObject, "Rate", true).transform;
		// Inactive, the menu and its children are skipped by Engine.Live: no Awake or Update, no
		// Status entry.
		gameOverMenu.gameObject.SetActive(false);
		var storeMenu = Menu<StoreMenu>(canvas);
		// Its Awake, in the first frame, sets EventSystem.current.
		new GameObject("EventSystem").AddComponent<EventSystem>();

		var game = new GameObject("GameController").AddComponent<GameController>();
		game.ballPrefabs = new[] { Ball("White ball", Color.white), Ball("Red ball", new Color(1, 0.3f, 0.3f)) };
		game.gemPrefab = gem;
		game.startBlock = startBlock;
		game.blockMaterial = startBlock.renderer.material;
		game.blockColors = new[] { new Color(0.9f, 0.9f, 0.9f), new Color(0.4f, 0.7f, 1), new Color(1, 0.6f, 0.3f) };
		game.soundManager = soundManager;
		game.mainMenu = mainMenu;
		game.ingameMenu = ingameMenu;
		game.gameOverMenu = gameOverMenu;
		game.storeMenu = storeMenu;
		return game;
	}

	/// <summary>
	/// The RectTransform must be added before the parent is set, or the parent would stay on the
	/// replaced Transform.
	/// </summary>
	private static GameObject Child(GameObject parent, string name, bool ui = false)
	{
		var child = new GameObject(name);
		if (ui)
			child.AddComponent<RectTransform>();
		child.transform.parent = parent.transform;
		return child;
	}

	private static Text Label(GameObject parent, string text)
	{
		var label = Child(parent, "Text", true).AddComponent<Text>();
		label.text = text;
		return label;
	}

	private static T Menu<T>(RectTransform canvas) where T : MonoBehaviour, new()
	{
		var menu = Child(canvas.gameObject, typeof(T).Name, true);
		menu.AddComponent<CanvasGroup>();
		return menu.AddComponent<T>();
	}

	private static GameObject Ball(string name, Color color)
	{
		var ball = new GameObject(name);
		ball.transform.position = new Vector3(1, 0, 1);
		ball.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		ball.AddComponent<Renderer>().material.color = color;
		ball.AddComponent<Collider>();
		// useGravity starts true: a live copy gains 9.81 / 60 ≈ 0.16 downward speed per frame
		// unless a script changes it.
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<Player>();
		Engine.Prefab(ball);
		return ball;
	}

	/// <summary>
	/// One line of what the screen shows: the score, the ball and the path's next steps from the
	/// ball's cell, the menus that are up and the game-over texts.
	/// </summary>
	public static string Status()
	{
		// Only a live copy of a ball is found, never the prefabs.
		var game = Object.FindObjectOfType<GameController>();
		var ball = Object.FindObjectOfType<Player>().transform;
		var p = ball.position;
		var score = game.ingameMenu.scoreText;
		// Facing turns (0, 0, 1) by the ball's rotation: no turn gives +z, 90 degrees about y
		// gives (1, 0, 0) and +x.
		var line = "score " + (score.color.a > 0 ? score.text : "hidden")
			+ string.Format(CultureInfo.InvariantCulture, " | {0} ({1:0.00}, {2:0.00}, {3:0.00})", ball.gameObject.name, p.x, p.y, p.z)
			+ " facing " + ((ball.rotation * new Vector3(0, 0, 1)).x > 0.5f ? "+x" : "+z") + " | path";
		// Non-moving blocks beyond the ball's rounded cell along x + z, in that order, give up to
		// six steps: a ball at (1.02, 0, 0.97) rounds to sum 2, and blocks at (2, y, 1) then (2,
		// y, 2) print +x, +z.
		var at = new Vector3(System.MathF.Round(p.x), 0, System.MathF.Round(p.z));
		foreach (var next in Engine.Live<Block>().Where(b => !b.isMoving).Select(b => b.transform.position)
			.Where(b => b.x + b.z > at.x + at.z + 0.5f).OrderBy(b => b.x + b.z).Take(6))
		{
			line += next.x > at.x + 0.5f ? " +x" : " +z";
			at = next;
		}
		var menus = new List<string>();
		if (game.mainMenu.GetComponent<CanvasGroup>().blocksRaycasts)
			menus.Add("main");
		var gameOver = game.gameOverMenu;
		if (gameOver.gameObject.activeInHierarchy && gameOver.GetComponent<CanvasGroup>().blocksRaycasts)
			menus.Add("game over: score " + gameOver.endScoreText.text + ", best " + gameOver.endHighScoreText.text);
		return line + " | menus: " + (menus.Count > 0 ? string.Join(", ", menus) : "none");
	}

	/// <summary>
	/// tap, key KEY, wait SECONDS, or click TYPE.METHOD [ARGUMENT]: a button's call on the scene's
	/// object, then one frame.
	/// </summary>
	public static void Run(string[] words)
	{
		if (words[0] == "tap")
			Engine.Tap();
		else if (words[0] == "key")
			Engine.Key((KeyCode)System.Enum.Parse(typeof(KeyCode), words[1]));
		else if (words[0] == "wait")
			Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
		else if (words[0] == "click")
		{
			var name = words[1].Split('.');
			// Only live scripts match, so an inactive menu can't be clicked; GetMethod finds
			// public methods only.
			var target = Engine.Live<MonoBehaviour>().First(b => b.GetType().Name == name[0]);
			var method = target.GetType().GetMethod(name[1]);
			// Arguments are parsed as enums, so only methods with enum parameters or none can be
			// called, e.g. click MainMenu.Hide.
			method.Invoke(target, method.GetParameters().Select((p, i) => System.Enum.Parse(p.ParameterType, words[2 + i])).ToArray());
			Engine.Frame();
		}
		else
			throw new System.ArgumentException("commands: tap, key S, wait SECONDS, click TYPE.METHOD [ARGUMENT]");
	}

	public static void Main()
	{
		Build();
		// Wakes and starts every live script before the first status line.
		Engine.Frame();
		System.Console.WriteLine(Status());
		string command;
		while ((command = System.Console.ReadLine()) != null)
		{
			var words = command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try
			{
				Run(words);
			}
			catch (System.Exception e)
			{
				// Reflection wraps a clicked method's exception, so its inner message is shown;
				// the status line still follows.
				System.Console.WriteLine("? " + (e.InnerException ?? e).Message);
			}
			System.Console.WriteLine(Status());
		}
	}
}
