using System;
using UnityEngine;

/// <summary>
/// A sound asset: its clips and how SoundManager plays them. Music with several clips is played
/// as a playlist.
/// </summary>
public class SoundEntity : ScriptableObject
{
    public SoundType type;
    public bool isLooping;
    public bool isResumable;
    public bool randomizePitch;
    public float volumeScale = 1f;
    [SerializeField] private AudioClip[] clips;

    [HideInInspector] public AudioClip resumedClip;
    [HideInInspector] public float resumedTime;

    public bool IsMusicPlaylist { get { return type == SoundType.Music && clips.Length > 1; } }
    public AudioClip FirstClip { get { return clips[0]; } }
    public AudioClip RandomClip { get { return clips[UnityEngine.Random.Range(0, clips.Length)]; } }

    /// <summary>
    /// The same seed, negative ones too, always picks the same clip.
    /// </summary>
    public AudioClip Clip(int seed)
    {
        return clips[Mathf.Abs(seed % clips.Length)];
    }

    public AudioClip NextPlaylistClip(AudioClip current)
    {
        return clips[(Array.IndexOf(clips, current) + 1) % clips.Length];
    }

    /// <summary>
    /// Forgets where resumable music stopped, so it starts from its first clip.
    /// </summary>
    public void Reset()
    {
        resumedClip = null;
        resumedTime = 0f;
    }
}
