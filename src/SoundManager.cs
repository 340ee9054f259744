/*
 * Holds four sound sources; PlaySound plays one only while the "sound" pref is 1, its default.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	public AudioSource clickSound;
	public AudioSource switchSound;
	public AudioSource diamondSound;
	public AudioSource fallSound;
	
	void Start () 
	{	
		
	}
	
	public void PlaySound(AudioSource sound)
	{
		if (PlayerPrefs.GetInt("sound", 1) == 1)
			sound.Play();
	}
}
