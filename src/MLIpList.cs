/*
 * Lists the workstations and servers that the Windows NetServerEnum call sees on the local
 * network, then resolves each name to its first IPv4 address; it calls Netapi32, so it runs only
 * on Windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace MultiPlayer
{
	public class MLIpList
	{
		private const uint SV_TYPE_WORKSTATION = 0x1;
		private const uint SV_TYPE_SERVER = 0x2;
		/// <summary>
		/// A preferred length of -1 lets the API allocate a buffer big enough to return every entry
		/// in one call.
		/// </summary>
		private const int MAX_PREFERRED_LENGTH = -1;
		
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SERVER_INFO_100
		{
			public int sv100_platform_id;
			public string sv100_name;
		}
		
		[DllImport("Netapi32", CharSet = CharSet.Unicode)]
		private static extern int NetServerEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen, out int entriesRead, out int totalEntries, uint serverType, string domain, IntPtr resumeHandle);
		
		[DllImport("Netapi32")]
		private static extern int NetApiBufferFree(IntPtr buffer);
		
		/*
		 * ip address of each computer of the local network, this one included
		*/
		public static List<string> GetComputers()
		{
			IntPtr buffer;
			int entriesRead;
			int totalEntries;
			int result = NetServerEnum(null, 100, out buffer, MAX_PREFERRED_LENGTH, out entriesRead, out totalEntries, SV_TYPE_WORKSTATION | SV_TYPE_SERVER, null, IntPtr.Zero);
			if(result != 0)
				throw new Win32Exception(result);
			
			List<string> names = new List<string>();
			// Entries lie back to back in the buffer, so entry i starts at i times the struct
			// size.
			int size = Marshal.SizeOf(typeof(SERVER_INFO_100));
			for(int i=0;i<entriesRead;i++)
				names.Add(Marshal.PtrToStructure<SERVER_INFO_100>(buffer + i * size).sv100_name);
			// The names are managed strings by now, so the native buffer can be freed.
			NetApiBufferFree(buffer);
			
			//resolve each name to its IPv4 address
			List<string> ips = new List<string>();
			// A name with no IPv4 address adds nothing, so the result can be shorter than the list
			// of names.
			foreach(string name in names)
				foreach(IPAddress address in Dns.GetHostAddresses(name))
					if(address.AddressFamily == AddressFamily.InterNetwork)
					{
						ips.Add(address.ToString());
						break;
					}
			return ips;
		}
	}
}
