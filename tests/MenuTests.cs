/*
 * These tests start the splash or menu level in a Session and check the menu screens through the
 * rendered lines. They cover page swaps hidden behind the black fade, click sounds that follow
 * SoundOn, music and sound choices kept in a prefs file across two sessions, credits that scroll
 * and wrap, the reset confirmation box, the news popup and the tutorial page. Options waits for
 * the main menu, taps Options and waits 1.2 s so the fade has ended. Enabled gathers each options
 * control's flag so a test can check that popups disable them all and that closing restores them
 * all.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	private const string c_warning = "text \"Warning!\\nDo you really want to reset all of your stats?\"";

	private static bool Shows(Session s, string p_line)
	{
		return s.Screen().Exists(delegate(string l) { return l.StartsWith(p_line); });
	}

	private static float Black()
	{
		// The alpha of the black_screen texture shows how far the fade has gone.
		return GameObject.Find("black_screen").GetComponent<GUITexture>().color.a;
	}

	private static TQOptions Options(Session s)
	{
		s.Wait(1);
		s.Tap(Play.Find<TQMainMenu>().m_btn_options);
		s.Wait(1.2f);
		return Play.Find<TQOptions>();
	}

	private static bool[] Enabled(TQOptions o)
	{
		return new bool[] { o.m_btn_back.enabled, o.m_btn_music.enabled, o.m_btn_sfx.enabled, o.m_btn_reset.enabled, o.m_btn_tutorial.enabled, o.m_btn_news.enabled, o.m_credits.enabled };
	}

	[Fact]
	public void SplashGivesWayToTheMainMenuWithMusicAfterItsDuration()
	{
		Session s = Play.Start("splash");
		// At 1.5 s the splash logo still shows; by 3 s the main menu with music has replaced it.
		s.Wait(1.5f);
		Assert.True(Shows(s, "image splash_logo"));
		Assert.False(Shows(s, "text \"Start\""));
		s.Wait(1.5f);
		Assert.False(Shows(s, "image splash_logo"));
		Assert.Equal(TQStateTracker.c_mainMenuScreen, TQStateTracker.Instance.CurrentMenuScreen);
		Assert.True(Shows(s, "text \"Start\"") && Shows(s, "text \"Options\"") && Shows(s, "sound music"));
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void MainMenuSwapsPagesOnlyOnceFadedToBlackAndClicksOnlyWithSoundOn()
	{
		Session s = Play.Start("menu");
		s.Wait(1);
		Assert.Equal(0, Black());
		// Opening the link is recorded in Play.s_lines, and the click plays because SoundOn starts
		// on.
		s.Tap(Play.Find<TQMainMenu>().m_btn_facebook);
		Assert.Contains("open url: http://www.social.example/pages/game-page", Play.s_lines);
		Assert.True(Shows(s, "sound click"));
		s.Tap(Play.Find<TQMainMenu>().m_btn_options);
		// At 0.3 s the black is fading in over the main page. By 0.6 s the options page has
		// replaced it under the black, and by 1.2 s the black image is gone.
		s.Wait(0.3f);
		Assert.InRange(Black(), 0.1f, 0.9f);
		Assert.True(Shows(s, "text \"Start\""));
		Assert.False(Shows(s, "text \"Music\""));
		s.Wait(0.3f);
		Assert.InRange(Black(), 0.1f, 0.99f);
		Assert.True(Shows(s, "text \"Music\""));
		Assert.False(Shows(s, "text \"Start\""));
		s.Wait(0.6f);
		Assert.False(Shows(s, "image black_screen"));

		s.Tap(Play.Find<TQOptions>().m_btn_back);
		s.Wait(1.2f);
		// With SoundOn off, the Start tap plays no click.
		TQStateTracker.Instance.SoundOn = false;
		s.Tap(Play.Find<TQMainMenu>().m_btn_start);
		Assert.False(Shows(s, "sound click"));
		s.Wait(0.7f);
		Assert.True(Shows(s, "text \"The Beginning\""));
		Assert.False(Shows(s, "text \"Start\""));
	}

	[Fact]
	public void MusicAndSoundChoicesIgnoreAQuickSecondTapAndLastToTheNextStart()
	{
		string file = Path.GetTempFileName();
		Session s = Play.Start("menu");
		// Host.PlayerPrefsFile is set after Play.Start because Start resets the host. Reusing the
		// same file in the second session carries the choices across.
		Host.PlayerPrefsFile = file;
		TQOptions o = Options(s);
		Assert.True(Shows(s, "sound music"));
		s.Tap(o.m_btn_music);
		Assert.False(Shows(s, "sound music"));
		Assert.True(Shows(s, "image btn_music_off") && Shows(s, "sound click"));
		// A second tap right after the first is ignored, so music stays off. The half-second wait
		// lets the next tap count.
		s.Tap(o.m_btn_music);
		Assert.False(Shows(s, "sound music"));
		s.Wait(0.5f);
		// Turning sound effects off means this tap plays no click.
		s.Tap(o.m_btn_sfx);
		Assert.True(Shows(s, "image btn_sfx_off"));
		Assert.False(Shows(s, "sound click"));

		s = Play.Start("menu");
		Host.PlayerPrefsFile = file;
		o = Options(s);
		Assert.False(Shows(s, "sound music"));
		Assert.True(Shows(s, "image btn_music_off") && Shows(s, "image btn_sfx_off"));
		// Music comes back on without a click, because sound effects are still off from the first
		// session.
		s.Tap(o.m_btn_music);
		Assert.True(Shows(s, "sound music"));
		Assert.False(Shows(s, "image btn_music_off") || Shows(s, "sound click"));
		File.Delete(file);
	}

	[Fact]
	public void CreditsScrollUpThenWrapToTheirStart()
	{
		Session s = Play.Start("menu");
		Transform credits = Options(s).m_credits.transform;
		float y = credits.position.y;
		s.Wait(10);
		// The credits rise 0.5 in 10 s. After 60 s in all they have wrapped back, so they lie
		// between -0.5 and their start.
		Assert.Equal(y + 0.5f, credits.position.y, 3);
		s.Wait(50);
		Assert.InRange(credits.position.y, -0.5f, y);
	}

	[Fact]
	public void ResetStatsAsksFirstAndOnlyOkDeletesEveryResult()
	{
		Session s = Play.Start("menu");
		TQOptions o = Options(s);
		// Results in worlds 1 and 3, solved bits and SoundOn off are set up so the reset can be
		// seen to clear the results but keep the sound setting.
		new LevelStats { time = 42, moves = 5, levelRating = LevelRating.Gold }.SaveToPlayerPrefs(1, 1);
		new LevelStats { time = 9, levelRating = LevelRating.Bronze }.SaveToPlayerPrefs(3, 25);
		PlayerPrefs.SetInt("World1Solved", 1);
		PlayerPrefs.SetInt("World3Solved", 1 << 24);
		TQStateTracker.Instance.SoundOn = false;

		s.Tap(o.m_btn_reset);
		Assert.True(Shows(s, c_warning) && Shows(s, "text \"Ok\"") && Shows(s, "text \"Cancel\""));
		// While the box is open, every options control is disabled, so the back tap below is
		// ignored.
		Assert.DoesNotContain(true, Enabled(o));
		s.Tap(o.m_btn_back);
		s.Wait(1);
		Assert.True(Shows(s, c_warning) && Shows(s, "text \"Music\""));
		s.Tap(Play.Find<GTUnityMessageBox>().m_btn_cancel);
		Assert.False(Shows(s, c_warning));
		Assert.DoesNotContain(false, Enabled(o));
		Assert.Equal(LevelRating.Gold, LevelStats.LoadFromPlayerPrefs(1, 1).levelRating);

		s.Tap(o.m_btn_reset);
		s.Tap(Play.Find<GTUnityMessageBox>().m_btn_ok);
		Assert.False(Shows(s, c_warning));
		Assert.DoesNotContain(false, Enabled(o));
		// After Ok, both results load as fresh defaults and both solved keys are gone, but SoundOn
		// stays off.
		Assert.Equal(new LevelStats(), LevelStats.LoadFromPlayerPrefs(1, 1));
		Assert.Equal(new LevelStats(), LevelStats.LoadFromPlayerPrefs(3, 25));
		Assert.False(PlayerPrefs.HasKey("World1Solved") || PlayerPrefs.HasKey("World3Solved"));
		Assert.False(TQStateTracker.Instance.SoundOn);
	}

	[Fact]
	public void NewsOpensOverDisabledOptionsLinksToTheStoreAndCloses()
	{
		Session s = Play.Start("menu");
		TQOptions o = Options(s);
		s.Tap(o.m_btn_news);
		Assert.True(Shows(s, "text \"Check out our other game!\"") && Shows(s, "text \"Music\""));
		// The news popup disables the options controls while the options page still shows beneath
		// it.
		Assert.DoesNotContain(true, Enabled(o));
		TQNews news = Play.Find<TQNews>();
		s.Tap(news.m_btn_getItNow);
		Assert.Contains("open url: http://store.example/app/other-game", Play.s_lines);
		s.Tap(news.m_btn_exit);
		Assert.False(Shows(s, "text \"Check out our other game!\""));
		Assert.DoesNotContain(false, Enabled(o));
	}

	[Fact]
	public void TutorialPageOpensAfterTheFadeAndBackReturnsToOptions()
	{
		Session s = Play.Start("menu");
		s.Tap(Options(s).m_btn_tutorial);
		// At 0.3 s the options page still shows; by 0.7 s the tutorial page has replaced it.
		s.Wait(0.3f);
		Assert.True(Shows(s, "text \"Music\""));
		Assert.False(Shows(s, "image tutorial_image"));
		s.Wait(0.4f);
		Assert.True(Shows(s, "image tutorial_image"));
		Assert.False(Shows(s, "text \"Music\""));
		s.Tap(Play.Find<TQTutorial>().m_btn_back);
		s.Wait(0.7f);
		Assert.True(Shows(s, "text \"Music\""));
		Assert.False(Shows(s, "image tutorial_image"));
	}

	[Fact]
	public void PressDraggedOffAButtonDoesNothing()
	{
		Session s = Play.Start("menu");
		s.Wait(1);
		Rect r = Play.Find<TQMainMenu>().m_btn_options.m_background.GetScreenRect();
		s.Down(r.center.x, r.center.y);
		// Releasing 50 pixels below the button cancels the press, so no click sounds and no fade
		// starts.
		s.Move(r.center.x, r.yMin - 50);
		s.Up();
		s.Wait(1);
		Assert.True(Shows(s, "text \"Options\""));
		Assert.False(Shows(s, "sound click") || Shows(s, "image black_screen"));
	}
}
