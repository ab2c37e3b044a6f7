/*
 * Draws the local-network multiplayer menu with Unity's immediate-mode GUI and turns its forms
 * into settings on the MMenu component taken from the same GameObject. Start prepares the player
 * data object, starts the public IP lookup and begins a scan of network addresses. DisplayMenu
 * must run inside a GUI pass; it routes to the profile panel or to the view, join and create
 * panels chosen by a selection grid. Each panel stacks widgets by advancing the shared sizeY
 * cursor. The scan probes one address per GetNetworkGames call and adds the game found by the
 * previous probe to gameList, which the view panel filters, sorts and lists with join buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Filter;
using MultiPlayer;

public class MLMenu : MonoBehaviour
{
	//Global
	public string ipService = "http://www.mon-ip.com/";
	/// <summary>
	/// When this is set and m.useOnline is on, GetPublicAddress fetches it and takes the whole
	/// response body as the public IP; otherwise ipService is fetched and its page is parsed.
	/// </summary>
	public string ipOnline = string.Empty;
	
	/// <summary>
	/// These two flags decide in Start which of the three multiButtonsOptions appear in the grid;
	/// the create entry is kept in every combination.
	/// </summary>
	public bool useJoinIP = true;
	public bool useNetworkGames = true;
	
	public string profilMessage;
	public bool viewProfilMessage;
	public string formProfilName;
	
	/// <summary>
	/// Labels actually shown in the selection grid; subMenuMultiButton is an index into this array,
	/// not into multiButtonsOptions, so DisplayMultiPlayer matches the choice by label text.
	/// </summary>
	public string[] subMenuMultiButtons;
	public int subMenuMultiButton;
	
	//View
	public string viewMessage;
	/// <summary>
	/// Set to the port error by SearchGameOnIp and cleared by the next valid probe; while non-null,
	/// the view panel shows it instead of the game count.
	/// </summary>
	public string viewErrorMessage;
	
	/// <summary>
	/// Set in Start when listing network addresses throws; errorWinMessage then takes top priority
	/// in the view panel, and no method here clears it.
	/// </summary>
	public string viewErrorWinMessage;
	public bool errorWinMessage;
	public string viewSearchMessage;
	
	public string joinMessage;
	public bool viewJoinMessage;
	
	public string createMessage;
	public bool viewCreateMessage;
	
	/// <summary>
	/// Index into m.persPlayersOptions, used only when m.persPlayers is set; it starts at 0 while
	/// formCreatePlayers starts at m.minPlayers.
	/// </summary>
	public int createPlayersKey;
	
	public string formViewPort;
	public string formViewSearch;
	
	public string formJoinIp;
	public string formJoinPort;
	
	public int formCreatePlayers;
	/// <summary>
	/// 0 selects a private game and 1 a public one, following the order of formCreateTypeButtons.
	/// </summary>
	public int formCreateTypeButton;
	public string formCreateName;
	public string formCreatePort;
	
	private MMenu m;
	
	/// <summary>
	/// gameList holds every game found by the scan; searchList is a filtered copy from
	/// MGame.SearchGame, and null means no filter is active, so the view shows gameList.
	/// </summary>
	private List<MGame> gameList;
	private List<MGame> searchList;
	
	/// <summary>
	/// Addresses to probe, filled once in Start; it stays null if listing fails or network games
	/// are off, and GetNetworkGames then does nothing.
	/// </summary>
	private List<string> networkIPList;
	
	private bool searchingGame;
	/// <summary>
	/// Position of the next address to probe in networkIPList; the address just before it is the
	/// one whose probe result is still pending.
	/// </summary>
	private int searchNextIpKey;
	
	/// <summary>
	/// Last sorted column and direction (0 or 1); both start at 0, so the first click on the game
	/// name header flips the direction to 1 rather than 0.
	/// </summary>
	private int sortColumn;
	private int sortType;
	/// <summary>
	/// Vertical layout cursor shared by all panel methods; each panel resets it, and every widget
	/// row adds a margin to it.
	/// </summary>
	private int sizeY;
	
	public string defaultPlayerName = "New Player";
	public string profilTitle = "PROFIL SETTINGS";
	public string profilSave = "Save";
	public string profilNameTxt = "UserName: ";
	public string profilSuccess = "your profil have been successful modified. ";
	public string profilFailed = "Change profil failed : ";
	public string errorName = "your userName must contain only alphanumeric characters or underscrores. ";
	
	//multi botton menu
	public string[] multiButtonsOptions = {"View games", "Join game from IP", "Create game"};
	
	//view adresse
	public string viewTilte = "VIEW GAMES";
	public string viewRefreshButton = "REFRESH LIST";
	//information row titles
	public string viewGameNameTxt = "Game name";
	public string viewHostTxt = "Host name";
	public string viewPingTxt = "Ping";
	public string viewPlayerTxt = "Players";
	public string viewMapTxt = "Map";
	public string viewTypeTxt = "Type";
	public string viewStatusTxt = "Status";
	public string viewSearchTxt = "Search : ";
	public string viewSearchButton = "GO";
	//view layout
	public int viewGameNameSizeX = 120;
	public int viewHostSizeX = 100;
	public int viewPingSizeX = 60;
	public int viewPlayerSizeX = 60;
	public int viewMapSizeX = 80;
	public int viewTypeSizeX = 60;
	public int viewStatusSizeX = 60;
	public int viewJoinSizeX = 50;
	//information row item
	public string viewJoinButton = "JOIN";
	public string viewStatusWait = "Waiting";
	public string viewStatusGame = "In game";
	public string viewTypePublic = "Public";
	public string viewTypePrivate = "Private";
	public string viewPortTxt = "Network games on port : ";
	public Vector2 viewScroll = Vector2.zero;
	
	//messages
	public string viewSearch = "... Search network games...";
	public string viewNoGame = "No game was found";
	public string viewFailed = " Games search failed : ";
	public string viewOneGame = "One game was found";
	public string viewManyGame = " games was found";
	public string viewSearchNoMatch = "No game matching to search";
	public string viewSearchOne = "One game matching to search";
	public string viewSearchMany = " games matching to search";
	public string viewSearchInvalid = "Invalid search";
	
	//view layout
	public int menuRefreshSizeY = 40;
	public int refreshButtonSizeX = 120;
	public int formViewSearchSizeX = 75;
	public int formViewSearchLenght = 100;
	
	//join adresse
	public string joinTitle = "JOIN GAME FROM IP";
	public string joinIpTxt = "Server ip : ";
	public string joinPortTxt = "Connection port : ";
	public string joinButton = "Connect";
	public string errorJoinFailed = "Error : ";
	public string errorJoinIp = "invalid IP format";
	
	//create adresse
	public string createTilte = "CREATE GAME";
	public string createNameTxt = "Game name :";
	public string createPortTxt = "Port : ";
	public string createPlayersTxt = "Maximum players : ";
	public string createButton = "Create game";
	public string createPrivateIpTxt = "Server private IP : ";
	public string createPublicIpTxt = "Server public IP :";
	public string createTypeTxt = "Game type : ";
	public string createPrivateGameMessage = "Only people on your network can join the game";
	public string createPublicGameMessage = "Everyone can join the game with your public IP";
	
	public string[] formCreateTypeButtons = {"Private", "Public"};
	
	public string errorCreateFailed = "Error : ";
	public string errorCreateName = "the game name must contain only alphanumeric characters or underscrores. ";
	public string errorPort = "the port is not numeric types. ";
	public string errorCreatePlayers = "the maximum players is not in numeric type. ";
	
	void Start()
	{
		// MMenu must sit on the same GameObject; every other method reads its settings and layout
		// sizes through m.
		m = GetComponent<MMenu>();
		
		// All three port fields start from the same default; the view field is read again on every
		// probe.
		formCreatePort = m.defaultPort.ToString();
		formJoinPort = m.defaultPort.ToString();
		formViewPort = m.defaultPort.ToString();
		
		//initialize subMenuMultiButtons
		if(!useJoinIP && useNetworkGames) subMenuMultiButtons = new string[]{multiButtonsOptions[0], multiButtonsOptions[2]};
		else if(useJoinIP && !useNetworkGames) subMenuMultiButtons = new string[]{multiButtonsOptions[1], multiButtonsOptions[2]};
		else if(!useJoinIP && !useNetworkGames) subMenuMultiButtons = new string[]{multiButtonsOptions[2]};
		else subMenuMultiButtons = new string[]{multiButtonsOptions[0], multiButtonsOptions[1], multiButtonsOptions[2]};
		
		// An empty or missing saved name falls back to defaultPlayerName.
		formProfilName = PlayerPrefs.GetString("playerProfil");
		if(formProfilName == string.Empty || formProfilName == null)
			formProfilName = defaultPlayerName;
		
		// StartCoroutine runs the coroutine only up to its first yield, the web request, so
		// m.playerDataSrc is assigned below before GetPublicAddress writes publicIP into it.
		StartCoroutine(GetPublicAddress());
		
		//Get player data if exist
		try
		{
			// If no PlayerData(Clone) object exists, Find returns null and the GetComponent call
			// throws NullReferenceException, which the catch uses to create one from the prefab.
			// An existing object with a non-empty player name overrides the saved profile name.
			m.playerDataObj = GameObject.Find("PlayerData(Clone)");
			m.playerDataSrc = m.playerDataObj.GetComponent<MPlayerData>();
			
			if(m.playerDataSrc.playerName == string.Empty || m.playerDataSrc.playerName == null)
				m.playerDataSrc.playerName = formProfilName;
			else
				formProfilName = m.playerDataSrc.playerName;
			
			m.playerDataSrc.isInGame = false;
			m.playerDataSrc.privateIP = Network.player.ipAddress;
			m.playerDataSrc.isLan = true;
		}
		catch(System.NullReferenceException e)
		{
			// Fresh player data gets the form name and the same in-game, private IP and LAN flags
			// as the existing-object branch.
			m.playerDataObj = Instantiate(m.playerDataPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
			m.playerDataSrc = m.playerDataObj.GetComponent<MPlayerData>();
			m.playerDataSrc.playerName = formProfilName;
			m.playerDataSrc.isInGame = false;
			m.playerDataSrc.privateIP = Network.player.ipAddress;
			m.playerDataSrc.isLan = true;
		}
		
		//get network games
		if(useNetworkGames)
		{
			try
			{
				// A Win32Exception here leaves networkIPList null, so the scan below returns at
				// once and the view shows viewErrorWinMessage.
				networkIPList = MLIpList.GetComputers();
			}
			catch(System.ComponentModel.Win32Exception e)
			{
				errorWinMessage = true;
				viewErrorWinMessage = viewFailed + e.Message;
			}
			
			// gameList is created even when listing failed, because the view panel reads its Count
			// on every pass.
			gameList = new List<MGame>();
			searchList = null;
			// Starts the first probe without clearing; with searchNextIpKey at 0 there is no
			// earlier result to collect.
			GetNetworkGames(false);
		}
		
		// formCreatePlayers begins at the minimum, which is the lower bound LessPlayers keeps.
		formCreatePlayers = m.minPlayers;
	}
	
	public void DisplayMenu()
	{
		// Nothing is drawn while the main menu is shown; the profile branch also resets the
		// multiplayer grid to its first entry and drops stale view and create messages.
		if(!m.displayMainMenu)
		{
			if(m.displayProfilLan)
			{
				subMenuMultiButton = 0;
				viewErrorMessage = null;
				viewCreateMessage = false;
				
				DisplayProfil();
			}
			else if(m.displayMultiLan)
			{
				//view is selected by default
				viewProfilMessage = false;
				
				DisplayMultiPlayer();
			}
		}
	}
	
	private void DisplayProfil()
	{
		GUI.BeginGroup(m.menuPage, string.Empty);
		GUI.Box(new Rect(0,0,m.menuPageSizeX,m.menuPageSizeY),m.profilLanTitle);
		
		// Rows start one input margin below the top of the group.
		sizeY = m.inputMargin;
		
		//name
		GUI.Label (new Rect(20, sizeY, m.sizeLabelX, m.sizeLabelY), profilNameTxt);
		formProfilName = GUI.TextField (new Rect(m.sizeLabelX, sizeY, m.sizeFieldX, m.sizeFieldY), formProfilName);
		sizeY += m.inputMargin;
		
		if(GUI.Button (new Rect(m.sizeLabelX, sizeY, m.sizeButtonX, m.sizeButtonY), profilSave))
		{
			// Only a valid name is applied to the live player data and saved to PlayerPrefs under
			// playerProfil, the key Start reads.
			if(CheckProfil())
			{
				m.playerDataSrc.playerName = formProfilName;
				PlayerPrefs.SetString("playerProfil", formProfilName);
			}
		}
		
		// profilMessage is null after a successful save, so the label then draws nothing.
		if(viewProfilMessage)
		{
			sizeY += m.inputMargin;	
			GUI.Label(new Rect(m.pageMargin, sizeY, m.menuPageSizeX, 200), profilMessage);
		}
		
		GUI.EndGroup();
	}
	
	private void DisplayMultiPlayer()
	{
		GUI.BeginGroup(m.menuPage, string.Empty);
		GUI.Box(new Rect(0,0,m.menuPageSizeX,m.menuPageSizeY),m.mutliLanTitle);
		
		sizeY = m.inputMargin;
		
		//button of view,join and create
		subMenuMultiButton = GUI.SelectionGrid(new Rect(10, sizeY, m.sizeSubMenuButtonX * subMenuMultiButtons.Length, m.sizeSubMenuButtonY), subMenuMultiButton, subMenuMultiButtons, subMenuMultiButtons.Length);
		// The grid is one button wide per shown entry, and the panel content starts below it.
		sizeY += m.sizeSubMenuButtonY + m.pageMargin;
		
		// Hidden entries shift the indices, so each branch checks both the index and the label.
		// For example, with useJoinIP off the grid holds View and Create, so index 1 carries
		// multiButtonsOptions[2] and falls to the create branch.
		if((subMenuMultiButton == 0 && subMenuMultiButtons[0].Equals(multiButtonsOptions[0])) ||
			(subMenuMultiButton == 1 && subMenuMultiButtons[1].Equals(multiButtonsOptions[0])))
		{
			// Switching panels hides the other panels' messages so they do not reappear when the
			// user returns.
			viewCreateMessage = false;
			viewJoinMessage = false;
			
			DisplayMultiView();
		}
		else if((subMenuMultiButton == 0 && subMenuMultiButtons[0].Equals(multiButtonsOptions[1])) ||
			(subMenuMultiButton == 1 && subMenuMultiButtons[1].Equals(multiButtonsOptions[1])))
		{
			viewErrorMessage = null;
			viewCreateMessage = false;
			
			DisplayMultiJoinIp();
		}
		else if((subMenuMultiButton == 0 && subMenuMultiButtons[0].Equals(multiButtonsOptions[2])) ||
			(subMenuMultiButton == 1 && subMenuMultiButtons[1].Equals(multiButtonsOptions[2])) ||
			(subMenuMultiButton == 2 && subMenuMultiButtons[2].Equals(multiButtonsOptions[2])))
		{
			viewErrorMessage = null;
			viewJoinMessage = false;
			
			DisplayMultiCreate();
		}
		
		GUI.EndGroup();
	}
	
	private void DisplayMultiCreate()
	{
		string msg = string.Empty;
		// The explanation under the type grid follows the current choice, with 0 meaning private.
		if(formCreateTypeButton == 0)
			msg = createPrivateGameMessage;
		else
			msg = createPublicGameMessage;
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createNameTxt);
		formCreateName = GUI.TextField(new Rect(m.sizeLabelX, sizeY, m.sizeFieldX, m.sizeFieldY), formCreateName);
		sizeY += m.inputMargin;
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createTypeTxt);
		formCreateTypeButton = GUI.SelectionGrid(new Rect(m.sizeLabelX, sizeY, m.sizeButtonX * formCreateTypeButtons.Length, m.sizeButtonY), formCreateTypeButton, formCreateTypeButtons, 2);
		// Only pageMargin is added here, so the explanation line sits just under the type buttons.
		sizeY += m.pageMargin;
		
		GUI.Label (new Rect(m.sizeLabelX, sizeY, 400, m.sizeLabelY), msg);
		sizeY += m.inputMargin;
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createPrivateIpTxt);
		GUI.Label (new Rect(m.sizeLabelX, sizeY, m.sizeLabelX, m.sizeLabelY), m.playerDataSrc.privateIP);
		sizeY += m.inputMargin;
		
		// The public IP row appears only once GetPublicAddress has filled it in.
		if(m.playerDataSrc.publicIP != string.Empty && m.playerDataSrc.publicIP != null)
		{
			GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createPublicIpTxt);
			GUI.Label (new Rect(m.sizeLabelX, sizeY, m.sizeLabelX, m.sizeLabelY), m.playerDataSrc.publicIP);
			sizeY += m.inputMargin;
		}
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createPortTxt);
		formCreatePort = GUI.TextField(new Rect(m.sizeLabelX, sizeY, m.sizeSmallFieldX, m.sizeFieldY), formCreatePort);
		sizeY += m.inputMargin;
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), createPlayersTxt);
		// RepeatButton reports true on every pass while held, so << and >> keep stepping; < and >
		// step once per click. Both pairs call the same bounded methods.
		if(GUI.RepeatButton(new Rect(m.sizeLabelX, sizeY, 25, 20), "<<"))
			LessPlayers();
		if(GUI.Button(new Rect(m.sizeLabelX + 27, sizeY, 20, 20), "<"))
			LessPlayers();
		GUI.Label (new Rect(m.sizeLabelX + 25 + 20 + 10, sizeY, m.sizeLabelX, m.sizeLabelY), formCreatePlayers.ToString());
		if(GUI.Button(new Rect(m.sizeLabelX + 25 + 20 + 10 + 30, sizeY, 20, 20), ">"))
			MorePlayers();
		if(GUI.RepeatButton(new Rect(m.sizeLabelX + 25 + 20 + 10 + 30 + 22, sizeY, 25, 20), ">>"))
			MorePlayers();
		sizeY += m.inputMargin;
		
		if(GUI.Button(new Rect(m.sizeLabelX, sizeY, m.sizeButtonX, m.sizeButtonY), createButton))
		{
			// The int.Parse below relies on CheckCreate having accepted the port text through
			// MFilter.CheckNumber.
			if(CheckCreate())
			{
				m.serverGameName = formCreateName;
				m.serverPort = int.Parse(formCreatePort);
				m.serverMaxPlayer = formCreatePlayers;
				
				if(formCreateTypeButton == 0)
					m.serverIsPrivateGame = true;
				else
					m.serverIsPrivateGame = false;
				
				m.StartNetwork(true, false);
			}
		}

		// MMenu reports the outcome of creating a server in a two-slot array: slot 0 holds a bool
		// as text and slot 1 the message. Only a "False" outcome with text is copied into
		// createMessage. Both slots are then nulled so the message is taken once, but it stays
		// shown through viewCreateMessage.
		if(m.networkCreateMessage[1] != null && m.networkCreateMessage[1] != string.Empty && m.networkCreateMessage[0].Equals(false.ToString()))
		{
			viewCreateMessage = true;
			createMessage = m.networkCreateMessage[1];
			m.networkCreateMessage[0] = null;
			m.networkCreateMessage[1] = null;
		}
		
		if(viewCreateMessage)
		{
			sizeY += m.inputMargin;	
			GUI.Label(new Rect(m.pageMargin, sizeY, m.menuPageSizeX, 200), createMessage);
		}
	}
	
	private void DisplayMultiView()
	{
		// Message priority is listing error, port error, scan in progress, search result, then the
		// scan count. With a filter active and no match, viewSearchMessage holds the text set by
		// SearchGame.
		if(errorWinMessage)
			viewMessage = viewErrorWinMessage;
		else if(viewErrorMessage != null)
			viewMessage = viewFailed + viewErrorMessage;
		else if(searchingGame)
			viewMessage = viewSearch;
		else if(searchList != null)
		{
			if(searchList.Count > 1)
				viewMessage = searchList.Count.ToString() + viewSearchMany;
			else if(searchList.Count == 1)
				viewMessage = viewSearchOne;
			else if(viewSearchMessage != null)
				viewMessage = viewSearchMessage;
		}
		else if(gameList.Count > 0)
		{
			if(gameList.Count > 1)
				viewMessage = gameList.Count.ToString() + viewManyGame;
			else
				viewMessage = viewOneGame;
		}
		else
			viewMessage = viewNoGame;
		GUI.Label(new Rect(m.pageMargin, sizeY, 400, 200), viewMessage);
		
		sizeY += m.pageMargin;
		
		//display list
		bool beganScrollView = false;
		//check if displaying source is the research or gamelist
		List<MGame> displaySrc = new List<MGame>();
		// An active filter replaces the full list even when it holds no games, in which case no
		// table is drawn.
		if(searchList != null)
			displaySrc = searchList;
		else
			displaySrc = gameList;
		
		if(displaySrc != null && displaySrc.Count > 0)
		{
			//draw box to find refresh menu
			int containerSizeY = m.menuPageSizeY - sizeY - menuRefreshSizeY - (m.generalMargin) * 2;
			// containerSizeY leaves room for the refresh block and two margins below the table;
			// for example, a 400 page with sizeY 60, refresh height 40 and margin 10 gives 400 -
			// 60 - 40 - 20 = 280.
			GUI.Box(new Rect(m.generalMargin, sizeY, m.menuPageSizeX - m.pageMargin, containerSizeY),string.Empty);
			sizeY += 8;
			
			//information row
			//game name
			int sizeX = 20;
			// Header buttons pass their column number to SortGames: 0 name, 1 host, 2 map, 3
			// players, 4 type, 5 status, 6 ping. Each header position adds the column width plus 5
			// pixels.
			if(GUI.Button(new Rect(sizeX, sizeY, viewGameNameSizeX, 20), viewGameNameTxt))
				SortGames(0);
			sizeX += viewGameNameSizeX + 5;
			
			//host name
			if(GUI.Button(new Rect(sizeX, sizeY, viewHostSizeX, 20), viewHostTxt))
				SortGames(1);
			sizeX += viewHostSizeX + 5;
			
			//map name
			if(GUI.Button(new Rect(sizeX, sizeY, viewMapSizeX, 20), viewMapTxt))
				SortGames(2);
			sizeX += viewMapSizeX + 5;
			
			//total player
			if(GUI.Button(new Rect(sizeX, sizeY, viewPlayerSizeX, 20), viewPlayerTxt))
				SortGames(3);
			sizeX += viewPlayerSizeX + 5;
			
			//type
			if(GUI.Button(new Rect(sizeX, sizeY, viewTypeSizeX, 20), viewTypeTxt))
				SortGames(4);
			sizeX += viewTypeSizeX + 5;
			
			//status
			if(GUI.Button(new Rect(sizeX, sizeY, viewStatusSizeX, 20), viewStatusTxt))
				SortGames(5);
			sizeX += viewStatusSizeX + 5;
			
			//ping
			if(GUI.Button(new Rect(sizeX, sizeY, viewPingSizeX, 20), viewPingTxt))
				SortGames(6);
			
			//begin the srolling view
			beganScrollView = true;
			// The scroll content is 32 pixels per game, matching each row's 2-pixel top offset
			// plus its 30-pixel step. sizeY is reset to 0 because positions inside the scroll view
			// are relative to its content.
			viewScroll = GUI.BeginScrollView(new Rect(0, sizeY + m.sizeTitleY, m.menuPageSizeX - 10, containerSizeY - m.sizeTitleY - 20), viewScroll, new Rect(0, 0, m.menuPageSizeX - 40, 32 * displaySrc.Count) );
			
			//information item
			sizeY = 0;
			for(int i=0;i<displaySrc.Count;i++)
			{
				//status
				string status = viewStatusWait;
				if(displaySrc[i].isStarted)
					status = viewStatusGame;
				
				//game type public/private
				string type = viewTypePublic;
				if(displaySrc[i].isPrivate)
					type = viewTypePrivate;
				
				GUI.Box (new Rect(20, sizeY, m.menuPageSizeX - 45, 30), string.Empty);
				sizeX = 30;
				sizeY += 2;
				//game name information
				GUI.Label (new Rect(sizeX, sizeY, viewGameNameSizeX, m.sizeTitleY), displaySrc[i].name);
				sizeX += viewGameNameSizeX + 5;
				//host name information
				GUI.Label (new Rect(sizeX, sizeY, viewHostSizeX, m.sizeTitleY), displaySrc[i].hostName);
				sizeX += viewHostSizeX + 5;
				//map name information
				GUI.Label (new Rect(sizeX, sizeY, viewMapSizeX, m.sizeTitleY), displaySrc[i].mapName);
				sizeX += viewMapSizeX + 5;
				//total player information
				GUI.Label (new Rect(sizeX, sizeY, viewPlayerSizeX, m.sizeTitleY), displaySrc[i].totalPlayer + "/" + displaySrc[i].maxPlayer);
				sizeX += viewPlayerSizeX + 5;
				//type information
				GUI.Label (new Rect(sizeX, sizeY, viewTypeSizeX, m.sizeTitleY), type);
				sizeX += viewTypeSizeX + 5;
				//status information
				GUI.Label (new Rect(sizeX, sizeY, viewStatusSizeX, m.sizeTitleY), status);
				sizeX += viewStatusSizeX + 5;
				//ping information
				GUI.Label (new Rect(sizeX, sizeY, viewPingSizeX, m.sizeTitleY), displaySrc[i].ping.ToString() + " ms");
				
				//join button to connect to game
				if(GUI.Button(new Rect(m.menuPageSizeX - 50 - 32 + 5, sizeY, viewJoinSizeX, 25), viewJoinButton))
				{
					//start network connection
					m.serverIsOnlineGame = false;
					// Joining a listed game connects as a client through the host's private IP,
					// using the same StartNetwork(false, false) call as the join-by-IP panel.
					m.serverGameName = displaySrc[i].name;
					m.serverPort = displaySrc[i].port;
					m.serverMaxPlayer = displaySrc[i].maxPlayer;
					m.serverTotalPlayer = displaySrc[i].totalPlayer;
					m.serverConnectIp = displaySrc[i].hostPrivateIp;
					m.serverNetworkHost = true;
					
					m.StartNetwork(false, false);
				}
				
				//padding between information rows
				sizeY += 30;
					
			}
			
			// EndScrollView is paired with BeginScrollView only when the table was drawn.
			if(beganScrollView)
				GUI.EndScrollView();
		}
		
		//refresh list block
		sizeY = m.menuPageSizeY - menuRefreshSizeY - m.generalMargin;
		// The refresh block is anchored to the bottom of the page, whatever the height of the
		// table above.
		GUI.Box(new Rect(m.generalMargin, sizeY, m.menuPageSizeX - m.generalMargin * 2, menuRefreshSizeY),string.Empty);
		
		sizeY += m.generalMargin;
		//search input
		if(gameList != null && gameList.Count > 0)
		{
			// Search is offered only once the scan has found at least one game.
			GUI.Label (new Rect(m.generalMargin * 2, sizeY, m.sizeLabelX, m.sizeLabelY), viewSearchTxt);
			formViewSearch = GUI.TextField(new Rect(formViewSearchSizeX, sizeY, formViewSearchLenght, m.sizeFieldY), formViewSearch);
			if(GUI.Button(new Rect(formViewSearchSizeX + formViewSearchLenght + m.generalMargin, sizeY, 50, m.sizeButtonY), viewSearchButton))
				SearchGame();
		}
		
		//port / refresh button block
		int portSizeX = 50;
		
		GUI.Label (new Rect(m.menuPageSizeX - m.pageMargin * 2 - refreshButtonSizeX - portSizeX - m.sizeLabelX, sizeY, m.sizeLabelX, m.sizeLabelY), viewPortTxt);
		formViewPort = GUI.TextField(new Rect(m.menuPageSizeX - m.generalMargin * 5 - refreshButtonSizeX - portSizeX, sizeY, portSizeX, m.sizeFieldY), formViewPort);
		// A refresh restarts the scan from the first address and empties gameList; viewMessage is
		// recomputed by priority on the next pass.
		if(GUI.Button(new Rect(m.menuPageSizeX - m.generalMargin * 2 - refreshButtonSizeX, sizeY, refreshButtonSizeX, m.sizeButtonY), viewRefreshButton))
		{
			GetNetworkGames(true);
			viewMessage = viewSearch;
		}
	}
	
	private void DisplayMultiJoinIp()
	{
		// Same one-shot handoff as the create panel, through m.networkJoinMessage; the message
		// stays visible through viewJoinMessage.
		if(m.networkJoinMessage[1] != null && m.networkJoinMessage[0].Equals(false.ToString()))
		{
			viewJoinMessage = true;
			joinMessage = m.networkJoinMessage[1];
			m.networkJoinMessage[0] = null;
			m.networkJoinMessage[1] = null;
		}
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), joinIpTxt);
		formJoinIp = GUI.TextField(new Rect(m.sizeLabelX, sizeY, m.sizeFieldX, m.sizeFieldY), formJoinIp);
		sizeY += m.inputMargin;
		
		GUI.Label (new Rect(m.pageMargin, sizeY, m.sizeLabelX, m.sizeLabelY), joinPortTxt);
		formJoinPort = GUI.TextField(new Rect(m.sizeLabelX, sizeY, m.sizeFieldX, m.sizeFieldY), formJoinPort);
		sizeY += m.inputMargin;
		
		if(GUI.Button(new Rect(m.sizeLabelX, sizeY, m.sizeButtonX, m.sizeButtonY), joinButton))
		{
			if(CheckJoinIp())
			{
				// joinMessage shows m.waitMessage until MMenu reports a failure through
				// networkJoinMessage.
				joinMessage = m.waitMessage;
				m.serverConnectIp = formJoinIp;
				m.serverPort = int.Parse(formJoinPort);
				m.StartNetwork(false, false);
			}
		}
		
		if(viewJoinMessage)
		{
			sizeY += m.inputMargin;	
			GUI.Label(new Rect(m.pageMargin, sizeY, m.menuPageSizeX, 200), joinMessage);
		}
	}
	
	private bool CheckProfil()
	{
		// The failure prefix is set first so each error text is appended to it; MFilter.error
		// tells an empty field apart from bad characters.
		viewProfilMessage = true;
		profilMessage = profilFailed;
		
		if(!MFilter.CheckName(formProfilName))
		{
			if(MFilter.error.Equals("empty"))
				profilMessage += m.errorIncompleteFields;
			else
				profilMessage += errorName;
			
			return false;
		}
		
		profilMessage = null;
		return true ;
	}
	
	private bool CheckJoinIp()
	{
		viewJoinMessage = true;
		// The port is checked before the IP, so a bad port is reported even when the IP is also
		// wrong.
		joinMessage = errorJoinFailed;
		
		if(!MFilter.CheckNumber(formJoinPort))
		{
			if(MFilter.error.Equals("empty"))
				joinMessage += m.errorIncompleteFields;
			else
				joinMessage += errorPort;
			
			return false;
		}
		
		try
		{
			// IPAddress.Parse throws ArgumentNullException for a null field and FormatException
			// for text that is not an address. Only the exception matters here; the parsed value
			// is discarded.
			System.Net.IPAddress.Parse(formJoinIp);
		}
		catch (ArgumentNullException e)
		{
			joinMessage += m.errorIncompleteFields;
			return false;
		}
		catch (FormatException e)
		{
			joinMessage += errorJoinIp;
			return false;
		}
		
		// On success joinMessage is cleared, and the caller then sets it to the wait text.
		joinMessage = string.Empty;
		return true ;
	}
	
	private bool CheckCreate()
	{
		// Checks the game name, then the port. The player count is not read from text; it is
		// changed only by the bounded buttons.
		viewCreateMessage = true;
		createMessage = errorCreateFailed;
		
		if(!MFilter.CheckName(formCreateName))
		{
			if(MFilter.error.Equals("empty"))
				createMessage += m.errorIncompleteFields;
			else
				createMessage += errorCreateName;
			
			return false;
		}
		
		if(!MFilter.CheckNumber(formCreatePort))
		{
			if(MFilter.error.Equals("empty"))
				createMessage += m.errorIncompleteFields;
			else
				createMessage += errorPort;
			
			return false;
		}
		
		createMessage = string.Empty;
		return true ;
	}
	
	private IEnumerator GetPublicAddress()
	{
		// The online branch needs both m.useOnline and a non-empty ipOnline; otherwise the default
		// service page is parsed.
		if(m.useOnline && ipOnline != null && ipOnline != string.Empty)
		{
			WWW www = new WWW(ipOnline);
	        // Yielding a WWW resumes the coroutine once the download finishes.
	        yield return www;
	        if (www.isDone && www.text != string.Empty)
	        {
				// The raw response text is stored as it is, with no parsing.
				m.playerDataSrc.publicIP = www.text;
	        }
		}
		else
		{
			WWW www = new WWW(ipService);
	        yield return www;
	        if (www.isDone && www.text != string.Empty)
	        {
				//extract the ip from source code
				Regex searchIP = new Regex("<span id=\"ip\">"+"[0-9]+"+"."+"[0-9]+"+"."+"[0-9]+"+"."+"[0-9]+"+"</span>");
				Match match = searchIP.Match(www.text);
				
				if(match.Success)
				{
					//if success, extract only the ip
					searchIP = new Regex("[0-9]+"+"."+"[0-9]+"+"."+"[0-9]+"+"."+"[0-9]+");
					Match match2 = searchIP.Match(match.Value);
					
					if(match2.Success)
						m.playerDataSrc.publicIP = match2.Value;
				}
	        }
		}
	}
	
	/*
	 * get games from your ip network
	*/
	public void GetNetworkGames(bool refresh)
	{
		// Nothing happens when listing failed or network games are off.
		if(networkIPList == null)
			return ;
		
		// A refresh restarts at the first address and discards earlier results; with the key at 0,
		// no previous result is collected.
		if(refresh)
		{
			searchNextIpKey = 0;
			gameList.Clear();
		}
		searchingGame = true;
		
		//initialize previousIp and nextIp
		string previousIp = null;
		// Each call collects the answer from the probe started by the previous call, then starts
		// the probe for the next address. With three addresses, call 1 probes index 0 and sets the
		// key to 1. Calls 2 and 3 collect indexes 0 and 1 and probe 1 and 2. Call 4 collects index
		// 2, finds the key equal to Count and ends the search.
		string nextIp = null;
		
		//get previous ip if available
		if(searchNextIpKey > 0)
			previousIp = networkIPList[searchNextIpKey - 1];
		
		//get next ip if available
		if(searchNextIpKey < networkIPList.Count)
			nextIp = networkIPList[searchNextIpKey];
		else
			searchingGame = false;
		
		//destroy network object in case
		//server is on when launching research
		if(m.networkObj != null)
			GameObject.Destroy(m.networkObj);
		
		//if network game search is actived, check if a game 
		//exist on this ip address with selected port
		if(Network.peerType != NetworkPeerType.Disconnected && previousIp != null)
		{
			// A game in progress is listed only when m.canJoinStartedGame allows it, and only a
			// probe that received a game name counts. Unity removes the object destroyed above
			// only at the end of the frame, so m.networkSrc can still be read here.
			if(m.canJoinStartedGame || (!m.canJoinStartedGame && !m.networkSrc.isGameStarted))
			{
				if(m.networkSrc.gameName != null && m.networkSrc.gameName != string.Empty)
				{
					bool isExcluded = false;
					
					//get public ip of game host
					string hostIp = m.networkSrc.gameHostPublicIp;
					// When the host shares this player's public IP it is on the same network, so
					// its private IP is compared with the exclusion list instead.
					if(m.networkSrc.gameHostPublicIp == m.playerDataSrc.publicIP)
						hostIp = m.networkSrc.gameHostPrivateIp;
					
					//check if game isn't in exlution (already open in local)
					for(int i=0;i<m.playerDataSrc.excultions.Count;i++)
					{
						if(hostIp == m.playerDataSrc.excultions[i].hostIp)
						{
							if(m.networkSrc.gamePort == m.playerDataSrc.excultions[i].port)
							{
								// isExcluded becomes true when host IP and port match an exclusion
								// entry, and the game is added only when no entry matched.
								isExcluded = true;
							}
						}
					}
					
					// The ping is read from the host's connection, indexed by gameHostId in
					// Network.connections, before the Disconnect below closes it.
					if(!isExcluded)
					{
						// The port is the one the probe used, whatever the form holds now.
						MGame game = new MGame(
							m.networkSrc.gameName,
							m.networkSrc.gamePort,
							m.networkSrc.gameTotalPlayer,
							m.networkSrc.gameMaxPlayer,
							m.networkSrc.isGameStarted, 
							m.networkSrc.isGamePrivate,
							m.networkSrc.gameHostName,
							m.networkSrc.gameHostId,
							m.networkSrc.gameMapName,
							m.networkSrc.gameHostPrivateIp,
							m.networkSrc.gameHostPublicIp,
							Network.GetAveragePing(Network.connections[m.networkSrc.gameHostId])
						);
						
						//add the game to gamelist
						gameList.Add(game);
					}
				}
			}
			
			// Disconnecting ends the probe connection before the next probe object is created.
			Network.Disconnect();
		}
		
		//search game on next network ip
		if(nextIp != null)
		{
			// The key advances even when SearchGameOnIp rejects the port; that call also clears
			// searchingGame.
			SearchGameOnIp(nextIp);
			searchNextIpKey++;
		}
	}
	
	/*
	 * get information on network game on 
	 * selected ip address and a port
	*/
	private void SearchGameOnIp(string serverIp)
	{
		// An emptied port field is restored to the default before parsing.
		if(formViewPort == string.Empty)
			formViewPort = m.defaultPort.ToString();
		
		try
		{
			// A non-numeric port throws before any network object is created, so no probe runs,
			// the search ends and viewErrorMessage is shown.
			int port = int.Parse(formViewPort);
			viewErrorMessage = null;
			
			m.networkObj = Instantiate(m.networkPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			m.networkSrc = m.networkObj.GetComponent<MNetwork>();
			// The new MNetwork is set up as a non-host search probe to the given address and port;
			// its connection result is read by the next GetNetworkGames call.
			m.networkSrc.isSearchGame = true;
			m.networkSrc.isGameHost = false;
			m.networkSrc.gamePort = port;
			m.networkSrc.gameHostConnectIp = serverIp;
		}
		catch (FormatException e)
		{
			viewErrorMessage = errorPort;
			searchingGame = false;
		}
	}
	
	/*
	 * sort games : gamelist or search result
	*/
	private void SortGames(int sortColumn)
	{
		//if same column, inverse the old sortType
		if(sortColumn == this.sortColumn)
		{
			// Clicking the same column flips the direction between 0 and 1, and a new column
			// starts at 0. For example, clicking host twice gives 0 then 1, and then clicking map
			// gives 0.
			if(sortType == 0)
				sortType = 1;
			else
				sortType = 0;
		}
		//if diifferent, sort is reset to acs
		else
			sortType = 0;
		
		this.sortColumn = sortColumn;
		
		//sort gamelist
		gameList = MGame.SortGames(gameList, this.sortColumn, sortType);
		if(searchList != null)
		{
			//sort research result
			searchList = MGame.SortGames(searchList, this.sortColumn, sortType);
		}
	}
	
	/*
	 * search games in gameList
	*/
	private void SearchGame()
	{
		//if form is not emty, check game in search
		if(formViewSearch != null && formViewSearch != string.Empty)
		{
			//check if input is a name
			if(MFilter.CheckName(formViewSearch))
			{
				// The filter reads gameList, so searching during a scan covers only the games
				// found so far.
				searchList = MGame.SearchGame(gameList, formViewSearch);
				
				if(searchList.Count <= 0)
					viewSearchMessage = viewSearchNoMatch;
			}
			else
			{
				// An invalid search keeps the previous searchList, if any.
				viewSearchMessage = viewSearchInvalid;
			}
		}
		//if form is empty, searchList is reset to corrsenpond to gameList
		else
		{
			// Clearing the field and pressing GO removes the filter.
			searchList = null;
		}
	}
	
	/*
	 * functions to increment or decrement players number
	*/
	private void LessPlayers()
	{
		//minimum players number
		if(formCreatePlayers > m.minPlayers)
		{
			//use the persPlayers index to decrease player number
			if(m.persPlayers)
			{
				// With m.persPlayers, the count moves through m.persPlayersOptions by index and
				// stops at index 0. Otherwise it steps by 2 when m.pairPlayers is set and by 1
				// when it is not; for example, 6 becomes 4 with pairs.
				if(createPlayersKey > 0)
				{
					createPlayersKey--;
					formCreatePlayers = m.persPlayersOptions[createPlayersKey];
				}
			}
			//use pair player option to avoid uneven number
			else if(m.pairPlayers)
				formCreatePlayers -= 2;
			else
				formCreatePlayers--;
		}
	}
	
	/// <summary>
	/// Mirrors LessPlayers: it steps up only while the count is below m.maxPlayers, either through
	/// the preset list, by 2 with m.pairPlayers or by 1, so 4 becomes 6 with pairs.
	/// </summary>
	private void MorePlayers()
	{
		//maximum players number
		if(formCreatePlayers < m.maxPlayers)
		{
			//use the persPlayers index to incrase player number
			if(m.persPlayers)
			{
				// The last preset index is Length - 1; at that index the count stays where it is.
				if(createPlayersKey < m.persPlayersOptions.Length - 1)
				{
					createPlayersKey++;
					formCreatePlayers = m.persPlayersOptions[createPlayersKey];
				}
			}
			//use pair player option to avoid uneven number
			else if(m.pairPlayers)
				formCreatePlayers += 2;
			else
				formCreatePlayers++;
		}
	}
}
