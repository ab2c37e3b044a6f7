/*
 * Starts a local Python page on port 8054 and waits for it to accept connections. It then checks
 * that the create-game tab shows the address that page serves, and that the /bare path leaves no
 * public IP text on screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class PublicIpTests
{
	static bool PageAnswers()
	{
		try
		{
			new TcpClient("127.0.0.1", 8054).Close();
			return true;
		}
		catch(SocketException)
		{
			return false;
		}
	}
	
	[Fact]
	public void CreateTabShowsThePublicIpOfThePage()
	{
		string script = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/ip_service.py");
		using(Process page = Process.Start("python3", script + " 8054"))
		{
			try
			{
				// Polls up to 100 times at 50 ms each, about five seconds, so the script can bind
				// its port before the scene asks it.
				for(int i=0;i<100 && !PageAnswers();i++)
					Thread.Sleep(50);
				Scene.Start("http://127.0.0.1:8054/");
				Scene.Click("[Multiplayer LAN]");
				Scene.Click("Create game");
				Scene.Until(() => GUI.screen.Contains("label Server public IP :\n15 label 127.0.0.1"));
				
				//a page without the address
				Scene.Start("http://127.0.0.1:8054/bare");
				Scene.Click("[Multiplayer LAN]");
				Scene.Click("Create game");
				Scene.Frames(50);
				Assert.DoesNotContain("public IP", GUI.screen);
			}
			finally
			{
				// Killing in finally frees port 8054 even when an assertion above throws.
				page.Kill();
			}
		}
	}
}
