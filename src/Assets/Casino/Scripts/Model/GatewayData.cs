/*
 * Reply carrying a code plus a host and port.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Model
{
	public class GatewayData {
		public GatewayData ()
		{
		}
		public int code { set; get; }
		public string host { set; get; }
		public int port { set; get; }
	}

}
