using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Common.Client.Mac
{
	public static class NetHelper
	{
		/// <summary>
		/// Extension method to convert a Dictionary into a NSDictionary.
		/// </summary>
		/// <param name="dict"></param>
		/// <returns></returns>
		public static NSDictionary ToNSDictionary( this Dictionary<string, string> dict )
		{
			// Values come before keys in this call; Keys and Values of one Dictionary enumerate in
			// matching order, so the pairs line up.
			return NSDictionary.FromObjectsAndKeys( dict.Values.ToArray(), dict.Keys.ToArray() );
		}
	}
}
