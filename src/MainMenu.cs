using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	public Text titleText;

	private float time = 0.5f;

	/// <summary>
	/// Show and Hide fade the title over 0.5 s and toggle input blocking.
	/// </summary>
	public void Show()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		LeanTween.alphaText(titleText.rectTransform, 1, time);
	}

	public void Hide()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		LeanTween.alphaText(titleText.rectTransform, 0, time);
	}
}
