/*
 * Drives the in-game pause, help and results screens and checks the game state, the black fade,
 * the saved stars, the analytics log lines and the score count-up. UI objects are looked up with
 * Play.Find each time, because screens are created and destroyed as buttons are tapped. Some
 * absence checks use == null, which goes through Unity's overloaded equality for destroyed
 * objects. Until polls in 1/30 s steps, and Black reads the alpha of the black screen's
 * GUITexture.
 */
using System;
using UnityEngine;
using Xunit;

public class IngameTests
{
	private const TQGameController.GameState c_running = TQGameController.GameState.Running;

	[Fact]
	public void PauseFadesToBlackShowsSavedStarsAndLevelAndBackOrHelpBackResumes()
	{
		Session s = Play.Level(1, 3);
		// A saved Silver rating must show the second star but not the third.
		new LevelStats { time = 9, rotations = 1, moves = 1, levelRating = LevelRating.Silver }.SaveToPlayerPrefs(1, 3);
		TQGameController game = Play.Find<TQGameController>();
		s.Tap(game.m_btn_pause);
		s.Wait(1);
		TQIngamePause pause = Play.Find<TQIngamePause>();
		Assert.Equal(TQGameController.GameState.Paused, game.m_state);
		// While paused, the screen is fully black.
		Assert.Equal(1f, Black(game));
		Assert.Equal("Level 3", pause.m_txtTitle.text);
		Assert.True(pause.m_star2.active);
		Assert.False(pause.m_star3.active);
		s.Tap(pause.m_btn_back);
		s.Wait(1);
		Assert.True(Play.Find<TQIngamePause>() == null);
		Assert.Equal(c_running, game.m_state);
		Assert.Equal(0f, Black(game));

		s.Tap(game.m_btn_pause);
		s.Tap(Play.Find<TQIngamePause>().m_btn_help);
		s.Wait(1);
		Assert.True(Play.Find<TQIngamePause>() == null);
		// While help is shown, the game is not running, even though the pause screen is gone.
		Assert.NotEqual(c_running, game.m_state);
		s.Tap(Play.Find<TQIngameHelp>().m_btn_back);
		s.Wait(1);
		Assert.True(Play.Find<TQIngameHelp>() == null);
		Assert.Equal(c_running, game.m_state);
		Assert.Equal(0f, Black(game));
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void PauseResetPutsSteveBackLogsTheOldStatsAndMenuQuitsToTheLevelSelect()
	{
		Session s = Play.Level(1, 1);
		TQGameController game = Play.Find<TQGameController>();
		Vector3 start = game.m_steve.transform.position;
		s.Tap(game.m_steve.transform.position);
		s.Tap(Play.Piece(0, 1, 1).transform.position);
		s.Wait(2);
		Assert.True(Vector3.Distance(start, game.m_steve.transform.position) > 1);
		s.Tap(game.m_btn_pause);
		s.Tap(Play.Find<TQIngamePause>().m_btn_reset);
		// Reset moves Steve back at once, with no wait.
		Assert.True(Vector3.Distance(start, game.m_steve.transform.position) < 0.01f);
		Assert.Equal(c_running, game.m_state);
		// The reset log carries the run that was abandoned: 1 move, no rotations.
		Assert.Contains(Play.s_lines, l => l.StartsWith("Flurry event UserResetWorld: World=1, Level=1, Time=") && l.EndsWith("Rotations=0, Moves=1"));
		s.Tap(game.m_btn_pause);
		s.Tap(Play.Find<TQIngamePause>().m_btn_menu);
		s.Wait(0.5f);
		// After the reset the counters start from zero, so quitting logs only zeros.
		Assert.Contains("Flurry event UserQuit: World=1, Level=1, Time=0, Rotations=0, Moves=0", Play.s_lines);
		Assert.True(Play.Find<TQGameController>() == null);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void AWinShowsStatsCountsTheScoreUpFadesStarsInTurnAndContinueStartsTheNextLevelWithoutIntro()
	{
		Session s = Play.Level(1, 1);
		s.Tap(Play.Find<TQGameController>().m_steve.transform.position);
		s.Tap(Play.Piece(1, 1, 1).transform.position);
		Until(s, () => Play.Find<TQIngameResults>() != null);
		TQIngameResults r = Play.Find<TQIngameResults>();
		LevelStats stats = TQStateTracker.Instance.LastStats;
		s.Wait(0.5f);
		// The time stays under a minute, so the results text is "0:" followed by two-digit
		// seconds.
		Assert.InRange(stats.time, 1, 59);
		Assert.Equal("0:" + stats.time.ToString("00"), r.m_txt_time.text);
		Assert.Equal("0", r.m_txt_rotations.text);
		Assert.Equal("1", r.m_txt_moves.text);
		// Half a second into the count-up, the shown score is at most half of the final score.
		Assert.InRange(int.Parse(r.m_txt_score.text), 1, stats.CalculateScore() / 2);
		Assert.InRange(r.m_star1.color.a, 0.1f, 0.9f);
		Assert.Equal(0f, r.m_star2.color.a);
		s.Wait(2);
		Assert.Equal(stats.CalculateScore().ToString(), r.m_txt_score.text);
		Assert.Equal(1f, r.m_star3.color.a);
		Assert.Contains(Play.s_lines, l => l.StartsWith("Flurry event UserFinishedLevel: World=1, Level=1, Time=" + stats.time + ", Rotations=0, Moves=1"));
		Assert.DoesNotContain(Play.s_lines, l => l.StartsWith("RateThisApp"));

		s.Tap(r.m_btn_back);
		// Continue loads level 2; the wait ends once the new controller is running.
		Until(s, () => Play.Find<TQGameController>() != null && Play.Find<TQGameController>().m_state == c_running);
		Assert.Equal(2, TQStateTracker.Instance.m_levelNr);
		Assert.Equal(5500, Play.Find<TQGameController>().SilverScore);
		Assert.True(Play.Find<TQIntroManager>() == null);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void ResultsRateByStrictLimitsLevel4AsksForARatingResetReplaysAndOnlyLevel25LacksContinueAndGetsTheOutro()
	{
		// Level 4: a score equal to the gold score is Silver; reset plays again, menu shows no outro.
		Session s = Play.Level(1, 4);
		TQGameController game = Play.Find<TQGameController>();
		s.Wait(1.5f);
		// GoldScore is set after GameFinished but before the results screen appears, so the rating
		// uses the new value; a score equal to the gold score still earns only two stars.
		game.GameFinished();
		game.GoldScore = TQStateTracker.Instance.LastStats.CalculateScore();
		s.Wait(2);
		TQIngameResults r = Play.Find<TQIngameResults>();
		Assert.Equal(new float[] { 1, 1, 0 }, new float[] { r.m_star1.color.a, r.m_star2.color.a, r.m_star3.color.a });
		Assert.Contains("RateThisApp significant event: True", Play.s_lines);
		s.Tap(r.m_btn_reset);
		Assert.True(Play.Find<TQIngameResults>() == null);
		Assert.Equal(c_running, game.m_state);
		game.GameFinished();
		s.Wait(0.1f);
		s.Tap(Play.Find<TQIngameResults>().m_btn_menu);
		s.Wait(0.5f);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		Assert.True(Play.Find<TQIntroManager>() == null);

		s = Play.Level(1, 25);
		game = Play.Find<TQGameController>();
		// No score can exceed int.MaxValue, so the run gets one star.
		game.SilverScore = int.MaxValue;
		game.GameFinished();
		s.Wait(2);
		r = Play.Find<TQIngameResults>();
		Assert.Equal(new float[] { 1, 0, 0 }, new float[] { r.m_star1.color.a, r.m_star2.color.a, r.m_star3.color.a });
		// Level 25 is the last level, so its results have no continue button.
		Assert.True(r.m_btn_back == null);
		s.Tap(r.m_btn_menu);
		s.Wait(0.5f);
		Assert.NotNull(Play.Find<TQLevelSelect>());
		Assert.NotNull(Play.Find<TQIntroManager>());
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void AStarFadesOverItsOwnFadeTimeAndAZeroFadeTimeShowsEachStarAtOnce()
	{
		Session s = Play.Level(1, 1);
		TQGameController game = Play.Find<TQGameController>();
		// A count time of 0 and a fade time of 1 s leave only the fixed delays before the first
		// star.
		game.m_resultsScreenPrefab.m_scoreCountTime = 0;
		game.m_resultsScreenPrefab.m_starFadeTime = 1;
		game.GameFinished();
		// One frame to start, 0.3 s before the first star, then half its fade.
		s.Wait(1f / 30 + 0.3f + 0.5f);
		Assert.InRange(Play.Find<TQIngameResults>().m_star1.color.a, 0.3f, 0.7f);

		// With no fade time each star shows at once and the next one follows.
		s = Play.Level(1, 1);
		s.Tap(Play.Find<TQGameController>().m_steve.transform.position);
		s.Tap(Play.Piece(1, 1, 1).transform.position);
		// Set after the winning tap, before the results screen appears.
		Play.Find<TQGameController>().m_resultsScreenPrefab.m_starFadeTime = 0;
		Until(s, () => Play.Find<TQIngameResults>() != null);
		s.Wait(1);
		Assert.Equal(1f, Play.Find<TQIngameResults>().m_star3.color.a);
	}

	private static void Until(Session p_session, Func<bool> p_done)
	{
		// Stops as soon as p_done holds, or after 300 steps of 1/30 s (10 s) without failing, so
		// the caller must assert afterwards.
		for(int i = 0; i < 300 && !p_done(); i++)
		{
			p_session.Wait(1f / 30);
		}
	}

	private static float Black(TQGameController p_game)
	{
		return p_game.m_blackScreen.GetComponent<GUITexture>().color.a;
	}
}
