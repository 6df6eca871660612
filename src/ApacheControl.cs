/*
 * Drives a networked helicopter enemy whose flight, targeting and death run only on the server,
 * while every instance spins its rotors. Every 360 to 539 sixtieths of a second, Update picks a
 * random level point and accelerates toward it. On arrival it picks a random tagged Player through
 * findTarget, turns to face it, coasts to a stop and calls fireRockets once after a delay. getHit
 * lowers health and plays hit effects through RpcHit. At zero health the craft spins toward a
 * fixed point; when it drops below ground or times out, it spawns an explosion, tells clients
 * through RpcCrash, notifies the game controller and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ApacheControl : NetworkBehaviour
{
	public GameObject topProp;
	public GameObject tailProp;
	public bool reachDest;
	/// <summary>
	/// Counted down in sixtieths of a second; reaching zero picks a new destination, so the first
	/// real flight starts about six seconds after spawning.
	/// </summary>
	public float destTimer = 360;
	public float vel = 0;
	private Quaternion pointTo;
	private Rigidbody rigidBody;
	public GameObject rocketTarg;
	public GameObject turretLeft;
	public GameObject turretRight;
	private float fireTime;
	private bool hasFired;
	public GameObject apache;
	public bool isDead;
	public int health = 20;

	List<GameObject> playerList = new List<GameObject>();
	/// <summary>
	/// Sixtieths of a second the crash fall may last, five seconds, before the craft explodes
	/// regardless of height.
	/// </summary>
	private float deadTime = 300;
	private Vector3 startPos;
	private Vector3 destination;
	private Vector3 flightDir;

	void Awake()
	{
		startPos = transform.position;
		// The destination starts at the spawn point, so the arrival check passes on the first
		// server frame and findTarget runs. Because fireTime is still zero, fireRockets also fires
		// in that same frame if a Player exists.
		destination = transform.position;
		rigidBody = GetComponent<Rigidbody>();
	}

	void Update()
	{
		topProp.transform.Rotate(0, 10, 0, Space.Self);
		tailProp.transform.Rotate(0, 10, 0, Space.Self);

		if (isServer)
		{
			if (!isDead)
			{
				if (health <= 0 && !isDead)
				{
					isDead = true;
					GetComponent<AudioSource>().clip = Resources.Load("Audio/Apache_Crash") as AudioClip;
					GetComponent<AudioSource>().Play();
				}
				// Multiplying by 60 makes every timer and speed here count in sixtieths of a
				// second, independent of frame rate.
				destTimer -= Time.deltaTime * 60;
				if (destTimer <= 0)
				{
					destTimer = 360 + Random.Range(0, 180);
					destination = new Vector3(Random.Range(-40, 20), 10, Random.Range(-30, 30));
					pointTo = Quaternion.LookRotation(destination - transform.position);
					// Keeps only the yaw, so the body turns without pitching or rolling toward the
					// destination's height.
					pointTo = Quaternion.Euler(new Vector3(0, pointTo.eulerAngles.y, 0));
					reachDest = false;
					hasFired = false;
					// The volley waits 180 sixtieths, three seconds, after arrival, since fireTime
					// only runs down in the arrived branch.
					fireTime = 180;

					flightDir = (destination - transform.position).normalized;
				}

				apache.transform.localPosition = new Vector3(0, 0.0246f, 0.0286f);

				if (!reachDest)
				{
					if (vel < 0.3f)
					{
						vel += 0.002f * (Time.deltaTime * 60);
					}

					transform.rotation = Quaternion.Slerp(transform.rotation, pointTo, 0.01f);
					// The test uses the position from before this frame's move, so arrival is
					// registered on the following frame at the latest.
					if ((transform.position - destination).magnitude < 1)
					{
						reachDest = true;
						findTarget();
					}

					transform.position = Vector3.MoveTowards(transform.position, destination, vel * (Time.deltaTime * 60));
				}

				if (reachDest)
				{
					transform.rotation = Quaternion.Slerp(transform.rotation, pointTo, 0.025f);

					fireTime -= Time.deltaTime * 60;
					if (fireTime <= 0 && !hasFired)
					{
						hasFired = true;
						fireRockets();
					}

					if (rocketTarg != null)
					{
						print("Found a targ, I guess");
						pointTo = Quaternion.LookRotation(rocketTarg.transform.position - transform.position);
						pointTo = Quaternion.Euler(new Vector3(0, pointTo.eulerAngles.y, 0));
					}

					if (vel > 0)
					{
						// The goal is re-taken from the current position each frame, so the craft
						// drifts along its original heading while vel falls by 0.002 per sixtieth;
						// from the 0.3 cap that takes 150 sixtieths.
						transform.position = Vector3.MoveTowards(transform.position, transform.position + flightDir * 8, vel * (Time.deltaTime * 60));
						vel -= 0.002f * (Time.deltaTime * 60);
					}
					if (vel <= 0)
					{
						vel = 0;
					}
				}
			}

			if (isDead)
			{
				// Spin rate grows with vel, which keeps rising without a cap during the fall.
				transform.Rotate(new Vector3(0, vel * 4 * (Time.deltaTime * 60), 0));
				vel += 0.002f * (Time.deltaTime * 60);

				deadTime -= Time.deltaTime * 60;

				transform.position = Vector3.MoveTowards(transform.position, new Vector3(33.6f, -0.4f, 87.7f), vel * (Time.deltaTime * 60));
				// Either the fall passing below ground level or deadTime running out ends the
				// crash.
				if (transform.position.y < 0 || deadTime <= 0)
				{
					Instantiate(Resources.Load("Effects/Effect_Mushroom") as GameObject, transform.position, Quaternion.Euler(Vector3.zero));
					// Remote clients spawn their own explosion and remove their copy inside
					// RpcCrash.
					RpcCrash();
					GameObject.Find("GameControl").GetComponent<GameController>().ApacheCrash();
					Destroy(gameObject);
				}
			}
		}
	}

	public void findTarget()
	{
		playerList.Clear();
		playerList.AddRange(GameObject.FindGameObjectsWithTag("Player"));
		if (playerList.Count > 0)
		{
			// Rounding a float in 0 to Count minus 0.6 keeps the index in range: with three
			// players the value lies in 0 to 2.4 and rounds to 0, 1 or 2.
			rocketTarg = playerList[Mathf.RoundToInt(Random.Range(0f, playerList.Count - 0.6f))];
			pointTo = Quaternion.LookRotation(rocketTarg.transform.position - transform.position);
			pointTo = Quaternion.Euler(new Vector3(0, pointTo.eulerAngles.y, 0));
		}
	}

	public void fireRockets()
	{
		// With no Player found at arrival the volley is skipped, and since hasFired is already set
		// it is not retried until the next destination.
		if (rocketTarg == null)
		{
			return;
		}
		AudioSource.PlayClipAtPoint(Resources.Load("Audio/Snd_RocketLaunch") as AudioClip, transform.position, 2f);
		// Each of the two rockets starts at its turret, aimed straight at the target's current
		// position.
		GameObject rocket = Instantiate(Resources.Load("Prefabs/Rocket") as GameObject, turretLeft.transform.position, Quaternion.LookRotation((rocketTarg.transform.position - turretLeft.transform.position).normalized));
		NetworkServer.Spawn(rocket);
		rocket.GetComponent<RocketControl>().speed = 0.3f;
		rocket = Instantiate(Resources.Load("Prefabs/Rocket") as GameObject, turretRight.transform.position, Quaternion.LookRotation((rocketTarg.transform.position - turretRight.transform.position).normalized));
		NetworkServer.Spawn(rocket);
		rocket.GetComponent<RocketControl>().speed = 0.3f;
		Instantiate(Resources.Load("Effects/Particles_Rocket_Fire") as GameObject, turretLeft.transform.position, turretLeft.transform.rotation);
		Instantiate(Resources.Load("Effects/Particles_Rocket_Fire") as GameObject, turretRight.transform.position, turretRight.transform.rotation);
		RpcFire();
	}

	[ClientRpc]
	void RpcFire()
	{
	}

	[ClientRpc]
	void RpcCrash()
	{
		// The host's own client shares the server's object, which has already done this.
		if (isServer)
		{
			return;
		}
		Instantiate(Resources.Load("Effects/Effect_Mushroom") as GameObject, transform.position, Quaternion.Euler(Vector3.zero));
		Destroy(gameObject);
	}
	/// <summary>
	/// Each hit costs one health, then plays the hit effects on clients.
	/// </summary>
	public void getHit()
	{
		health -= 1;
		RpcHit();
	}

	[ClientRpc]
	void RpcHit()
	{
		GetComponent<AudioSource>().PlayOneShot(Resources.Load("Audio/Apache_Impact") as AudioClip, 2f);
		GetComponent<Animator>().Play("Apache_Impact", 0, 0);
	}
}
