/*
 * Shows or hides the score: fades its text to full or zero alpha over half a second and turns
 * raycast blocking on or off to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameMenu : MonoBehaviour {

	public Text scoreText;

	private float time = 0.5f;

	private void Start () 
	{
	
	}

	public void Show()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		LeanTween.alphaText(scoreText.rectTransform, 1, time);
	}

	public void Hide()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		LeanTween.alphaText(scoreText.rectTransform, 0, time);
	}
}
