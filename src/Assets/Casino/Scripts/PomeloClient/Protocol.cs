using System;
using SimpleJson;
using System.Text;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
	public class Protocol
    {
		private const int HEADER = 5;
		
		public Protocol() {}
		
		/// <summary>
		/// Message layout: 4-byte id (big-endian), 1 byte of route length, the route bytes, then
		/// the JSON text; each header byte is one character of the same code.
		/// </summary>
		public static string encode (int id, string route, JsonObject jsonObject) 
        {
			// The length must fit in one byte, so a route can be at most 255 characters.
			if(route.Length > 255)
			{
				throw new ArgumentException("route maxlength is overflow");
			}
			byte[] byteArray = new byte[HEADER + route.Length];
			int index = 0;
			// E.g. id 258 gives bytes 00 00 01 02.
			byteArray[index++] = Convert.ToByte((id >> 24) & 0xFF);
			byteArray[index++] = Convert.ToByte((id >> 16) & 0xFF);
			byteArray[index++] = Convert.ToByte((id >> 8) & 0xFF);
            byteArray[index++] = Convert.ToByte(id & 0xFF);
            byteArray[index++] = Convert.ToByte(route.Length & 0xFF);	
			
			char[] routeChars = route.ToCharArray();
			int routeLength = routeChars.Length;
			for(int i = 0; i < routeLength; i++)
			{
				// Convert.ToByte throws for any char above 255, so routes must use single-byte
				// characters.
				byteArray[index++] = Convert.ToByte(routeChars[i]);
			}
			
			string returnString = string.Empty;
			
			try
			{
				returnString = Encoding.GetEncoding("ISO-8859-1").GetString(byteArray);
			}
			catch(Exception e)
			{
				Debug.Log(string.Format("Error in new Encoding.UTF8.GetString:{0}", e.Message));
			}
	
			return returnString + jsonObject.ToString();
		}
	}
}
