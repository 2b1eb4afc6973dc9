/*
 * Runs one level from the first touch of each frame, and only while the state is Running, which
 * starts at Paused until Pause(false) is called. A touch that begins picks one action: the pause
 * button, walking a selected Steve to a tapped piece, selecting Steve, starting a piece drag, or
 * starting a camera orbit. Later Moved or Stationary frames carry on that drag, and any other
 * phase ends it. The time, rotation and move counters feed the pause screen and, in GameFinished,
 * a LevelStats that is saved to PlayerPrefs with a solved bit. Each player action is named to the
 * tutorial through TQScriptController.
 */
using UnityEngine;

/// <summary>
/// Runs a level: touch input on Steve, the cube and the camera, the time, rotation and move counts,
/// pausing, finishing, resetting and quitting; tells the tutorial what the player did.
/// </summary>
public class TQGameController : MonoBehaviour
{
	/// <summary>
	/// Only Running lets Update count time and read touches; Finished is set once in GameFinished.
	/// </summary>
	public enum GameState { Running, Paused, Finished }
	
	private static TQGameController s_instance;
	
	/// <summary>
	/// Starts Paused, so no time passes and no touch is read until something calls Pause(false).
	/// </summary>
	public GameState m_state = GameState.Paused;
	public TQCube m_cube;
	public TQSteve m_steve;
	public GTButton m_btn_pause;
	public GTFadeToBlack m_blackScreen;
	public TQIngamePause m_pauseScreenPrefab;
	public TQIngameResults m_resultsScreenPrefab;
	// Degrees of camera orbit per pixel of drag.
	public float m_cameraSpeed;
	
	private float m_time;
	private int m_rotations;
	private int m_moves;
	private bool m_hasStarted;
	private bool m_isSteveSelected;
	private bool m_isPieceDrag;
	private bool m_isCameraDrag;
	private Vector2 m_dragStart;
	private Vector2 m_lastTouch;
	
	/// <summary>
	/// Searches the scene once and caches the result. With no instance, or more than one, it logs
	/// an error and returns null, and the next call searches again.
	/// </summary>
	public static TQGameController Instance
	{
		get{
			if (s_instance == null)
			{
				object[] result = FindObjectsOfType(typeof(TQGameController));
				
				if (result.Length <= 0)
				{
					Debug.LogError("There is no Gameobject for TQGameController active!");
				}
				else if (result.Length > 1)
				{
					Debug.LogError("There is more than one instance of TQGameController active!");
				}
				else
				{
					s_instance = (TQGameController) result[0];
				}
			}
			return s_instance;
		}
	}
	
	/// <summary>
	/// Score thresholds are set from outside; GameFinished compares against them with strict
	/// greater-than.
	/// </summary>
	public int SilverScore { get; set; }
	public int GoldScore { get; set; }
	public GameObject Grail { get; private set; }
	
	void Start()
	{
		// Wired in Start, so the button calls back here only after the scene has started.
		m_btn_pause.m_btnAction = OnPauseButton;
	}
	
