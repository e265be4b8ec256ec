/*
 * Button handlers that set the port on the NetworkManager singleton, plus the address typed into
 * ipText for clients, before starting a host, client or server, since these settings are read at
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NetworkManager_custom : NetworkManager {
	
	public Text ipText;

	public int port = 7777;

	public void StartupHost(){
		setPort();
		NetworkManager.singleton.StartHost();
	}

	public void JoinGame(){
		setIpAddress();
		setPort();
		NetworkManager.singleton.StartClient();
	}

	public void ServerSetUp(){
		setPort();
		NetworkManager.singleton.StartServer();
	}

	//Define Porta
	void setPort(){
		NetworkManager.singleton.networkPort = port;
	}

	//Define IP
	void setIpAddress(){
		NetworkManager.singleton.networkAddress = ipText.text;
	}
			
}
