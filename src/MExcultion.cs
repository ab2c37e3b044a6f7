/*
 * A host IP and port pair; MPlayerData keeps a list of them.
 */
namespace MultiPlayer
{
	public class MExcultion
	{
		public string hostIp;
		public int port;
	}
}
