using UnityEngine;

/// <summary>
/// Scene-wide settings for how characters vary their looks. One per level, reached through
/// instance.
/// </summary>
public class CharacterRandomizer : MonoBehaviour {
	public static CharacterRandomizer instance;

	/// <summary>
	/// Chance (0..1) that a character's left and right arm get different sprites when its arms are
	/// swapped.
	/// </summary>
	[Range(0f, 1f)]
	public float differentArmsChance = 0.3f;

	void Awake () {
		instance = this;
	}
}
