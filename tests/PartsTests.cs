/*
 * These tests build single menu parts by hand on a fresh engine and step frames at 30 per second
 * through Host.Frame or Play.Frames. The parts are scrolls, fading content, scrolling textures,
 * tweens, the in-game pause menu, splines, vector and number helpers, and the world dot.
 * PartsReceiver sits on the parent object and counts the ScrollFinished and FadingFinished
 * messages, so a test sees when each open, close or fade completes. IngameMenu sets up the game
 * controller, tutorial script controller and menu audio that the pause menu needs. Menu builds the
 * menu's three buttons in one column.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Its method names match the messages that child parts send when they finish, so each count tells
/// how many transitions have completed.
/// </summary>
public class PartsReceiver : MonoBehaviour
{
	public int m_scrolls, m_fades;
	void ScrollFinished() { m_scrolls++; }
	void FadingFinished() { m_fades++; }
}

public class PartsTests
{
	/// <summary>
	/// The registered "menu" level loader sets this flag, so a test can see whether the menu was
	/// loaded.
	/// </summary>
	static bool s_menuLoaded;

	static GameObject Child(Transform p_parent)
	{
		GameObject go = new GameObject();
		go.transform.parent = p_parent;
		return go;
	}

	static GUITexture Tex(Transform p_parent, Rect p_inset)
	{
		GUITexture t = Child(p_parent).AddComponent<GUITexture>();
		t.pixelInset = p_inset;
		return t;
	}

	static void Near(Vector3 p_expected, Vector3 p_actual)
	{
		Assert.Equal(p_expected.x, p_actual.x, 3);
		Assert.Equal(p_expected.y, p_actual.y, 3);
		Assert.Equal(p_expected.z, p_actual.z, 3);
	}

	[Fact]
	public void ScrollMovesCapsApartByHalfTheWidthEachWithTheMiddleBetweenAndCloses()
	{
		// The same checks run once along x and once along y.
		foreach(bool horizontal in new[] { true, false })
		{
			Play.Fresh();
			PartsReceiver r = new GameObject().AddComponent<PartsReceiver>();
			GTScrollBase s = Child(r.transform).AddComponent<GTScrollBase>();
			// An open width of 200 moves the top 100 up from 0 and the bottom 100 down from -20.
			s.m_openWidth = 200;
			s.m_openingTime = 0.5f;
			s.m_scrollHorizontal = horizontal;
			GUITexture top = s.m_scrollTop = Tex(s.transform, new Rect(0, 0, 20, 20));
			GUITexture mid = s.m_scrollMiddle = Tex(s.transform, new Rect(-10, -10, 20, 20));
			GUITexture bottom = s.m_scrollBottom = Tex(s.transform, new Rect(-20, -20, 20, 20));
			System.Func<GUITexture, float> pos = t => horizontal ? t.pixelInset.x : t.pixelInset.y;
			Host.Frame(1f / 30);
			s.OpenScroll();
			// After 0.2 of the 0.5 s opening time the top is partway and no finish message has
			// arrived.
			Play.Frames(0.2f);
			Assert.InRange(pos(top), 1f, 99f);
			Assert.Equal(0, r.m_scrolls);
			Play.Frames(0.4f);
			Assert.Equal(100f, pos(top));
			Assert.Equal(-120f, pos(bottom));
			// The middle stretches to inset -110 with size 220. That spans from the bottom's
			// centre (-120 + 10) to the top's centre (100 + 10).
			Assert.Equal(-110f, pos(mid));
			Assert.Equal(220f, horizontal ? mid.pixelInset.width : mid.pixelInset.height);
			Assert.Equal(1, r.m_scrolls);
			// Closing returns every inset to where it started and sends a second message.
			s.CloseScroll();
			Play.Frames(0.6f);
			Assert.Equal(0f, pos(top));
			Assert.Equal(-20f, pos(bottom));
			Assert.Equal(2, r.m_scrolls);
		}
	}

	[Fact]
	public void FadingContentStartsInvisibleAndFadesEachChildToItsOwnAlphaAndBack()
	{
		Play.Fresh();
		PartsReceiver r = new GameObject().AddComponent<PartsReceiver>();
		GTFadingGUIContent f = Child(r.transform).AddComponent<GTFadingGUIContent>();
		f.m_fadeTime = 0.6f;
		GUIText text = Child(f.transform).AddComponent<GUIText>();
		text.material = new Material();
		text.material.color = new Color(1, 1, 1, 0.8f);
		GUITexture tex = Tex(f.transform, new Rect());
		tex.color = new Color(1, 1, 1, 0.5f);
		Host.Frame(1f / 30);
		// After the first frame every child is invisible, whatever alpha it started with.
		Assert.Equal(0f, text.material.color.a);
		Assert.Equal(0f, tex.color.a);
		f.FadeIn();
		Play.Frames(0.3f);
		// Halfway through the 0.6 s fade each child has half its own alpha: 0.8 × 0.5 = 0.4 for
		// the text and 0.5 × 0.5 = 0.25 for the texture.
		Assert.Equal(0.4f, text.material.color.a, 3);
		Assert.Equal(0.25f, tex.color.a, 3);
		Assert.Equal(0, r.m_fades);
		Play.Frames(0.4f);
		Assert.Equal(0.8f, text.material.color.a, 5);
		Assert.Equal(0.5f, tex.color.a, 5);
		Assert.Equal(1, r.m_fades);
		f.FadeOut();
		Play.Frames(0.7f);
		Assert.Equal(0f, text.material.color.a);
		Assert.Equal(0f, tex.color.a);
		Assert.Equal(2, r.m_fades);
	}

	[Fact]
	public void ScrollingImagesSitOneWidthApartAndWrapTwoWidthsOnPastTheLeftEdge()
	{
		Play.Fresh();
		GTScrollingGUITexture s = new GameObject().AddComponent<GTScrollingGUITexture>();
		s.m_tex1 = Tex(null, new Rect());
		s.m_tex2 = Tex(null, new Rect());
		s.m_tex1.transform.position = new Vector3(0.2f, 0.7f, 0);
		s.m_speed = -0.6f;
		Play.Frames(1);
		Near(new Vector3(-0.1f, 0.7f, 0), s.m_tex1.transform.position);
		// tex2 sits one width (1) right of tex1 at the same height.
		Near(new Vector3(0.9f, 0.7f, 0), s.m_tex2.transform.position);
		// In the next second both move 0.6 left. tex1 reaches -0.7, past the left edge, and jumps
		// two widths on to 1.3, while tex2 goes from 0.9 to 0.3.
		Play.Frames(1);
		Near(new Vector3(1.3f, 0.7f, 0), s.m_tex1.transform.position);
		Near(new Vector3(0.3f, 0.7f, 0), s.m_tex2.transform.position);
	}

	[Fact]
	public void TweenMovesFromStartToEndOverItsTimeAndBack()
	{
		Play.Fresh();
		GTSimpleObjectTween t = new GameObject().AddComponent<GTSimpleObjectTween>();
		t.m_start = new Vector3(0, 0, 1);
		t.m_end = new Vector3(2, 4, 1);
		t.m_time = 0.6f;
		t.TweenIn();
		// TweenIn puts the object at m_start at once.
		Near(t.m_start, t.transform.position);
		Play.Frames(0.3f);
		// Halfway through the 0.6 s tween the object is at the midpoint (1, 2, 1).
		Near(new Vector3(1, 2, 1), t.transform.position);
		Play.Frames(0.4f);
		Near(t.m_end, t.transform.position);
		t.TweenOut();
		Play.Frames(0.7f);
		Near(t.m_start, t.transform.position);
	}

	static GTButton Button(Transform p_parent, float p_y)
	{
		// The button sits at x 0.5 and height p_y with scale 0.2 by 0.1, and its background
		// texture is on the same object, so Click can aim at that texture's screen centre.
		GameObject go = Child(p_parent);
		go.transform.localPosition = new Vector3(0.5f, p_y, 0);
		go.transform.localScale = new Vector3(0.2f, 0.1f, 1);
		GTButton b = go.AddComponent<GTButton>();
		b.m_background = go.AddComponent<GUITexture>();
		return b;
	}

	static void Click(GTButton p_button)
	{
		// One frame passes between touch and release, so the press is seen before the finger
		// lifts.
		Host.Touch(TouchPhase.Began, p_button.m_background.GetScreenRect().center);
		Host.Frame(1f / 30);
		Host.Release();
	}

	static TQMenuScreenIngameMenu IngameMenu(out TQGameController p_game)
	{
		Play.Fresh();
		s_menuLoaded = false;
		Host.RegisterLevel("menu", delegate { s_menuLoaded = true; });
		TQStateTracker.Instance.m_levelNr = 5;	// no tutorial
		Child(null).AddComponent<AudioSource>().gameObject.AddComponent<TQMenuAudio>();
		TQScriptController sc = new GameObject().AddComponent<TQScriptController>();
		sc.m_arrow = Child(null).AddComponent<TQTutorialArrow>();
		sc.m_scroll = Child(null).AddComponent<TQTutorialScroll>();
		// The tutorial arrow and scroll start inactive.
		sc.m_arrow.gameObject.active = sc.m_scroll.gameObject.active = false;
		p_game = new GameObject().AddComponent<TQGameController>();
		p_game.m_btn_pause = Button(null, 0.9f);
		p_game.m_blackScreen = Tex(null, new Rect()).gameObject.AddComponent<GTFadeToBlack>();
		return Menu();
	}

	static TQMenuScreenIngameMenu Menu()
	{
		TQMenuScreenIngameMenu m = new GameObject().AddComponent<TQMenuScreenIngameMenu>();
		m.m_inTransition = GTMenuScreenBase.InTransition.SlideIn;
		m.m_transitionTime = 0.5f;
		m.m_resume = Button(m.transform, 0.6f);
		m.m_reset = Button(m.transform, 0.45f);
		m.m_backToMenu = Button(m.transform, 0.3f);
		return m;
	}

	[Fact]
	public void IngameMenuSlidesInAndResumeSlidesItOutAndThenUnpauses()
	{
		TQGameController game;
		TQMenuScreenIngameMenu m = IngameMenu(out game);
		Play.Frames(1);
		Near(Vector3.zero, m.transform.position);
		Click(m.m_resume);
		// Resume slides the menu out, but the game stays paused until the slide ends.
		Assert.Equal(TQGameController.GameState.Paused, game.m_state);
		Play.Frames(0.25f);
		// This click comes during the slide-out and is ignored, so the menu level is never loaded.
		Click(m.m_backToMenu);
		Play.Frames(1);
		// Once slid out, the menu rests at x -1, the game runs and the black screen is clear.
		Near(new Vector3(-1, 0, 0), m.transform.position);
		Assert.Equal(TQGameController.GameState.Running, game.m_state);
		Assert.Equal(0f, game.m_blackScreen.GetComponent<GUITexture>().color.a);
		Assert.False(s_menuLoaded);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void IngameMenuWithNoTransitionTimeSlidesInAndOutInAFrame()
	{
		TQGameController game;
		TQMenuScreenIngameMenu m = IngameMenu(out game);
		// With zero transition time both slides finish within the three frames of 0.1 s.
		m.m_transitionTime = 0;
		Play.Frames(0.1f);
		Click(m.m_resume);
		Play.Frames(0.1f);
		Near(new Vector3(-1, 0, 0), m.transform.position);
		Assert.Equal(TQGameController.GameState.Running, game.m_state);
	}

	[Fact]
	public void IngameMenuIgnoresClicksWhileSlidingInAndBackToMenuQuitsAfter()
	{
		TQGameController game;
		TQMenuScreenIngameMenu m = IngameMenu(out game);
		Play.Frames(0.25f);
		// These clicks land in the first 0.25 of the 0.5 s slide-in and are all ignored.
		Click(m.m_resume);
		Click(m.m_reset);
		Click(m.m_backToMenu);
		Play.Frames(1);
		Near(Vector3.zero, m.transform.position);
		Assert.Equal(TQGameController.GameState.Paused, game.m_state);
		Assert.False(s_menuLoaded);
		Assert.Equal(0, Host.ErrorCount);
		// Once the menu has settled, back-to-menu loads the menu level at once, aiming it at the
		// level select.
		Click(m.m_backToMenu);
		Assert.True(s_menuLoaded);
		Assert.Equal(TQStateTracker.c_levelSelectScreen, TQStateTracker.Instance.CurrentMenuScreen);
	}

	[Fact]
	public void IngameMenuResetRebuildsTheRunningLevelAndResumes()
	{
		// Play.Level runs world 1 level 4 until its game controller runs, so the pieces are real
		// ones.
		Play.Level(1, 4);
		TQGameController game = Play.Find<TQGameController>();
		TQCubePiece piece = Play.Find<TQCubePiece>();
		game.Pause(true);
		TQMenuScreenIngameMenu m = Menu();
		Play.Frames(1);
		Click(m.m_reset);
		Play.Frames(1);
		// Unity's == null is true for a destroyed object, which shows that the reset removed the
		// old piece and built 8 new ones.
		Assert.True(piece == null);
		Assert.Equal(8, Object.FindObjectsOfType(typeof(TQCubePiece)).Length);
		Assert.Equal(TQGameController.GameState.Running, game.m_state);
		Assert.Equal(0, Host.ErrorCount);
	}

	// Lengths 2, 2√2 and 9 (control polygons), (0,0,0) to (7,0,0).
	static GTSpline Path()
	{
		GTSpline s = new GTSpline();
		s.AddSegment(Vector3.zero, new Vector3(2, 0, 0));
		s.AddSegment(new Vector3(2, 0, 0), new Vector3(3, 1, 0), new Vector3(4, 0, 0));
		s.AddSegment(new Vector3(4, 0, 0), new Vector3(7, 0, 0), new Vector3(4, 3, 0), new Vector3(7, 3, 0));
		return s;
	}

	[Fact]
	public void SplineInterpolatesByLengthAcrossLinearQuadraticAndCubicSegments()
	{
		Play.Fresh();
		GTSpline s = Path();
		// The total length is 2 + 2√2 + 9.
		float total = 11 + 2 * Mathf.Sqrt(2);
		// A distance of 1 falls on the first, straight segment.
		Near(new Vector3(1, 0, 0), s.Interpolate(1 / total));
		// A distance of 2 + √2 is half the quadratic's 2√2 past its start. The midpoint of (2,0),
		// (3,1), (4,0) is 0.25·2 + 0.5·3 + 0.25·4 = 3 across and 0.5 up.
		Near(new Vector3(3, 0.5f, 0), s.Interpolate((2 + Mathf.Sqrt(2)) / total));
		// 4.5 before the end is half the cubic's 9. With (4,3) and (7,3) as inner points, its
		// midpoint is ((4+12+21+7)/8, (0+9+9+0)/8) = (5.5, 2.25).
		Near(new Vector3(5.5f, 2.25f, 0), s.Interpolate((total - 4.5f) / total));
		// Values below 0 or above 1 land on the path's ends.
		Near(Vector3.zero, s.Interpolate(-1));
		Near(new Vector3(7, 0, 0), s.Interpolate(2));
	}

	[Fact]
	public void MovingASplinePutsItsAnchorOnTheTargetWholeAndLeavesACopyInPlace()
	{
		Play.Fresh();
		GTSpline s = Path(), copy = s.Copy(), orig = Path();
		Vector3 target = new Vector3(10, 10, 0);
		s.MoveSplineToTarget(target, 0.5f);
		// Every point of the moved spline is shifted by the same vector, the one that takes the
		// point at 0.5 onto the target. The copy keeps the old points.
		Vector3 shift = target - orig.Interpolate(0.5f);
		foreach(float t in new[] { 0f, 0.25f, 0.5f, 0.9f })
		{
			Near(orig.Interpolate(t) + shift, s.Interpolate(t));
			Near(orig.Interpolate(t), copy.Interpolate(t));
		}
	}

	[Fact]
	public void RotateTurnsCounterclockwiseAboutTheOriginOrAGivenPoint()
	{
		Play.Fresh();
		Near(new Vector2(0, 1), GTVectormath.Rotate(new Vector2(1, 0), Mathf.PI / 2));
		// A quarter turn about (1,1) takes the offset (1,1) to (-1,1), giving (0,2).
		Near(new Vector2(0, 2), GTVectormath.RotateAroundPoint(new Vector2(2, 2), new Vector2(1, 1), Mathf.PI / 2));
	}

	[Fact]
	public void GcdIsTheGreatestCommonDivisorAndOfZeroTheOtherNumber()
	{
		Play.Fresh();
		Assert.Equal(6, GTMathHelper.GCD(12, 18));
		Assert.Equal(7, GTMathHelper.GCD(7, 0));
	}

	[Fact]
	public void WorldDotShowsItsFillerOnlyWhileOn()
	{
		Play.Fresh();
		GameObject filler = new GameObject();
		TQWorldDot dot = new GameObject().AddComponent<TQWorldDot>();
		dot.m_filler = filler;
		Host.Frame(1f / 30);
		// After the first frame the filler is inactive, and each IsOn change shows or hides it at
		// once.
		Assert.False(filler.active);
		dot.IsOn = true;
		Assert.True(filler.active);
		dot.IsOn = false;
		Assert.False(filler.active);
	}
}
