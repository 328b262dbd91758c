using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds by name from its sound groups through a pool of AudioSources, keeps the player's
/// volume (heard through AudioListener.volume), and mutes ambient sources that are far from the
/// camera. The static API can be called before or without an instance: the volume and the ambient
/// registry are static, and without an instance (so without groups) nothing plays.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// A named set of clips. A Sound with playAny picks any clip of the group with its name;
    /// otherwise it plays the clip with exactly its name, from whichever group holds it.
    /// </summary>
    [Serializable]
    public class SoundGroup
    {
        public string name;
        public AudioClip[] clips = new AudioClip[0];
    }

    public static SoundManager instance;

    public SoundGroup[] soundGroups = new SoundGroup[0];

    const string volumeKey = "Volume";
    static float volumeMultiplier = 1f;
    static List<AmbientSource> ambientSources = new List<AmbientSource>();
    static HashSet<AmbientSource> distanceMutedSources = new HashSet<AmbientSource>();

    List<AudioSource> voices = new List<AudioSource>();

    void Awake()
    {
        // A later copy destroys its own GameObject, so the first one persists across scene loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        ApplyVolume();
    }

    void Update()
    {
        if (CameraControls.instance == null)
        {
            return;
        }
        // Each frame checks a third of the ambient sources, the ones whose slot matches.
        int slot = Time.frameCount % 3;
        for (int i = ambientSources.Count - 1; i >= 0; i--)
        {
            if (ambientSources[i] == null)
            {
                ambientSources.RemoveAt(i);
            }
            else if (ambientSources[i].distanceMuteCheckFrame == slot)
            {
                CheckDistanceMuteAmbientSource(ambientSources[i]);
            }
        }
    }

    /// <summary>
    /// Plays the sound at a world position. Interaction sounds, caused by the player, get the
    /// highest priority so they are never the ones cut when voices run out.
    /// </summary>
    public static void PlaySound(Sound sound, Vector3 position, bool isInteraction = false)
    {
        Play(sound, position, 1f, isInteraction ? 0 : 128);
    }

    /// <summary>
    /// Plays the sound without position. Returns the clip played, or null when there is none.
    /// </summary>
    public static AudioClip PlayInterfaceSound(Sound sound)
    {
        return Play(sound, Vector3.zero, 0f, 0);
    }

    /// <summary>
    /// The clips of the group with the sound's name (or the one clip with that name), else null.
    /// </summary>
    public static AudioClip[] GetAllClips(Sound sound)
    {
        if (instance == null || sound == null || string.IsNullOrEmpty(sound.name))
        {
            return null;
        }
        SoundGroup group = instance.FindGroup(sound.name);
        if (group != null)
        {
            return group.clips;
        }
        AudioClip clip = instance.FindClip(sound.name);
        return clip != null ? new AudioClip[] { clip } : null;
    }

    public static float GetVolume()
    {
        return Mathf.Clamp01(PlayerPrefs2.GetFloat(volumeKey, 1f));
    }

    /// <summary>
    /// Stores the player's volume and applies it to everything heard.
    /// </summary>
    public static void SetVolume(float volume)
    {
        PlayerPrefs2.SetFloat(volumeKey, Mathf.Clamp01(volume));
        ApplyVolume();
    }

    /// <summary>
    /// A passing factor on top of the player's volume (the screen fade's); not stored.
    /// </summary>
    public static void SetVolumeMultiplier(float multiplier)
    {
        volumeMultiplier = Mathf.Clamp01(multiplier);
        ApplyVolume();
    }

    public static void RegisterAmbientSource(AmbientSource source, bool register)
    {
        if (register)
        {
            if (source != null && !ambientSources.Contains(source))
            {
                ambientSources.Add(source);
            }
        }
        else
        {
            // By reference: a destroyed source compares equal to every other destroyed one.
            ambientSources.RemoveAll(s => ReferenceEquals(s, source));
            distanceMutedSources.Remove(source);
        }
    }

    /// <summary>
    /// Mutes the source while the camera is farther from it than its AudioSource's maxDistance,
    /// and unmutes it when the camera comes back. Only a change is passed on; a source that
    /// disregards distance muting is left alone.
    /// </summary>
    public static void CheckDistanceMuteAmbientSource(AmbientSource source)
    {
        if (source == null || source.disregardDistanceMuting)
        {
            return;
        }
        bool mute = ((Vector2)(CameraControls.cameraPosition - source.transform.position)).sqrMagnitude > source.sourceMaxDistanceSqrd;
        if (mute != distanceMutedSources.Contains(source))
        {
            if (mute)
            {
                distanceMutedSources.Add(source);
            }
            else
            {
                distanceMutedSources.Remove(source);
            }
            source.SetDistanceMute(mute);
        }
    }

    static AudioClip Play(Sound sound, Vector3 position, float spatialBlend, int priority)
    {
        if (instance == null || sound == null || string.IsNullOrEmpty(sound.name))
        {
            return null;
        }
        SoundGroup group = instance.FindGroup(sound.name);
        bool groupHasClips = group != null && group.clips != null && group.clips.Length > 0;
        AudioClip clip;
        if (sound.playAny && groupHasClips)
        {
            clip = group.clips[UnityEngine.Random.Range(0, group.clips.Length)];
        }
        else
        {
            // The exact clip; a group name without playAny plays the group's first clip.
            clip = instance.FindClip(sound.name);
            if (clip == null && groupHasClips)
            {
                clip = group.clips[0];
            }
        }
        if (clip == null)
        {
            Debug.LogWarning("There is no sound named " + sound.name);
            return null;
        }

        AudioSource voice = instance.GetFreeVoice();
        voice.volume = sound.GetVolume();
        voice.transform.position = position;
        voice.spatialBlend = spatialBlend;
        voice.priority = priority;
        voice.loop = false;
        voice.clip = clip;
        voice.Play();
        return clip;
    }

    /// <summary>
    /// The player's volume times the passing factor, at the listener: every source is heard
    /// through it, whatever volume the source sets itself.
    /// </summary>
    static void ApplyVolume()
    {
        AudioListener.volume = GetVolume() * volumeMultiplier;
    }

    SoundGroup FindGroup(string groupName)
    {
        for (int i = 0; soundGroups != null && i < soundGroups.Length; i++)
        {
            if (soundGroups[i] != null && soundGroups[i].name == groupName)
            {
                return soundGroups[i];
            }
        }
        return null;
    }

    AudioClip FindClip(string clipName)
    {
        for (int i = 0; soundGroups != null && i < soundGroups.Length; i++)
        {
            SoundGroup group = soundGroups[i];
            for (int j = 0; group != null && group.clips != null && j < group.clips.Length; j++)
            {
                if (group.clips[j] != null && group.clips[j].name == clipName)
                {
                    return group.clips[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A pooled source that is not playing, or a new one.
    /// </summary>
    AudioSource GetFreeVoice()
    {
        foreach (AudioSource voice in voices)
        {
            if (voice != null && !voice.isPlaying)
            {
                return voice;
            }
        }
        GameObject go = new GameObject("Sound " + voices.Count);
        go.transform.SetParent(transform, false);
        AudioSource added = go.AddComponent<AudioSource>();
        added.playOnAwake = false;
        voices.Add(added);
        return added;
    }
}
