/*
 * Pressing S saves a screenshot at four times screen resolution under a random number from 100 to
 * 99999.
 */
using UnityEngine;

public class ScreenMaker : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.S))
		{
			var rand = Random.Range(100, 100000);
			Application.CaptureScreenshot(@"D:\Screenshots\screen"+rand+".png", 4);
			Debug.Log("OK");
		}
	}
}
