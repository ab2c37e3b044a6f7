/*
 * Tests over real TCP through the Network stub: hosting on a port and failing on a taken one,
 * joining by IP with each input error and a refused port, and stepping the player count on the
 * Create form.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	static MMenu OpenTab(string tab)
	{
		MMenu m = Scene.Start();
		Scene.Click("[Multiplayer LAN]");
		Scene.Click(tab);
		return m;
	}
	
	[Fact]
	public void CreateServesTheGameOnItsPort()
	{
		OpenTab("Create game");
		Scene.Type("Game name", "My_Game");
		Scene.Type("Port", "25101");
		Scene.Click("[Create game]");
		Scene.Until(() => Network.peerType == NetworkPeerType.Server);
		// A plain TCP connect proves the server is listening; Connect throws if nothing is.
		new TcpClient().Connect("127.0.0.1", 25101);
		
		//a taken port
		TcpListener taken = new TcpListener(IPAddress.Loopback, 25102);
		// Holding the port first makes InitializeServer fail, and its error name then shows as a
		// label.
		taken.Start();
		Scene.Type("Port", "25102");
		Scene.Click("[Create game]");
		taken.Stop();
		Scene.Until(() => GUI.screen.Contains("label CreateSocketOrThreadFailure"));
	}
	
	[Fact]
	public void JoinFromIpConnectsOrSaysWhy()
	{
		using(Player host = new Player("127.0.0.2"))
		{
			host.Host("Remote", 25103);
			MMenu m = OpenTab("Join game from IP");
			Scene.Click("[Connect]");
			Assert.Contains("Error : all fields must be completed.", GUI.screen);
			Scene.Type("Server ip", "1.2.3.x");
			Scene.Click("[Connect]");
			Assert.Contains("Error : invalid IP format", GUI.screen);
			Scene.Type("Server ip", "127.0.0.2");
			Scene.Type("Connection port", "25x");
			Scene.Click("[Connect]");
			Assert.Contains("Error : the port is not numeric types.", GUI.screen);
			
			//nobody answers there
			Scene.Type("Connection port", "25104");
			Scene.Click("[Connect]");
			// Nothing listens on 25104, so OnFailedToConnect puts ConnectionFailed in the join
			// message.
			Scene.Until(() => GUI.screen.Contains("label ConnectionFailed"));
			
			Scene.Type("Connection port", "25103");
			Scene.Click("[Connect]");
			Scene.Until(() => m.playerDataSrc.isInGame);
			Assert.Equal(NetworkPeerType.Client, Network.peerType);
			// gameName is filled only once the host's SetGame RPC arrives, which comes after the
			// connection itself.
			Scene.Until(() => m.networkSrc.gameName == "Remote");
		}
	}
	
	static string Steps(params string[] buttons)
	{
		foreach(string button in buttons)
			Scene.Click(button);
		return GUI.screen.Split('\n')[Scene.Control(GUI.screen, "[<]")];
	}
	
	[Fact]
	public void PlayersStepBetweenMinimumAndMaximum()
	{
		MMenu m = OpenTab("Create game");
		Assert.EndsWith("label 2", Steps("[<<]"));
		// From 2, six steps up reach the maximum of 8, and >> stays there.
		Assert.EndsWith("label 8", Steps("[>]", "[>]", "[>]", "[>]", "[>]", "[>]", "[>>]"));
		Assert.EndsWith("label 7", Steps("[<]"));
		
		m = OpenTab("Create game");
		m.pairPlayers = true;
		// With pairPlayers each step is 2: from 2 to 4, 6, back to 4, then 6.
		Assert.EndsWith("label 6", Steps("[>]", "[>]", "[<]", "[>]"));
		
		m = OpenTab("Create game");
		m.persPlayers = true;
		m.persPlayersOptions = new int[]{2, 3, 5, 8};
		// With options 2, 3, 5 and 8, four steps up from 2 stop at 8, and one step down gives 5.
		Assert.EndsWith("label 8", Steps("[>]", "[>]", "[>]", "[>]"));
		Assert.EndsWith("label 5", Steps("[<]"));
		
		//the last option below the maximum stays the last
		m = OpenTab("Create game");
		m.persPlayers = true;
		m.persPlayersOptions = new int[]{2, 4, 6};
		Assert.EndsWith("label 4", Steps("[>]", "[>]", "[>]", "[<]"));
	}
}
