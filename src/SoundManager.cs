/*
 * Routes SoundEntity playback to GameManager's ambient, music, SFX or UI source by the sound's
 * type, as one-shots or loops. Looping music goes through PlayBackgroundMusic, which keeps the
 * playing music in currentMusicSound and saves the clip and time of a resumable track it replaces.
 * It then either loops a clip or chains playlist clips through GameManager's delayed music
 * callback. Fades swap clips by tweening the volume down and then up with iTween.
 */
using UnityEngine;

public static class SoundManager
{
	private const float FADE_TIME = 0.2f;
	/// <summary>
	/// Silence in seconds between the end of one playlist clip and the start of the next.
	/// </summary>
	private const float MUSIC_PLAYLIST_DELAY = 3f;

	/// <summary>
	/// The music PlayBackgroundMusic last started; Stop on a music sound clears it.
	/// </summary>
	private static SoundEntity currentMusicSound;

	public static void Play(this SoundEntity sound)
	{
		if (sound == null)
			return;

		switch (sound.type)
		{
			case SoundType.Ambient:
				if (sound.isLooping)
					PlayLooping(GameManager.Instance.ambientSource, sound);
				else
					PlayOneShot(GameManager.Instance.ambientSource, sound);
				break;
			case SoundType.Music:
				if (sound.isLooping)
					PlayBackgroundMusic(sound);
				else
					PlayOneShot(GameManager.Instance.musicSource, sound);
				break;
			case SoundType.SFX:
				PlayOneShot(GameManager.Instance.sfxSource, sound);
				break;
			case SoundType.UI:
				PlayOneShot(GameManager.Instance.uiSource, sound);
				break;
		}
	}

	public static void Stop(this SoundEntity sound)
	{
		switch (sound.type)
		{
			case SoundType.Ambient:
				GameManager.Instance.ambientSource.Stop();
				break;
			case SoundType.Music:
				GameManager.Instance.musicSource.Stop();
				// Nothing plays now, so the music asked for next starts again, and a playlist waits
				// for no next track.
				currentMusicSound = null;
				GameManager.Instance.StopDelayMusicPlaylist();
				break;
			case SoundType.SFX:
				GameManager.Instance.sfxSource.Stop();
				break;
			case SoundType.UI:
				GameManager.Instance.uiSource.Stop();
				break;
		}
	}

	/// <summary>
	/// Same routing as Play, but plays the given clip instead of a random one, and a looping
	/// ambient clip starts at its beginning.
	/// </summary>
	public static void Play(this SoundEntity sound, AudioClip specificClip)
	{
		switch (sound.type)
		{
			case SoundType.Ambient:
				if (sound.isLooping)
					PlayLooping(GameManager.Instance.ambientSource, sound, specificClip, 0f, false);
				else
					PlayOneShot(GameManager.Instance.ambientSource, sound, specificClip);
				break;
			case SoundType.Music:
				if (sound.isLooping)
					PlayBackgroundMusic(sound, specificClip);
				else
					PlayOneShot(GameManager.Instance.musicSource, sound, specificClip);
				break;
			case SoundType.SFX:
				PlayOneShot(GameManager.Instance.sfxSource, sound, specificClip);
				break;
			case SoundType.UI:
				PlayOneShot(GameManager.Instance.uiSource, sound, specificClip);
				break;
		}
	}

	public static void PlayOneShot(this AudioSource source, SoundEntity sound)
	{
		if (sound == null)
			return;

		PlayOneShot(source, sound, sound.RandomClip);
	}

	private static void PlayOneShot(this AudioSource source, SoundEntity sound, AudioClip clip)
	{
		if (sound == null || clip == null)
			return;

		// Pitch applies to the whole source, so it is only randomized, between 0.9 and 1.1, when
		// nothing is sounding on it; otherwise it is reset to 1.
		if (sound.randomizePitch && !source.isPlaying)
			source.pitch = Random.Range(0.9f, 1.1f);
		else
			source.pitch = 1f;

		source.PlayOneShot(clip, sound.volumeScale);
	}

	public static void PlayLooping(this AudioSource source, SoundEntity sound, bool randomizeStart = true)
	{
		if (sound == null)
			return;

		AudioClip clip = sound.RandomClip;
		// A sound with no clips plays nothing: the inner call returns on the null clip.
		PlayLooping(source, sound, clip, randomizeStart && clip != null ? Random.Range(0f, clip.length) : 0f);
	}

	public static void PlayBackgroundMusic(this SoundEntity sound, AudioClip specificClip = null, bool forcePlay = false)
	{
		// Asking again for the current music does nothing, so the track is not restarted, unless
		// forcePlay is set.
		if (sound == currentMusicSound && !forcePlay)
			return;

		GameManager.Instance.StopDelayMusicPlaylist();

		if (currentMusicSound != null && currentMusicSound.isResumable && currentMusicSound != sound)
		{
			currentMusicSound.resumedClip = GameManager.Instance.musicSource.clip;
			currentMusicSound.resumedTime = GameManager.Instance.musicSource.time;
		}

		currentMusicSound = sound;
		// Clip order is an explicit clip, else the saved resume clip, else the first clip; the
		// saved resumedTime is used in every case.
		AudioClip clip = specificClip == null ? (sound.resumedClip == null ? sound.FirstClip : sound.resumedClip) : specificClip;

		if (sound.IsMusicPlaylist)
			PlayBackgroundMusicPlaylist(sound, clip, sound.resumedTime);
		else
			PlayLooping(GameManager.Instance.musicSource, sound, clip, sound.resumedTime, true);
	}

	private static void PlayBackgroundMusicPlaylist(SoundEntity sound, AudioClip clip, float resumedTime)
	{
		PlayLooping(GameManager.Instance.musicSource, sound, clip, resumedTime, true);
		// Loop is turned off after PlayLooping set it, so the clip ends and the scheduled callback
		// starts the next one.
		GameManager.Instance.musicSource.loop = false;

		// The next clip is due after the rest of this clip plus the gap: a 180 s clip resumed at
		// 30 s waits 180 minus 30 plus 3, or 153 s.
		GameManager.Instance.DelayMusicPlaylist
		(
			() =>
			{
				PlayBackgroundMusicPlaylist(sound, sound.NextPlaylistClip(clip), 0f);
			},
			clip.length - resumedTime + MUSIC_PLAYLIST_DELAY
		);
	}

	private static void PlayLooping(this AudioSource source, SoundEntity sound, AudioClip clip, float specificTime = 0f, bool fade = false)
	{
		if (sound == null || clip == null || !source.isActiveAndEnabled)
			return;

		source.loop = true;

		if (fade)
		{
			if (source.isPlaying)
			{
				// Fades the playing clip out over FADE_TIME, then MusicFadeIn swaps in the new
				// clip from volume 0 and fades it up to the sound's volumeScale.
				iTween.AudioTo(source.gameObject, 0f, 1f, FADE_TIME);

				GameManager.Instance.DelayFunction
				(
					() =>
					{
						MusicFadeIn(source, clip, specificTime, sound.volumeScale);
					},
					FADE_TIME
				);
			}
			else
				MusicFadeIn(source, clip, specificTime, sound.volumeScale);
		}
		else
		{
			source.clip = clip;
			source.time = specificTime;
			source.volume = sound.volumeScale;
			source.Play();
		}
	}

	private static void MusicFadeIn(AudioSource source, AudioClip clip, float specificTime, float volume)
	{
		source.clip = clip;
		source.time = specificTime;
		source.volume = 0f;
		source.Play();

		iTween.AudioTo(source.gameObject, volume, 1f, FADE_TIME);
	}
}
