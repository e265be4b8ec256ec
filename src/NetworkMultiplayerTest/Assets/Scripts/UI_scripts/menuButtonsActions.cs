/*
 * Main-menu handlers that forward button clicks to NetworkManager_custom and toggle an options
 * panel. The toggle only flips a flag, and Update applies it to the panel every frame.
 */
using UnityEngine;

public class menuButtonsActions : MonoBehaviour {

	private GameObject optionTab;
	private bool optionsOpened;

	private NetworkManager_custom nM;

	void Awake () {
		// GameObject.Find only returns active objects, so both must be active when the scene
		// loads.
		nM = GameObject.Find("NetworkManager").GetComponent<NetworkManager_custom>();
		optionTab = GameObject.Find("optionsInterface");
		optionsOpened = false;
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;	
	}
	
	void Update () {
		optionTab.SetActive(optionsOpened);
	}

	public void onPlayClick(){
		nM.StartupHost();
	}
	public void onConnectClick(){
		nM.JoinGame();
	}
	public void onOptionsClick(){

		if(optionsOpened){
			optionsOpened = false;
		}else{
			optionsOpened = true;
		}
	}
	public void onStartServerClick(){
		nM.ServerSetUp();
	}

	public void onQuitClick(){
		Debug.Log("Aplicaçao terminada!");
		Application.Quit();
	}
}
