// The start: Unity isn't here, so this does the host's part. It builds the scene, runs the frame loop,
// prints the screen when it changes and reads `click N`, `type N TEXT` and `quit` from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using MultiPlayer;

public class Program
{
	//the "Menu" object with MMenu and MLMenu, and the prefabs they instantiate
	public static GameObject BuildScene(string ipService, string ipOnline)
	{
		GameObject playerData = new GameObject("PlayerData");
		playerData.SetActive(false);
		playerData.AddComponent<MPlayerData>();
		
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<NetworkView>();
		network.AddComponent<MNetwork>().gameMapName = "Island";
		
		GameObject menu = new GameObject("Menu");
		MMenu m = menu.AddComponent<MMenu>();
		m.playerDataPrefab = playerData;
		m.networkPrefab = network;
		MLMenu lan = menu.AddComponent<MLMenu>();
		lan.ipService = ipService;
		if(ipOnline != null)
		{
			lan.ipOnline = ipOnline;
			m.useOnline = true;
		}
		return menu;
	}
	
	static void Main(string[] args)
	{
		BuildScene(args.Length > 0 ? args[0] : "http://127.0.0.1:8053/", args.Length > 1 ? args[1] : null);
		
		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			string line;
			while((line = Console.ReadLine()) != null)
				commands.Enqueue(line);
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();
		
		string printed = null;
		string screen = null;
		while(true)
		{
			string command;
			if(commands.TryDequeue(out command))
			{
				if(command.Trim() == "quit")
					break;
				GUI.Queue(command.Trim());
			}
			Engine.Frame();
			//a screen is printed once it stays for a frame
			if(GUI.screen == screen && screen != printed)
			{
				printed = screen;
				Console.WriteLine("----\n" + screen);
			}
			screen = GUI.screen;
			Thread.Sleep(20);
		}
		Network.Disconnect();
	}
}
