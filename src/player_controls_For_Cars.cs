/*
 * Drives the player's vehicle each frame by turning device tilt, on-screen touch buttons and arrow
 * keys into a steering value and accelerate/brake flags, easing player_speed with Lerp, moving
 * forward along z and smoothing sideways x movement. Awake picks the top speed and tilt factor
 * from the selected bike index, and Start caches components and resets the public counters
 * (distance, high-speed and opposite-lane totals, score, missiles). Update also launches rockets
 * with a ten-second cool-down, clamps x between two barriers and messages the spawner object every
 * generate_dis units of z travel. OnCollisionEnter with an "AI_car" either slows the player and
 * starts reset_player, which clears flag_collided after one second, or at combo_speed and above
 * plays the crash, so the next Update ends the game.
 */
using UnityEngine;
using System.Collections;

public class player_controls_For_Cars : MonoBehaviour
{

	public GameObject[] childs;
	public GameObject child;
	MeshRenderer child_mesh;

	/// <summary>
	/// Used as forward z speed in units per second for Translate. Start sets it to 3, and the
	/// driving branch floors it at 15 and raises it toward max_player_speed.
	/// </summary>
	[HideInInspector]
	public float
		player_speed;		//player left and right speed
	/// <summary>
	/// Set by a slow collision. While true, Update takes the blinking branch, and reset_player
	/// clears it one second later.
	/// </summary>
	bool
		flag_collided;		//if(player's child collided with right/left blockers)
	float
		target_pos_x;		//target_pos_x for lerp function
	bool
		shake_effect;		//if (player hits left or right blocker)
	GameObject
		AI_car_spawner;		//cars accident manager gameobject	
	float
		last_z_pos;			//player last generate position
	float
		current_z_dis;		//distance check with last_z_pos
	float normalizedSpeed = 0.2f;

	/// <summary>
	/// With WaitTime and ResetPoint, this drives the blink: the child is hidden for the first 0.2
	/// s, shown until 0.4 s, then the timer wraps to 0.
	/// </summary>
	float
		timer;				//for wheel blinking
	Vector3
		euler = Vector3.zero;
	float
		ResetPoint,			//for wheel blinking
		WaitTime = 0.2f;
	/// <summary>
	/// Applied as a per-frame Lerp fraction: 0.008/3 ≈ 0.0027 when accelerating, 0.024 when braking
	/// and 0.00016 when coasting.
	/// </summary>
	float
		speed_factor = 0.008f;//how fast player will speed up/down per second
	/// <summary>
	/// At or above combo_speed (35), high-speed distance accumulates and hitting a car is fatal
	/// instead of a bump.
	/// </summary>
	float
		car_speed,
		speed_tilt = 5f,
		combo_speed = 35f,

		generate_dis = 70f;		//distance to trigger cars spawns
	
	public GUIText
		dummy;

	Transform
		child_trans;

	/// <summary>
	/// Grows by 0.08 per frame while an arrow key is held, so the Lerp t reaches 1 after about 13
	/// frames and gyro.x sits at exactly ±0.5.
	/// </summary>
	float
		btn_threshold, last_x;

	float
		max_player_speed,
		tilt_factor,
		bike_rot_damp_value = 8;

	int
		generation_no;

	InGameGUI gui_script;

	bool
		is_left,
		is_right;

	bool bike_hit_animation, playing_dying_animation;
	float bike_collided_speed;
	GameObject collided_car;

	bool
		acc_pressed,
		break_pressed;

	public GameObject animator;

	public GUITexture
		acc_gui,
		break_gui,
		fire_btn;

	public GameObject
		rocket_prefab;
	public Transform
		rocket_pos;

	public GUITexture
		left_btn,
		right_btn;

	/// <summary>
	/// Touch-button counterparts of btn_threshold: they grow by 0.008 per frame toward a ±0.3
	/// target and reset to 0 whenever is_left/is_right is false.
	/// </summary>
	float
		left_turn_value,
		right_turn_value,
		left_threshold,
		right_threshold;

	float
		left_rotate_value,
		left_rotate_threshold,
		right_rotate_value,
		right_rotate_threshold;

	public GameObject
		explosion_prefab,
		side_way_prefab;

