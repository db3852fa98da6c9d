// Stand-in for UnityEngine's AudioClip, AudioSource and UnityEngine.Audio's AudioMixer (the engine is not on this machine): state only, nothing sounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        // A blank clip (the engine loads clips from assets; here the start makes placeholders).
        public AudioClip(string name = "", float length = 1f)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Mute;
        bool playing;
        float startedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        float Elapsed { get { return (Time.time - startedAt) * Math.Abs(m_Pitch); } }

        // Playing until the clip's length of game time has passed, unless it loops.
        public bool isPlaying { get { return playing && m_Clip != null && (m_Loop || Elapsed < m_Clip.length); } }

        public float time
        {
            get { return !isPlaying ? 0 : m_Loop && m_Clip.length > 0 ? Elapsed % m_Clip.length : Elapsed; }
            set { startedAt = Time.time - value / Math.Max(Math.Abs(m_Pitch), 1e-3f); }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() { playing = false; }

        /// <summary>
        /// Empty body: nothing plays and isPlaying stays as it was, unlike Unity, where the clip
        /// sounds once at volume times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixer(string name = "") { this.name = name; }

        /// <summary>
        /// Stores any name and returns true, unlike Unity, which returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}
