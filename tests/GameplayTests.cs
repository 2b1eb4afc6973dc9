/*
 * Plays levels through a touch session and checks the cube, Steve, the tile colours, the scoring
 * and the tutorial against the level data and against each other. Each test starts a level with
 * Play.Level, which returns the Session used to send touches and advance time. The helpers look up
 * scene objects again on every call, so they see the objects of whichever level was loaded last.
 * Drag sends a whole turn gesture, and AssertGridFollows, called after turns, compares each
 * piece's ArrayPosition with its world position and with the cube's private grid. Most tests end
 * by requiring Host.ErrorCount to be zero.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Colour of tiles Steve cannot reach while he is selected; reachable tiles turn yellow, and
	/// every tile is white again once he is deselected or starts walking.
	/// </summary>
	private static readonly Color c_dark = new Color(0.2f, 0.2f, 0.2f, 1f);

	/// <summary>
	/// Each access looks the object up again, so after a new Play.Level these return the newly
	/// loaded level's objects.
	/// </summary>
	private static TQGameController Game { get { return TQGameController.Instance; } }
	private static TQCube Cube { get { return Play.Find<TQCube>(); } }
	private static TQSteve Steve { get { return Play.Find<TQSteve>(); } }

	private static List<TQCubePiece> Pieces()
	{
		// The list order is whatever FindObjectsOfType returns, so tests use it only for checks
		// that hold for every piece or that search by position.
		List<TQCubePiece> pieces = new List<TQCubePiece>();
		foreach(Object o in Object.FindObjectsOfType(typeof(TQCubePiece)))
		{
			pieces.Add((TQCubePiece)o);
		}
		return pieces;
	}

	/// <summary>
	/// The tiles on the piece's faces (not the teabag on a tile).
	/// </summary>
	private static List<TQTile> Tiles(TQCubePiece p_piece)
	{
		// GetComponentsInChildren also returns deeper descendants, so the parent filter keeps only
		// the face tiles directly under the piece.
		return new List<TQTile>(p_piece.GetComponentsInChildren<TQTile>()).FindAll(t => t.transform.parent == p_piece.transform);
	}

	private static Color Colour(Component p_c)
	{
		// Reads sharedMaterial so that the check does not create a per-object material copy, which
		// reading renderer.material would do.
		return p_c.renderer.sharedMaterial.color;
	}

	private static bool Lit(TQCubePiece p_piece)
	{
		// Compares material references: a piece counts as lit whenever it does not wear the black
		// material from Resources.
		return p_piece.renderer.sharedMaterial != Resources.Load("Materials/mat_black");
	}

	/// <summary>
	/// A finger drags (dx, dy) pixels from the point of p_world, lifts, and the turn runs out.
	/// </summary>
	private static void Drag(Session s, Vector3 p_world, float dx, float dy)
	{
		// The move is split into two halves so that the cube gets a midpoint before the full
		// distance; 74 px passes the turn threshold, while the touch test shows that 30 px does
		// not.
		Vector3 p = Camera.main.WorldToScreenPoint(p_world);
		s.Down(p.x, p.y);
		s.Move(p.x + dx / 2, p.y + dy / 2);
		s.Move(p.x + dx, p.y + dy);
		s.Up();
		s.Wait(0.6f);
	}

	private static void AssertGridFollows()
	{
		// Reads the cube's private m_cubePieces field by reflection; if the field is renamed,
		// GetField returns null and GetValue throws a NullReferenceException.
		TQCubePiece[,,] grid = (TQCubePiece[,,])typeof(TQCube).GetField("m_cubePieces", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Cube);
		// h is half the index span: for a 2-cube h = 0.5, for a 3-cube h = 1.
		float h = (Cube.m_cubeSize - 1) / 2f;
		foreach(TQCubePiece p in Pieces())
		{
			Vector3 a = p.ArrayPosition;
			// Pieces are 10 world units apart and centred on the origin; in a 2-cube, a piece at
			// world (-5, 5, 5) gives -0.5 + 0.5 = 0 and 0.5 + 0.5 = 1, so its ArrayPosition must
			// be (0, 1, 1).
			Assert.True((a - (p.transform.position / 10 + new Vector3(h, h, h))).magnitude < 0.01f, a + " at " + p.transform.position);
			// The grid slot named by the array position must hold this very object, so a turn that
			// moves transforms without updating the grid fails here.
			Assert.Same(p, grid[(int)a.x, (int)a.y, (int)a.z]);
		}
	}

	private static void Near(Vector3 p_expected, Vector3 p_actual)
	{
		// The 0.05 tolerance absorbs float drift left by turns and walks.
		Assert.True((p_expected - p_actual).magnitude < 0.05f, p_expected + " != " + p_actual);
	}

	private static bool Shows(Session s, string p_text)
	{
		// The closing quote in the pattern forces an exact text match, while anything after it on
		// the screen line is ignored.
		return s.Screen().Exists(l => l.StartsWith("text \"" + p_text + "\""));
	}

	[Fact]
	public void ALevelLoadsItsMapWithSteveOnTheStartTileAndTheTeabagOnTheGrailTile()
	{
		Play.Level(1, 1);
		// The level file is read as ints: a first value (2 here, matching the 8 = 2³ pieces), a
		// tile count, then for each tile its type, side and the piece's x, y, z, and finally the
		// silver score.
		BinaryReader map = new BinaryReader(new MemoryStream(((TextAsset)Resources.Load("Levels/World1/level_map_1")).bytes));
		Assert.Equal(2, map.ReadInt32());
		Assert.Equal(8, Pieces().Count);
		int count = map.ReadInt32();
		// Indexed by the low four bits of the tile type; an empty entry accepts any name that
		// starts with "w1_".
		string[] kinds = { "", "low_level", "mid_land", "boat", "mountain", "balloon", "sleigh", "", "castle" };
		for(int i = 0; i < count; i++)
		{
			int type = map.ReadInt32(), side = map.ReadInt32();
			TQCubePiece piece = Play.Piece(map.ReadInt32(), map.ReadInt32(), map.ReadInt32());
			// Picks the tile whose up vector points at the stored side.
			TQTile tile = Tiles(piece).Find(t => TQCubePiece.FindSelectedSide(t.transform.up) == (CubeSide)side);
			Assert.Equal((TQTileType)type, tile.TileType);
			Assert.StartsWith("w1_" + kinds[type & 15], tile.name);
			// Every listed piece of this 2-cube carries exactly three face tiles.
			Assert.Equal(3, Tiles(piece).Count);
		}
		// Steve starts on piece (0, 0, 1), standing on its +Z face.
		Assert.Same(Play.Piece(0, 0, 1), Steve.ParentPiece);
		Near(Vector3.forward, Steve.transform.up);
		Assert.Same(Play.Piece(1, 1, 1).transform, Game.Grail.transform.parent.parent);
		Assert.Equal("w1_teabag(Clone)", Game.Grail.name);
		// The silver score is the last int, so it only lines up if exactly count tile records were
		// consumed before it.
		Assert.Equal(map.ReadInt32(), Game.SilverScore);
		Assert.Equal(8000, Game.GoldScore);

		Play.Level(1, 25);
		// Level 25 is a 3-cube (27 pieces) whose goal object is the grail instead of the teabag.
		Assert.Equal(27, Pieces().Count);
		Assert.Equal("w1_grail(Clone)", Game.Grail.name);
		// No tutorial outside world 1, levels 1-3.
		Assert.False(Play.Find<TQScriptController>().m_scroll.gameObject.active || Play.Find<TQScriptController>().m_arrow.gameObject.active);
		Assert.Null(Play.Find<TQTutorial1Script>());
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void ATouchLightsBothSlicesThroughThePieceAndADragPastTheThresholdTurnsOne()
	{
		Session s = Play.Level(1, 2);
		TQCubePiece topBack = Play.Piece(1, 1, 0);
		Vector3 p = Camera.main.WorldToScreenPoint(Play.Piece(1, 0, 1).transform.position);
		s.Down(p.x, p.y);
		// Touching piece (1, 0, 1) lights the slices x = 1 and y = 0: 4 + 4 pieces minus the 2
		// they share, 6 of the 8.
		Pieces().ForEach(q => Assert.Equal(q.ArrayPosition.x == 1 || q.ArrayPosition.y == 0, Lit(q)));
		// 30 px is below the threshold and leaves the cube unlocked; 74 px locks it into a turn
		// and turns the lights off.
		s.Move(p.x, p.y - 30);
		Assert.False(Cube.IsLocked);
		s.Move(p.x, p.y - 74);
		Assert.True(Cube.IsLocked);
		Assert.Contains("sound grind", s.Screen());
		Assert.DoesNotContain(Pieces(), Lit);
		s.Up();
		s.Wait(0.6f);
		Assert.False(Cube.IsLocked);
		Assert.DoesNotContain("sound grind", s.Screen());
		// The downward turn carries the piece that started at (1, 1, 0) to (1, 1, 1).
		Near(new Vector3(1, 1, 1), topBack.ArrayPosition);
		AssertGridFollows();

		// With sound off, the turn still locks the cube but plays no grind.
		TQStateTracker.Instance.SoundOn = false;
		s.Down(p.x, p.y);
		s.Move(p.x + 74, p.y);
		Assert.True(Cube.IsLocked);
		Assert.DoesNotContain("sound grind", s.Screen());
		s.Up();
		s.Wait(0.6f);
		AssertGridFollows();
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void TappingSteveLightsHisWalkableTilesAndATapOnOneWalksHimThere()
	{
		Session s = Play.Level(1, 1);
		s.Tap(Steve.transform.position);
		Assert.Equal(Color.yellow, Colour(Steve));
		// In level 1-1 only the +Z tiles of the front layer (z = 1) are walkable and turn yellow;
		// every other tile goes dark.
		Pieces().ForEach(q => Tiles(q).ForEach(t => Assert.Equal(q.ArrayPosition.z == 1 && t.transform.up == Vector3.forward ? Color.yellow : c_dark, Colour(t))));
		TQCubePiece target = Play.Piece(1, 0, 1);
		s.Tap(target.transform.position);
		s.Wait(0.2f);
		Assert.Contains("sound steps", s.Screen());
		// Once Steve starts walking, the highlight is cleared to white.
		Pieces().ForEach(q => Tiles(q).ForEach(t => Assert.Equal(Color.white, Colour(t))));
		s.Wait(2);
		Assert.Same(target.transform, Steve.transform.parent);
		// He stands 10 units out along +Z from the target's centre, on its front face, facing +X,
		// the way he walked from (0, 0, 1) to (1, 0, 1).
		Near(target.transform.position + new Vector3(0, 0, 10), Steve.transform.position);
		Near(Vector3.right, Steve.transform.forward);

		// A tap on anything else deselects him.
		s.Tap(Steve.transform.position);
		// Screen point (100, 100) lies off the cube.
		s.Down(100, 100);
		s.Up();
		Assert.Equal(Color.white, Colour(Steve));
		Pieces().ForEach(q => Tiles(q).ForEach(t => Assert.Equal(Color.white, Colour(t))));
		s.Tap(Steve.transform.position);
		s.Tap(Play.Piece(1, 1, 1).transform.position);
		s.Wait(2);
		// Only the two walks count as moves; the tap that deselects him does not.
		Assert.Equal(2, TQStateTracker.Instance.LastStats.moves);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void WinningSavesABetterRunSetsTheSolvedBitAndShowsTheResults()
	{
		Session s = Play.Level(1, 2);
		// Starting from 1, solving level 2 must leave 3: the earlier bit plus level 2's bit of
		// value 2.
		PlayerPrefs.SetInt("World1Solved", 1);
		// One turn and one walk reach the teabag, so the stats must be 1 rotation and 1 move.
		Drag(s, Play.Piece(1, 0, 1).transform.position, 0, -74);
		s.Tap(Steve.transform.position);
		s.Tap(Play.Piece(0, 1, 1).transform.position);
		s.Wait(5);
		LevelStats stats = TQStateTracker.Instance.LastStats;
		Assert.Equal(TQGameController.GameState.Finished, Game.m_state);
		Assert.Equal(new[] { 1, 1, (int)LevelRating.Gold }, new[] { stats.rotations, stats.moves, (int)stats.levelRating });
		Assert.Equal(stats, LevelStats.LoadFromPlayerPrefs(1, 2));
		Assert.Equal(3, PlayerPrefs.GetInt("World1Solved"));
		Assert.True(Shows(s, "Level 2 Cleared"));

		// A stored result that is better stays.
		s = Play.Level(1, 1);
		// A time of 1 s beats any real run here, because the 2 s wait alone already exceeds it.
		LevelStats best = new LevelStats { time = 1, moves = 1, levelRating = LevelRating.Gold };
		best.SaveToPlayerPrefs(1, 1);
		s.Wait(2);
		s.Tap(Steve.transform.position);
		s.Tap(Play.Piece(1, 1, 1).transform.position);
		s.Wait(3);
		Assert.True(TQStateTracker.Instance.LastStats.time > 1);
		Assert.Equal(best, LevelStats.LoadFromPlayerPrefs(1, 1));
		Assert.Equal(1, PlayerPrefs.GetInt("World1Solved"));
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void ADragThatStartsOffTheCubeTurnsTheCameraAroundIt()
	{
		Session s = Play.Level(1, 4);
		Transform cam = Camera.main.transform;
		Vector3 before = cam.position;
		s.Down(100, 100);
		s.Move(200, 100);
		s.Move(200, 150);
		s.Up();
		// The camera must move more than 10 units, keep its distance from the origin to 2
		// decimals, and still look at the origin.
		Assert.True((cam.position - before).magnitude > 10);
		Assert.Equal(before.magnitude, cam.position.magnitude, 2);
		Near(-cam.position.normalized, cam.forward);
		Assert.DoesNotContain(Pieces(), Lit);
		Assert.False(Cube.IsLocked);
	}

	[Fact]
	public void WhilePausedNoTouchReachesTheCubeTheClockStopsAndSteveStandsStill()
	{
		Session s = Play.Level(1, 1);
		s.Tap(Steve.transform.position);
		s.Tap(Play.Piece(1, 1, 1).transform.position);
		s.Wait(0.5f);
		s.Tap(Game.m_btn_pause);
		Vector3 at = Steve.transform.position;
		s.Wait(3);
		// Pausing mid-walk freezes Steve where he is.
		Assert.Equal(at, Steve.transform.position);
		s.Tap(Play.Piece(0, 1, 1).transform.position);
		Assert.DoesNotContain(Pieces(), Lit);
		s.Tap(Play.Find<TQIngamePause>().m_btn_back);
		s.Wait(3);
		Assert.Equal(TQGameController.GameState.Finished, Game.m_state);
		// A time below 3 shows that the 3 s spent paused were not counted.
		Assert.True(TQStateTracker.Instance.LastStats.time < 3);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void TutorialScrollAndArrowFollowTheGameInTheFirstThreeLevels()
	{
		Session s = Play.Level(1, 1);
		TQTutorialScroll scroll = Play.Find<TQTutorialScroll>();
		Transform arrow = Play.Find<TQTutorialArrow>().transform;
		Assert.Equal("Touch and drag outside cube to rotate camera", scroll.m_text.text);
		s.Wait(1);
		s.Down(100, 100);
		s.Move(150, 100);
		s.Up();
		s.Wait(1.2f);
		Transform steve = Steve.transform, teabag = TQScriptController.Instance.Teabag.transform;
		// The arrow hovers 6 units above Steve along his up vector.
		Near(steve.position + steve.up * 6, arrow.position);
		Assert.Equal("Tap on Steve", scroll.m_text.text);
		s.Tap(steve.position);
		s.Wait(2);
		Near(teabag.position + teabag.up * 6, arrow.position);
		Assert.True(Shows(s, "Tap on the Teabag Tile"));
		s.Down(100, 100);
		s.Up();
		s.Wait(2);
		Assert.True(Shows(s, "Tap on Steve"));
		// Deselected while the scroll still closes for the teabag hint: it reopens on Steve's.
		s.Tap(steve.position);
		s.Wait(0.1f);
		s.Down(100, 100);
		s.Up();
		s.Wait(2);
		Assert.True(Shows(s, "Tap on Steve"));
		// A tap on his own tile deselects him too.
		s.Tap(steve.position);
		s.Wait(2);
		s.Tap(steve.parent.position);
		s.Wait(2);
		Assert.True(Shows(s, "Tap on Steve"));

		s = Play.Level(1, 2);
		scroll = Play.Find<TQTutorialScroll>();
		arrow = Play.Find<TQTutorialArrow>().transform;
		// In level 2 the arrow starts at a fixed point for the drag hint.
		Near(new Vector3(5, 15, 21), arrow.position);
		Assert.Equal("Drag to rotate selection", scroll.m_text.text);
		Drag(s, Play.Piece(1, 0, 1).transform.position, 0, -74);
		s.Wait(2);
		Near(Steve.transform.position + Steve.transform.up * 6, arrow.position);
		Assert.True(Shows(s, "Tap on Steve"));
		Drag(s, Play.Piece(1, 0, 1).transform.position, 0, 74);
		s.Wait(2);
		// After the second turn undoes the first, the arrow sits at the origin for the reset hint.
		Near(Vector3.zero, arrow.position);
		Assert.True(Shows(s, "Reset the cube if you get stuck..."));

		Play.Level(1, 3);
		Near(new Vector3(-5, 15, 21), Play.Find<TQTutorialArrow>().transform.position);
		Assert.Equal("Drag to rotate selection", Play.Find<TQTutorialScroll>().m_text.text);
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void TurnsAboutEachAxisKeepEveryArrayPositionOnItsPlaceAndInTheGrid()
	{
		Session s = Play.Level(1, 6);
		// Drag offsets in pixels: down, right, up, left, each past the 74 px threshold.
		float[][] turns = { new float[] { 0, -74 }, new float[] { 74, 0 }, new float[] { 0, 74 }, new float[] { -74, 0 } };
		foreach(float[] d in turns)
		{
			// A front face (X or Y turn), then a top face (X or Z turn).
			Drag(s, Play.Piece(2, 0, 2).transform.position, d[0], d[1]);
			AssertGridFollows();
			// Piece centres are 10 units apart, so +5 on y moves the touch point onto the piece's
			// top face.
			Drag(s, Play.Piece(0, 2, 2).transform.position + new Vector3(0, 5, 0), d[0], d[1]);
			AssertGridFollows();
		}
		Assert.Equal(0, Host.ErrorCount);
	}

	[Fact]
	public void WalkableTilesSpreadOnlyOverNeighboursSharingATileType()
	{
		Session s = Play.Level(1, 2);
		s.Tap(Steve.transform.position);
		// The +Z face tile of each front-layer piece.
		List<TQTile> front = Pieces().FindAll(q => q.ArrayPosition.z == 1).ConvertAll(q => Tiles(q).Find(t => t.transform.up == Vector3.forward));
		front.ForEach(t => Assert.Equal(t.ParentPiece == Steve.ParentPiece ? Color.yellow : c_dark, Colour(t)));
		// The teabag (water) is no neighbour of his land: the tap deselects him.
		s.Tap(Play.Piece(0, 1, 1).transform.position);
		s.Wait(1);
		// A tap that cannot be reached leaves Steve on his start piece.
		Assert.Same(Play.Piece(0, 0, 1), Steve.ParentPiece);
		front.ForEach(t => Assert.Equal(Color.white, Colour(t)));
		// After the turn boats join his land to the water.
		Drag(s, Play.Piece(1, 0, 1).transform.position, 0, -74);
		s.Tap(Steve.transform.position);
		Pieces().FindAll(q => q.ArrayPosition.z == 1).ForEach(q => Assert.Equal(Color.yellow, Colour(Tiles(q).Find(t => t.transform.up == Vector3.forward))));
	}

	[Fact]
	public void AStarPathRunsFromTheEndBackToTheStartOverNeighboursOrIsEmpty()
	{
		Play.Level(1, 1);
		// grid[i, j] holds the front-layer piece at x = i, y = j.
		TQCubePiece[,] grid = { { Play.Piece(0, 0, 1), Play.Piece(0, 1, 1) }, { Play.Piece(1, 0, 1), Play.Piece(1, 1, 1) } };
		List<Vector3> path = GTAstar.FindPath(grid, CubeSide.Z, 2, grid[0, 0], grid[1, 1]);
		// Three points for a corner-to-corner route on a 2 × 2 face: the end comes first and the
		// start last, and each step spans one piece, or 10 units.
		Assert.Equal(3, path.Count);
		Assert.Equal(grid[1, 1].transform.position, path[0]);
		Assert.Equal(grid[0, 0].transform.position, path[2]);
		Assert.Equal(10, Vector3.Distance(path[0], path[1]), 3);
		Assert.Equal(10, Vector3.Distance(path[1], path[2]), 3);
		// Removing both middle pieces leaves no route, and the result is an empty list rather than
		// null.
		grid[0, 1] = grid[1, 0] = null;
		Assert.Empty(GTAstar.FindPath(grid, CubeSide.Z, 2, grid[0, 0], grid[1, 1]));
	}

	[Fact]
	public void TheGoalIsReachableOnlyOnAConnectedFaceWithSteve()
	{
		Session s = Play.Level(1, 2);
		// At the start the teabag's water does not connect to Steve's land; after one turn it
		// does.
		Assert.False(Cube.IsGoalReachable());
		Drag(s, Play.Piece(1, 0, 1).transform.position, 0, -74);
		Assert.True(Cube.IsGoalReachable());
		// The teabag's row turns it onto a side face of a piece Steve could walk to.
		Drag(s, Play.Piece(0, 1, 1).transform.position, -74, 0);
		Assert.False(Cube.IsGoalReachable());
		Assert.Equal(0, Host.ErrorCount);
	}
}
