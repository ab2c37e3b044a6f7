using UnityEngine;
using System.Collections.Generic;

namespace MultiPlayer
{
	public class MPlayerData : MonoBehaviour
	{
		public string playerName;
		public bool isInGame;
		public string privateIP;
		public string publicIP;
		public bool isLan;
		
		//games not to list (already open in local)
		public List<MExcultion> excultions = new List<MExcultion>();
	}
}
