/*
 * Xunit tests drive the game scene frame by frame through the static Engine harness. They check
 * the results through Engine's log lines (sounds, ads, share, open, screenshot), PlayerPrefs
 * values and live objects. The constructor gives each test a fresh prefs file and a fixed random
 * seed, then builds the scene, and Dispose deletes the file. Tests run one at a time because
 * Engine, PlayerPrefs.path and Random are static and shared. The helpers are meant to be called in
 * order: StartRun, then Steer, then Fall.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene as the start does, with its own prefs file, and runs frames.
/// </summary>
public class GameTests : System.IDisposable
{
	private readonly GameController game;
	/// <summary>
	/// GetTempFileName creates a new empty file for each test instance, so no stored highscore,
	/// diamonds or settings carry over between tests.
	/// </summary>
	private readonly string prefs = Path.GetTempFileName();

	public GameTests()
	{
		// This has to run before Scene.Build, so the scene reads and writes the fresh file from
		// its first frame.
		PlayerPrefs.path = prefs;
		// The fixed seed makes the Random-driven results repeat from run to run, which the counts
		// asserted after steering depend on.
		UnityEngine.Random.InitState(7);
		game = Scene.Build();
	}

	public void Dispose()
	{
		File.Delete(prefs);
	}

	/// <summary>
	/// The ball is looked up again on each access, so it finds the new ball after ChangeBall.
	/// </summary>
	private static Transform Ball => Object.FindObjectOfType<Player>().transform;
	private string Score => game.ingameMenu.scoreText.text;

	private static int Count(string start)
	{
		// Counts log lines by prefix, so "sound:" counts every sound and "sound: Click" counts
		// only clicks.
		return Engine.lines.Count(l => l.StartsWith(start));
	}

	private static void StartRun()
	{
		// The first frame lets the scene start before the tap arrives.
		Engine.Frame();
		Engine.Tap();
	}

	/// <summary>
	/// Taps when no block lies under the point 0.6 ahead of the ball, so it turns near a cell's centre.
	/// </summary>
	private static void Steer(float seconds)
	{
		RaycastHit hit;
		// Steering runs sixty iterations per second, so Steer(10) makes 600 iterations, each being
		// either one frame or one tap.
		for (int i = 0; i < seconds * 60; i++)
		{
			// The ray starts 0.6 ahead along the ball's facing and casts 100 units down. A miss
			// means the block ahead has ended, so the ball turns.
			if (Physics.Raycast(Ball.position + Ball.rotation * new Vector3(0, 0, 0.6f), Vector3.down, out hit, 100))
				Engine.Frame();
			else
				Engine.Tap();
		}
	}

	private void Fall()
	{
		// The 600-frame cap stops the loop even if the run never ends.
		for (int i = 0; i < 600 && game.isPlaying(); i++)
			Engine.Frame();
	}

	[Fact]
	public void Launch_LaysHalfThePoolAndRestsTheBallOnTheStartBlock()
	{
		Engine.Frame();
		Assert.Equal(10, Engine.Live<Block>().Count(b => b != game.startBlock));
		Assert.Equal(new Vector3(1, 0.75f, 1), Ball.position);
		Assert.Same(Ball, Camera.main.GetComponent<CameraFollow>().target);
		Assert.Contains(Engine.lines, l => l.StartsWith("ads: banner") && l.EndsWith(" shown"));
		Assert.Equal(0, Count("error"));
	}

	[Fact]
	public void Tap_StartsTheRun()
	{
		StartRun();
		Assert.True(game.isPlaying());
		Assert.False(game.mainMenu.GetComponent<CanvasGroup>().blocksRaycasts);
		Assert.True(Camera.main.GetComponent<CameraFollow>().canFollow);
		Assert.Equal(1, Count("sound: Click"));
		Assert.Equal(1, PlayerPrefs.GetInt("games_played"));
		Steer(0.6f);
		Assert.True(game.ingameMenu.scoreText.color.a > 0);
	}

	[Fact]
	public void Tap_WhilePlayingTurnsTheBallAndScores()
	{
		StartRun();
		Engine.Tap();
		Assert.Equal("1", Score);
		Assert.Equal(1, Count("sound: Switch"));
		// After one turn the ball's forward vector points along +x.
		Assert.True((Ball.rotation * new Vector3(0, 0, 1)).x > 0.99f);
		var x = Ball.position.x;
		Engine.Frame();
		Assert.True(Ball.position.x > x);
	}

	[Fact]
	public void Path_StreamsUnderASteeredRunNextToTheLastBlockInsideTheMargins()
	{
		StartRun();
		Steer(10);
		Assert.True(game.isPlaying());
		// Each path step adds 1 to x or to z, so x + z measures progress along the path.
		Assert.True(Ball.position.x + Ball.position.z > 25);
		Assert.Equal(-5, game.startBlock.transform.position.y);
		// Only blocks that are not moving are part of the laid path. Sorting by x + z puts them in
		// the order they were laid.
		var path = Engine.Live<Block>().Where(b => !b.isMoving).OrderBy(b => b.transform.position.x + b.transform.position.z).ToList();
		for (int i = 1; i < path.Count; i++)
		{
			var step = path[i].transform.position - path[i - 1].transform.position;
			Assert.Contains(step, new[] { new Vector3(1, 0, 0), new Vector3(0, 0, 1) });
			var bounds = path[i].cube.renderer.bounds;
			// The near edges of each block must stay within viewport x 0.328 to 1 and 0 to 0.672,
			// which keeps the path inside the side margins.
			Assert.InRange(Camera.main.WorldToViewportPoint(new Vector3(bounds.min.x, bounds.max.y, bounds.max.z)).x, 0.328f, 1);
			Assert.InRange(Camera.main.WorldToViewportPoint(new Vector3(bounds.max.x, bounds.max.y, bounds.min.z)).x, 0, 0.672f);
		}
	}

	[Fact]
	public void BlockColour_ChangesAtEachIntervalAlwaysToAnotherColour()
	{
		// With an interval of 2, the first point leaves the colour unchanged and the second starts
		// a tween. Run(1.1) lets that tween finish before the colour is compared.
		game.scoreIntervalToChangeColor = 2;
		Engine.Frame();
		var cube = Engine.Live<Block>().First(b => b != game.startBlock).cube.gameObject;
		for (int i = 0; i < 8; i++)
		{
			var before = cube.renderer.material.color;
			game.AddScore(1);
			Assert.False(LeanTween.isTweening(cube));
			game.AddScore(1);
			Engine.Run(1.1f);
			Assert.NotEqual(before, cube.renderer.material.color);
			Assert.Contains(cube.renderer.material.color, game.blockColors);
		}
	}

	[Fact]
	public void Gem_AddsTwoPointsAndADiamond()
	{
		game.gemAppearProbability = 2;
		StartRun();
		Steer(5);
		Fall();
		// The test relies on at least one gem being picked up within five seconds of steering.
		var gems = Count("sound: Diamond");
		Assert.True(gems > 0);
		Assert.Equal(gems, Count("particles:"));
		// Each turn scores one point and each gem scores two. For example, 7 Switch sounds and 2
		// gems give "11".
		Assert.Equal((Count("sound: Switch") + 2 * gems).ToString(), Score);
		Assert.Equal(gems, PlayerPrefs.GetInt("diamonds"));
	}

	[Fact]
	public void Fall_EndsTheRunWithTheGameOverMenuAndAnInterstitial()
	{
		StartRun();
		Steer(2);
		// The interstitial is loaded before the fall so there is one to show. It has not appeared
		// 2.9 s after the fall and has appeared by 3.1 s.
		GoogleMobileAd.LoadInterstitialAd();
		Fall();
		var y = Ball.position.y;
		Engine.Run(2.9f);
		Assert.Equal(1, Count("sound: Fall"));
		Assert.True(Ball.position.y < y - 5);
		Assert.True(game.gameOverMenu.gameObject.activeInHierarchy);
		Assert.Equal(0, game.gameOverMenu.gameOverLabel.rectTransform.anchoredPosition.x);
		Assert.Equal(Score, game.gameOverMenu.endScoreText.text);
		Assert.Equal(Score, PlayerPrefs.GetInt("highscore").ToString());
		Assert.Equal(0, game.ingameMenu.scoreText.color.a);
		Assert.Equal(0, Count("ads: interstitial shown"));
		Engine.Run(0.2f);
		Assert.Equal(1, Count("ads: interstitial shown"));
	}

	[Fact]
	public void Prefs_HighScoreKeptOnlyWhenBeatenAndDiamondsSummed()
	{
		StartRun();
		game.AddDiamond();
		game.AddDiamond();
		Fall();
		game.gameOverMenu.RestartButtonEvent();
		// The main menu only takes taps a short time after a restart, so this wait lets the tap
		// start the second run.
		Engine.Run(0.6f);
		Engine.Tap();
		game.AddDiamond();
		Fall();
		// The high score of 4 must survive the shorter second run, while diamonds add up to 2 + 1
		// = 3.
		Assert.Equal(4, PlayerPrefs.GetInt("highscore"));
		Assert.Equal("4", game.gameOverMenu.endHighScoreText.text);
		Assert.Equal(3, PlayerPrefs.GetInt("diamonds"));
	}

	[Fact]
	public void Ads_OffSkipsTheBannerAndTheInterstitial()
	{
		PlayerPrefs.SetInt("ads", 0);
		GoogleMobileAd.LoadInterstitialAd();
		StartRun();
		Fall();
		Engine.Run(3.1f);
		Assert.Equal(0, Count("ads: banner"));
		Assert.Equal(0, Count("ads: interstitial shown"));
	}

	[Fact]
	public void Restart_ResetsTheRunAndTheScoreText()
	{
		var camera = Camera.main.transform.position;
		StartRun();
		Steer(2);
		Fall();
		Assert.NotEqual("0", Score);
		game.gameOverMenu.RestartButtonEvent();
		// A tap right after a restart starts nothing, because the menu does not yet block
		// raycasts.
		Engine.Tap();
		Assert.False(game.isPlaying());
		Assert.Equal("0", Score);
		Assert.Equal(2, Count("sound: Click"));
		Assert.Equal(new Vector3(1, 0.75f, 1), Ball.position);
		Assert.Equal(camera, Camera.main.transform.position);
		Assert.Equal(10, Engine.Live<Block>().Count(b => b != game.startBlock));
		// A restart sets the last laid block back to the first colour.
		Assert.Equal(game.blockColors[0], Engine.Live<Block>().Last().cube.renderer.material.color);
		Engine.Run(0.5f);
		Assert.True(game.mainMenu.GetComponent<CanvasGroup>().blocksRaycasts);
		Engine.Tap();
		Assert.True(game.isPlaying());
	}

	[Fact]
	public void Share_HandsTheScreenToTheShareIntent()
	{
		Engine.Frame();
		game.gameOverMenu.ShareButtonEvent();
		Engine.Frame();
		Assert.DoesNotContain(Engine.lines, l => l.StartsWith("error:"));
		// The shared image is expected at 1280x800.
		Assert.EndsWith("image 1280x800", Engine.lines.Single(l => l.StartsWith("share: Share your result |")));
	}

	[Fact]
	public void Rate_OpensTheStoreAddress()
	{
		Engine.Frame();
		game.gameOverMenu.RateButtonEvent();
		Assert.Contains("open: google_play_link", Engine.lines);
	}

	[Fact]
	public void RemoveAds_StoresTheChoiceAndRemovesTheBanner()
	{
		Engine.Frame();
		game.RemoveAds();
		Assert.Equal(0, PlayerPrefs.GetInt("ads", 1));
		Assert.Contains(Engine.lines, l => l.StartsWith("ads: banner") && l.EndsWith(" hidden"));
		Assert.Contains(Engine.lines, l => l.StartsWith("ads: banner") && l.EndsWith(" destroyed"));
	}

	[Fact]
	public void ChangeBall_RebuildsTheBallFromTheStoredChoice()
	{
		Engine.Frame();
		PlayerPrefs.SetInt("ball", 1);
		game.ChangeBall();
		Engine.Frame();
		Assert.Single(Engine.Live<Player>());
		Assert.Equal(game.ballPrefabs[1].renderer.material.color, Ball.renderer.material.color);
		Assert.Equal(new Vector3(1, 0.75f, 1), Ball.position);
		Assert.Same(Ball, Camera.main.GetComponent<CameraFollow>().target);
	}

	[Fact]
	public void Taps_NeitherStartNorTurnInOtherStates()
	{
		Engine.Frame();
		game.SetState(GameController.GameState.Store);
		Engine.Tap();
		Assert.False(game.isPlaying());
		// In the Store state a tap makes no sound at all.
		Assert.Equal(0, Count("sound:"));
		game.SetState(GameController.GameState.Prepare);
		StartRun();
		Fall();
		// Once the run has ended by falling, a tap neither turns nor scores.
		Engine.Tap();
		Assert.False(game.isPlaying());
		Assert.Equal(0, Count("sound: Switch"));
	}

	[Fact]
	public void Sound_OffMutesEveryEffect()
	{
		PlayerPrefs.SetInt("sound", 0);
		StartRun();
		Engine.Tap();
		Assert.Equal("1", Score);
		Assert.Equal(0, Count("sound:"));
	}

	[Fact]
	public void ScreenshotKey_AsksForAScreenshotAtFourTimesTheSize()
	{
		Engine.Frame();
		Engine.Key(KeyCode.S);
		// Exactly one screenshot request must be logged per key press.
		Assert.Equal(1, Engine.lines.Count(l => l.StartsWith(@"screenshot: D:\Screenshots\screen") && l.EndsWith(".png at 4x size")));
		Assert.Contains("log: OK", Engine.lines);
	}

	[Fact]
	public void Camera_FollowsAtItsHeightStopsAtAFallAndResets()
	{
		var camera = Camera.main.transform;
		var start = camera.position;
		StartRun();
		Steer(3);
		Assert.True(camera.position.x + camera.position.z > start.x + start.z + 5);
		// The camera keeps its height to three decimal places while it follows.
		Assert.Equal(start.y, camera.position.y, 3);
		Fall();
		var stopped = camera.position;
		Engine.Run(1);
		// After the fall the camera stays where it stopped, and RestartButtonEvent puts it back at
		// its start position.
		Assert.Equal(stopped, camera.position);
		game.gameOverMenu.RestartButtonEvent();
		Assert.Equal(start, camera.position);
	}
}