	[HideInInspector]
	public float
		total_distance;
	[HideInInspector]
	public int
		close_calls;
	[HideInInspector]
	public float
		keep_above_hs;
	[HideInInspector]
	public float
		opposit_lane_dis;
	[HideInInspector]
	public int
		total_score;
	float
		temp_score;
	[HideInInspector]
	public int
		missiles_avail;
	/// <summary>
	/// Seconds since the last launch. It is held at 0 while rocket.rocket_exist is true, and
	/// flag_missile_fired clears once it reaches 10.
	/// </summary>
	[HideInInspector]
	public float
		missile_time;
	[HideInInspector]
	public bool
		flag_missile_fired;
	bool
		flag_missile_wait;
	[HideInInspector]
	public int
		show_close_calls;
	[HideInInspector]
	public float
		show_hs;
	[HideInInspector]
	public float
		show_op_lane_dis;

	float
		start_z,
		default_tilt;

	bool
		flag_hs;
	float
		temp_hs_distance,
		last_hs_pt;

	bool
		opposing_lane;
	float
		temp_op_lane,
		last_op_lane;

	[HideInInspector]
	public bool
		brake_skidmarks;
	[HideInInspector]
	public bool
		left_skidmarks;
	[HideInInspector]
	public bool
		right_skidmarks;

	int
		car_using;

	float
		temp_y,
		wantedRot_z,
		wantedRot_y;

	float
		wanted_stable_threshold,
		wanted_stable_rotate_y,
		wanted_stable_rotate_z;

	//region for Constants
	private int controlMode = 1;
	//end region

