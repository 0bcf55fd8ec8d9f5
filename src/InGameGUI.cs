using UnityEngine;

// The in-game GUI, on the object tagged game_gui: the pause flag and the end of a run.
public class InGameGUI : MonoBehaviour
{
	public static bool
		is_paused;

	void Awake ()
	{
		is_paused = false;
	}

	public void call_game_end ()
	{
		is_paused = true;
		Time.timeScale = 0;
	}
}
