/*
 * Drives the in-game heads-up display: every frame it copies enemy and wave counts from the
 * GameController, eases the health readout and bar toward healthTo, lets the health and calcium
 * groups slide back to their resting positions, and every second frame rebuilds name plates over
 * visible players. Other code sets healthTo, calciumLevel, healthY and calciumY, then calls
 * startResults at the end of a match. That starts a countdown, and when it runs out Update asks
 * the GameController to restart. The Cancel button toggles a pause menu through the player list
 * gathered during the last name-plate refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HUDControl : MonoBehaviour {
  /// <summary>
  /// Frame counter for name-plate rebuilding; it is reset to 0 whenever it reaches 2.
  /// </summary>
  int labelUpdate;
  public Text enemyCount;
  public GameObject gameControl;
  public Text waveCount;
  public Text respawnTimer;
  public float healthY;
  public float calciumY;
  public int healthTo;
  float healthDisp;
  public int calciumLevel;
  public Text healthText;
  public Text calciumText;
  public GameObject healthGroup;
  public GameObject calciumGroup;
  Vector2 healthPos;
  Vector2 calciumPos;
  public Image healthFill;
  /// <summary>
  /// Counts down in 60ths of a second, so 900 gives a 15-second results screen.
  /// </summary>
  float restartTimer = 900f;
  public Text killWinner;
  public Text dootWinner;
  public Text slapWinner;
  public Text[] dootCounts;
  public Text[] slapCounts;
  public Text[] killCounts;
  public Text[] playerNames;
  public Text restartText;
  public bool results;
  public GameObject resultsGroup;
  int players;
  public GameObject pauseGroup;
  bool isMenu;
  public Text wavesSurvived;
  /// <summary>
  /// Name plates created on the last refresh; they are destroyed and rebuilt together.
  /// </summary>
  List<GameObject> labelList = new List<GameObject>();
  /// <summary>
  /// Players found on the last refresh; the pause menu also uses this list, so it only reaches
  /// players seen since a main camera existed.
  /// </summary>
  List<GameObject> playerList = new List<GameObject>();

	// Use this for initialization
	void Start () {
    // Resting positions that healthY and calciumY offsets are added to every frame.
    healthPos = healthGroup.transform.position;
    calciumPos = calciumGroup.transform.position;
    resultsGroup.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
    if(Camera.main != null){
      labelUpdate += 1;
      // On every second frame, all old plates are destroyed and new ones are made, so plates never
      // pile up.
      if(labelUpdate == 2){
        if(labelList.Count != 0){
          foreach(GameObject label in labelList){
            Destroy(label);
          }
        }
        labelUpdate = 0;
        playerList.Clear();
        labelList.Clear();
        playerList.AddRange(GameObject.FindGameObjectsWithTag("Player"));
        if(playerList.Count > 0){
          foreach(GameObject playerObj in playerList){
            // Only players whose third-person model is being drawn by some camera get a plate.
            if(playerObj.GetComponent<PlayerControl>().thirdpersonModel.GetComponentInChildren<Renderer>().isVisible){
              print(Camera.main.gameObject.name + ' ' + Camera.main.WorldToScreenPoint(playerObj.transform.position).ToString());
              // The plate is placed in screen space, two units above the player's pivot.
              Vector3 labelPos = Camera.main.WorldToScreenPoint(playerObj.transform.position + Vector3.up * 2f);
              print("LabelPos: " + labelPos.ToString());
              GameObject nameLabel = Instantiate(Resources.Load("Prefabs/Player_NamePlate")as GameObject, labelPos, Quaternion.Euler(Vector3.zero), transform);
              nameLabel.transform.position = labelPos;
              labelList.Add(nameLabel);
              print(Camera.main.gameObject.name + ' ' + Camera.main.WorldToScreenPoint(playerObj.transform.position).ToString());
              nameLabel.GetComponent<Text>().text = playerObj.GetComponent<PlayerControl>().userName;
            }
          }
        }
      }
    }
    enemyCount.text = gameControl.GetComponent<GameController>().enemyCount.ToString();
    waveCount.text = "WAVE " + gameControl.GetComponent<GameController>().wave.ToString();
    // Closes the same share of the gap each frame whatever the frame rate. At 60 fps it halves the
    // gap, so going from 100 toward 50 shows 75, then 62.5, and snaps to exactly 50 once within
    // 0.2.
    if(Mathf.Abs(healthTo - healthDisp) > 0.2f){
      healthDisp += (healthTo - healthDisp) * (1f - Mathf.Pow(0.5f, Time.deltaTime * 60));
    }
    else{
      healthDisp = healthTo;
    }
    healthGroup.transform.position = healthPos + new Vector2(0, healthY);
    calciumGroup.transform.position = calciumPos + new Vector2(0, calciumY);
    // Each offset decays toward zero, health halving and calcium keeping 0.75 per 60 fps frame.
    // Any value at or below 0.1, including negatives, snaps straight to 0.
    if(healthY > 0.1f){
      healthY = healthY * Mathf.Pow(0.5f, Time.deltaTime * 60);
    }
    else{
      healthY = 0f;
    }
    healthFill.fillAmount = healthDisp / 100f;
    healthText.text = Mathf.RoundToInt(healthDisp).ToString();
    calciumText.text = calciumLevel.ToString();
    if(calciumY > 0.1f){
      calciumY = calciumY * Mathf.Pow(0.75f, Time.deltaTime * 60);
    }
    else{
      calciumY = 0f;
    }
    // The countdown text shows seconds, for example 900 reads "15.0". At zero the results panel
    // hides and the game restarts, only once because results is cleared.
    if(results == true){
      restartTimer -= 1f * (Time.deltaTime * 60f);
      restartText.text = "NEXT GAME STARTS IN " + (restartTimer/60f).ToString("F1");
      if(restartTimer <= 0f){
        results = false;
        resultsGroup.SetActive(false);
        GameObject.Find("GameControl").GetComponent<GameController>().restartGame();
      }
    }
    // The first press flags every known player as in the menu, shows the pause panel and frees the
    // cursor. A second press undoes this through resumeGame.
    if(Input.GetButtonDown("Cancel")){
      if(isMenu == false){
        foreach(GameObject playerObj in playerList){
          playerObj.GetComponent<PlayerControl>().menu = true;
        }
        pauseGroup.SetActive(true);
        isMenu = true;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
      }
      else{
        resumeGame();
      }
    }
	}

  public void startResults(){
    results = true;
    restartTimer = 900f;
    resultsGroup.SetActive(true);
    GetComponent<Animator>().Play("StartResults");
    players = gameControl.GetComponent<GameController>().playerCount;
    // Players are numbered from 1, so each result array is read at i-1 and must hold at least
    // playerCount entries. The wave message is the same on every pass, and with zero players it is
    // left unchanged.
    for(int i = 1; i <= players; i++){
      if(gameControl.GetComponent<GameController>().wave == 0){
        wavesSurvived.text = "YOU WERE STOMPED.";
      }
      if(gameControl.GetComponent<GameController>().wave == 1){
        wavesSurvived.text = "YOU SURVIVED ONE WAVE!";
      }
      if(gameControl.GetComponent<GameController>().wave > 1){
        wavesSurvived.text = "YOU SURVIVED " + gameControl.GetComponent<GameController>().wave.ToString() + " WAVES!";
      }
      playerNames[i-1].text = gameControl.GetComponent<GameController>().playerNames[i-1];
      dootCounts[i-1].text = gameControl.GetComponent<GameController>().doots[i-1].ToString();
      killCounts[i-1].text = gameControl.GetComponent<GameController>().kills[i-1].ToString();
      slapCounts[i-1].text = gameControl.GetComponent<GameController>().smacks[i-1].ToString();
    }
  }

  public void disconnectFrom(){
    GameObject.Find("GameControl").GetComponent<GameController>().disconnectFrom();
  }

  /// <summary>
  /// Reverses the pause. It clears menu on the listed players, hides the panel and locks and hides
  /// the cursor.
  /// </summary>
  public void resumeGame(){
    foreach(GameObject playerObj in playerList){
      playerObj.GetComponent<PlayerControl>().menu = false;
    }
    pauseGroup.SetActive(false);
    isMenu = false;
    Cursor.visible = false;
    Cursor.lockState = CursorLockMode.Locked;
  }
}