	private void Awake()
	{
		// Clears the rocket flag and restores normal time scale so a new run starts unpaused.
		rocket.rocket_exist = false;
		Time.timeScale = 1;
		controlMode = Constants.GetControlMode ();
		// Bike indexes 0–6 raise top speed from 70 to 87 and tilt factor from 0.2 to 0.33. Any
		// other value leaves both at their default 0.
		if (Singleton<GameController>.Instance.bikeSelected == 0 || Singleton<GameController>.Instance.bikeSelected == 1)
		{
			max_player_speed = 70;
			tilt_factor = 0.2f;
		}
		else if (Singleton<GameController>.Instance.bikeSelected == 2)
		{
			max_player_speed = 74;
			tilt_factor = 0.22f;
		}
		else if (Singleton<GameController>.Instance.bikeSelected == 3)
		{
			max_player_speed = 77;
			tilt_factor = 0.25f;
		}
		else if (Singleton<GameController>.Instance.bikeSelected == 4)
		{
			max_player_speed = 81;
			tilt_factor = 0.28f;
		}
		else if (Singleton<GameController>.Instance.bikeSelected == 5)
		{
			max_player_speed = 84;
			tilt_factor = 0.3f;
		}
		else if (Singleton<GameController>.Instance.bikeSelected == 6)
		{
			max_player_speed = 87;
			tilt_factor = 0.33f;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// May be null; Update checks it before sending make_cars.
		AI_car_spawner = GameObject.FindGameObjectWithTag ("car_AI_controller");
		last_z_pos = transform.position.z;
		player_speed = 3;
	
		child_mesh = child.GetComponent <MeshRenderer> ();
		child_trans = child.GetComponent <Transform> ();
	
		ResetPoint = WaitTime * 2;
	
		opposit_lane_dis = 0;
		close_calls = 0;
		total_distance = 0;
		keep_above_hs = 0;
		start_z = transform.position.z;
		last_op_lane = start_z;
		// Opposite-lane distance is tracked only in game mode 2.
		if (Singleton<GameController>.Instance.GetGameMode() == 2)
		{
			opposing_lane = true;
		}
		else
		{
			opposing_lane = false;
		}
	
		missiles_avail = 500;
		gui_script = GameObject.FindGameObjectWithTag ("game_gui").GetComponent <InGameGUI> ();

		animator.animation ["drive_loop"].speed = 0.45f;
		animator.animation.Play ("drive_loop");
	}



		
	void Update ()
	{

		// After a fatal crash, the first frame eases speed from 0 toward half the impact speed
		// (impact 40 → target 20 → 1 unit/s), takes one last step, ends the game, disables the hit
		// car and zeroes speed. Every later frame returns here.
		if (bike_hit_animation) {
			if(playing_dying_animation)
			{
				player_speed = Mathf.Lerp (player_speed, bike_collided_speed, 0.05f);
				transform.Translate (0, 0, player_speed * Time.deltaTime);
				playing_dying_animation = false;
				gui_script.call_game_end ();
				collided_car.SendMessage ("make_disable");
				player_speed = 0;
			}
			return;
		}


		if (InGameGUI.is_paused)
		{
			return;
		}

		//missile cool-down :P
		if (flag_missile_fired) {
			// The cool-down advances only at normal time scale while no rocket exists.
			if (Time.timeScale == 1 && !rocket.rocket_exist)
				missile_time += Time.deltaTime;
			if (missile_time >= 10) {
				missile_time = 0;
				flag_missile_fired = false;
			}
			if (rocket.rocket_exist)
				missile_time = 0;
		}	

		Vector3 gyro = Input.acceleration;

		Vector3 player_pos = transform.position;
		// Distance is counted in hundreds of units from the start; for example, 2500 units of z
		// travel gives 25.
		total_distance = (player_pos.z - start_z) ;
		total_distance /= 100;

		//to combo over city for high speed use: in all game modes
		if (player_speed >= combo_speed) {
			if (!flag_hs) {
				flag_hs = true;
				last_hs_pt = player_pos.z;
			} else {
				temp_hs_distance = player_pos.z - last_hs_pt;
				temp_hs_distance /= 300;
				keep_above_hs = keep_above_hs + temp_hs_distance;
				last_hs_pt = player_pos.z;
				show_hs = show_hs + temp_hs_distance;
			}
		} else {
			flag_hs = false;
			show_hs = 0;
		}//end high speed code

		//visit over opp lane
		if (opposing_lane) {
			// x below 29 counts as the opposite lane, and z gained there /100 is added. Outside
			// it, last_op_lane follows z so the gap is not counted on re-entry.
			if (player_pos.x < 29) {//over opp lane
				if (!opposing_lane) {
					opposing_lane = true;
					last_op_lane = player_pos.z;
				} else {
					temp_op_lane = player_pos.z - last_op_lane;
					temp_op_lane /= 100;
					opposit_lane_dis = opposit_lane_dis + temp_op_lane;
					last_op_lane = player_pos.z;
					show_op_lane_dis = show_op_lane_dis + temp_op_lane;
				}
			} else {//NOT over opp lane
				last_op_lane = player_pos.z;
				show_op_lane_dis = 0;
			}
		}//end opp lane visit code

		// In button mode, tilt is ignored and only the left/right buttons steer.
		if (controlMode == 2) {
			gyro.x = 0;
			is_left = false;
			is_right = false;
		}

		// Cleared each frame so the flags reflect only the current touches and keys.
		acc_pressed = false;
		break_pressed = false;
		brake_skidmarks = false;
		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				if (acc_gui.HitTest(touch.position)) {
					acc_pressed = true;
					// temp_score is never reset here, so after 500 accelerate frames each frame
					// adds 1 to total_score, and after 1000 it adds 2.
					temp_score++;
					total_score = (int)(total_score + temp_score / 500);
				}

				if (break_gui.HitTest(touch.position)) {
					break_pressed = true;
					brake_skidmarks = true;
				}

				if (fire_btn.HitTest(touch.position)) {
					// Reacting only to TouchPhase.Began keeps a held finger from firing
					// repeatedly.
					if (touch.phase == TouchPhase.Began) {
						if (missiles_avail > 0 && !flag_missile_fired) {
							flag_missile_fired = true;
							Instantiate (rocket_prefab, rocket_pos.position, Quaternion.identity);
							missiles_avail--;
							Camera.main.SendMessage ("play_missile_fire_sound");
						} else {
							Camera.main.SendMessage ("play_missile_no_avail");
						}
					}
				}

				if (controlMode == 2) {
					if (left_btn.HitTest (touch.position)) {
						is_left = true;
						left_turn_value = Mathf.Lerp (left_turn_value, -0.3f, left_threshold);
						gyro.x = left_turn_value;
						left_threshold += 0.008f;
					} else if (right_btn.HitTest (touch.position)) {
						is_right = true;
						right_turn_value = Mathf.Lerp (right_turn_value, 0.3f, right_threshold);
						gyro.x = right_turn_value;
						right_threshold += 0.008f;
						print ("ye si am here "+gyro.x);
					}
				
				}
			}
		}

		if (!is_left) {
			left_threshold = 0;
		}

		if (!is_right) {
			right_threshold = 0;
		}

		// Driving happens only below top speed and when not bumped. Otherwise the blink-and-slow
		// branch runs and returns before any movement.
		if (player_speed < max_player_speed && !(flag_collided)) {

			if (Input.GetKey (KeyCode.UpArrow)) {
				acc_pressed = true;
			}
		
			if (Input.GetKey (KeyCode.DownArrow)) {
				break_pressed = true;
			}


		
			if (Input.GetKey (KeyCode.LeftArrow)) {
				gyro.x = Mathf.Lerp (gyro.x, -0.5f, btn_threshold);
				btn_threshold += 0.08f;
			} else if (Input.GetKey (KeyCode.RightArrow)) {
				gyro.x = Mathf.Lerp (gyro.x, 0.5f, btn_threshold);
				btn_threshold += 0.08f;
			} else {
				// With no arrow key held, the thresholds reset and the body's yaw snaps back to 0.
				btn_threshold = 0;
				left_rotate_threshold = 0;
				right_rotate_threshold = 0;
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, 0, transform.eulerAngles.z);
			
			}

