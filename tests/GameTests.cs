/*
 * Plays the game scene through commands and checks its rules from what the board, the screen and
 * the stored prefs show: the first deal, a matched pair leaving with 10 points, wrong taps, sound
 * and music settings, how each level closes the gaps, hints and shuffles, reset, the six-digit
 * score, the escape freeze, clearing a level and running out of time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : SceneTest
{
	[Fact]
	public void StartDealsTheBoardAndStoresTheLevel()
	{
		ManagerControl manager = Start();
		Assert.StartsWith("GamePlay/bg", GameObject.Find("bg4").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("1", Stored("levelGame"));
		Assert.Equal(FullDeal, Kinds());
		// The map spans 0..10 by 0..17: the outer ring stays -1, and each inner cell of kind k
		// shows sprite Items/it(k+1), so kind 0 shows Items/it1.
		for (int i = 0; i <= 10; i++)
			for (int j = 0; j <= 17; j++)
				if (i == 0 || i == 10 || j == 0 || j == 17)
					Assert.Equal(-1, manager.map[i, j]);
				else
				{
					Assert.Equal("Items/it" + (manager.map[i, j] + 1), Sprite(i, j));
					Assert.Equal("Items/bg", manager.lsBgItem[new Vector2(i, j)].GetComponent<SpriteRenderer>().sprite.name);
				}
	}

	[Fact]
	public void LevelWrapsFromFiveToOne()
	{
		// A stored 5 is replaced by 1.
		Start("levelGame=5");
		Assert.Equal("1", Stored("levelGame"));
	}

	[Fact]
	public void TwoTilesOfAKindJoinedByAPathVanish()
	{
		ManagerControl manager = Start();
		int[] cols = Pair(9);
		Run("tap 9 " + cols[0]);
		Assert.Single(Marked());
		// While the joined pair is shown, nine objects tagged line exist; a second later none are
		// left.
		Assert.Contains("lines 9", Run("tap 9 " + cols[1]));
		string screen = Run("wait 1");
		Assert.Contains("score 000010", screen);
		Assert.Contains("lines 0", screen);
		Assert.Null(Sprite(9, cols[0]));
		Assert.Null(Sprite(9, cols[1]));
		Assert.Empty(Marked());
		// 9 × 16 = 144 tiles, less the two matched.
		Assert.Equal(142, manager.NumItem);
		Assert.Equal("10", Stored("Score"));
		Match(1, Pair(1));
		// A second match adds 10 more.
		Assert.Equal("000020", GameObject.Find("txtSocre").GetComponent<Text>().text);
	}

	[Fact]
	public void MistakenTapsClearTheSelectionAndRemoveNothing()
	{
		ManagerControl manager = Start();
		int[] cols = Pair(9);
		Match(9, cols);
		Run("tap 9 " + cols[0]);
		Assert.Empty(Marked());
		Run("tap 5 5");
		// Tapping the same tile twice leaves nothing selected.
		Run("tap 5 5");
		Assert.Empty(Marked());
		Assert.Null(manager.POS1);
		TapTwoKinds();
		// Inner tiles of a full board are walled in: two of a kind that aren't neighbours can't join.
		manager.map[2, 2] = manager.map[5, 8];
		Run("tap 5 8");
		Run("tap 2 2");
		Run("wait 1");
		Assert.Empty(Marked());
		Assert.Null(manager.POS1);
		Assert.Equal(142, Kinds().Count);
		// The score is still the 10 of the first match.
		Assert.Contains("score 000010", Run("wait 1"));
	}

	[Fact]
	public void SoundsPlayOnlyWhenStateSoundIsNotOne()
	{
		Start("state_sound=0");
		TapTwoKinds();
		Match(9, Pair(9));
		Assert.Contains("AudioSource played: SoundFail", output.ToString());
		Assert.Contains("AudioSource played: bg4", output.ToString());
		Start();
		output.GetStringBuilder().Clear();
		TapTwoKinds();
		Match(9, Pair(9));
		Assert.DoesNotContain("AudioSource played", output.ToString());
	}

	/// <summary>
	/// With no stored level the holes stay where the pair was; stored levels 1 and 2 close the row
	/// so the holes end at columns 15–16 or 1–2, and levels 3 and 4 close the columns so they end
	/// in row 9 or row 1.
	/// </summary>
	[Theory]
	[InlineData("", 9, 9, 0)]
	[InlineData("levelGame=1", 9, 9, 15)]
	[InlineData("levelGame=2", 9, 9, 1)]
	[InlineData("levelGame=3", 1, 9, 0)]
	[InlineData("levelGame=4", 9, 1, 0)]
	public void TilesCloseUpByLevelAfterAMatch(string prefs, int pairRow, int holeRow, int holeCol)
	{
		ManagerControl manager = Start(prefs);
		int[] cols = Pair(pairRow);
		Match(pairRow, cols);
		// holeCol 0 stands for the pair's own columns.
		int[] holes = holeCol == 0 ? cols : new[] { holeCol, holeCol + 1 };
		for (int i = 1; i <= 9; i++)
			for (int j = 1; j <= 16; j++)
			{
				bool hole = i == holeRow && holes.Contains(j);
				Assert.Equal(hole, manager.map[i, j] == -1);
				Assert.Equal(hole, Sprite(i, j) == null);
				Assert.Equal(hole, manager.lsBgItem[new Vector2(i, j)].GetComponent<SpriteRenderer>().sprite == null);
			}
	}

	[Fact]
	public void HintMarksAJoinablePairOrShufflesWhenNoneIsLeft()
	{
		Start();
		Run("hint");
		Assert.Equal(2, Marked().Count);
		MatchMarked();
		Assert.Contains("score 000010", GameScene.Screen());
		Start();
		DealDead();
		int[,] dead = (int[,])Manager.map.Clone();
		Run("hint");
		Assert.Empty(Marked());
		// The dead board is reshuffled: the map changes but holds the same kinds.
		Assert.NotEqual(dead, Manager.map);
		Assert.Equal(FullDeal, Kinds());
	}

	[Fact]
	public void ResetShufflesTheTilesAndKeepsTheHoles()
	{
		ManagerControl manager = Start();
		Match(9, Pair(9));
		int[,] before = (int[,])manager.map.Clone();
		Run("reset");
		Assert.NotEqual(before, manager.map);
		// Same values in another order.
		Assert.Equal(before.Cast<int>().OrderBy(v => v), manager.map.Cast<int>().OrderBy(v => v));
		for (int i = 0; i <= 10; i++)
			for (int j = 0; j <= 17; j++)
				Assert.Equal(before[i, j] == -1, manager.map[i, j] == -1);
	}

	[Fact]
	public void ScoreShowsSixDigitsUpTo999999()
	{
		Start("Score=120");
		Assert.Contains("score 000120", GameScene.Screen());
		Start("Score=1000005");
		// A score of 1000005 shows as 999999.
		Assert.Contains("score 999999", GameScene.Screen());
	}

	[Fact]
	public void EscapeStopsTapsAndFreezesTheGameOnce()
	{
		Start();
		Run("escape");
		Run("tap 9 1");
		Assert.Empty(Marked());
		// With the escape frame and the tap frame these make 100 frames, 2 s of game time, and the
		// game still runs; the next second freezes it.
		for (int frame = 0; frame < 98; frame++)
			EngineLoop.Frame();
		Assert.Equal(1, Time.timeScale);
		string frozen = Run("wait 1");
		Assert.Equal(0, Time.timeScale);
		// Frozen: another second changes nothing on the screen.
		Assert.Equal(frozen, Run("wait 1"));
	}

	[Fact]
	public void ClearingTheBoardStartsTheNextLevelWithTheScoreKept()
	{
		ManagerControl first = Start();
		// Up to 500 hints, until a scene reload gives a new manager.
		for (int tries = 0; tries < 500 && Manager == first; tries++)
		{
			Run("hint");
			if (Marked().Count == 2)
				MatchMarked();
		}
		Assert.NotSame(first, Manager);
		Assert.Equal(144, Kinds().Count);
		Assert.Equal("2", Stored("levelGame"));
		// 72 pairs at 10 points each.
		Assert.Contains("score 000720", GameScene.Screen());
	}

	[Fact]
	public void EmptyTimeBarEndsTheGame()
	{
		ManagerControl manager = Start();
		// 201 s is 10050 frames.
		string screen = Run("wait 201");
		Assert.Contains("time 0.000  GAME OVER", screen);
		int[,] before = (int[,])manager.map.Clone();
		Run("tap 9 1");
		Run("hint");
		Run("reset");
		// After game over, taps, hint and reset change nothing, and the pause button is disabled.
		Assert.Empty(Marked());
		Assert.Equal(before, manager.map);
		Assert.False(GameObject.Find("btnPause2").GetComponent<Button>().enabled);
	}

	[Fact]
	public void MusicIsMutedWhenStateMusicIsOne()
	{
		Start("state_music=1");
		Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().mute);
		Start();
		Assert.False(GameObject.Find("Music").GetComponent<AudioSource>().mute);
	}
}
