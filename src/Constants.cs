using UnityEngine;

public class Constants
{
	public const string CONTROL_MODE_KEY = "control_mode";

	// 1 tilt (the default), 2 on-screen buttons.
	public static int GetControlMode ()
	{
		return PlayerPrefs.GetInt (CONTROL_MODE_KEY, 1);
	}
}
