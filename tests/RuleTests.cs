using UnityEngine;
using Xunit;

public class RuleTests : SceneTest
{
	// Empties the board but for the tiles at (row, col) pairs: the first two of one kind, the rest
	// of another; then asks for a path from the first to the second, as CheckPair does.
	static bool Joins(params int[] cells)
	{
		ManagerControl manager = Empty();
		for (int k = 0; k < cells.Length; k += 2)
			manager.map[cells[k], cells[k + 1]] = k < 4 ? 1 : 2;
		manager.POS1 = new Vec2(cells[0], cells[1]);
		return manager.CheckpairOnly(manager.POS1, new Vec2(cells[2], cells[3])) != null;
	}

	static ManagerControl Empty()
	{
		ManagerControl manager = Manager;
		for (int i = 0; i <= 10; i++)
			for (int j = 0; j <= 17; j++)
				manager.map[i, j] = -1;
		return manager;
	}

	[Fact]
	public void PathSearchJoinsThroughAtMostThreeStraightRuns()
	{
		Start();
		Assert.True(Joins(5, 3, 5, 8));
		Assert.True(Joins(2, 3, 6, 9));
		Assert.True(Joins(1, 3, 1, 12, 1, 5, 2, 3, 2, 12));
		Assert.False(Joins(5, 5, 5, 10, 4, 5, 6, 5, 5, 4, 5, 6));
		Assert.True(Joins(5, 5, 5, 6, 4, 5, 6, 5, 5, 4, 4, 6, 6, 6, 5, 7));
	}

	[Fact]
	public void AMoveIsFoundOnAnEmptyBoardAndADeadBoardIsShuffledUntilOneIs()
	{
		Start();
		ManagerControl manager = Empty();
		Assert.True(manager.CheckIsAvailable());
		Run("hint");
		Assert.Empty(Marked());
		manager.checkwin();
		Assert.Equal("1", Stored("isWin"));
		DealDead();
		Assert.False(manager.CheckIsAvailable());
		manager.checkwin();
		Assert.True(manager.CheckIsAvailable());
		Assert.Equal(144, Kinds().Count);
		for (int j = 1; j <= 16; j++)
			manager.map[9, j] = -1;
		manager.checkwin();
		Assert.Equal("0", Stored("isWin"));
		// Matching (5, 7) and (5, 8) lets (4, 7) join (6, 8) till row 5 slides left and walls them in.
		Start("levelGame=1");
		DealDead();
		Manager.map[5, 8] = Manager.map[5, 7];
		Manager.map[6, 8] = Manager.map[4, 7];
		Match(5, new[] { 7, 8 });
		Assert.Equal(-1, Manager.map[5, 16]);
		Assert.True(Manager.CheckIsAvailable());
	}
}
