/*
 * Controls background music through static state: one current AudioSource and a music-enabled flag
 * cached from player prefs. playMusic registers the source as current. The stop and fade methods
 * act only on that source, so they do nothing until playMusic has run.
 */
using UnityEngine;

public class DCAudioController
{
	//basic
	public const string ClipConfirm					= "confirm";
	public const string ClipAlert						= "alert";
	public const string ClipCancel					= "cancel";
	public const string ClipReConfirm					= "reconfirm";
	
	/// <summary>
	/// Three states: 0 means not yet read from prefs, 1 means enabled and -1 means disabled.
	/// </summary>
	private static int _enableMusic = 0;
	public static bool enableMusic {
		get {
			if (_enableMusic == 0) _enableMusic = PlayerPrefs.GetInt(Constants.prefEnableMusic, 1);
			return _enableMusic == 1;
		}
		set {
			// Off is stored as -1 rather than 0, so the getter does not treat it as unread and
			// reload it.
			int number = value ? 1 : -1;
			_enableMusic = number;
			PlayerPrefs.SetInt(Constants.prefEnableMusic, number);
			
			if (_currentBgm != null) {
				_currentBgm.mute = !enableMusic;
				if (enableMusic) {
					// Unmuting alone does not resume a stopped track, so it is restarted at
					// bgmVolume.
					if (!_currentBgm.isPlaying) {
						_currentBgm.volume = bgmVolume; 
						_currentBgm.Play();
					}
				}
			}
		}
	}

	private static float bgmVolume = 1f;	
	private static AudioSource _currentBgm = null;
	public static void playMusic(AudioSource audio, float fadeIn = 0) {
		if (enableMusic) {
			audio.mute = false;
			audio.Play();
			if (fadeIn > 0) {
				// The fade-in starts from 0.3 rather than silence and tweens up to bgmVolume.
				audio.volume = 0.3f;
				TweenVolume.Begin(audio.gameObject, fadeIn, bgmVolume);
			} else {
				audio.volume = bgmVolume;
			}
		} else {
			audio.mute = true;
		}
		
		// The source is recorded even when muted, so a later enableMusic = true can unmute and
		// play it.
		_currentBgm = audio;
	}
	
	public static void stopMusic(float fadeOut = 0) {
		if (enableMusic && _currentBgm != null && _currentBgm.isPlaying) {
			if (fadeOut > 0) {
				// A fade-out only tweens the volume to 0; the source is not stopped.
				TweenVolume.Begin(_currentBgm.gameObject, fadeOut, 0.0f);
			} else {
				_currentBgm.Stop();
			}
		}
	}
	
	public static void fadeOutMusic(float fadeOut) {
		if (enableMusic && _currentBgm != null) {
			// Dims to 0.1 rather than silence; fadeInMusic tweens back to bgmVolume.
			TweenVolume.Begin(_currentBgm.gameObject, fadeOut, 0.1f);
		}
	}
	
	public static void fadeInMusic(float fadeIn) {
		if (enableMusic && _currentBgm != null) {
			TweenVolume.Begin(_currentBgm.gameObject, fadeIn, bgmVolume);
		}
	}
}
