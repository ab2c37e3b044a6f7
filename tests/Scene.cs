// Test helpers: the scene the example builds, run frame by frame and driven through the text GUI,
// and a second player: the example started as another process.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every helper acts on the static Engine and GUI state shared by all tests, and the assembly
/// attribute above keeps tests from running in parallel.
/// </summary>
public static class Scene
{
	//no public IP page runs there
	public const string NoPage = "http://127.0.0.1:9/";
	
	/// <summary>
	/// Calls the C library directly; a nonzero overwrite replaces a value already set.
	/// </summary>
	[DllImport("libc")]
	public static extern int setenv(string name, string value, int overwrite);
	
	public static GameObject Build(string ipService = NoPage)
	{
		// Resetting first means each build starts from an empty engine, and every build points
		// STUB_PLAYERPREFS at the same temp file.
		Engine.Reset();
		Environment.SetEnvironmentVariable("STUB_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "tests-prefs.txt"));
		return Program.BuildScene(ipService, null);
	}
	
	public static MMenu Start(string ipService = NoPage)
	{
		MMenu m = Build(ipService).GetComponent<MMenu>();
		// Two frames let the new components run before a test reads GUI.screen.
		Frames(2);
		return m;
	}
	
	public static void Frames(int count)
	{
		for(int i=0;i<count;i++)
		{
			Engine.Frame();
			// The 10 ms pause after each frame gives background work and other processes time
			// between frames.
			Thread.Sleep(10);
		}
	}
	
	public static void Until(Func<bool> done)
	{
		// Runs up to 1000 frames, at least ten seconds. The assert checks done once more and
		// reports the whole screen if it still fails.
		for(int i=0;i<1000 && !done();i++)
			Frames(1);
		Assert.True(done(), GUI.screen);
	}
	
	//the number of the first control whose line holds the text
	public static int Control(string screen, string text)
	{
		// Screen lines look like "15 label Alpha", so the first line holding the text gives 15.
		// Contains matches substrings, so the earliest match wins, and the exception lists the
		// screen when nothing matches.
		foreach(string line in screen.Split('\n'))
			if(line.Contains(text))
				return int.Parse(line.Split(' ')[0]);
		throw new Exception("no " + text + " in\n" + screen);
	}
	
	public static void Input(string command)
	{
		GUI.Queue(command);
		// Two frames let the GUI take the queued command and redraw before the next lookup.
		Frames(2);
	}
	
	public static void Click(string text)
	{
		Input("click " + Control(GUI.screen, text));
	}
	
	//types into the field after its label
	public static void Type(string label, string text)
	{
		// The field is taken to be the control right after its label: a label numbered 16 gives
		// "type 17 25105".
		Input("type " + (Control(GUI.screen, label) + 1) + " " + text);
	}
}

/// <summary>
/// Runs Example.dll as a separate dotnet process with its own STUB_IP and prefs file. Its standard
/// output is collected as its screen and its standard error as a log.
/// </summary>
public class Player : IDisposable
{
	Process process;
	StringBuilder output = new StringBuilder();
	StringBuilder log = new StringBuilder();
	
	public Player(string ip)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + " " + Scene.NoPage);
		start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
		start.Environment["STUB_IP"] = ip;
		start.Environment["STUB_PLAYERPREFS"] = Path.Combine(Path.GetTempPath(), "tests-prefs-" + ip + ".txt");
		process = Process.Start(start);
		// These handlers run on other threads, so both builders are locked here and wherever they
		// are read.
		process.OutputDataReceived += (sender, e) => { lock(output) output.AppendLine(e.Data); };
		process.ErrorDataReceived += (sender, e) => { lock(log) log.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}
	
	public string Screen
	{
		get
		{
			lock(output)
			{
				string all = output.ToString();
				// Only text after the last "----" counts, which is the latest printed screen;
				// before the first marker this gives an empty string.
				int at = all.LastIndexOf("----");
				return at < 0 ? string.Empty : all.Substring(at + 4);
			}
		}
	}
	
	void Wait(Func<bool> done)
	{
		// Sleeps instead of running frames, because the other process runs on its own.
		for(int i=0;i<1000 && !done();i++)
			Thread.Sleep(10);
		Assert.True(done(), Screen + log);
	}
	
	void Input(string command, string expect)
	{
		process.StandardInput.WriteLine(command);
		// Waits until the expected text appears on the player's screen.
		Wait(() => Screen.Contains(expect));
	}
	
	//creates a game on the port and waits until it is served
	public void Host(string name, int port)
	{
		Wait(() => Screen.Contains("[Multiplayer LAN]"));
		Input("click " + Scene.Control(Screen, "[Multiplayer LAN]"), "Create game");
		Input("click " + Scene.Control(Screen, "Create game"), "Game name :");
		Input("type " + (Scene.Control(Screen, "Game name :") + 1) + " " + name, name);
		Input("type " + (Scene.Control(Screen, "Port : ") + 1) + " " + port, port.ToString());
		// This click waits on nothing on screen; the step below waits instead for "server on" in
		// the error log.
		process.StandardInput.WriteLine("click " + Scene.Control(Screen, "[Create game]"));
		Wait(() => { lock(log) return log.ToString().Contains("server on"); });
	}
	
	public void Dispose()
	{
		process.Kill();
		// Waiting for exit means the process is gone before the next test starts.
		process.WaitForExit();
	}
}
