// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): an ad is always loaded unless a
// test clears ready; Show prints a line.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool ready = true;
		public static bool IsReady() { return ready; }
		public static void Show() { Console.WriteLine("[Advertisement] Show"); }
	}
}
