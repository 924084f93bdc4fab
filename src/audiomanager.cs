/*
 * Publishes itself as a static instance in Awake. Set_sound plays the clip at the enum's index on
 * the first idle AudioSource; if every source is busy, nothing plays.
 */
using UnityEngine;
using LitJson;

public class audiomanager : MonoBehaviour {

	public static audiomanager audioMNG;

	public AudioClip[] clips;
	public AudioSource[] asr;

	void Awake()
	{
		audioMNG = this;
	}

	public void Set_volume(float vol)
	{
		AudioListener.volume = vol;
	}
	
	public void Set_sound(SOUNDINX inx)
	{
		for (int a = 0; a < asr.Length; a++) {
			if (!asr [a].isPlaying) {
				asr [a].clip = clips [(int)inx];
				asr [a].Play ();
				break;
			}
		}

	}
}
