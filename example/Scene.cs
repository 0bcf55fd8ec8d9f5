// The start: it does the engine's part, the scene and the frame loop, for the player's car script.
// Usage: dotnet run --project example -- BIKE GAME_MODE CONTROL_MODE < example/ride.txt
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Scene
{
	public player_controls_For_Cars player;
	public GameObject ai_car;
	/// <summary>
	/// Keyed by the input words of Step: each button is a 100 by 100 pixel rectangle, and its word
	/// is pressed as a touch at its centre.
	/// </summary>
	public Dictionary<string, GUITexture> buttons = new Dictionary<string, GUITexture> ();
	public int frame;

	// The scene as the scene file would hold it, after the menus' choices for the run.
	public Scene (int bike, int game_mode, int control_mode)
	{
		// Host.Clear empties the static scene, coroutines and held input and resets time, so a
		// second Scene starts without the first one's objects; the GameController singleton and
		// PlayerPrefs are not cleared, so the next three lines set them on every run.
		Host.Clear ();
		Singleton<GameController>.Instance.bikeSelected = bike;
		Singleton<GameController>.Instance.SetGameMode (game_mode);
		PlayerPrefs.SetInt (Constants.CONTROL_MODE_KEY, control_mode);
		new GameObject ("Main Camera").AddComponent <Camera> ().gameObject.tag = "MainCamera";
		GameObject gui = new GameObject ("game_gui");
		gui.tag = "game_gui";
		gui.AddComponent <InGameGUI> ();
		string[] names = { "acc", "brake", "fire", "left", "right" };
		for (int i = 0; i < names.Length; i++) {
			buttons [names [i]] = new GameObject (names [i] + "_btn").AddComponent <GUITexture> ();
			// Buttons sit side by side in name order: acc spans x 0 to 100, brake 100 to 200, and
			// so on to right at 400 to 500, all with y 0 to 100.
			buttons [names [i]].min = new Vector2 (i * 100, 0);
			buttons [names [i]].max = new Vector2 (i * 100 + 100, 100);
		}
		new GameObject ("AI_car_controller").tag = "car_AI_controller";
		ai_car = new GameObject ("AI_car");
		ai_car.tag = "AI_car";
		// Host.Collide hands this Collider to the player, so a hit comes from an object tagged
		// AI_car.
		ai_car.AddComponent <Collider> ();
		GameObject car = new GameObject ("player");
		car.transform.position = new Vector3 (30, 0, 0);
		player = car.AddComponent <player_controls_For_Cars> ();
		player.child = new GameObject ("body");
		player.child.AddComponent <MeshRenderer> ();
		player.animator = new GameObject ("animator");
		player.animator.AddComponent <Animation> ();
		player.acc_gui = buttons ["acc"];
		player.break_gui = buttons ["brake"];
		player.fire_btn = buttons ["fire"];
		player.left_btn = buttons ["left"];
		player.right_btn = buttons ["right"];
		player.rocket_pos = car.transform;
		player.rocket_prefab = Prefab ("rocket");
		// The prefab is already out of the scene, so this rocket never wakes; rocket_exist turns
		// true only when Instantiate copies the prefab and wakes the copy.
		player.rocket_prefab.AddComponent <rocket> ();
		player.explosion_prefab = Prefab ("explosion");
		player.side_way_prefab = Prefab ("side_way");
	}

	// A prefab is an asset, not a scene object: it is made, then taken out of the scene.
	static GameObject Prefab (string name)
	{
		GameObject prefab = new GameObject (name);
		UnityEngine.Object.Destroy (prefab);
		return prefab;
	}

	// Runs frames with the input words held, then tells the state.
	public string Step (int frames, params string[] words)
	{
		List<KeyCode> keys = new List<KeyCode> ();
		List<Vector2> touches = new List<Vector2> ();
		Vector3 tilt = Vector3.zero;
		KeyCode key;
		foreach (string word in words) {
			if (Enum.TryParse (word, out key)) {
				keys.Add (key);
			} else if (word.StartsWith ("tilt=")) {
				tilt.x = float.Parse (word.Substring (5), CultureInfo.InvariantCulture);
			} else if (buttons.ContainsKey (word)) {
				// The touch lands at the button's centre: "left" has min.x 300, so it touches
				// (350, 50).
				touches.Add (new Vector2 (buttons [word].min.x + 50, 50));
			} else if (word != "hit" && word != "pause") {
				throw new ArgumentException ("unknown input word: " + word);
			}
		}
		// The pause lasts for this step only; on a scene's first frame InGameGUI.Awake clears it
		// again.
		bool pause = Array.IndexOf (words, "pause") >= 0;
		if (pause) {
			InGameGUI.is_paused = true;
		}
		for (int i = 0; i < frames; i++) {
			// The collision is delivered once, just before the step's first frame.
			if (i == 0 && Array.IndexOf (words, "hit") >= 0) {
				Host.Collide (player.gameObject, ai_car);
			}
			// The same key list is held on every frame, so GetKeyUp is true only on the first
			// frame of a later step that drops the key.
			Host.Frame (keys, tilt, touches);
			frame++;
		}
		Vector3 at = player.transform.position;
		Animation clips = player.animator.animation;
		string state = string.Format (CultureInfo.InvariantCulture,
			"frame={0} speed={1:F2} x={2:F2} z={3:F2} distance={4:F2} score={5} high_speed={6:F2} opposite_lane={7:F2} missiles={8} fired={9} rocket={10} body={11} anim={12} skid={13} paused={14} time_scale={15:F2}",
			frame, player.player_speed, at.x, at.z, player.total_distance, player.total_score, player.keep_above_hs, player.opposit_lane_dis,
			player.missiles_avail, player.flag_missile_fired, rocket.rocket_exist, player.child.activeSelf,
			clips.IsPlaying ("die") ? "die" : clips.IsPlaying ("drive_loop") ? "drive_loop" : "none",
			player.brake_skidmarks, InGameGUI.is_paused, Time.timeScale);
		// Cleared only when this step set it, so a pause set by the run itself, as call_game_end
		// does, carries into later steps.
		if (pause) {
			InGameGUI.is_paused = false;
		}
		return state;
	}

	static void Main (string[] args)
	{
		int[] choice = { 0, 1, 1 };
		for (int i = 0; i < args.Length && i < 3; i++) {
			choice [i] = int.Parse (args [i]);
		}
		Scene scene = new Scene (choice [0], choice [1], choice [2]);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped; a line such as "60 UpArrow
			// tilt=0.3" runs 60 frames with those words held.
			if (words.Length > 0 && !words [0].StartsWith ("#")) {
				Console.WriteLine (scene.Step (int.Parse (words [0]), words [1..]));
			}
		}
	}
}
