/*
 * These tests check that LevelStats scores a result by clamping and summing its time, rotation and
 * move parts, and that a result saved to PlayerPrefs for a world and level loads back equal.
 */
using UnityEngine;
using Xunit;

public class LevelStatsTests
{
	[Fact]
	public void ScoreIsZeroForNoResultClampsEachPartAndSumsThem()
	{
		Assert.Equal(0, new LevelStats().CalculateScore());
		LevelStats stats = new LevelStats { time = 20, rotations = 1000, moves = 1 };
		// time 3333 - 974, rotations clamped to 0, moves 3333 - 102
		Assert.Equal(2359 + 0 + 3230, stats.CalculateScore());
	}

	[Fact]
	public void StatsSurviveASaveAndLoadThroughPlayerPrefs()
	{
		// The reset leaves no prefs behind, so level 8, which was never saved, loads with rating
		// None.
		Host.Reset();
		LevelStats stats = new LevelStats { time = 42, rotations = 3, moves = 5, levelRating = LevelRating.Silver };
		stats.SaveToPlayerPrefs(2, 7);
		LevelStats loaded = LevelStats.LoadFromPlayerPrefs(2, 7);
		Assert.Equal(stats, loaded);
		Assert.Equal(LevelRating.None, LevelStats.LoadFromPlayerPrefs(2, 8).levelRating);
	}
}
