using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays GameScene as the example builds it, with prefs of its own, its output caught, and
// the ad-list server unreachable unless the test starts it.
public abstract class SceneTest : IDisposable
{
	protected StringWriter output = new StringWriter();
	TextWriter console = Console.Out;
	string prefs = Path.GetTempFileName();

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
		Time.timeScale = 1;
		Console.SetOut(output);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(prefs);
	}

	protected static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	protected ManagerControl Start(string storedPrefs = "")
	{
		File.WriteAllText(prefs, storedPrefs);
		GameScene.Start();
		return Manager;
	}

	protected static ManagerControl Manager { get { return GameScene.Manager(); } }

	// Each of the 36 kinds four times: the board as dealt.
	protected static readonly int[] FullDeal = Enumerable.Range(0, 36).SelectMany(k => Enumerable.Repeat(k, 4)).ToArray();

	protected static string Run(string command)
	{
		return GameScene.Command(command);
	}

	protected static string Stored(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	protected static string Sprite(int row, int col)
	{
		Sprite sprite = Manager.ls_Fullitems[new Vector2(row, col)].GetComponent<SpriteRenderer>().sprite;
		return sprite == null ? null : sprite.name;
	}

	protected static List<int> Kinds()
	{
		return Manager.map.Cast<int>().Where(v => v != -1).OrderBy(v => v).ToList();
	}

	protected static List<Vector2> Marked()
	{
		Vector3[] marks = GameObject.FindGameObjectsWithTag("bgclick").Select(o => o.transform.position).ToArray();
		return Manager.ls_Fullitems.Where(p => marks.Contains(p.Value.transform.position)).Select(p => p.Key).ToList();
	}

	// Two columns of one kind in the row: a row at the board's edge joins them through the ring.
	protected static int[] Pair(int row)
	{
		for (int c1 = 1; c1 <= 16; c1++)
			for (int c2 = c1 + 1; c2 <= 16; c2++)
				if (Manager.map[row, c1] != -1 && Manager.map[row, c1] == Manager.map[row, c2])
					return new[] { c1, c2 };
		Run("reset");
		return Pair(row);
	}

	// Taps (5, 5), then the first tile of another kind to its right.
	protected static void TapTwoKinds()
	{
		Run("tap 5 5");
		Run("tap 5 " + Enumerable.Range(6, 10).First(c => Manager.map[5, c] != Manager.map[5, 5]));
	}

	protected static void MatchMarked()
	{
		Vector2[] marked = Marked().ToArray();
		Run("tap " + marked[0].x + " " + marked[0].y);
		Run("tap " + marked[1].x + " " + marked[1].y);
		Run("wait 1");
	}

	protected static void Match(int row, int[] cols)
	{
		Run("tap " + row + " " + cols[0]);
		Run("tap " + row + " " + cols[1]);
		Run("wait 1");
	}

	// A full board with no move: no kind twice on one edge, no two of a kind side by side.
	protected static void DealDead()
	{
		for (int i = 1; i <= 9; i++)
			for (int j = 1; j <= 16; j++)
				Manager.map[i, j] = ((i - 1) * 16 + j - 1) % 36;
	}
}