	void Update()
	{
		if (m_state != GameState.Running)
			return;
		
		// Time grows only while Running, so paused time and time on the results screen are not
		// counted.
		m_time += Time.deltaTime;
		if (Input.touchCount <= 0)
			return;
		
		// Only the first touch is read; any other fingers are ignored.
		Touch touch = Input.GetTouch(0);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				TouchBegan(touch.position);
				break;
			case TouchPhase.Moved:
			// Stationary frames are handled like moves. A piece drag re-sends the same total
			// offset, and a camera drag sees a zero delta, so nothing happens.
			case TouchPhase.Stationary:
				TouchMoved(touch.position);
				break;
			// Ended or any other phase ends a piece or camera drag and clears the selected planes
			// of a piece drag. Steve's selection is kept, because it ends only on the next tap.
			default:
				if (m_isPieceDrag)
					m_cube.DeselectPlanes();
				m_isPieceDrag = false;
				m_isCameraDrag = false;
				break;
		}
	}
	
	private void TouchBegan(Vector2 p_position)
	{
		// The pause button handles its own touches.
		if (m_btn_pause.HitTest(p_position))
			return;
		
		RaycastHit hit;
		bool isHit = Physics.Raycast(Camera.main.ScreenPointToRay(p_position), out hit);
		TQCubePiece piece = isHit ? hit.collider.GetComponent<TQCubePiece>() : null;
		
		if (m_isSteveSelected)
		{
			// A walk needs a piece other than the one Steve stands on, and one the cube reports as
			// walkable. Any other tap, including one on Steve himself, cancels the selection.
			bool walks = piece != null && piece != m_steve.ParentPiece && m_cube.IsPieceWalkable(piece);
			if (walks)
				m_steve.Walk(m_cube.GetPath(m_steve.ParentPiece, piece));
			// Deselects after Walk has been handed its path, so either outcome ends with the tiles
			// and Steve unhighlighted.
			DeselectSteve();
			if (!walks)
				SendToTutorial("MsgDeselectSteve");
		}
		else if (isHit && hit.transform == m_steve.transform)
		{
			// Select lights the walkable tiles through the cube.
			if (m_steve.Select())
			{
				m_isSteveSelected = true;
				m_steve.Highlight(true);
				SendToTutorial("MsgSelectSteve");
			}
		}
		else if (piece != null)
		{
			// The drag offset is measured from this start point on every later frame, not frame to
			// frame.
			piece.OnSelection(hit.point);
			m_dragStart = p_position;
			m_isPieceDrag = true;
		}
		else
		{
			// A touch on empty space orbits the camera. The delta is taken from the previous
			// frame's position.
			m_lastTouch = p_position;
			m_isCameraDrag = true;
		}
	}
	
	private void TouchMoved(Vector2 p_position)
	{
		if (m_isPieceDrag)
		{
			// HandleDrag also answers true for a cube still locked by an earlier turn.
			if (!m_cube.IsLocked && m_cube.HandleDrag(p_position - m_dragStart))
			{
				// One drag gives at most one turn; later moves of the same touch are ignored until
				// a new touch begins.
				m_isPieceDrag = false;
				SendToTutorial("MsgRotateSelection");
			}
		}
		else if (m_isCameraDrag)
		{
			Vector2 delta = p_position - m_lastTouch;
			m_lastTouch = p_position;
			// Skipping a zero delta keeps Stationary frames from rotating the camera or messaging
			// the tutorial.
			if (delta.x != 0 || delta.y != 0)
			{
				Transform cameraTransform = Camera.main.transform;
				Vector3 center = m_cube.transform.position;
				// For example, a drag of 10 pixels right at speed 0.3 turns the camera 3 degrees
				// about the world up axis through the cube's centre. The vertical part turns about
				// the camera's own right axis, with the sign flipped.
				cameraTransform.RotateAround(center, Vector3.up, delta.x * m_cameraSpeed);
				cameraTransform.RotateAround(center, cameraTransform.right, -delta.y * m_cameraSpeed);
				SendToTutorial("MsgCameraMoved");
			}
		}
	}
	
	private void DeselectSteve()
	{
		m_cube.DeselectTiles();
		m_steve.Highlight(false);
		m_isSteveSelected = false;
	}
	
	private void SendToTutorial(string p_message)
	{
		TQScriptController.Instance.SendMessage(p_message, SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnPauseButton()
	{
		if (m_state != GameState.Running)
			return;
		
		Pause(true);
		FadeToBlack(true);
		TQIngamePause pause = Instantiate(m_pauseScreenPrefab) as TQIngamePause;
		// Time is passed as whole seconds, truncated: 59.9 s shows as 59.
		pause.SetStats((int)m_time, m_moves, m_rotations);
	}
	
	public void Pause(bool p_doPause)
	{
		m_state = p_doPause ? GameState.Paused : GameState.Running;
		// MsgGameStarted is sent only on the first unpause. Reset sends it again without touching
		// m_hasStarted.
		if (!p_doPause && !m_hasStarted)
		{
			m_hasStarted = true;
			SendToTutorial("MsgGameStarted");
		}
	}
	
	public void SetGrail(GameObject p_grail)
	{
		Grail = p_grail;
	}
	
	public void OnRotationFinished()
	{
		m_rotations++;
		SendToTutorial(m_cube.IsGoalReachable() ? "MsgPathClosed" : "MsgPathBroken");
	}
	
	public void SteveFinishedWalking()
	{
		m_moves++;
	}
	
	public void GameFinished()
	{
		m_state = GameState.Finished;
		
		LevelStats stats = new LevelStats();
		stats.time = (int)m_time;
		stats.rotations = m_rotations;
		stats.moves = m_moves;
		// Same rule as the results screen: both limits are exclusive.
		int score = stats.CalculateScore();
		// With GoldScore 500, a score of exactly 500 is Silver if it beats SilverScore, since
		// equality does not reach the higher rating.
		stats.levelRating = score > GoldScore ? LevelRating.Gold
			: score > SilverScore ? LevelRating.Silver : LevelRating.Bronze;
		TQStateTracker.Instance.LastStats = stats;
		
		int worldNr = TQStateTracker.Instance.m_worldNr;
		int levelNr = TQStateTracker.Instance.m_levelNr;
		LevelStats best = LevelStats.LoadFromPlayerPrefs(worldNr, levelNr);
		// Saves when the level has no stored rating yet or the new score is strictly higher; a tie
		// keeps the old record.
		if (best.levelRating == LevelRating.None || score > best.CalculateScore())
			stats.SaveToPlayerPrefs(worldNr, levelNr);
		
		string solvedKey = "World" + worldNr + "Solved";
		// Sets bit levelNr-1 of the world's mask. For example, level 3 ORs in 4, so earlier solved
		// bits are kept and solving again changes nothing.
		PlayerPrefs.SetInt(solvedKey, PlayerPrefs.GetInt(solvedKey) | (1 << (levelNr - 1)));
		PlayerPrefs.Save();
		
		FadeToBlack(true);
		Instantiate(m_resultsScreenPrefab);
	}
	
	public void FadeToBlack(bool p_doFade)
	{
		if (p_doFade)
			m_blackScreen.FadeIn(null);
		else
			m_blackScreen.FadeOut(null);
	}
	
	/// <summary>
	/// Restarts the level; the cube puts Steve back on the start tile.
	/// </summary>
	public void Reset()
	{
		m_cube.Reset();
		m_steve.Reset();
		m_time = 0;
		m_rotations = 0;
		m_moves = 0;
		// The rebuilt cube has no dimmed tiles, so only Steve's highlight needs clearing.
		m_steve.Highlight(false);
		m_isSteveSelected = false;
		m_isPieceDrag = false;
		m_isCameraDrag = false;
		SendToTutorial("MsgGameStarted");
	}
	
	public void Quit()
	{
		// Set before loading, so the menu scene opens on the level select page instead of the main
		// menu.
		TQStateTracker.Instance.CurrentMenuScreen = TQStateTracker.c_levelSelectScreen;
		Application.LoadLevel("menu");
	}
}
