/*
 * Runs the zigzag round: a fixed pool of blocks forms a path in which each new block is offset
 * from the last along x or z, and while playing, blocks whose pivot reaches the bottom tenth of
 * the screen sink and are replaced at the path's end. A tap in Prepare starts play; while Playing
 * each tap turns the ball and scores a point. Player calls OnGameOver when the ball has nothing
 * below it, which saves highscore and diamonds; RestartGame rebuilds the path, ball and camera.
 * The "ads" pref gates banners and interstitials.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	private const string ADMOB_ANDROID_BANNER_ID = "ADMOB_ANDROID_BANNER_ID_PLACEHOLDER";
	private const string ADMOB_ANDROID_INTERSTITIAL_ID = "ADMOB_ANDROID_INTERSTITIAL_ID_PLACEHOLDER";
	private const string ADMOB_IOS_BANNER_ID = "ADMOB_IOS_BANNER_ID_PLACEHOLDER";
	private const string ADMOB_IOS_INTERSTITIAL_ID = "ADMOB_IOS_INTERSTITIAL_ID_PLACEHOLDER";
	
	private const string ADMOB_ANDROID_BANNER_ID2 = "ADMOB_ANDROID_BANNER_ID2_PLACEHOLDER";
	private const string ADMOB_ANDROID_INTERSTITIAL_ID2 = "ADMOB_ANDROID_INTERSTITIAL_ID2_PLACEHOLDER";
	private const string ADMOB_IOS_BANNER_ID2 = "ADMOB_IOS_BANNER_ID_PLACEHOLDER";
	private const string ADMOB_IOS_INTERSTITIAL_ID2 = "ADMOB_IOS_INTERSTITIAL_ID_PLACEHOLDER";
	
	/// <summary>
	/// Only Prepare lets a tap start a round; only Playing lets taps steer and blocks sink.
	/// </summary>
	public enum GameState
	{
		Prepare,
		Playing,
		GameOver,
		Store
	}
	
	
	public GameObject[] ballPrefabs;
	
	public GameObject gemPrefab;
	public Block startBlock;
	
	public Material blockMaterial;
	
	public float blockSize = 1;
	public float gameFieldWidth = 5.5f;
	public int poolSize = 20;
	
	public Vector3 startBlockPosition = Vector3.zero;
	
	public Color[] blockColors;
	
	public int scoreIntervalToChangeColor = 50;
	public float changeColorDelay = 1;
	
	public SoundManager soundManager;
	
	public MainMenu mainMenu;
	public IngameMenu ingameMenu;
	public GameOverMenu gameOverMenu;
	public StoreMenu storeMenu;
	
	/// <summary>
	/// One chance in this value: with 8, Random.Range(0, 8) == 1 gives 1 in 8.
	/// </summary>
	public int gemAppearProbability = 8;
	
	/// <summary>
	/// True steps the next block along +z, false along +x, the axes Player moves on for each
	/// direction.
	/// </summary>
	private bool blockDirectionIsLeft;	
	private Block currentBlock;
	private Block[] blocks;
	private Player playerBall;
	private GameState gameState;
	private float screenWidthShift;
	
	private int score;
	private int diamonds;
	private int nextScoreToChangeBlocksColor;
	private Color currentColor = Color.white;
	private GoogleMobileAdBanner banner;
	
	private void Awake()
	{
		startBlock.renderer.material.color = blockColors[0];
		currentColor = blockColors[0];
		
		// E.g. orthographic size 5 at aspect 0.5625 gives 5.625, so a 5.5 field leaves about 0.011
		// of the viewport per side; a field wider than the screen gives 0.
		float screenWidth = 2.0f * Camera.main.orthographicSize * Camera.main.aspect;
		screenWidthShift = Mathf.Max(1 - gameFieldWidth / screenWidth, 0) / 2;
		
		nextScoreToChangeBlocksColor = scoreIntervalToChangeColor;		
		
		CreateBlocksPool();
		
		blockDirectionIsLeft = Random.Range(0, 2) == 1 ? true : false;
		// Every placement starts from currentBlock, so the path begins at the start block.
		currentBlock = startBlock;
		
		for (int i = 0; i < poolSize / 2; i++)
			PutBlock();
		
		CreateBall();
		
		LeanTween.move(startBlock.gameObject, startBlockPosition, 0.5f);
	}
	
	private void Start()
	{
		if (!GoogleMobileAd.IsInited)
		{
			GoogleMobileAd.Init();
		}
		
		if (Random.Range(0, 2) == 1)
		{
			GoogleMobileAd.SetBannersUnitID(ADMOB_ANDROID_BANNER_ID2, ADMOB_IOS_BANNER_ID2, string.Empty);
			GoogleMobileAd.SetInterstisialsUnitID(ADMOB_ANDROID_INTERSTITIAL_ID2, ADMOB_IOS_INTERSTITIAL_ID2, string.Empty);
		}
		else
		{
			GoogleMobileAd.SetBannersUnitID(ADMOB_ANDROID_BANNER_ID, ADMOB_IOS_BANNER_ID, string.Empty);
			GoogleMobileAd.SetInterstisialsUnitID(ADMOB_ANDROID_INTERSTITIAL_ID, ADMOB_IOS_INTERSTITIAL_ID, string.Empty);
		}
		
		// "ads" defaults to 1; RemoveAds sets it to 0, which also stops interstitial loads and
		// shows.
		if(PlayerPrefs.GetInt("ads", 1) == 1)
		{
			banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
			if(banner != null)
			{
				banner.Show();
			}
		}

		LoadInterstitialAd();
	}
	
	private void LoadInterstitialAd()
	{
		if(Random.Range(0, 3) == 1 && PlayerPrefs.GetInt("ads", 1) == 1)
		{
			GoogleMobileAd.LoadInterstitialAd();
		}
	}
	
	private void ShowInterstitialAd()
	{
		if(PlayerPrefs.GetInt("ads", 1) == 1)
		{
			if(GoogleMobileAd.IsInterstitialReady)
			{
				GoogleMobileAd.ShowInterstitialAd();
			}
		}
	}
	
	private void CreateBall()
	{
		int ballType = PlayerPrefs.GetInt("ball", 0);
		
		playerBall = ((GameObject)Instantiate(ballPrefabs[ballType])).GetComponent<Player>();	
		playerBall.transform.position = getBallStartPosition();
		
		Camera.main.GetComponent<CameraFollow>().target = playerBall.transform;
	}
	
	private Vector3 getBallStartPosition()
	{
		// Keeps the prefab's x and z and rests the ball on the start block: start y 0, block
		// height 1 and ball height 0.5 give y 0.75.
		return new Vector3(
			playerBall.transform.position.x,
				startBlockPosition.y + startBlock.renderer.bounds.size.y/2 + playerBall.renderer.bounds.size.y/2,
				playerBall.transform.position.z
			);
	}
	
	private void PutBlock()
	{		
		Block nextBlock = getFreeBlock();		
		
		// Every placement turns the gem on or off, so a recycled block does not keep its old gem.
		if (Random.Range(0, gemAppearProbability) == 1)
		{
			nextBlock.gemStone.gameObject.SetActive(true);
			nextBlock.SetGemRenderersEnabled(true);
		}
		else
			nextBlock.gemStone.gameObject.SetActive(false);		
		
		nextBlock.cube.renderer.material.color = currentColor;
		
		if (nextBlock == null)
		{
			Debug.LogError("Increase pool size");
		}
		
		if (!blockDirectionIsLeft)
			nextBlock.transform.position = getNextPosition(nextBlock, false);
		else
			nextBlock.transform.position = getNextPosition(nextBlock, true);
		
		// Net effect of these checks: a block stepping left whose left-upper corner passes the
		// left margin, or stepping right whose right-upper corner passes the right margin, flips
		// the flag, and the later check for the new direction, still seeing that corner past the
		// margin, moves it to the other step.
		if (blockDirectionIsLeft)
		{
			if (Camera.main.WorldToViewportPoint(getLeftUpperCorner(nextBlock.cube.renderer)).x < screenWidthShift)
			{
				blockDirectionIsLeft = false;
				nextBlock.transform.position = getNextPosition(nextBlock, true);
			}
		}
		else if (!blockDirectionIsLeft)
		{
			if (Camera.main.WorldToViewportPoint(getRightUpperCorner(nextBlock.cube.renderer)).x > 1 - screenWidthShift)
			{	
				blockDirectionIsLeft = true;
				nextBlock.transform.position = getNextPosition(nextBlock, false);
			}		
		}		
		
		if (blockDirectionIsLeft)
		{
			if (Camera.main.WorldToViewportPoint(getRightUpperCorner(nextBlock.cube.renderer)).x > 1 - screenWidthShift)
			{
				nextBlock.transform.position = getNextPosition(nextBlock, true);
			}
		}
		
		if (!blockDirectionIsLeft)
		{
			if (Camera.main.WorldToViewportPoint(getLeftUpperCorner(nextBlock.cube.renderer)).x < screenWidthShift)
			{	
				nextBlock.transform.position = getNextPosition(nextBlock, false);
			}		
		}		
		
		currentBlock = nextBlock;
		blockDirectionIsLeft = Random.Range(0, 2) == 0 ? false : true;
	}
	
	private Block getFreeBlock()
	{
		for (int i = 0; i < blocks.Length; i++)
		{
			
			// Hands out the first inactive block; null once all are active, which includes blocks
			// still sinking.
			if (!blocks[i].gameObject.activeInHierarchy)
			{
				blocks[i].SetActive(true);
				return blocks[i];
			}
		}
		
		return null;
	}
	
	private Vector3 getNextPosition(Block nextBlock, bool putOnLeft)
	{		
		var nextPositionVector = currentBlock.transform.position;
		
		// Adds half of both blocks' sizes on every axis, resets y, then takes one axis back: from
		// (0, 0, 0) with blockSize 1, left gives (0, 0, 1) and right (1, 0, 0).
		nextPositionVector += currentBlock.cube.renderer.bounds.size / 2 + nextBlock.cube.renderer.bounds.size / 2;
		
		nextPositionVector.y = currentBlock.transform.position.y;
		
		if (putOnLeft)
			nextPositionVector.x -= blockSize;
		else
			nextPositionVector.z -= blockSize;
		
		return nextPositionVector;
	}
	
	private void Update ()
	{
		
		if (Input.GetMouseButtonDown(0))
		{
			
			if (isPlaying())
			{
				playerBall.ChangeDirection();
				soundManager.PlaySound(soundManager.switchSound);
				AddScore(1);
			}
			
			
			
			else if (canStartGame())
			{
				
				
				// The in-game menu appears half a second after the main menu starts hiding;
				// games_played counts each start.
				mainMenu.Hide();
				
				LeanTween.delayedCall(0.5f, () =>
                 {
					ingameMenu.Show();
				});
				

				Camera.main.GetComponent<CameraFollow>().canFollow = true;
				soundManager.PlaySound(soundManager.clickSound);
				
				PlayerPrefs.SetInt("games_played", PlayerPrefs.GetInt("games_played", 0) + 1);
				
				gameState = GameState.Playing;
			}
			
		}
		
		
		
		if (isPlaying())
		{
			
			// The start block is outside the pool; clearing isEnabled at once stops a second Move
			// during its one-second fall.
			if (startBlock.isEnabled && isBlockUnderBall(startBlock))
			{
				
				startBlock.Move();
				startBlock.isEnabled = false;
			}
			
			for (int i = 0; i < blocks.Length; i++)
			{
				// isMoving does the same for pool blocks; each block that starts sinking adds one
				// block at the path's end.
				if (blocks[i].gameObject.activeInHierarchy
				    && !blocks[i].isMoving
				    && isBlockUnderBall(blocks[i]))
				{					
					blocks[i].Move();
					PutBlock();				
				}
			}
		}
		
	}
	
	private bool canStartGame()
	{
		bool overGUIElement = false;
		// Any touch over a UI element blocks the start; with no touches, only the state decides.
		foreach (Touch touch in Input.touches)
		{
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
			{
				overGUIElement = true;
			}
		}
		
		return gameState == GameState.Prepare && overGUIElement == false;
	}
	
	private bool isBlockUnderBall(Block block)
	{
		// Tests only the block's pivot, not the ball: a viewport y of 0.1 or less counts.
		if (Camera.main.WorldToViewportPoint(block.transform.position).y <= 0.1f)
			return true;
		else
			return false;		
		
	}
	
	private void CreateBlocksPool()
	{
		
		Transform blocksPool = new GameObject ("BlocksPool").transform;
		
		blocks = new Block[poolSize];
		for (int i = 0; i < blocks.Length; i++)
		{						
			GameObject blockObject = new GameObject("Block");			
			blocks[i] = blockObject.AddComponent<Block>();
			
			blocks[i].transform.parent = blocksPool;
			
			blocks[i].cube = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			blocks[i].cube.parent = blocks[i].transform;			
			blocks[i].cube.localScale = new Vector3(blockSize, startBlock.transform.localScale.y, blockSize);
			
			blocks[i].gemStone = ((GameObject)Instantiate(gemPrefab)).transform;
			blocks[i].gemStone.parent = blocks[i].transform;
			
			Renderer gemRenderer = blocks[i].gemStone.FindChild("Renderer").renderer;
			// Seats the gem 0.11 above the cube top: cube height 1 and gem height 0.5 give 0.5 +
			// 0.25 + 0.11 = 0.86.
			blocks[i].gemStone.localPosition = new Vector3(0, blocks[i].cube.renderer.bounds.size.y / 2 + gemRenderer.bounds.size.y / 2 + 0.11f, 0);
			
			blocks[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// Top corners used against the margins: this one has the lowest x and highest z, the next the
	/// highest x and lowest z.
	/// </summary>
	private Vector3 getLeftUpperCorner(Renderer blockRenderer)
	{
		return new Vector3(blockRenderer.bounds.min.x, blockRenderer.bounds.max.y, blockRenderer.bounds.max.z);
	}
	
	private Vector3 getRightUpperCorner(Renderer blockRenderer)
	{
		return new Vector3(blockRenderer.bounds.max.x, blockRenderer.bounds.max.y, blockRenderer.bounds.min.z);
	}
	
	public void AddScore(int value)
	{
		score += value;
		ingameMenu.scoreText.text = score.ToString();
		
		// One change per call, then the threshold moves on one interval: with 50, going from 49 to
		// 51 changes colour and sets the next threshold to 100.
		if (score >= nextScoreToChangeBlocksColor)
		{
			ChangeBlocksColor();
			nextScoreToChangeBlocksColor += scoreIntervalToChangeColor;
		}
	}
	
	public void AddDiamond()
	{
		diamonds += 1;
		AddScore(2);
		soundManager.PlaySound(soundManager.diamondSound);
	}
	
	private void ChangeBlocksColor()
	{
		currentColor = getRandomColor();
		// Sinking blocks, whose object is tweening, keep their colour; other active blocks fade
		// over changeColorDelay seconds.
		foreach (var block in blocks)
		{
			if (block.gameObject.activeInHierarchy)
			{
				if (!LeanTween.isTweening(block.gameObject))
				{
					LeanTween.color(block.cube.gameObject, currentColor, changeColorDelay);
				}
			}
		}
	}
	
	private Color getRandomColor()
	{
		// List.Remove drops only the first entry equal to the current colour.
		List<Color> colors = new List<Color>(blockColors);
		colors.Remove(currentColor);
		return colors[Random.Range(0, colors.Count)];
	}
	
	public void OnGameOver()
	{
		// Leaving Playing stops Player's ground check, so one fall calls this once.
		gameState = GameState.GameOver;
		soundManager.PlaySound(soundManager.fallSound);
		Camera.main.GetComponent<CameraFollow>().canFollow = false;
		
		if (PlayerPrefs.GetInt("highscore", 0) < score)
			PlayerPrefs.SetInt("highscore", score);
		
		PlayerPrefs.SetInt("diamonds", PlayerPrefs.GetInt("diamonds") + diamonds);
		
		ingameMenu.Hide();
		gameOverMenu.gameObject.SetActive(true);
		gameOverMenu.Show(score);
		
		// The interstitial is tried three seconds later, only if already loaded.
		LeanTween.delayedCall(3, ()=>{ShowInterstitialAd();});
	}
	
	public void RestartGame()
	{
		score = 0;
		ingameMenu.scoreText.text = score.ToString();
		diamonds = 0;
		currentColor = blockColors[0];
		nextScoreToChangeBlocksColor = scoreIntervalToChangeColor;
		
		startBlock.transform.position = startBlockPosition;
		startBlock.SetActive(true);
		
		// Pool blocks are freed first so the rebuilt path reuses them from index 0.
		foreach (var block in blocks)
			block.SetActive(false);
		
		blockDirectionIsLeft = Random.Range(0, 2) == 1 ? true : false;
		currentBlock = startBlock;
		
		for (int i = 0; i < poolSize / 2; i++)
			PutBlock();
		
		ChangeBall();
		Camera.main.GetComponent<CameraFollow>().Reset();
		
		LeanTween.delayedCall(0.5f, () =>
                 {
			mainMenu.Show();
		});
		
		// Prepare returns after half a second, so taps in that window neither start nor steer.
		LeanTween.delayedCall(0.5f, () =>
                 {
			gameState = GameState.Prepare;
		});
		
		LoadInterstitialAd();
	}
	
	public void ChangeBall()
	{
		Destroy(playerBall.gameObject);
		CreateBall();
	}
	
	public bool isPlaying()
	{
		return gameState == GameState.Playing;
	}
	
	public void SetState(GameState state)
	{
		gameState = state;
	}
	
	
	/// <summary>
	/// Start, LoadInterstitialAd and ShowInterstitialAd all read "ads", so 0 stops later ads too.
	/// </summary>
	public void RemoveAds()
	{
		PlayerPrefs.SetInt("ads", 0);
		if(banner != null)
		{
			banner.Hide();
			GoogleMobileAd.DestroyBanner (banner.id);
		}
	}
}
