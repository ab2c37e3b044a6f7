// A plain stand-in for Unity's immediate-mode GUI, PlayerPrefs and WWW: the GUI is drawn as numbered
// text lines, and input queued for the next frame clicks a numbered control or types into a field.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class GUI
	{
		//the screen of the last frame
		public static string screen = string.Empty;
		static List<string> lines = new List<string>();
		static string queued;
		static string[] input;
		
		//"click N" or "type N TEXT", taken by the next frame
		public static void Queue(string command)
		{
			queued = command;
		}
		
		internal static void Begin()
		{
			input = queued == null ? null : queued.Split(' ', 3);
			queued = null;
			lines.Clear();
		}
		
		internal static void End()
		{
			screen = string.Join("\n", lines);
		}
		
		static int Add(string kind, string text)
		{
			lines.Add(lines.Count + 1 + " " + kind + " " + text);
			return lines.Count;
		}
		
		static bool Input(string kind, int control)
		{
			return input != null && input.Length > 1 && input[0] == kind && input[1] == control.ToString();
		}
		
		/// <summary>
		/// Groups and scroll views draw nothing here and positions are ignored, unlike Unity, where
		/// a group offsets and clips its contents.
		/// </summary>
		public static void BeginGroup(Rect position, string text)
		{
		}
		
		public static void EndGroup()
		{
		}
		
		/// <summary>
		/// Returns the scroll position unchanged, unlike Unity, which returns it moved by the
		/// user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}
		
		public static void EndScrollView()
		{
		}
		
		public static void Box(Rect position, string text)
		{
			if(text != null && text != string.Empty)
				Add("box", text);
		}
		
		public static void Label(Rect position, string text)
		{
			if(text != null && text != string.Empty)
				Add("label", text);
		}
		
		public static string TextField(Rect position, string text)
		{
			if(Input("type", Add("field", "\"" + text + "\"")))
				return input.Length > 2 ? input[2] : string.Empty;
			return text;
		}
		
		public static bool Button(Rect position, string text)
		{
			return Input("click", Add("button", "[" + text + "]"));
		}
		
		/// <summary>
		/// True once per click here, unlike Unity, where a repeat button returns true on every
		/// frame it is held down.
		/// </summary>
		public static bool RepeatButton(Rect position, string text)
		{
			return Button(position, text);
		}
		
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int result = selected;
			for(int i=0;i<texts.Length;i++)
				if(Input("click", Add("cell", (i == selected ? "(x) " : "( ) ") + texts[i])))
					result = i;
			return result;
		}
	}
	
	public static class PlayerPrefs
	{
		//kept in the file of setting STUB_PLAYERPREFS
		static string Path()
		{
			return Environment.GetEnvironmentVariable("STUB_PLAYERPREFS") ?? "PlayerPrefs.txt";
		}
		
		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> prefs = new Dictionary<string, string>();
			if(File.Exists(Path()))
				foreach(string line in File.ReadAllLines(Path()))
				{
					string[] pref = line.Split('=', 2);
					prefs[pref[0]] = pref[1];
				}
			return prefs;
		}
		
		public static string GetString(string key)
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : string.Empty;
		}
		
		public static void SetString(string key, string value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pref in prefs)
				lines.Add(pref.Key + "=" + pref.Value);
			File.WriteAllLines(Path(), lines);
		}
	}
	
	public class WWW
	{
		static HttpClient client = new HttpClient();
		Task<string> download;
		
		//downloads in the background; text is empty on error
		public WWW(string url)
		{
			download = Task.Run(async () =>
			{
				try
				{
					return await client.GetStringAsync(url);
				}
				catch(Exception)
				{
					return string.Empty;
				}
			});
		}
		
		public bool isDone
		{
			get { return download.IsCompleted; }
		}
		
		public string text
		{
			get { return isDone ? download.Result : string.Empty; }
		}
	}
}
