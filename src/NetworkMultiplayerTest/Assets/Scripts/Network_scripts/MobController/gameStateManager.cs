/*
 * Drives the game's flow on the network. It waits until every object tagged "Player" reports
 * ready, counts down the first-round delay, then loops rounds. Each round it calls
 * mobSpawner.SpawnMobs every frame until that returns true, then waits until no "specie" or
 * "giant" objects remain. It then gives each player an upgrade point, bumps the round and waits
 * timeToNextRound before the next round. GameFinished stops the loop.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class gameStateManager : NetworkBehaviour {

	public mobSpawner spawner;
	public toyBoxController toyBoxController;
	[SerializeField]private int round;
	public float timeForfirstRound = 5;
	public float timeToNextRound = 2;

	[SerializeField]private bool startRound;
	[SerializeField]private bool roundReady;
	[SerializeField]private bool roundEnded;

	[SerializeField]private bool gameStarted;
	[SerializeField]private bool gameEnded;
	private GameObject[] players;
	private float timer;

	private int gameScore;

	void Start () {
		gameScore = 0;
		gameStarted = false;
		gameEnded = false;

		round = 1;
		startRound = true;
		roundReady = false;
		roundEnded = false;
		timer = timeForfirstRound;
	}
	
	void Update () {
		if(!gameStarted){
			arePlayersReady();
			return;
		}else {
			// timeForfirstRound is itself the countdown, so GetFirstRoundTimer reports the
			// remaining delay, not the configured one.
			if(timeForfirstRound <= 0){
				if(!gameEnded)
					roundController();
			}else{
				timeForfirstRound -= Time.deltaTime;
				Debug.Log((int)timeForfirstRound);
			}
		}
		
	}

	/// <summary>
	/// Two phases: while startRound is set it spawns mobs and then watches for them to be cleared.
	/// Otherwise it runs the between-round timer, which turns startRound back on once the timer
	/// drops below zero.
	/// </summary>
	void roundController(){
		if(startRound && !roundEnded){
			if(!roundReady){
				roundReady = spawner.SpawnMobs(round);
			}else{	
				if((GameObject.FindGameObjectsWithTag("specie").Length == 0) &&
				(GameObject.FindGameObjectsWithTag("giant").Length == 0)){
					roundEnded = true;
					startRound = false;
					roundReady = false;
					timer = timeToNextRound;
					round++;
					// Uses the players array that arePlayersReady cached when the game started.
					foreach (var item in players) {
						item.GetComponent<PlayerManager>().AddUpgradepoint();	
					}
				}
			}
			return;
		}
		if(timer >= 0){
			timer -= Time.deltaTime;
			Debug.Log((int)timer);
			return;
		}else{
			timer = timeToNextRound;
			startRound = true;
			roundEnded = false;
		}
	}

	void arePlayersReady(){
		players = GameObject.FindGameObjectsWithTag("Player");
		// With no players found nothing happens and the check repeats next frame; a single unready
		// player likewise defers the start.
		if(players != null && players.Length > 0){
			for (int i = 0; i < players.Length; i++)
			{
				bool playerState = players[i].GetComponent<PlayerManager>().getPlayerReadyState;
				if(!playerState){
					return;
				}
			}
			gameStarted = true;
			// Caps connections at the player count present when the game begins.
			NetworkManager.singleton.maxConnections = players.Length;
			this.toyBoxController.ChangeToyBoxState();
			foreach (var item in players)
			{
				item.GetComponent<PlayerManager>().gameHasStarted();
			}
		}
		
	}

	public void addPoints(int points){
		gameScore+=points;
	}

	public bool HasGameStarted{
		get{
			return gameStarted;
		}
	}

	public bool HasGameEnded{
		get{
			return gameEnded;
		}
	}


	public bool HasRoundReady{
		get{
			return roundReady;
		}
	}

	public float GetTimeForNextRound{
		get{
			return timer;
		}
	}

	public int GetRoundNumber{
		get{
			return round;
		}
	}

	public int GetGamePoints{
		get{
			return gameScore;
		}
	}

	public float GetFirstRoundTimer{
		get{
			return timeForfirstRound;
		}
	}

	public void GameFinished(){
		gameEnded = true;
	}
}
