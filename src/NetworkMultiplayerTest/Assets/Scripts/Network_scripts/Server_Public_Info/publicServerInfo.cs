/*
 * On the server, each frame counts game time down while any "specie" or "giant" object exists. It
 * also copies the round timer, round number and score from gameStateManager. All four values are
 * sent to clients by ClientRpc, and clients store them in the same fields the getters read. When
 * the countdown is at zero or below, every server frame calls GameFinished and kills all mobs with
 * those tags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class publicServerInfo : NetworkBehaviour
{
	//variaveis de sincronizaçao
	[SerializeField]private gameStateManager gameState;
	[SerializeField]private float gameTimeInSeconds;
	[SerializeField]private float timeForNextRound;
	[SerializeField]private int roundNumber;
	[SerializeField]private int gameScore;
	[Header("Tempo do jogo em Min")]
	public int gameTime;

	void Start () {
		if(!isServer) return;

		// Minutes become seconds, so a gameTime of 3 gives 180.
		gameTimeInSeconds = gameTime*60;

		// Sends the starting values at once, so clients have them before the first server Update.
		RpcUpdateTimeOnClients(gameTimeInSeconds);
		RpcUpdateRoundTimer(gameState.GetTimeForNextRound);
		RpcUpdateRoundNumber(gameState.GetRoundNumber);
		RpcUpdateGameScore(gameScore);
	}
	
	void Update () {
		if(!isServer) return;
		
		//tempo do jogo
		//digital deve iniciar a contagem
		if(gameTimeInSeconds > 0){
			//se nao houver nenhum inimigo vivo, parar de descontar
			if((GameObject.FindGameObjectsWithTag("specie").Length == 0) &&
				(GameObject.FindGameObjectsWithTag("giant").Length == 0)){
			}else{
				// The clock only runs while enemies are alive, so it pauses between waves.
				gameTimeInSeconds-= Time.deltaTime;
			}
		}else{
			// Repeats on every frame after time runs out, as long as Update keeps running.
			gameState.GameFinished();
			GameObject[] tempEnem = GameObject.FindGameObjectsWithTag("specie");
			foreach (var item in tempEnem) {
				item.GetComponent<MobController>().KillMob();
			}
			tempEnem = GameObject.FindGameObjectsWithTag("giant");
			foreach (var item in tempEnem) {
				item.GetComponent<MobController>().KillMob();
			}
		}
		

		//visao de rondas
		timeForNextRound = gameState.GetTimeForNextRound;
		roundNumber = gameState.GetRoundNumber;
		gameScore = gameState.GetGamePoints;

		//passar para o cliente
		RpcUpdateTimeOnClients(gameTimeInSeconds);
		RpcUpdateRoundTimer(timeForNextRound);
		RpcUpdateRoundNumber(roundNumber);
		RpcUpdateGameScore(gameScore);
	}

	public float GetGameCountDown{
		get{
			return gameTimeInSeconds;
		}
	}

	public float GetTimeForNextRound{
		get{
			return timeForNextRound;
		}
	}

	public int GetRoundNumber{
		get{
			return roundNumber;
		}
	}

	public int GetGameScore{
		get{
			return gameScore;
		}
	}

	
	[ClientRpc]
	private void RpcUpdateTimeOnClients(float gTime){
		// On a host the RPC also runs locally, and this check leaves the server's own fields
		// unchanged.
		if(!isServer)
			gameTimeInSeconds = gTime;
	}

	[ClientRpc]
	private void RpcUpdateRoundTimer(float rTimer){
		if(!isServer)
			timeForNextRound = rTimer;
	}

	[ClientRpc]
	private void RpcUpdateRoundNumber(int rNum){
		if(!isServer)
			roundNumber = rNum;
	}

	[ClientRpc]
	private void RpcUpdateGameScore(int gScore){
		if(!isServer)
			gameScore = gScore;
	}
}
