// Stand-in for the StartApp ad SDK (StartApp.StartAppWrapper): prints its calls; it has no exit ad,
// so onBackPressed never takes the back press.
using System;

namespace StartApp
{
	public static class StartAppWrapper
	{
		public static void loadAd() { Console.WriteLine("[StartApp] loadAd"); }
		public static bool onBackPressed(string gameObjectName)
		{
			Console.WriteLine("[StartApp] onBackPressed " + gameObjectName);
			return false;
		}
	}
}
