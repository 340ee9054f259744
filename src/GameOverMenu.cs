/*
 * Slides the game-over label, window and restart, share and rate buttons in from beyond the
 * canvas's left edge one after another, fills in the score and stored highscore, and slides them
 * back out on Hide. Show sets gameController and xLeft, so it must run before Hide or
 * RestartButtonEvent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour 
{	
	public RectTransform canvas;
	
	public Text gameOverLabel;	
	public Image gameOverWindow;	
	public Text endScoreText;
	public Text endHighScoreText;
	
	public RectTransform restartButton;	
	public RectTransform shareButton;
	public RectTransform rateButton;
	
	/// <summary>
	/// Hide's target for every element: the rate button's anchored x read right after Show moves it
	/// off-screen.
	/// </summary>
	private float xLeft;
	
	private GameController gameController;
	
	/// <summary>
	/// Extra distance past the canvas half-width so elements start fully hidden.
	/// </summary>
	private float xShift = 100;	
	
	private float showTime = 0.5f;
	private float hideTime = 0.25f;
	
	private float startDelay = 1;
	private float showDelay = 0.2f;
	private float hideDelay = 0.1f;	
	
	string androidGameURL = "google_play_link";
	string iOSGameURL = "https://apps.example/app/id0000000000";
	
	private void Start () 
	{		
		
	}
	
	public void Show(int score)
	{		
		gameController = FindObjectOfType<GameController>();		
		
		// E.g. a canvas 800 wide gives x = -400 - 100 = -500.
		gameOverLabel.rectTransform.position = new Vector3(-canvas.sizeDelta.x * 0.5f - xShift , gameOverLabel.rectTransform.position.y);
		gameOverWindow.rectTransform.position = new Vector3(-canvas.sizeDelta.x * 0.5f - xShift, gameOverWindow.rectTransform.position.y);
		restartButton.position = new Vector3(-canvas.sizeDelta.x * 0.5f - xShift, restartButton.position.y);
		shareButton.position = new Vector3(-canvas.sizeDelta.x * 0.5f - xShift, shareButton.position.y);
		rateButton.position = new Vector3(-canvas.sizeDelta.x * 0.5f - xShift, rateButton.position.y);
		
		xLeft = rateButton.anchoredPosition.x;
		
		endScoreText.text = score.ToString();
		endHighScoreText.text = PlayerPrefs.GetInt("highscore", 0).ToString();
		
		// Lets the buttons take clicks; Hide turns it off so the departing panel ignores taps.
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		// Each element takes half a second and starts are staggered by 0.2 s: label at 1 s, window
		// at 1.2, then buttons at 1.4, 1.6 and 1.8.
		LeanTween.moveX(gameOverLabel.rectTransform, 0, showTime).setDelay(startDelay).setEase(LeanTweenType.easeOutSine);
		LeanTween.moveX(gameOverWindow.rectTransform, 0, showTime).setDelay(startDelay + showDelay).setEase(LeanTweenType.easeOutSine);		
		
		LeanTween.moveX(restartButton, 0, showTime).setDelay(startDelay + 2 * showDelay).setEase(LeanTweenType.easeOutSine);
		LeanTween.moveX(shareButton, 0, showTime).setDelay(startDelay + 3 * showDelay).setEase(LeanTweenType.easeOutSine);
		LeanTween.moveX(rateButton, 0, showTime).setDelay(startDelay + 4 * showDelay).setEase(LeanTweenType.easeOutSine);
	}
	
	public void Hide()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		
		// Leaves in the same order in a quarter second each, starting 0.1 s apart from 0 to 0.4 s.
		LeanTween.moveX(gameOverLabel.rectTransform, xLeft, hideTime).setEase(LeanTweenType.easeInSine);
		LeanTween.moveX(gameOverWindow.rectTransform, xLeft, hideTime).setDelay(hideDelay).setEase(LeanTweenType.easeInSine);
		
		LeanTween.moveX(restartButton, xLeft, hideTime).setDelay(2 * hideDelay).setEase(LeanTweenType.easeInSine);
		LeanTween.moveX(shareButton, xLeft, hideTime).setDelay(3 * hideDelay).setEase(LeanTweenType.easeInSine);
		LeanTween.moveX(rateButton, xLeft, hideTime).setDelay(4 * hideDelay).setEase(LeanTweenType.easeInSine);
	}
	
	public void RestartButtonEvent()
	{
		Hide();
		
		gameController.RestartGame();
		gameController.soundManager.PlaySound(gameController.soundManager.clickSound);
	}
	
	public void ShareButtonEvent()
	{		
		StartCoroutine(ShareScreen());
		
		// The screen can be read only once the frame is drawn.
		IEnumerator ShareScreen()
		{
			yield return new WaitForEndOfFrame();
			
			// Copies the whole screen into an RGB texture without mipmaps and passes it to the
			// share intent; the texture is destroyed right after that call.
			Texture2D sharedTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			sharedTexture.ReadPixels(new Rect(0,0,Screen.width, Screen.height), 0, 0);
			sharedTexture.Apply();
			AndroidSocialGate.StartShareIntent("Share your result", "Check my score in ZigZag Runner, can you beat me?", sharedTexture, string.Empty);
			Destroy(sharedTexture);
		}
	}
	
	public void RateButtonEvent()
	{
		Application.OpenURL(androidGameURL);
	}
}
