// A plain stand-in for Unity's objects: the members this project calls, on a frame loop of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		
		/// <summary>
		/// The clone is active even when the original is not, unlike Unity, which copies the active
		/// state, so here a clone of an inactive prefab gets Start and OnGUI.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject(source.name + "(Clone)");
			foreach(Component c in source.components)
				clone.components.Add(c.CloneFor(clone));
			return clone;
		}
		
		/// <summary>
		/// Removes the object at once, unlike Unity, which destroys it after the current frame's
		/// updates.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject.all.Remove(obj as GameObject);
		}
	}
	
	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		
		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
		}
		
		//prefabs are inactive: no Start or OnGUI, not found
		public static GameObject Find(string name)
		{
			foreach(GameObject go in all)
				if(go.active && go.name == name)
					return go;
			return null;
		}
		
		public void SetActive(bool value)
		{
			active = value;
		}
		
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		
		public T GetComponent<T>()
		{
			foreach(Component c in components)
				if(c is T)
					return (T)(object)c;
			return default(T);
		}
		
		//calls a message on each component, as the engine does by name
		internal void Send(string message, params object[] args)
		{
			foreach(Component c in components.ToArray())
				if(all.Contains(this) && active)
					c.Call(message, args);
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		internal bool started;
		
		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
		
		internal Component CloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			c.started = false;
			return c;
		}
		
		internal void Call(string message, object[] args)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if(method == null)
				return;
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			//RPC arguments arrive as JSON
			for(int i=0;i<values.Length;i++)
				values[i] = args[i] is JsonElement ? ((JsonElement)args[i]).Deserialize(parameters[i].ParameterType) : args[i];
			try
			{
				method.Invoke(this, values);
			}
			catch(TargetInvocationException e)
			{
				//like the engine, a script's exception is logged and the frame goes on
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}
	
	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Only a WWW yield is waited on; any other yielded value resumes on the next frame, where
		/// Unity would wait on a yield instruction.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if(routine.MoveNext())
				Engine.coroutines.Add(routine);
		}
	}
	
	public static class Engine
	{
		internal static List<IEnumerator> coroutines = new List<IEnumerator>();
		
		//one frame: Start on new components, network events, coroutines, then OnGUI
		public static void Frame()
		{
			foreach(GameObject go in GameObject.all.ToArray())
				foreach(Component c in go.components.ToArray())
					if(go.active && !c.started)
					{
						c.started = true;
						c.Call("Start", new object[0]);
					}
			
			Action action;
			while(Network.events.TryDequeue(out action))
				action();
			
			foreach(IEnumerator routine in coroutines.ToArray())
			{
				WWW www = routine.Current as WWW;
				if((www == null || www.isDone) && !routine.MoveNext())
					coroutines.Remove(routine);
			}
			
			GUI.Begin();
			foreach(GameObject go in GameObject.all.ToArray())
				go.Send("OnGUI");
			GUI.End();
		}
		
		//network messages and RPCs reach the objects holding a NetworkView
		internal static void Message(string message, params object[] args)
		{
			foreach(GameObject go in GameObject.all.ToArray())
				if(go.GetComponent<NetworkView>() != null)
					go.Send(message, args);
		}
		
		//a new scene: every object, coroutine and connection goes
		public static void Reset()
		{
			Network.Disconnect();
			GameObject.all.Clear();
			coroutines.Clear();
		}
	}
	
	public struct Vector2
	{
		public float x, y;
		public static Vector2 zero;
	}
	
	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero;
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
	
	public struct Quaternion
	{
		public static Quaternion identity;
	}
	
	public struct Rect
	{
		public float x, y, width, height;
		
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
