/*
 * Script for the network object. Its Start hosts or connects using fields set before the first
 * frame, and its network callbacks report to the MMenu found by name. The host sends its game's
 * details to each new player through the SetGame RPC, and a client stores them. When isSearchGame
 * marks the connection as a probe, both SetGame and a failed connection hand control back to
 * MLMenu.
 */
using UnityEngine;

namespace MultiPlayer
{
	public class MNetwork : MonoBehaviour
	{
		//name of the menu object
		public string menuObjName = "Menu";
		
		public bool isSearchGame;
		public bool isGameHost;
		public int gamePort;
		public string gameHostConnectIp;
		
		//game values, sent by the host
		public string gameName;
		public int gameTotalPlayer;
		public int gameMaxPlayer;
		public bool isGameStarted;
		public bool isGamePrivate;
		public string gameHostName;
		public int gameHostId;
		public string gameMapName;
		public string gameHostPrivateIp;
		public string gameHostPublicIp;
		
		private MMenu m;
		
		void Start()
		{
			m = GameObject.Find(menuObjName).GetComponent<MMenu>();
			
			if(isGameHost)
			{
				// The host counts as one player, so 8 players allow 7 incoming connections; only a
				// failure writes networkCreateMessage.
				NetworkConnectionError error = Network.InitializeServer(gameMaxPlayer - 1, gamePort, false);
				if(error != NetworkConnectionError.NoError)
					m.networkCreateMessage = new string[]{false.ToString(), error.ToString()};
			}
			else
				Network.Connect(gameHostConnectIp, gamePort);
		}
		
		//the host sends its game to each player that connects
		void OnPlayerConnected(NetworkPlayer player)
		{
			//the host and the connected players but the asker
			GetComponent<NetworkView>().RPC("SetGame", player, gameName, Network.connections.Length, gameMaxPlayer, isGameStarted, isGamePrivate, gameHostName, gameMapName, gameHostPrivateIp, gameHostPublicIp);
		}
		
		[RPC]
		void SetGame(string name, int totalPlayer, int maxPlayer, bool isStarted, bool isPrivate, string hostName, string mapName, string hostPrivateIp, string hostPublicIp)
		{
			gameName = name;
			gameTotalPlayer = totalPlayer;
			gameMaxPlayer = maxPlayer;
			isGameStarted = isStarted;
			isGamePrivate = isPrivate;
			gameHostName = hostName;
			gameMapName = mapName;
			gameHostPrivateIp = hostPrivateIp;
			gameHostPublicIp = hostPublicIp;
			
			// The last connection whose address equals the host's private IP sets the id; with no
			// match, the old value stays.
			for(int i=0;i<Network.connections.Length;i++)
				if(Network.connections[i].ipAddress == hostPrivateIp)
					gameHostId = i;
			
			//a probe hands the game to the menu, which probes the next computer
			if(isSearchGame)
				m.GetComponent<MLMenu>().GetNetworkGames(false);
		}
		
		void OnConnectedToServer()
		{
			// A probe connects only to read the game, so it does not mark the player as in game.
			if(!isSearchGame)
				m.playerDataSrc.isInGame = true;
		}
		
		void OnFailedToConnect(NetworkConnectionError error)
		{
			if(isSearchGame)
				m.GetComponent<MLMenu>().GetNetworkGames(false);
			else
				m.networkJoinMessage = new string[]{false.ToString(), error.ToString()};
		}
	}
}
