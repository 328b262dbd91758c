using UnityEngine;

/// <summary>
/// Marks an object whose Animator pose is corrected per object. The interface circles disable it
/// together with the copy's Animator to keep the last pose; nothing sets corrections yet, so it
/// holds no state of its own.
/// </summary>
public class OverrideAnimatedTransforms : MonoBehaviour {
}
