using UnityEngine;

// The rocket prefab's script: it flies straight ahead and is gone after a fixed flight time.
public class rocket : MonoBehaviour
{
	public static bool
		rocket_exist;		//true from the moment a rocket is made until it is gone

	float
		rocket_speed = 120f,	//faster than any bike's top speed
		flight_time = 3f,		//seconds before the rocket is gone
		timer;

	void Awake ()
	{
		rocket_exist = true;
	}

	void Update ()
	{
		transform.Translate (0, 0, rocket_speed * Time.deltaTime);
		timer += Time.deltaTime;
		if (timer >= flight_time) {
			Destroy (gameObject);
		}
	}

	void OnDestroy ()
	{
		rocket_exist = false;
	}
}
