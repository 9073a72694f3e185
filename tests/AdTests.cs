/*
 * Tests the ad banner and the interstitial ad in the running scene. Serve starts a Python server
 * and makes it the HttpClient proxy, so the banner's WWW requests are answered from the server's
 * files. The tests then check the banner's four lists, its image, link and rotation, the fallback
 * store page when the list can't be had or reports an error, and the interstitial request and
 * display at game over.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class AdTests : SceneTest
{
	// Starts the ad-list stand-in over its files, or over dir, as the proxy, and waits till it answers.
	static Process Serve(string dir = "")
	{
		int port = FreePort();
		Process server = Process.Start("python3", Path.Combine(AppContext.BaseDirectory, "../../../../stubs/adserver/server.py") + " " + port + " " + dir);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		// Polls every 100 ms, at most 50 times, until fetching the list gives no error.
		for (int wait = 0; wait < 50 && new WWW("http://s3.adserver.example/api/ads/list").error != ""; wait++)
			System.Threading.Thread.Sleep(100);
		return server;
	}

	[Fact]
	public void BannerShowsAndLinksTheAdsOfTheList()
	{
		using (Process server = Serve())
		{
			try
			{
				Start();
				Run("wait 2");
				AdBannerRotator banner = GameObject.Find("banner").GetComponent<AdBannerRotator>();
				// The served list holds two ads, one entry each in every list.
				Assert.All(new[] { banner.datum, banner.description, banner.photo, banner.link_store }, list => Assert.Equal(2, list.Count));
				Assert.Equal("http://s3.adserver.example/uploads/media/ads/banner2.png", banner.photo[1]);
				Sprite shown = banner.GetComponent<SpriteRenderer>().sprite;
				Assert.Contains(shown.texture.width + "x" + shown.texture.height, new[] { "320x50", "468x60" });
				Run("tap banner");
				Assert.Contains(banner.link_store, link => output.ToString().Contains("OpenURL " + link));
				Run("wait 5");
				// Five seconds later another sprite is shown.
				Assert.NotSame(shown, banner.GetComponent<SpriteRenderer>().sprite);
			}
			finally
			{
				server.Kill();
			}
		}
	}

	[Fact]
	public void UnreachableOrShortAdListLeavesTheFallbackStorePage()
	{
		Start();
		Run("wait 1");
		Run("tap banner");
		Assert.Contains("Error downloading: Connection refused", output.ToString());
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.puzzlegame", output.ToString());
		string dir = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(dir + "/api/ads");
		File.WriteAllText(dir + "/api/ads/list", "<response><game/><status><value>error</value></status></response>");
		using (Process server = Serve(dir))
		{
			try
			{
				Start();
				output.GetStringBuilder().Clear();
				Run("wait 3");
				Run("tap banner");
				// Splitting into two parts means the word Exception appears exactly once.
				Assert.Equal(2, output.ToString().Split("Exception").Length);
				Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.puzzlegame", output.ToString());
			}
			finally
			{
				server.Kill();
				Directory.Delete(dir, true);
			}
		}
	}

	[Fact]
	public void InterstitialIsRequestedWithAnAdUnitIdAndShownAtGameOver()
	{
		Start();
		Run("wait 1");
		Assert.DoesNotContain("interstitial requested", output.ToString());
		Start("admob_popup=ca-app-pub-test");
		Run("wait 1");
		Assert.Contains("AdMob: interstitial requested for ca-app-pub-test", output.ToString());
		output.GetStringBuilder().Clear();
		// Almost empty, so the bar runs out within the next second.
		GameObject.Find("timebar").GetComponent<timebar>().DeathTimerBar.fillAmount = 0.001f;
		Run("wait 1");
		// At game over the interstitial is shown once and a new one is requested right after.
		Assert.Equal("AdMob: interstitial shown\nAdMob: interstitial requested for ca-app-pub-test\n", string.Concat(output.ToString().Split('\n').Where(l => l.StartsWith("AdMob")).Select(l => l + "\n")));
	}
}
