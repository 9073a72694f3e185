// Stand-in for the AdMob plug-in (an ad service, not rebuilt): an interstitial is loaded when
// requested, shown once when displayed, and then used up.
using System;

public static class AdMobAndroid
{
	static bool loaded;

	public static void requestInterstital(string adUnitId)
	{
		loaded = true;
		Console.WriteLine("AdMob: interstitial requested for " + adUnitId);
	}

	public static bool isInterstitalReady()
	{
		return loaded;
	}

	public static void displayInterstital()
	{
		loaded = false;
		Console.WriteLine("AdMob: interstitial shown");
	}
}
