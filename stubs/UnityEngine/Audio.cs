// Stand-in for Unity's AudioClip, AudioSource and audio mixer (Unity engine API, not available here): nothing is heard; a source plays for its clip's length in real time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        // Stand-in only: a silent clip of the given length, for placeholders.
        public static AudioClip Create(string name, float lengthSeconds) => new AudioClip { name = name, length = lengthSeconds };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public int priority = 128;
        public float spatialBlend;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup;
        bool _Playing;
        float _PlayEnd;
        float _OneShotEnd = float.NegativeInfinity;

        public bool isPlaying =>
            isActiveAndEnabled && ((_Playing && (loop || Time.realtimeSinceStartup < _PlayEnd)) || Time.realtimeSinceStartup < _OneShotEnd);

        float EndOf(AudioClip c) => c == null ? Time.realtimeSinceStartup : (pitch == 0f ? float.PositiveInfinity : Time.realtimeSinceStartup + c.length / Math.Abs(pitch));

        public void Play()
        {
            _Playing = clip != null;
            _PlayEnd = EndOf(clip);
        }

        public void Stop()
        {
            _Playing = false;
            _OneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// A null clip has no effect here, while Unity reports an error when PlayOneShot is given a
        /// null AudioClip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => _OneShotEnd = Math.Max(_OneShotEnd, EndOf(clip));

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void OnDisable() => Stop();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _Floats = new Dictionary<string, float>();
        // Stand-in only: what the last TransitionToSnapshots or snapshot TransitionTo asked for.
        public AudioMixerSnapshot[] LastSnapshots { get; private set; }
        public float[] LastWeights { get; private set; }
        public float LastTransitionTime { get; private set; }
        public AudioMixerSnapshot CurrentSnapshot { get; private set; }

        /// <summary>
        /// Any name is accepted and stored here, and GetFloat is false for any name that has not
        /// been set, while Unity returns false from SetFloat and GetFloat for a name that is not an
        /// exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { _Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _Floats.TryGetValue(name, out value);
        public bool ClearFloat(string name) => _Floats.Remove(name);

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            LastSnapshots = (AudioMixerSnapshot[])snapshots.Clone();
            LastWeights = (float[])weights.Clone();
            LastTransitionTime = timeToReach;
        }

        internal void TransitionTo(AudioMixerSnapshot snapshot, float timeToReach)
        {
            CurrentSnapshot = snapshot;
            LastSnapshots = new[] { snapshot };
            LastWeights = new[] { 1f };
            LastTransitionTime = timeToReach;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; private set; }
        // Stand-in only: Unity makes groups in the editor.
        public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }
        // Stand-in only: Unity makes snapshots in the editor.
        public AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public void TransitionTo(float timeToReach) => audioMixer.TransitionTo(this, timeToReach);
    }
}
