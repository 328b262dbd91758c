/*
 * Holds a named sound with an optional volume override and forwards playback to SoundManager,
 * either at a world position or through the interface.
 */
using UnityEngine;

[System.Serializable]
public class Sound {
    public string name;
    public bool playAny = true;

    bool overrideVolume;
    float volume = 1f;

    public Sound(string name) {
        this.name = name;
    }

    public Sound(string name, bool playAny) {
        this.name = name;
        this.playAny = playAny;
    }

    public void OverrideVolume(float vol) {
        overrideVolume = true;
        volume = vol;
    }

    /// <summary>
    /// Returns 1 until OverrideVolume has been called, then the stored value.
    /// </summary>
    public float GetVolume() {
        if (overrideVolume) {
            return volume;
        } else {
            return 1f;
        }
    }

    public void PlayInWorld(Vector3 position) {
        // An empty name skips world playback without calling SoundManager.
        if (name == string.Empty)
            return;

        SoundManager.PlaySound(this, position, true);
    }

    public void PlayInInterface() {
        SoundManager.PlayInterfaceSound(this);
    }
}
