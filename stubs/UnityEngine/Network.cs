// A plain stand-in for Unity's legacy networking, over TCP on this machine. This instance's address
// is setting STUB_IP; events are handed to the frame loop, and a Disconnect drops those still pending.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	
	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed }
	
	public class RPC : Attribute
	{
	}
	
	public class NetworkPlayer
	{
		public string ipAddress;
		internal int ping;
		internal TcpClient client;
		internal StreamReader reader;
		internal StreamWriter writer;
		
		internal NetworkPlayer(TcpClient client)
		{
			this.client = client;
			ipAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
			reader = new StreamReader(client.GetStream());
			writer = new StreamWriter(client.GetStream());
			writer.AutoFlush = true;
		}
		
		internal NetworkPlayer(string ipAddress)
		{
			this.ipAddress = ipAddress;
		}
	}
	
	public class NetworkView : Component
	{
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			target.writer.WriteLine(name + "\t" + JsonSerializer.Serialize(args));
		}
	}
	
	public static class Network
	{
		public static NetworkPlayer player = new NetworkPlayer(Environment.GetEnvironmentVariable("STUB_IP") ?? "127.0.0.1");
		public static NetworkPeerType peerType;
		public static NetworkPlayer[] connections = new NetworkPlayer[0];
		internal static ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
		static TcpListener listener;
		static int session;
		
		//an event of this session, run in the frame loop
		static void Post(int s, Action action)
		{
			events.Enqueue(() => { if(s == session) action(); });
		}
		
		/// <summary>
		/// The connections limit and useNat are ignored here, so any number of clients may connect,
		/// unlike Unity, which refuses clients beyond the limit.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			Disconnect();
			try
			{
				listener = new TcpListener(IPAddress.Parse(player.ipAddress), listenPort);
				listener.Start();
			}
			catch(Exception)
			{
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			peerType = NetworkPeerType.Server;
			Console.Error.WriteLine("Network: server on " + player.ipAddress + ":" + listenPort);
			int s = session;
			TcpListener l = listener;
			Post(s, () => Engine.Message("OnServerInitialized"));
			new Thread(() =>
			{
				try
				{
					while(true)
					{
						NetworkPlayer p = new NetworkPlayer(l.AcceptTcpClient());
						//answer the ping of the handshake
						p.reader.ReadLine();
						p.writer.WriteLine("pong");
						Post(s, () =>
						{
							Network.connections = Network.connections.Append(p).ToArray();
							Console.Error.WriteLine("Network: player connected from " + p.ipAddress);
							Engine.Message("OnPlayerConnected", p);
						});
						Read(p, s);
					}
				}
				catch(Exception)
				{
				}
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}
		
		//answered later by OnConnectedToServer or OnFailedToConnect
		public static NetworkConnectionError Connect(string host, int remotePort)
		{
			Disconnect();
			peerType = NetworkPeerType.Connecting;
			int s = session;
			new Thread(() =>
			{
				try
				{
					TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Parse(player.ipAddress), 0));
					client.Connect(host, remotePort);
					NetworkPlayer p = new NetworkPlayer(client);
					Stopwatch watch = Stopwatch.StartNew();
					p.writer.WriteLine("ping");
					p.reader.ReadLine();
					p.ping = (int)watch.ElapsedMilliseconds;
					Post(s, () =>
					{
						peerType = NetworkPeerType.Client;
						connections = new NetworkPlayer[]{p};
						Console.Error.WriteLine("Network: connected to " + host + ":" + remotePort);
						Engine.Message("OnConnectedToServer");
					});
					Read(p, s);
				}
				catch(Exception)
				{
					Post(s, () =>
					{
						peerType = NetworkPeerType.Disconnected;
						Engine.Message("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
					});
				}
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}
		
		//RPCs from the peer until it closes
		static void Read(NetworkPlayer p, int s)
		{
			new Thread(() =>
			{
				try
				{
					string line;
					while((line = p.reader.ReadLine()) != null)
					{
						string[] rpc = line.Split('\t', 2);
						Post(s, () => Engine.Message(rpc[0], JsonSerializer.Deserialize<JsonElement[]>(rpc[1]).Cast<object>().ToArray()));
					}
				}
				catch(Exception)
				{
				}
				Post(s, () => connections = connections.Where(c => c != p).ToArray());
			}) { IsBackground = true }.Start();
		}
		
		public static void Disconnect()
		{
			session++;
			if(listener != null)
				listener.Stop();
			listener = null;
			foreach(NetworkPlayer p in connections)
				p.client.Close();
			connections = new NetworkPlayer[0];
			peerType = NetworkPeerType.Disconnected;
		}
		
		/// <summary>
		/// Gives the handshake time measured once on connect, and 0 for players accepted by a
		/// server, unlike Unity's running average ping.
		/// </summary>
		public static int GetAveragePing(NetworkPlayer player)
		{
			return player.ping;
		}
	}
}
