/*
 * Server-side behaviour for a networked enemy that walks on a NavMesh to a randomly chosen
 * Grave-tagged object and kicks it. It pauses now and then to drink, and it can be slapped,
 * knocked down by other enemies or explosions, and removed when it falls or is thrown out of
 * bounds. Update does all state changes only on the server, and ClientRpc methods copy effects,
 * layer changes and destruction to clients. Stun, drink, victory and the agent's stopped flag
 * combine to decide what Update may do each frame. Animation flags are pushed to the Animator at
 * the end of each server Update.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class Hooligan_HyperControl : EnemyClass{
  /// <summary>
  /// Time left in a knockdown, in 60ths of a second; it only ticks down while grounded.
  /// </summary>
  float stunTime;
  /// <summary>
  /// Slap build-up; each slap adds 60 and 140 or more causes a knockdown.
  /// </summary>
  int stun;
  Rigidbody rigidBody;
  Animator anim;
  UnityEngine.AI.NavMeshAgent agent;
  bool isWalking;
  bool isKicking;
  bool smacked;
  public GameObject graveTarg;
  public AudioSource stepPlayer;
  bool victory;
  List<GameObject> graveList = new List<GameObject>();
  public GameObject skeleton;
  /// <summary>
  /// Frames of normal activity left before the next drink; this counts frames, not scaled time.
  /// </summary>
  int slurpTime = 480;
  bool drink;
  bool dead;

	// Use this for initialization
	void Start () {
    rigidBody = gameObject.GetComponent<Rigidbody>();
    anim = gameObject.GetComponent<Animator>();
    agent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
    findTarget();
    // Rest position of the skeleton, which Update jitters around on every instance.
    armaPos = skeleton.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
    if(isServer){
      // Falling below y = -4 removes the enemy once, lowering the controller's enemy count. The
      // dead flag stops this from repeating.
      if(transform.position.y < -4f && !dead){
        Instantiate(Resources.Load("Effects/Particles_Enemy_Death")as GameObject, transform.position, Quaternion.Euler(Vector3.zero));
        GameController GC = GameObject.Find("GameControl").GetComponent<GameController>();
        GC.enemyCount = GC.enemyCount - 1;
        RpcDestroy();
        Destroy(gameObject);
        dead = true;
      }
      // Walking mirrors the agent's stopped flag. The drink timer runs only while the enemy is
      // free to act, and when it expires the agent stops and drink stays set until endDrink is
      // called.
      if(!stunned && !victory && !drink){
        if(agent.isStopped){
          isWalking = false;
        }
        if(!agent.isStopped){
          isWalking = true;
        }
        if(slurpTime > 0){
          slurpTime -= 1;
          if(slurpTime <= 0){
            drink = true;
            slurpTime = 480;
            anim.Play("Hooligan_Drink", 0, 0f);
            agent.isStopped = true;
            isWalking = false;
            isKicking = false;
          }
        }
      }
      if(stunned){
        if(stunTime > 0f){
          RaycastHit hit;
          // Recovery time only passes while something on layer 10 lies within 2 units below. A
          // knocked-down enemy in the air or on other ground stays stunned.
          if (Physics.Raycast (transform.position + new Vector3 (0f, 0.2f, 0f), -Vector3.up, out hit, 2f, 1 << 10)) {
            stunTime -= 1f * (Time.deltaTime * 60f);
            if(stunTime <= 0f){
              stun = 0;
              transform.rotation = Quaternion.Euler(Vector3.zero);
              agent.enabled = true;
              agent.isStopped = false;
              stunned = false;
              gameObject.layer = 9;
              rigidBody.freezeRotation = true;
              anim.Play("Hooligan_Idle");
              isKicking = false;
              RpcEnableCol();
              findTarget();
              UnityEngine.AI.NavMeshHit navHit;
              // If the agent is still stopped after a new target is picked, the enemy is moved to
              // the nearest NavMesh point within 8 units and sent on again.
              if(agent.isStopped){
                if(UnityEngine.AI.NavMesh.SamplePosition(transform.position, out navHit, 8f, 1)) {
                  transform.position = navHit.position;
                  agent.isStopped = false;
                  findTarget();
                }
              }
            }
          }
        }
      }
      // Within 0.8 units of its destination the enemy stops, turns halfway toward the grave each
      // frame and kicks. Otherwise it keeps moving.
      if(agent.enabled && (!graveTarg.Equals(null)) && !smacked && !drink){
        if((transform.position - agent.destination).magnitude < 0.8f){
          agent.isStopped = true;
          transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation((graveTarg.transform.position - transform.position).normalized), 0.5f);
          isKicking = true;
        }
        else{
          agent.isStopped = false;
        }
      }
      anim.SetBool("Walking", isWalking);
      anim.SetBool("Kicking", isKicking);
      anim.SetBool("Stunned", stunned);
      // A lost target is replaced at once, and kicking is cancelled.
      if(graveTarg.Equals(null)){
        findTarget();
        isKicking = false;
      }
    }
    else{
      // Clients never steer; position comes from the server.
      agent.enabled = false;
    }
    // Every instance, client or server, shakes the skeleton by up to 0.1 units per axis each
    // frame.
    skeleton.transform.localPosition = armaPos + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
	}


  /// <summary>
  /// Both checks run in one call. Starting from 0, stun goes 60, then 120, and the third slap adds
  /// 60 to reach 180 and knocks the enemy down at once. Slaps on an already-stunned enemy only push
  /// it.
  /// </summary>
  public void getSlapped(Vector3 slapDir){
    if(isServer){
      if(!stunned){
        if(stun < 140){
          stun += 60;
          anim.Play("Hooligan_Smacked");
          agent.isStopped = true;
        }
        if(stun >= 140){
          agent.isStopped = true;
          agent.enabled = false;
          stunned = true;
          gameObject.layer = 13;
          rigidBody.freezeRotation = false;
          anim.Play("Hooligan_Stun");
          stunTime = 600f;
          RpcDisableCol();
          rigidBody.AddForce(slapDir * 700f);
        }
      }
      if(stunned){
        rigidBody.AddForce(slapDir * 700f);
      }
    }
  }

  public void findTarget(){
    graveList.Clear();
    graveList.AddRange(GameObject.FindGameObjectsWithTag("Grave"));
    if(graveList.Count > 0){
      // The range stops at count - 0.6 so rounding never passes the last index: with 3 graves,
      // values 0 to 2.4 round to 0, 1 or 2, and with 1 grave it always picks 0.
      graveTarg = graveList[Mathf.RoundToInt(Random.Range(0f, graveList.Count - 0.6f))];
      agent.destination = graveTarg.transform.position;
      agent.isStopped = false;
    }
  }

  public void getGrabbed(){
    if(isServer){
      RpcDisableCol();
    }
  }

  public void getThrown(){

  }

  public void stopSmack(){
    if(!stunned && isServer){
      smacked = false;
      agent.isStopped = false;
    }
  }

  public void gameEnd(){
    victory = true;
    isWalking = false;
    agent.enabled = false;
    isKicking = false;
    anim.Play("Hooligan_Victory", 0, 0f);
    RpcVictory();
  }

  /// <summary>
  /// Unlike gameEnd, this also knocks the enemy down for 60000 units of stun time and pushes it
  /// downward.
  /// </summary>
  public void gameWin(){
    victory = true;
    isWalking = false;
    agent.enabled = false;
    isKicking = false;
    RpcVictory();
    agent.isStopped = true;
    agent.enabled = false;
    stunned = true;
    gameObject.layer = 13;
    rigidBody.freezeRotation = false;
    anim.Play("Hooligan_Stun");
    stunTime = 60000f;
    RpcDisableCol();
    // The integer form of Random.Range excludes its maximum, so each horizontal part is -1 or 0.
    rigidBody.AddForce(new Vector3(Random.Range(-1,1), -2, Random.Range(-1,1)) * 700f);
  }

  /// <summary>
  /// Being hit by another enemy moving faster than 4 units per second knocks this one down at once.
  /// Stun is set to 300 and clients are told to show the slap effect.
  /// </summary>
  void OnCollisionEnter(Collision col){
    if(col.gameObject.transform.tag == "Enemy" && !stunned && isServer){
      if(col.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 4f){
        Instantiate(Resources.Load("Effects/Effect_Slap")as GameObject, col.contacts[0].point, Quaternion.Euler(Vector3.zero));
        AudioSource.PlayClipAtPoint(Resources.Load("Audio/Snd_Punch")as AudioClip, transform.position);
        stun = 300;
        gameObject.layer = 13;
        agent.isStopped = true;
        agent.enabled = false;
        stunned = true;
        stunTime = 600f;
        rigidBody.freezeRotation = false;
        anim.Play("Hooligan_Stun");
        RpcDisableCol();
        RpcSpawnSmack(col.contacts[0].point);
      }
    }
  }

  void OnTriggerStay(Collider col){
    if(col.transform.tag == "OOB" && isServer && stunned && !dead){
      Instantiate(Resources.Load("Effects/Particles_Enemy_Death")as GameObject, transform.position, Quaternion.Euler(Vector3.zero));
      GameController GC = GameObject.Find("GameControl").GetComponent<GameController>();
      GC.enemyCount = GC.enemyCount - 1;
      // A kill is credited to the player index in thrownBy, and -1 means no thrower.
      if(thrownBy != -1){ 
        GameObject.Find("GameControl").GetComponent<GameController>().kills[thrownBy] += 1;
      }
      RpcDestroy();
      Destroy(gameObject);
      dead = true;
    }
  }

  void OnTriggerEnter(Collider col){
    if(col.transform.tag == "Explosion" && isServer){
      if(!stunned){
        agent.isStopped = true;
        agent.enabled = false;
        stunned = true;
        gameObject.layer = 13;
        rigidBody.freezeRotation = false;
        anim.Play("Hooligan_Stun");
        stunTime = 600f;
        RpcDisableCol();
      }
      // The push grows with the distance from the explosion's centre.
      rigidBody.AddForce((transform.position - col.transform.position) * 1000f);
    }
  }

  void castKick(){
    RaycastHit kickHit;
    if(isServer){
      if(Physics.Raycast(transform.position, transform.forward, out kickHit, 3f)){
        if(kickHit.transform.gameObject.tag == "Grave"){
          // The roll rounds to 1 for most of its 0 to 1.4 range, so a kicked grave usually makes
          // the enemy pick a new target. The kick always lands.
          if(Mathf.RoundToInt(Random.Range(0f, 1.4f)) == 1){
            findTarget();
          }
          kickHit.transform.gameObject.GetComponent<GraveControl>().getKicked();
          isKicking = false;
        }
      }
    }
  }

  public void stepSound(){
    stepPlayer.clip = Resources.Load("Audio/Snd_EnemyStep")as AudioClip;
    stepPlayer.pitch = Random.Range(0.8f,1.2f);
    stepPlayer.Play();
  }

  /// <summary>
  /// Sent by a client and run on the server; it applies the same slap build-up and knockdown as
  /// getSlapped.
  /// </summary>
  [Command]
  void CmdGetSmacked(Vector3 slapDir){
    if(!stunned){
      if(stun < 140){
        stun += 60;
        anim.Play("Hooligan_Smacked");
        agent.isStopped = true;
      }
      if(stun >= 140){
        agent.isStopped = true;
        agent.enabled = false;
        gameObject.layer = 13;
        stunned = true;
        stunTime = 600f;
        rigidBody.freezeRotation = false;
        anim.Play("Hooligan_Stun");
        rigidBody.AddForce(slapDir * 700f);
        RpcDisableCol();
      }
    }
    if(stunned){
      rigidBody.AddForce(slapDir * 700f);
    }
  }



  [ClientRpc]
  void RpcDestroy(){
    // The host's own client shares the server's object, which has already done this.
    if(isServer){
      return;
    }
    Instantiate(Resources.Load("Effects/Particles_Enemy_Death")as GameObject, transform.position, Quaternion.Euler(Vector3.zero));
    Destroy(gameObject);
  }

  [ClientRpc]
  void RpcVictory(){
    anim.Play("Hooligan_Victory", 0, 0f);
  }

  [ClientRpc]
  void RpcDisableCol(){
    gameObject.layer = 13;
  }

  [ClientRpc]
  void RpcEnableCol(){
    rigidBody.detectCollisions = true;
    gameObject.layer = 9;
  }

  [ClientRpc]
  void RpcSpawnSmack(Vector3 pos){
    Instantiate(Resources.Load("Effects/Effect_Slap")as GameObject, pos, Quaternion.Euler(Vector3.zero));
    AudioSource.PlayClipAtPoint(Resources.Load("Audio/Snd_Punch")as AudioClip, transform.position);
  }

  public void playSlurp(){
    stepPlayer.clip = Resources.Load("Audio/Snd_Slurp")as AudioClip;
    stepPlayer.Play();
  }

  public void endDrink(){
    drink = false;
  }
}
