/*
 * These tests open the menu level on the level select screen with a chosen world and saved
 * PlayerPrefs, let one second of frames build the screen, then check the rendered screen lines,
 * the level buttons and the world dots. They cover which levels unlock, the star totals, turning
 * the world disk, scrolling the level list and starting levels. Buttons and Dots sort the objects
 * they find, so an index matches what the screen shows. Every test starts its own session through
 * Open, which sets all state before the first wait.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSelectTests
{
	[Fact]
	public void ButtonsShowLevelsUnlockedByTheTwoBeforeAndSavedStars()
	{
		// Levels 2 and 4 solved: 2 Bronze, 4 Gold.
		Session s = Open(1, ("World1Solved", 10), ("world1level2rating", 1), ("world1level4rating", 3));
		TQLevelButton[] b = Buttons();
		Assert.Equal(Enumerable.Range(1, 25).Select(n => n.ToString()), b.Select(x => x.m_text.text));
		// Level 6 is enabled because level 4, two before it, is solved. Levels 7 and 8 stay
		// disabled because neither 5 nor 6 is solved.
		Assert.Equal(new[] { true, true, true, true, true, true, false, false }, b.Take(8).Select(x => x.Enabled));
		// One Bronze star plus three Gold stars gives 4 of 25 levels × 3 stars.
		Assert.Contains("text \"4/75\" at (460, 118, 40, 20)", s.Screen());
		Assert.Equal(1, s.Screen().Count(l => l.StartsWith("image star3")));
		Assert.Equal(2, s.Screen().Count(l => l.StartsWith("image star1")));
	}

	[Fact]
	public void LockedWorldDisablesEveryButtonUntilWorldOneIsAllSolved()
	{
		// (1 << 25) - 2 sets bits 1 to 24, so every level of world 1 except level 1 is solved and
		// world 2 stays locked.
		Session s = Open(2, ("World1Solved", (1 << 25) - 2), ("World2Solved", 7));
		Assert.Equal(25, Buttons().Length);
		Assert.All(Buttons(), x => Assert.False(x.Enabled));
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"Complete the\\nprevious world\\nfirst!\" at (410, 482,"));
		Assert.Contains("text \"0/75\" at (460, 118, 40, 20)", s.Screen());
		TQWorldSelector selector = Play.Find<TQWorldSelector>();
		// The index is zero-based, so index 1 is world 2; index 2 reports unlocked here even
		// though index 1 does not.
		Assert.False(selector.IsWorldUnlocked(1));
		Assert.True(selector.IsWorldUnlocked(0));
		Assert.True(selector.IsWorldUnlocked(2));
		// Setting all 25 bits unlocks world 2 at once, but the buttons change only after
		// InitializeButtons runs again and a short wait passes.
		PlayerPrefs.SetInt("World1Solved", (1 << 25) - 1);
		Assert.True(selector.IsWorldUnlocked(1));
		Play.Find<TQLevelSelect>().InitializeButtons();
		s.Wait(0.1f);
		// World2Solved 7 marks levels 1 to 3 as solved, so levels 4 and 5 open through the
		// two-before rule and level 6 stays disabled.
		Assert.Equal(new[] { true, true, true, true, true, false }, Buttons().Take(6).Select(x => x.Enabled));
	}

	[Fact]
	public void TapOrSwipeTurnsTheDiskToTheNextWorld()
	{
		Session s = Open(1);
		TQWorldSelectDisk disk = Play.Find<TQWorldSelectDisk>();
		// Tapping the right-hand world image starts turning the disk toward world 2. The buttons
		// stay disabled while it turns.
		Touch(s, disk.m_worldImageRight);
		Assert.True(disk.IsRotating);
		Assert.Contains("sound grind", s.Screen());
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"A Quest for Glory\""));
		Assert.Equal(2, TQStateTracker.Instance.m_worldNr);
		Assert.Equal(new[] { false, true, false }, Dots());
		Assert.All(Buttons(), x => Assert.False(x.Enabled));
		// One second lets the rotation finish.
		s.Wait(1);
		Assert.False(disk.IsRotating);
		// A swipe to the left shows the next world: the third, without levels.
		s.Down(480, 450);
		s.Move(300, 450);
		s.Up();
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"Soon...\""));
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"?/?\""));
		Assert.Empty(Buttons());
		// The emptied list's hit area is back in the view, its top at the top edge.
		Assert.Equal(1, Play.Find<GTScrollView>().UpperBounds.y, 3);
		Assert.Equal(3, TQStateTracker.Instance.m_worldNr);
	}

	[Fact]
	public void WorldInputWaitsForTheDiskAndShortSwipesDoNothing()
	{
		Session s = Open(1);
		TQWorldSelectDisk disk = Play.Find<TQWorldSelectDisk>();
		// 60 pixels are under the 0.1 screen threshold.
		s.Down(480, 450);
		s.Move(420, 450);
		s.Up();
		Assert.Equal(1, TQStateTracker.Instance.m_worldNr);
		// A rightward drag from world 1 wraps back to world 3. The world changes during the move,
		// before the finger lifts.
		s.Down(300, 450);
		s.Move(480, 450);
		Assert.Equal(3, TQStateTracker.Instance.m_worldNr);
		s.Up();
		// The disk is still turning, so this tap on the left image is ignored and the world stays
		// 3.
		Touch(s, disk.m_worldImageLeft);
		s.Wait(1);
		Assert.Equal(3, TQStateTracker.Instance.m_worldNr);
		Assert.Equal(new[] { false, false, true }, Dots());
	}

	[Fact]
	public void DraggingTheListCancelsThePressAndSnapsBackToTheEdges()
	{
		Session s = Open(1);
		TQLevelButton first = Buttons()[0];
		float top = first.m_background.GetScreenRect().yMax;
		Rect two = Buttons()[1].m_background.GetScreenRect();
		// Pressing button two and then dragging 200 pixels down moves the whole list with the
		// finger and cancels the press.
		s.Down(two.center.x, two.center.y);
		s.Move(two.center.x, two.center.y - 200);
		Assert.Equal(top - 200, first.m_background.GetScreenRect().yMax, 1);
		Assert.False(Buttons()[1].Pressed);
		s.Up();
		s.Wait(1);
		// After release the list snaps back, so the first button's top returns to where it
		// started.
		Assert.Equal(top, first.m_background.GetScreenRect().yMax, 1);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		// The level number is still 1, so no level was started by the cancelled press.
		Assert.Equal(1, TQStateTracker.Instance.m_levelNr);
		// Each drag lifts the list 520 pixels. Three drags overshoot the end, and the snap-back
		// stops the list at the lower edge.
		for(int i = 0; i < 3; i++)
		{
			s.Down(840, 60);
			s.Move(840, 580);
			s.Up();
			s.Wait(1);
		}
		// The last button rests one margin (0.02 of 640) above the bottom.
		Assert.Equal(12.8f, Buttons()[24].m_background.GetScreenRect().yMin, 1);
	}

	[Fact]
	public void BackReturnsToTheMainMenuAfterTheFade()
	{
		Session s = Open(1);
		s.Tap(Play.Find<TQLevelSelect>().m_btn_back);
		// At 0.3 s the fade is still running and the level select remains; by 0.8 s the main menu
		// has replaced it.
		s.Wait(0.3f);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		s.Wait(0.5f);
		Assert.Null(Play.Find<TQLevelSelect>());
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"Start\""));
	}

	[Fact]
	public void LevelOneStartsTheLoadingWithTheIntro()
	{
		Session s = Open(1);
		// Level 1 starts the loading level with the intro flag set, and the intro offers Skip two
		// seconds later.
		s.Tap(Buttons()[0]);
		s.Wait(0.7f);
		Assert.Null(Play.Find<TQLevelSelect>());
		Assert.NotNull(Play.Find<TQLoadingScreen>());
		Assert.True(TQStateTracker.Instance.m_showIntro);
		s.Wait(2);
		Assert.Contains(s.Screen(), l => l.StartsWith("text \"Skip\""));
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void DisabledLevelDoesNothingAndLaterLevelsSkipTheIntro()
	{
		Session s = Open(1);
		// Index 3 is level 4, which no save has unlocked, so the tap does nothing.
		s.Tap(Buttons()[3]);
		s.Wait(1);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		Assert.Equal(1, TQStateTracker.Instance.m_levelNr);
		// A finger that moves less than the list's threshold still presses.
		Rect three = Buttons()[2].m_background.GetScreenRect();
		s.Down(three.center.x, three.center.y);
		s.Move(three.center.x, three.center.y + 10);
		s.Up();
		s.Wait(1);
		Assert.Equal(3, TQStateTracker.Instance.m_levelNr);
		Assert.False(TQStateTracker.Instance.m_showIntro);
		Assert.NotNull(Play.Find<TQLoadingScreen>());
	}

	/// <summary>
	/// The menu level opening on the level select (as after a game) with world p_world and the saved prefs.
	/// </summary>
	private static Session Open(int p_world, params (string, int)[] p_prefs)
	{
		Session s = Play.Start("menu");
		// The menu screen and world must be set before the first Wait, so that the menu opens
		// straight onto the level select for that world.
		TQStateTracker.Instance.CurrentMenuScreen = TQStateTracker.c_levelSelectScreen;
		TQStateTracker.Instance.m_worldNr = p_world;
		// Prefs are written after Play.Start because Start resets the engine, which would clear
		// them.
		foreach((string key, int value) in p_prefs)
		{
			PlayerPrefs.SetInt(key, value);
		}
		s.Wait(1);
		return s;
	}

	private static TQLevelButton[] Buttons()
	{
		// FindObjectsOfType gives no set order; sorting by LevelNum makes index i level i + 1.
		return Object.FindObjectsOfType(typeof(TQLevelButton)).Cast<TQLevelButton>().OrderBy(b => b.LevelNum).ToArray();
	}

	private static bool[] Dots()
	{
		// Sorting by x orders the dots left to right, one per world.
		return Object.FindObjectsOfType(typeof(TQWorldDot)).Cast<TQWorldDot>().OrderBy(d => d.transform.position.x).Select(d => d.IsOn).ToArray();
	}

	private static void Touch(Session p_session, GUITexture p_image)
	{
		Rect rect = p_image.GetScreenRect();
		p_session.Down(rect.center.x, rect.center.y);
		p_session.Up();
	}
}
