/*
 * Tests the network games list. One test hosts two games in separate processes and lists them in
 * this scene, then sorts, searches, excludes and joins. Another checks how computers are read from
 * STUB_COMPUTERS and how a failure shows on screen. A third calls MGame sorting and search
 * directly.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using MultiPlayer;
using Xunit;

public class ViewTests
{
	[Fact]
	public void ViewListsSortsSearchesAndJoinsNetworkGames()
	{
		// Separate loopback addresses let both players host on the same port 25105.
		using(Player first = new Player("127.0.0.2"))
		using(Player second = new Player("127.0.0.3"))
		{
			first.Host("Alpha", 25105);
			second.Host("Beta", 25105);
			//localhost, where nothing runs, is probed first
			Scene.setenv("STUB_COMPUTERS", "localhost,127.0.0.2,127.0.0.3", 1);
			MMenu m = Scene.Start();
			Scene.Click("[Multiplayer LAN]");
			Scene.Type("Network games on port", "25105");
			Scene.Click("[REFRESH LIST]");
			Scene.Until(() => GUI.screen.Contains("2 games was found"));
			Assert.Contains("Alpha\n15 label New Player\n16 label Island\n17 label 1/2\n18 label Private\n19 label Waiting\n20 label ", GUI.screen);
			Assert.Contains("Beta", GUI.screen);
			
			//a header sorts, a second click reverses
			Scene.Click("[Host name]");
			Scene.Click("[Game name]");
			Assert.True(GUI.screen.IndexOf("Alpha") < GUI.screen.IndexOf("Beta"));
			Scene.Click("[Game name]");
			Assert.True(GUI.screen.IndexOf("Beta") < GUI.screen.IndexOf("Alpha"));
			
			Scene.Type("Search", "alp");
			Scene.Click("[GO]");
			Assert.Contains("One game matching to search", GUI.screen);
			Assert.DoesNotContain("Beta", GUI.screen);
			Scene.Type("Search", "none");
			Scene.Click("[GO]");
			Assert.Contains("No game matching to search", GUI.screen);
			Scene.Type("Search", "a b");
			Scene.Click("[GO]");
			Assert.Contains("Invalid search", GUI.screen);
			// An empty search brings back the full list.
			Scene.Type("Search", "");
			Scene.Click("[GO]");
			Assert.Contains("2 games was found", GUI.screen);
			
			//an excluded game is left out of the next list
			m.playerDataSrc.excultions.Add(new MExcultion { hostIp = "127.0.0.3", port = 25105 });
			Scene.Click("[REFRESH LIST]");
			Scene.Until(() => GUI.screen.Contains("One game was found"));
			
			Scene.Click("[JOIN]");
			Scene.Until(() => m.playerDataSrc.isInGame);
			// Joining the only listed game connects to the first player's address.
			Assert.Equal("127.0.0.2", Network.connections[0].ipAddress);
		}
	}
	
	[Fact]
	public void ComputersComeFromTheNetworkBrowser()
	{
		Scene.setenv("STUB_COMPUTERS", "localhost,127.0.0.2", 1);
		// The name localhost comes back as 127.0.0.1.
		Assert.Equal(new List<string>{"127.0.0.1", "127.0.0.2"}, MLIpList.GetComputers());
		Scene.setenv("STUB_COMPUTERS", "", 1);
		// An empty computer list throws, and the scene then shows the search failure on the LAN
		// tab.
		Assert.Throws<Win32Exception>(() => MLIpList.GetComputers());
		Scene.Start();
		Scene.Click("[Multiplayer LAN]");
		Assert.Contains("Games search failed : ", GUI.screen);
	}
	
	static List<MGame> Games()
	{
		// The three games differ on every column, so each sort gives a definite order.
		return new List<MGame>
		{
			new MGame("b", 1, 3, 8, true, false, "Zed", 0, "Island", "", "", 20),
			new MGame("a", 1, 1, 8, false, true, "Amy", 0, "Desert", "", "", 5),
			new MGame("ca", 1, 2, 8, false, false, "Bob", 0, "Coast", "", "", 12),
		};
	}
	
	static string Names(List<MGame> games)
	{
		string names = string.Empty;
		foreach(MGame game in games)
			names += game.name + " ";
		return names;
	}
	
	[Fact]
	public void GamesSortOnEachColumnAndSearchByName()
	{
		Assert.Equal("a b ca ", Names(MGame.SortGames(Games(), 0, 0)));
		// Column 0 orders by name (a b ca), and direction 1 reverses it. The expected orders for
		// columns 1, 2 and 6 follow Amy Bob Zed, Coast Desert Island and 5 12 20. Column 3 with
		// direction 1 follows 3 2 1.
		Assert.Equal("ca b a ", Names(MGame.SortGames(Games(), 0, 1)));
		Assert.Equal("a ca b ", Names(MGame.SortGames(Games(), 1, 0)));
		Assert.Equal("ca a b ", Names(MGame.SortGames(Games(), 2, 0)));
		Assert.Equal("b ca a ", Names(MGame.SortGames(Games(), 3, 1)));
		Assert.Equal("b ca a ", Names(MGame.SortGames(Games(), 4, 0)));
		Assert.Equal("a ca b ", Names(MGame.SortGames(Games(), 5, 0)));
		Assert.Equal("a ca b ", Names(MGame.SortGames(Games(), 6, 0)));
		
		// Search matches part of the name in any case: "A" finds a and ca but not b.
		Assert.Equal("a ca ", Names(MGame.SearchGame(Games(), "A")));
		Assert.Empty(MGame.SearchGame(Games(), "x"));
	}
}
