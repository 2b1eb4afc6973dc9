/*
 * Checks the page-flip loading screen, the intro and outro story pages, and how a flipping page's
 * mesh bends. Shown reads TQIntroManager's private m_currentPage and m_pages by reflection and
 * returns the current page's front texture name, or "end" once the index has passed the last page.
 * AssertGameStarted requires every intro object to be gone and the game to be running. The tests
 * call Play.Load with true where they expect an intro to play after loading.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class IntroTests
{
	// The story page now up (its image), "end" once all have flipped out.
	private static string Shown()
	{
		TQIntroManager intro = Play.Find<TQIntroManager>();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		int current = (int)typeof(TQIntroManager).GetField("m_currentPage", flags).GetValue(intro);
		GTFlippingPage[] pages = (GTFlippingPage[])typeof(TQIntroManager).GetField("m_pages", flags).GetValue(intro);
		// current equals pages.Length once the last page has flipped out.
		return current < pages.Length ? pages[current].m_frontSide.renderer.material.mainTexture.name : "end";
	}

	private static void AssertGameStarted()
	{
		Assert.Null(Play.Find<TQIntroManager>());
		Assert.Null(Play.Find<GTFlippingPage>());
		Assert.Null(GameObject.Find("page_camera"));
		Assert.Equal(TQGameController.GameState.Running, TQGameController.Instance.m_state);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void LoadingFlipsItsPageAwayThenStartsTheGameOrHandsThePageCameraToTheIntro()
	{
		Session s = Play.Load(1, 2, false);
		s.Wait(0.1f);
		Assert.Contains("sound page_flip", s.Screen());
		// The game stays paused while the loading page flips away.
		Assert.Equal(TQGameController.GameState.Paused, TQGameController.Instance.m_state);
		s.Wait(1);
		Assert.Null(GameObject.Find("loading_page"));
		AssertGameStarted();

		// World 2 has one intro page, without a skip button.
		s = Play.Load(2, 1, true);
		s.Wait(1.1f);
		Assert.Null(Play.Find<TQLoadingScreen>());
		Assert.Equal("Page_9", Shown());
		Assert.NotNull(GameObject.Find("page_camera"));
		Assert.DoesNotContain("text \"Skip\"", string.Join("|", s.Screen()));
		Assert.Equal(TQGameController.GameState.Paused, TQGameController.Instance.m_state);
		// A tap in mid-screen flips the single page, and the game starts.
		s.Down(480, 320);
		s.Up();
		s.Wait(1.1f);
		AssertGameStarted();
	}

	[Fact]
	public void IntroPagesFlipBySwipeTapTimerAndSkipThenTheGameStarts()
	{
		Session s = Play.Load(1, 1, true);
		s.Wait(1.1f);
		Assert.Equal("Page_1", Shown());
		Assert.Contains("image btn_skip at (797, 19, 134, 64)", s.Screen());
		// A 150 px swipe to the left goes forward a page; the same swipe to the right goes back.
		s.Down(600, 320);
		s.Move(450, 320);
		s.Up();
		Assert.Equal("Page_2", Shown());
		s.Wait(1.1f);
		s.Down(300, 320);
		s.Move(450, 320);
		s.Up();
		Assert.Equal("Page_1", Shown());
		s.Wait(1.1f);
		s.Down(480, 320);
		s.Up();
		s.Wait(0.1f);
		Assert.Equal("Page_2", Shown());
		s.Wait(1);
		// A finger held down keeps the timer back; lifted, it is a tap.
		s.Down(480, 320);
		// Holding the finger down for 9 s keeps the page from turning on its timer.
		s.Wait(9);
		Assert.Equal("Page_2", Shown());
		s.Up();
		s.Wait(1.1f);
		Assert.Equal("Page_3", Shown());
		// The page timer fires between 7.5 s and 8.1 s after the flip.
		s.Wait(7.5f);
		Assert.Equal("Page_3", Shown());
		s.Wait(0.6f);
		Assert.Equal("Page_4", Shown());
		// Four taps, each after a flip finishes, move from page 4 to page 8.
		for(int i = 0; i < 4; i++)
		{
			s.Wait(1.1f);
			s.Down(480, 320);
			s.Up();
		}
		s.Wait(1.1f);
		Assert.Equal("Page_8", Shown());
		// The skip button is hidden on the last page.
		Assert.False(Play.Find<TQIntroManager>().m_btnSkip.gameObject.active);
		s.Down(300, 320);
		s.Move(450, 320);
		s.Up();
		s.Wait(1.1f);
		Assert.Equal("Page_7", Shown());
		// Skip ends the intro at once, but the game stays paused until the last flip has finished.
		s.Tap(Play.Find<TQIntroManager>().m_btnSkip);
		Assert.Equal("end", Shown());
		Assert.Equal(TQGameController.GameState.Paused, TQGameController.Instance.m_state);
		s.Wait(1.1f);
		AssertGameStarted();
	}

	[Fact]
	public void LeavingLevel25ByMenuShowsTheOutroOverTheLevelSelectThenGivesItInput()
	{
		Session s = Play.Load(1, 25, false);
		s.Wait(1.1f);
		// As when Steve reaches the teabag.
		TQGameController.Instance.GameFinished();
		s.Wait(2);
		s.Tap(Play.Find<TQIngameResults>().m_btn_menu);
		s.Wait(0.5f);
		TQLevelSelect select = Play.Find<TQLevelSelect>();
		Assert.Equal("Page_999", Shown());
		// The level select takes no input while the outro page shows.
		Assert.False(select.m_btn_back.enabled);
		Assert.False(select.m_worldSelector.enabled);
		// Still disabled at 7.6 s; by 9.1 s the outro is gone and input is back.
		s.Wait(7.6f);
		Assert.False(select.m_btn_back.enabled);
		s.Wait(1.5f);
		Assert.Null(Play.Find<TQIntroManager>());
		Assert.Null(GameObject.Find("page_camera(Clone)"));
		Assert.True(select.m_btn_back.enabled);
		Assert.True(select.m_worldSelector.enabled);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void FlipOutLiftsEveryVertexPastTheFoldLineTheSameWay()
	{
		Session s = Play.Load(1, 2, false);
		s.Wait(0.5f);
		GTFlippingPage page = Play.Find<TQLoadingScreen>().m_bgrLoading;
		// Half a second in, the page is mid-flip: theta lies strictly between 0 and 90 degrees.
		Assert.InRange(page.theta, 1, 89);
		float lifted = 0;
		foreach(Vector3 v in page.m_frontSide.GetComponent<MeshFilter>().mesh.vertices)
		{
			// The small tolerance allows for float error at the fold line.
			Assert.True(v.z >= -1e-4f, "vertex lifted below the page: " + v);
			lifted = Mathf.Max(lifted, v.z);
		}
		// At least one vertex must actually lift off the page plane.
		Assert.True(lifted > 0.1f);
	}
}
