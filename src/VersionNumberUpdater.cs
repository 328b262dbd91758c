/*
 * Fills a label once in Awake with a readable platform name, the application version and the build
 * number.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumberUpdater : MonoBehaviour
{
	// public properties inspector
	public Text label;

	// functions
	void Awake()
	{
		string platformName = "";
		switch(Application.platform)
		{
			case RuntimePlatform.Android: platformName = "Android"; break;
			case RuntimePlatform.IPhonePlayer: platformName = "iOS"; break;
			case RuntimePlatform.tvOS: platformName = "tvOS"; break;
			case RuntimePlatform.WindowsPlayer: platformName = "Windows"; break;
			case RuntimePlatform.WindowsEditor: platformName = "Windows (Editor)"; break;
			case RuntimePlatform.OSXPlayer: platformName = "macOS"; break;
			case RuntimePlatform.OSXEditor: platformName = "macOS (Editor)"; break;
			case RuntimePlatform.LinuxPlayer: platformName = "Linux"; break;
			case RuntimePlatform.LinuxEditor: platformName = "Linux (Editor)"; break;
			case RuntimePlatform.Switch: platformName = "Switch"; break;
			// Any runtime platform not listed above, WebGL for example, shows as "Unknown
			// platform".
			default: platformName = "Unknown platform"; break;
		}

		// Sett.ings is read here without the null check TargetsPanel uses, so it must already
		// exist when this Awake runs.
		label.text = platformName +" v"+ Application.version +" build "+ Sett.ings.buildNumber;
	}
}
