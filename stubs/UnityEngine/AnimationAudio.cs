// Stand-in for the Unity engine: Animator and audio (state only: current state, play timing; no sound).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    // A state per clip: the controller's states are named after its clips.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];

        // Host-facing: a controller whose states are these clips (the first is the default state).
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            animationClips = clips;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }

        // Host-facing: a blank clip of that name and length in seconds.
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }

        // Matches the state's name or its path "Base Layer.<name>".
        public bool IsName(string name)
        {
            if (stateName == null) return false;
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        public float speed = 1f;
        public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;

        [NonSerialized] string state;
        [NonSerialized] float stateNormalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                state = null;
                stateNormalizedTime = 0f;
            }
        }

        // Any stable string hash (FNV-1a).
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        AnimationClip FindClip(string stateName)
        {
            if (controller == null || controller.animationClips == null) return null;
            foreach (AnimationClip clip in controller.animationClips)
                if (clip != null && (clip.name == stateName || "Base Layer." + clip.name == stateName)) return clip;
            return null;
        }

        // The current state; before any Play it is the default state (the first clip).
        string CurrentState()
        {
            if (state == null && controller != null && controller.animationClips != null && controller.animationClips.Length > 0 && controller.animationClips[0] != null)
                state = controller.animationClips[0].name;
            return state;
        }

        float StateLength()
        {
            AnimationClip clip = FindClip(CurrentState());
            return clip != null ? clip.length : 1f;
        }

        // Without a normalizedTime, playing the current state again does not restart it.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = FindClip(stateName);
            if (clip == null)
            {
                Debug.LogWarning(controller == null ? "Animator is not playing an AnimatorController" : "Animator.GotoState: State could not be found");
                return;
            }
            bool same = CurrentState() == clip.name;
            state = clip.name;
            if (!float.IsNegativeInfinity(normalizedTime)) stateNormalizedTime = normalizedTime;
            else if (!same) stateNormalizedTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string current = CurrentState();
            if (current == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo
            {
                stateName = current,
                shortNameHash = StringToHash(current),
                fullPathHash = StringToHash("Base Layer." + current),
                normalizedTime = stateNormalizedTime,
                length = StateLength(),
                speed = speed
            };
        }

        // The current state advances with game time each frame while the Animator is enabled.
        void Update() { Update(Time.deltaTime); }

        // Advances the current state by deltaTime seconds (times speed); 0 just evaluates the pose.
        public void Update(float deltaTime)
        {
            if (CurrentState() == null) return;
            float length = StateLength();
            stateNormalizedTime += length > 0f ? deltaTime * speed / length : 0f;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        // Host-facing: a silent clip of that name and length in seconds (44.1 kHz mono).
        public static AudioClip Blank(string name, float length)
        {
            AudioClip clip = Create(name, Mathf.RoundToInt(length * 44100f), 1, 44100, false);
            clip.length = length;
            return clip;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        // What every source is heard at is its own volume times this.
        public static float volume = 1f;
    }

    // Plays for the clip's length (divided by |pitch|) in game time; loops never end.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        [SerializeField] float sourceVolume = 1f;
        [SerializeField] float sourcePitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public int priority = 128;
        public float maxDistance = 500f;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool playing, paused;
        [NonSerialized] float anchorTime, anchorClipTime, pausedClipTime, startAt;
        [NonSerialized] float oneShotEnd;

        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp(value, 0f, 1f); } }

        public float pitch
        {
            get { return sourcePitch; }
            set
            {
                // Re-anchor so the time played so far keeps the old rate.
                if (playing && !paused) { anchorClipTime = RawClipTime; anchorTime = Time.time; }
                sourcePitch = Mathf.Clamp(value, -3f, 3f);
            }
        }

        float RawClipTime { get { return paused ? pausedClipTime : anchorClipTime + (Time.time - anchorTime) * Mathf.Abs(sourcePitch); } }

        bool ClipPlaying
        {
            get { return playing && !paused && clip != null && (loop || RawClipTime < clip.length); }
        }

        public bool isPlaying { get { return ClipPlaying || (!paused && Time.time < oneShotEnd); } }

        // Position in the clip in seconds; 0 once a non-looping clip has ended.
        public float time
        {
            get
            {
                if (!playing || clip == null) return startAt;
                float t = RawClipTime;
                if (loop) return clip.length > 0f ? t % clip.length : 0f;
                return t < clip.length ? t : 0f;
            }
            set
            {
                if (!playing) { startAt = value; return; }
                if (paused) pausedClipTime = value;
                else { anchorClipTime = value; anchorTime = Time.time; }
            }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { if (clip != null && clip.frequency > 0) time = (float)value / clip.frequency; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            StartPlaying();
        }

        void StartPlaying()
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            anchorTime = Time.time;
            anchorClipTime = startAt;
            startAt = 0f;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            startAt = 0f;
            oneShotEnd = 0f;
        }

        void OnEnable() { if (playOnAwake) StartPlaying(); }
        void OnDisable() { Stop(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        // Host-facing: a mixer holding groups of these names.
        public AudioMixer(string name, params string[] groupNames)
        {
            this.name = name;
            foreach (string groupName in groupNames) groups.Add(new AudioMixerGroup { name = groupName, audioMixer = this });
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