			if (Input.GetKeyUp (KeyCode.LeftArrow) || Input.GetKeyUp (KeyCode.RightArrow)) {
				btn_threshold = 0;
				gyro.x = 0;
			}

			if (Input.GetKeyUp ("space")) {
				if (missiles_avail > 0 && !flag_missile_fired) {
					flag_missile_fired = true;
					Instantiate (rocket_prefab, rocket_pos.position, Quaternion.identity);
					missiles_avail--;
					Camera.main.SendMessage ("play_missile_fire_sound");
				} else {
					Camera.main.SendMessage ("play_missile_no_avail");
				}
			}
		
			// Any brake flag set by touch is dropped here and set again only when braking above
			// 22.
			brake_skidmarks = false;

			if (acc_pressed) {
				Debug.Log ("max_player_speed: " + max_player_speed);
				// From 15 toward a top speed of 70, the first frame adds about 55 × 0.0027 ≈ 0.15.
				player_speed = Mathf.Lerp (player_speed, max_player_speed, speed_factor / 3);
				// temp_y pitches the child model: -3 when accelerating, 3 when braking, 0 when
				// coasting.
				temp_y = Mathf.Lerp (temp_y, -3, 0.03f);
				child_trans.eulerAngles = new Vector3 (temp_y, child_trans.eulerAngles.y, child_trans.eulerAngles.z);
			}
			if (break_pressed) {
				if (player_speed > 22) {
					brake_skidmarks = true;
				}
				// Lerp targets 7, but the floor below keeps speed at 15 or more in this branch.
				player_speed = Mathf.Lerp (player_speed, 7, speed_factor * 3);
				temp_y = Mathf.Lerp (temp_y, 3, 0.08f);
				child_trans.eulerAngles = new Vector3 (temp_y, child_trans.eulerAngles.y, child_trans.eulerAngles.z);


			}
			if (!acc_pressed && !break_pressed) {
				player_speed = Mathf.Lerp (player_speed, 7, speed_factor / 50);
				temp_y = Mathf.Lerp (temp_y, 0, 0.08f);
				child_trans.eulerAngles = new Vector3 (temp_y, child_trans.eulerAngles.y, child_trans.eulerAngles.z);
			}
			if (player_speed < 15) {
				player_speed = 15;
			}
			
		} else {
			
			
			// Blink branch: it clears rotations, toggles the child's visibility and loses 6% of
			// speed per frame.
			transform.eulerAngles = new Vector3 (0, 0, 0);
			child_trans.eulerAngles = new Vector3 (0, 0, 0);
			timer += Time.deltaTime;
			if (timer < WaitTime) {
				child.SetActive (false);
			}
			if (timer > WaitTime) {
				child.SetActive (true);
			}
			if (timer > ResetPoint) {
				timer = 0;
			}
			player_speed = Mathf.Lerp (player_speed, 0, 0.06f);
			
			return;
		}
		transform.Translate (0, 0, player_speed * Time.deltaTime);





		// Beyond a 0.01 dead zone, the sideways gain is speed × tilt_factor + 0.2; for example, 50
		// × 0.2 + 0.2 = 10.2.
		if (gyro.x > 0.01 || gyro.x < -0.01) {

			speed_tilt = player_speed * tilt_factor + 0.2f;

		} else {
			speed_tilt = 0;
		}

		//smoothing custom made
		float temp_value = transform.position.x + last_x * speed_tilt;
		target_pos_x = 
			Mathf.Lerp (transform.position.x,temp_value , 4 * Time.deltaTime);
		
		last_x = Mathf.Lerp (last_x, gyro.x, 0.24f);
		//smoothing custom made
		
		transform.position = new Vector3 (
			target_pos_x,
			transform.position.y,
			transform.position.z
		);

		float temp_z = child.transform.eulerAngles.z; // for rotations
		float temp_yValue = child.transform.eulerAngles.y; //for rotations


		// Beyond a 0.095 dead zone, lean scales with speed, using smaller multipliers in faster
		// bands. At gyro 0.3 and speed 20, yaw is 12 and roll is -9.
		if (gyro.x > 0.095f || gyro.x < -0.095f) {
		
			if (player_speed > 1 && player_speed < 30) {
				wantedRot_y = gyro.x * (player_speed) * 2;
				wantedRot_z = -gyro.x * (player_speed) * 1.5f;
			} else if (player_speed > 31 && player_speed < 40) {
				wantedRot_y = gyro.x * player_speed * 1;
				wantedRot_z = -gyro.x * player_speed * 0.5f;
			} else if (player_speed > 41 && player_speed < 50) {
				wantedRot_y = gyro.x * player_speed * 0.8f;
				wantedRot_z = -gyro.x * player_speed * 0.4f;
			} else if (player_speed > 51 && player_speed < 60) {
				wantedRot_y = gyro.x * player_speed * 0.7f;
				wantedRot_z = -gyro.x * player_speed * 0.25f;
			} else if (player_speed > 61) {
				wantedRot_y = gyro.x * player_speed * 0.65f;
				wantedRot_z = -gyro.x * player_speed * 0.2f;
			}
		
		} else {
			wantedRot_y = 0;
			wantedRot_z = 0;
		}
	
		// LerpAngle takes the short way across the 0/360 wrap so the model does not spin the long
		// way round.
		temp_yValue = Mathf.LerpAngle (temp_yValue, wantedRot_y, bike_rot_damp_value * Time.deltaTime);
		temp_z = Mathf.LerpAngle (temp_z, wantedRot_z, bike_rot_damp_value * Time.deltaTime);
	
		child.transform.eulerAngles = new Vector3 (
			child_trans.eulerAngles.x,
			temp_yValue,
			temp_z
		);


		// x is clamped to 23.14–36.9. shake_effect plays the sound and spawns the side prefab once
		// per contact and resets once back inside.
		if (transform.position.x >= 36.9f) {//greater than gurney
			transform.position = new Vector3 (36.9f, transform.position.y, transform.position.z);
			if (!shake_effect) {
				shake_effect = true;
				Camera.main.SendMessage ("play_accident_sound");
				GameObject sideway = (GameObject)Instantiate (side_way_prefab, new Vector3 (37.5f, transform.position.y, transform.position.z), Quaternion.identity);
				sideway.transform.eulerAngles = new Vector3 (0, 0, 90);
			}
		} else if (transform.position.x < 23.14f) {//less than gurney
			transform.position = new Vector3 (23.14f, transform.position.y, transform.position.z);
			if (!shake_effect) {
				shake_effect = true;
				Camera.main.SendMessage ("play_accident_sound");
				GameObject sideway = (GameObject)Instantiate (side_way_prefab, new Vector3 (22.1f, transform.position.y, transform.position.z), Quaternion.identity);
				sideway.transform.eulerAngles = new Vector3 (0, 0, 270);
			}
		} else {
			shake_effect = false;
		}
		// Each spawn resets the reference z. At generations 20, 30 and 40, the spacing drops 70 →
		// 60 → 50 → 40.
		current_z_dis = transform.position.z - last_z_pos;
	
		if (current_z_dis > generate_dis) {//trigger cars generation
			if (AI_car_spawner != null) {
				AI_car_spawner.SendMessage ("make_cars");
			}
			last_z_pos = transform.position.z;
		
			generation_no++;
		
			if (generation_no == 40) {
				generate_dis -= 10;
			} else if (generation_no == 30) {
				generate_dis -= 10;
			} else if (generation_no == 20) {
				generate_dis -= 10;
			}
		
		}		
	}

	/// <summary>
	/// Below combo_speed, the hit car is told to give way and the player drops to 12 and blinks.
	/// Otherwise, the crash animation and explosion play.
	/// </summary>
	void OnCollisionEnter (Collision col)
	{
		if (col.collider.CompareTag ("AI_car")) {
			if (player_speed < combo_speed) {
				col.collider.gameObject.SendMessage ("give_me_path");
				flag_collided = true;
				player_speed = 12;
				Camera.main.SendMessage ("play_horn_sound");
				StartCoroutine ("reset_player");
			} else {
				animator.animation.CrossFade ("die", 0.01f);
				// Half the impact speed is kept for the final step in Update.
				bike_collided_speed = player_speed / 2;
				player_speed = 0;
				bike_hit_animation = true;
				playing_dying_animation = true;
				Camera.main.SendMessage ("play_crash_sound");
				Instantiate (explosion_prefab, transform.position, Quaternion.identity);
				col.collider.gameObject.SendMessage ("give_me_path");
				collided_car = col.collider.gameObject;
			}
		}
	}
	/// <summary>
	/// Started by name from OnCollisionEnter. It re-shows the child in case the blink left it
	/// hidden.
	/// </summary>
	IEnumerator reset_player ()
	{
		yield return new WaitForSeconds (1f);
		flag_collided = false;
		child.SetActive (true);
	}

}
