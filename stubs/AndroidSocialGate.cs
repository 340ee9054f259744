// Plain stand-in for the share plug-in: prints what the phone's share sheet would be handed.
using UnityEngine;

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
	{
		Engine.Print("share: " + caption + " | " + message + " | image " + texture.width + "x" + texture.height);
	}
}
