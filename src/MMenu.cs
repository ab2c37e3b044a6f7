/*
 * Top-level menu script. Each OnGUI draws either the two main buttons or a Back button, switching
 * the three display flags, and then calls DisplayMenu on the MLMenu of the same object. The fields
 * hold layout sizes, player-count limits and the server values that other code fills in.
 * StartNetwork copies those values into a new instance of the network prefab, which hosts or joins
 * when its own Start runs.
 */
using UnityEngine;
using MultiPlayer;

public class MMenu : MonoBehaviour
{
	//Global
	public int defaultPort = 25000;
	public bool useOnline = false;
	public bool canJoinStartedGame = false;
	
	public GameObject playerDataPrefab;
	public GameObject playerDataObj;
	public MPlayerData playerDataSrc;
	
	public GameObject networkPrefab;
	public GameObject networkObj;
	public MNetwork networkSrc;
	
	public bool displayMainMenu = true;
	public bool displayProfilLan;
	public bool displayMultiLan;
	
	//main menu
	public string profilButton = "Profil";
	public string multiButton = "Multiplayer LAN";
	public string backButton = "Back";
	public string profilLanTitle = "PROFIL";
	public string mutliLanTitle = "MULTIPLAYER LAN";
	
	//layout
	public Rect menuPage = new Rect(50, 50, 700, 500);
	public int menuPageSizeX = 700;
	public int menuPageSizeY = 500;
	public int inputMargin = 40;
	public int pageMargin = 20;
	public int generalMargin = 10;
	public int sizeLabelX = 150;
	public int sizeLabelY = 25;
	public int sizeFieldX = 200;
	public int sizeFieldY = 25;
	public int sizeSmallFieldX = 60;
	public int sizeButtonX = 120;
	public int sizeButtonY = 25;
	public int sizeSubMenuButtonX = 150;
	public int sizeSubMenuButtonY = 30;
	public int sizeTitleY = 25;
	
	//players of a created game
	public int minPlayers = 2;
	public int maxPlayers = 8;
	public bool pairPlayers = false;
	public bool persPlayers = false;
	public int[] persPlayersOptions = {2, 4, 6, 8};
	
	//server to create or join
	public string serverGameName;
	public int serverPort;
	public int serverMaxPlayer;
	public int serverTotalPlayer;
	public bool serverIsPrivateGame;
	public bool serverIsOnlineGame;
	public string serverConnectIp;
	public bool serverNetworkHost;
	
	//{success as bool.ToString(), message}
	public string[] networkCreateMessage = new string[2];
	public string[] networkJoinMessage = new string[2];
	
	//messages
	public string waitMessage = "Please wait...";
	public string errorIncompleteFields = "all fields must be completed. ";
	
	void OnGUI()
	{
		if(displayMainMenu)
		{
			if(GUI.Button(new Rect(menuPage.x, menuPage.y, sizeSubMenuButtonX, sizeSubMenuButtonY), profilButton))
			{
				displayMainMenu = false;
				displayProfilLan = true;
			}
			if(GUI.Button(new Rect(menuPage.x, menuPage.y + inputMargin, sizeSubMenuButtonX, sizeSubMenuButtonY), multiButton))
			{
				displayMainMenu = false;
				displayMultiLan = true;
			}
		}
		else if(GUI.Button(new Rect(menuPage.x, menuPage.y - inputMargin, sizeButtonX, sizeButtonY), backButton))
		{
			displayMainMenu = true;
			displayProfilLan = false;
			displayMultiLan = false;
		}
		
		// Runs after the buttons on every frame, whichever screen is up, so an MLMenu must be on
		// this object.
		GetComponent<MLMenu>().DisplayMenu();
	}
	
	/*
	 * host a game or join one with the server values
	*/
	public void StartNetwork(bool isHost, bool isOnline)
	{
		//stop a probe still running
		if(networkObj != null)
		{
			GameObject.Destroy(networkObj);
			Network.Disconnect();
		}
		
		// The copy's Start, which hosts or connects, runs only on a later frame, so every field
		// set below is in place by the time it reads them.
		networkObj = Instantiate(networkPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		networkSrc = networkObj.GetComponent<MNetwork>();
		// With isSearchGame false, MNetwork reports its results to this menu instead of moving a
		// probe on.
		networkSrc.isSearchGame = false;
		networkSrc.isGameHost = isHost;
		networkSrc.gamePort = serverPort;
		
		if(isHost)
		{
			networkSrc.gameName = serverGameName;
			networkSrc.gameMaxPlayer = serverMaxPlayer;
			networkSrc.isGamePrivate = serverIsPrivateGame;
			// Host details come from the profile, so playerDataSrc must be set before hosting.
			networkSrc.gameHostName = playerDataSrc.playerName;
			networkSrc.gameHostPrivateIp = playerDataSrc.privateIP;
			networkSrc.gameHostPublicIp = playerDataSrc.publicIP;
		}
		else
			networkSrc.gameHostConnectIp = serverConnectIp;
	}
}
