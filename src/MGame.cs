/*
 * Holds one listed game's details and offers two list helpers. SortGames returns a new list
 * ordered by a column index, read through Column. SearchGame returns the games whose name contains
 * a text, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MultiPlayer
{
	public class MGame
	{
		public string name;
		public int port;
		public int totalPlayer;
		public int maxPlayer;
		public bool isStarted;
		public bool isPrivate;
		public string hostName;
		public int hostId;
		public string mapName;
		public string hostPrivateIp;
		public string hostPublicIp;
		public int ping;
		
		public MGame(string name, int port, int totalPlayer, int maxPlayer, bool isStarted, bool isPrivate, string hostName, int hostId, string mapName, string hostPrivateIp, string hostPublicIp, int ping)
		{
			this.name = name;
			this.port = port;
			this.totalPlayer = totalPlayer;
			this.maxPlayer = maxPlayer;
			this.isStarted = isStarted;
			this.isPrivate = isPrivate;
			this.hostName = hostName;
			this.hostId = hostId;
			this.mapName = mapName;
			this.hostPrivateIp = hostPrivateIp;
			this.hostPublicIp = hostPublicIp;
			this.ping = ping;
		}
		
		//the value of a column, in the view header's order
		private IComparable Column(int column)
		{
			// Indexes 0 to 5 give the name, host name, map, player count, privacy and started
			// flag; any other index, negative ones included, gives ping.
			switch(column)
			{
				case 0: return name;
				case 1: return hostName;
				case 2: return mapName;
				case 3: return totalPlayer;
				case 4: return isPrivate;
				case 5: return isStarted;
				default: return ping;
			}
		}
		
		/*
		 * sort games on a column : type 0 ascending, 1 descending
		*/
		public static List<MGame> SortGames(List<MGame> games, int column, int type)
		{
			// Any type other than 0 sorts descending; in both directions ties keep their input
			// order, and false sorts before true.
			if(type == 0)
				return games.OrderBy(game => game.Column(column)).ToList();
			return games.OrderByDescending(game => game.Column(column)).ToList();
		}
		
		/*
		 * games whose name holds the search
		*/
		public static List<MGame> SearchGame(List<MGame> games, string search)
		{
			// An empty search matches every game, since IndexOf of an empty string is 0.
			return games.Where(game => game.name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
		}
	}
}
