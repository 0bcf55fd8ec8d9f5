/*
 * Drives the player car script through Scene, one fresh Scene per test, stepping it frame by frame
 * and checking its public fields, position, body, animation and the 'no receiver' lines the engine
 * classes log to standard error. The receiver behaviour is put on a prefab to count the copies
 * Instantiate makes, or on the tagged AI controller to catch make_cars. All engine state is
 * static, so tests run one at a time, and the constructor points standard error at a new log and
 * zeroes the copy count before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine state is static: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Counts the copies made of a prefab it is on, and records the player's z at each make_cars.
public class receiver : MonoBehaviour
{
	/// <summary>
	/// Raised by Awake, so it counts Instantiate copies of a prefab carrying this behaviour; the
	/// prefab itself is out of the scene and never wakes.
	/// </summary>
	public static int copies;
	public Transform player;
	public List<float> spawned_at = new List<float> ();

	void Awake ()
	{
		copies++;
	}

	void make_cars ()
	{
		// player must be set before the first make_cars arrives, as the traffic test does right
		// after adding the receiver.
		spawned_at.Add (player.position.z);
	}
}

public class PlayerCarTests
{
	StringWriter log = new StringWriter ();

	public PlayerCarTests ()
	{
		// Each test gets its own log, so Heard counts only this test's messages.
		Console.SetError (log);
		receiver.copies = 0;
	}

	// How often a message reached no receiver, as the stand-in logs it.
	int Heard (string message)
	{
		// Splitting on the line leaves one piece more than its count: a log holding the line twice
		// splits into 3 pieces and gives 2.
		return log.ToString ().Split ("SendMessage " + message + " has no receiver!").Length - 1;
	}

	static float Z (Scene scene)
	{
		return scene.player.transform.position.z;
	}

	static float X (Scene scene)
	{
		return scene.player.transform.position.x;
	}

	[Fact]
	public void Bike_choice_sets_the_top_speed ()
	{
		Scene scene = new Scene (0, 1, 1);
		// 3000 frames of 1/60 s is 50 s of holding UpArrow, which is long enough for the bike's
		// speed to settle just under its top: 70 for bike 0, 87 for bike 6.
		scene.Step (3000, "UpArrow");
		Assert.InRange (scene.player.player_speed, 69.9f, 70);
		scene = new Scene (6, 1, 1);
		scene.Step (3000, "UpArrow");
		Assert.InRange (scene.player.player_speed, 86.9f, 87);
	}

	[Fact]
	public void Speed_accelerates_brakes_and_coasts_never_below_15 ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (1);
		Assert.Equal (15, scene.player.player_speed);
		Assert.True (scene.player.animator.animation.IsPlaying ("drive_loop"));
		Assert.Equal (0.45f, scene.player.animator.animation ["drive_loop"].speed);
		scene.Step (300, "UpArrow");
		float speed = scene.player.player_speed;
		Assert.True (speed > 40 && Z (scene) > 0);
		// With no input the car coasts and loses between 0.1 and 1 of speed over one second.
		scene.Step (60);
		Assert.InRange (scene.player.player_speed, speed - 1, speed - 0.1f);
		speed = scene.player.player_speed;
		scene.Step (60, "acc");
		Assert.True (scene.player.player_speed > speed);
		scene.Step (1, "brake");
		Assert.True (scene.player.brake_skidmarks);
		scene.Step (600, "DownArrow");
		Assert.Equal (15, scene.player.player_speed);
		Assert.False (scene.player.brake_skidmarks);
	}

	[Fact]
	public void Arrow_keys_steer_and_lean_the_body ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (60, "UpArrow", "RightArrow");
		Assert.True (X (scene) > 31);
		Assert.InRange (scene.player.child.transform.eulerAngles.z, 300, 359);
		float x = X (scene);
		scene.Step (60, "UpArrow", "LeftArrow");
		Assert.True (X (scene) < x - 1);
	}

	[Fact]
	public void Tilt_steers_in_control_mode_1_outside_the_dead_zone ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (60, "tilt=0.005");
		Assert.Equal (30, X (scene));
		scene.Step (60, "tilt=0.3");
		Assert.True (X (scene) > 31);
	}

	[Fact]
	public void Buttons_steer_in_control_mode_2_and_tilt_is_ignored ()
	{
		Scene scene = new Scene (0, 1, 2);
		scene.Step (60, "tilt=0.3");
		Assert.Equal (30, X (scene));
		scene.Step (60, "right");
		Assert.True (X (scene) > 31);
		float x = X (scene);
		scene.Step (60, "left");
		Assert.True (X (scene) < x - 1);
	}

	[Fact]
	public void Road_edges_hold_the_car_and_scrape_once_per_contact ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.player.side_way_prefab.AddComponent <receiver> ();
		scene.Step (300, "RightArrow");
		// The car stops at x 36.9 on the right and 23.14 on the left; each contact makes exactly
		// one side_way copy.
		Assert.Equal (36.9f, X (scene));
		Assert.Equal (1, receiver.copies);
		scene.Step (300, "LeftArrow");
		Assert.Equal (23.14f, X (scene));
		Assert.Equal (2, receiver.copies);
		// No object in the scene receives play_accident_sound, so each send is logged once: one
		// per edge.
		Assert.Equal (2, Heard ("play_accident_sound"));
	}

	[Fact]
	public void Missile_fires_then_waits_for_the_rocket_and_the_cooldown ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (1, "Space");
		// The empty step is the frame on which GetKeyUp(Space) is true, because Space was held on
		// the frame before.
		scene.Step (1);
		Assert.Equal (499, scene.player.missiles_avail);
		Assert.True (rocket.rocket_exist);
		Assert.Equal (1, Heard ("play_missile_fire_sound"));
		scene.Step (1, "Space");
		scene.Step (1);
		Assert.Equal (499, scene.player.missiles_avail);
		Assert.Equal (1, Heard ("play_missile_no_avail"));
		// The rocket is made during the second frame and starts its Updates on the next one, so
		// after this step it has had 172 Updates, short of the 180 that make up flight_time's 3 s;
		// the next 30 frames pass it.
		scene.Step (170);
		Assert.True (rocket.rocket_exist);
		scene.Step (30);
		Assert.False (rocket.rocket_exist);
		scene.Step (560);
		Assert.True (scene.player.flag_missile_fired);
		scene.Step (60);
		Assert.False (scene.player.flag_missile_fired);
		// The fire touch begins on the first frame and is Stationary on the second, and only one
		// missile goes.
		scene.Step (2, "fire");
		Assert.Equal (498, scene.player.missiles_avail);
		Assert.Equal (1, Heard ("play_missile_no_avail"));
	}

	[Fact]
	public void No_missile_fires_when_none_is_left ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (1);
		// Set after the first frame, once Awake and Start have run.
		scene.player.missiles_avail = 0;
		scene.Step (1, "Space");
		scene.Step (1);
		Assert.False (scene.player.flag_missile_fired || rocket.rocket_exist);
		Assert.Equal (1, Heard ("play_missile_no_avail"));
	}

	[Fact]
	public void Run_figures_count_distance_high_speed_and_score ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (499, "acc");
		Assert.Equal (0, scene.player.total_score);
		scene.Step (1, "acc");
		Assert.Equal (1, scene.player.total_score);
		// total_distance tracks the forward position divided by 100, within 0.01.
		Assert.InRange (scene.player.total_distance, Z (scene) / 100 - 0.01f, Z (scene) / 100);
		Assert.True (scene.player.show_hs > 0);
		float high_speed = scene.player.keep_above_hs;
		scene.Step (300, "DownArrow");
		Assert.Equal (0, scene.player.show_hs);
		Assert.InRange (scene.player.keep_above_hs, high_speed, high_speed + 0.2f);
	}

	[Fact]
	public void Opposite_lane_counts_only_the_distance_driven_in_it_in_game_mode_2 ()
	{
		// In game mode 1 the left lane earns nothing; in game mode 2 it earns at most the distance
		// driven while there, and x below 29 means the car is left of its start at 30.
		for (int game_mode = 1; game_mode <= 2; game_mode++) {
			Scene scene = new Scene (0, game_mode, 1);
			scene.Step (300, "UpArrow");
			float z = Z (scene);
			scene.Step (60, "UpArrow", "LeftArrow");
			Assert.True (X (scene) < 29);
			if (game_mode == 1) {
				Assert.Equal (0, scene.player.opposit_lane_dis);
			} else {
				Assert.InRange (scene.player.opposit_lane_dis, 0.01f, (Z (scene) - z) / 100);
			}
		}
		// A car that starts in the opposite lane away from the origin gets no credit for the road before it.
		Scene far = new Scene (0, 2, 1);
		far.player.transform.position = new Vector3 (25, 0, 1000);
		far.Step (1);
		Assert.InRange (far.player.opposit_lane_dis, 0, 0.01f);
	}

	[Fact]
	public void Traffic_spawns_at_shrinking_distances ()
	{
		Scene scene = new Scene (6, 1, 1);
		// The receiver on the tagged controller takes the make_cars messages and records the
		// player's z at each one.
		receiver spawner = GameObject.FindGameObjectWithTag ("car_AI_controller").AddComponent <receiver> ();
		spawner.player = scene.player.transform;
		// The frame cap makes a missing spawn fail the asserts below instead of looping forever.
		while (spawner.spawned_at.Count < 42 && scene.frame < 10000) {
			scene.Step (60, "UpArrow");
		}
		for (int i = 1; i < 42; i++) {
			// Expected gaps: 70 for the first 19, 60 up to the 29th, 50 up to the 39th, then 40;
			// the 25th gap, for example, must be 60 to 62.
			float spacing = i < 20 ? 70 : i < 30 ? 60 : i < 40 ? 50 : 40;
			Assert.InRange (spawner.spawned_at [i] - spawner.spawned_at [i - 1], spacing, spacing + 2);
		}
	}

	[Fact]
	public void Bump_below_35_blinks_and_waits_1_s ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (1);
		// 34.99 is just under the 35 at which the next test's crash ends the run.
		scene.player.player_speed = 34.99f;
		scene.Step (1, "hit");
		float z = Z (scene);
		Assert.True (scene.player.player_speed < 12);
		Assert.False (scene.player.child.activeSelf);
		// The product is 1 only if each of the two messages was logged exactly once.
		Assert.Equal (1, Heard ("give_me_path") * Heard ("play_horn_sound"));
		scene.Step (57);
		// The hit frame plus these 57 frames keep z fixed, and within 5 more, which is about 1 s
		// at 60 frames a second, the car moves and its body shows again.
		Assert.Equal (z, Z (scene));
		scene.Step (5);
		Assert.True (Z (scene) > z && scene.player.child.activeSelf);
		Assert.Equal (15, scene.player.player_speed);
	}

	[Fact]
	public void Crash_at_35_ends_the_run_and_the_player_never_moves_again ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.player.explosion_prefab.AddComponent <receiver> ();
		scene.Step (1);
		scene.player.player_speed = 35;
		scene.Step (1, "hit");
		Assert.True (scene.player.animator.animation.IsPlaying ("die"));
		Assert.Equal (1, receiver.copies);
		Assert.True (InGameGUI.is_paused);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (1, Heard ("play_crash_sound") * Heard ("give_me_path") * Heard ("make_disable"));
		float z = Z (scene);
		// The test lifts the pause and time scale itself, so an unchanged z afterwards shows that
		// the script stops the car on its own, and make_disable is not sent a second time.
		InGameGUI.is_paused = false;
		Time.timeScale = 1;
		scene.Step (60, "UpArrow");
		Assert.Equal (z, Z (scene));
		Assert.Equal (1, Heard ("make_disable"));
	}

	[Fact]
	public void Pause_stops_the_player ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (60, "UpArrow");
		float z = Z (scene);
		float speed = scene.player.player_speed;
		// With the pause word, the held UpArrow changes neither z nor speed, and the next step
		// without it moves the car again.
		scene.Step (60, "UpArrow", "pause");
		Assert.Equal (z, Z (scene));
		Assert.Equal (speed, scene.player.player_speed);
		scene.Step (1, "UpArrow");
		Assert.True (Z (scene) > z);
	}
}
