/*
 * Holds a static vibration switch and four vibration entry points, which check that switch and,
 * except HardVibrate, the device capability first.
 */
using UnityEngine;

public static class MobileVibrate
{
    /// <summary>
    /// ApplicationManager sets this on mobile from the saved VibrationsEnabled preference.
    /// </summary>
    public static bool enabled = true;

	private static bool vibratorChecked = false;
	private static bool vibratorAvailable = false;

    public static void Tap()
    {
        if (DeviceHasHapticVibration())
        {
            if (enabled)
            {
            }
        }
    }

    public static void Success()
    {
        if (DeviceHasHapticVibration())
        {
            if (enabled)
            {
            }
        }
    }

    public static void Failure()
    {
        if (DeviceHasHapticVibration())
        {
            if (enabled)
            {
            }
        }
    }

    public static void HardVibrate()
    {
        if (enabled)
        {
        }
    }

	/// <summary>
	/// The capability is worked out on the first call only and cached in the two static flags; here
	/// the cached result is false.
	/// </summary>
	public static bool DeviceHasHapticVibration()
	{
		if(!vibratorChecked)
		{
			vibratorAvailable = false;
			vibratorChecked = true;
		}
		return vibratorAvailable;
	}
}
