/*
 * Groups one square layer of cube pieces so it can be highlighted, searched and turned as a unit.
 * AddSelection stores the grid and side, centres this object on the pieces and works out a
 * screen-space drag direction. FindWalkables can then prune the grid to the pieces reachable from
 * one piece. RotateCW and RotateCCW start an animated turn and return the re-indexed grid at once;
 * the Rotate coroutine carries the pieces on this object and reports the finished grid to the
 * parent by message. Initialize must set the size before any search or turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TQSelectionLayer : MonoBehaviour {

	/// <summary>
	/// Square grid indexed [x,y] from 0 to m_size - 1; FindWalkables nulls entries and the rotate
	/// methods replace the whole array.
	/// </summary>
	private TQCubePiece[,] m_pieces = null;
	private int m_size = 0;
	private Vector3 m_rotationAxis = Vector3.zero;
	private Vector3 m_dragDirection = Vector3.zero;
	private CubeSide m_side = CubeSide.None;

	public Vector3 DragDirection {
		get { return m_dragDirection; }
	}
	public CubeSide Side {
		get { return m_side; }
	}
    public TQCubePiece[,] Pieces {
		get { return m_pieces; }
	}
	
	void Start () {

	}
	
	void Update () {
		
	}
	
	public void Initialize(int p_size) {
		m_size = p_size;
	}
	
	public void Clear() {
		m_pieces = null;
		m_rotationAxis = Vector3.zero;
		m_dragDirection = Vector3.zero;
		m_side = CubeSide.None;
	}
	
	public void AddSelection(TQCubePiece[,] p_pieces, CubeSide p_planeSide) {
		m_pieces = p_pieces;
		m_rotationAxis = GetAxisForSide(p_planeSide);
		m_side = p_planeSide;
		
		Vector3 averagePosition = Vector3.zero;
		foreach (TQCubePiece piece in m_pieces) {
			averagePosition += piece.transform.position;
		}
		averagePosition /= m_pieces.Length;
		
		Vector3 toCamera = (Camera.mainCamera.transform.position - averagePosition).normalized;
		
		// Crossing the axis with the view direction gives a world direction perpendicular to both;
		// projecting the centre and the centre plus that direction and subtracting yields a
		// normalized screen vector pointing opposite the projected direction.
		Vector3 target = Vector3.Cross(m_rotationAxis, toCamera);
		m_dragDirection = (Camera.mainCamera.WorldToScreenPoint(averagePosition) 
			- Camera.main.WorldToScreenPoint(averagePosition + target)).normalized;
		
		transform.position = averagePosition;
		// Rotate lerps from identity, so the turn starts from the rotation set here.
		transform.rotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Breadth-first flood fill from the base piece over the four grid neighbours. A neighbour is
	/// accepted when its tile type on m_side shares a flag bit with the piece it was reached from,
	/// not with the base, so chains of matching pairs qualify. Unreached cells are then set to
	/// null, so highlighting skips them and IsPieceWalkable rejects them.
	/// </summary>
	public void FindWalkables(TQCubePiece p_basePiece) {
		List<TQCubePiece> openList = new List<TQCubePiece>();
		List<TQCubePiece> closedList = new List<TQCubePiece>();
		
		openList.Add(p_basePiece);
		while (openList.Count != 0) {
			TQTileType searchType = openList[0].GetTileTypeOnSide(m_side);
			Vector2 position = FindPiecePosition(openList[0]);
			
			// Edge checks keep neighbours inside the grid; with size 3 a piece at (0,2) queues
			// only (1,2) and (0,1).
			if (position.x != 0) {
				CheckForAccessibility(new Vector2(position.x - 1, position.y), searchType, openList, closedList);
			}
			if (position.x != m_size - 1) {
				CheckForAccessibility(new Vector2(position.x + 1, position.y), searchType, openList, closedList);
			}
			if (position.y != 0) {
				CheckForAccessibility(new Vector2(position.x, position.y - 1), searchType, openList, closedList);
			}
			if (position.y != m_size - 1) {
				CheckForAccessibility(new Vector2(position.x, position.y + 1), searchType, openList, closedList);
			}
			
			closedList.Add(openList[0]);
			openList.RemoveAt(0);
		}
		
		for (int i = 0; i < m_size; i++) {
			for (int j = 0; j < m_size; j++) {
				if (!closedList.Contains(m_pieces[i,j])) {
					m_pieces[i,j] = null;
				}
			}
		}
	}
	
	private void CheckForAccessibility(Vector2 p_position, TQTileType p_type, 
		List<TQCubePiece> p_openList, List<TQCubePiece> p_closedList) {
		
		TQCubePiece checkedPiece = m_pieces[(int)p_position.x, (int)p_position.y];
		// Queued and finished pieces are skipped, so each piece is expanded at most once.
		if (checkedPiece != null && !p_openList.Contains(checkedPiece) && !p_closedList.Contains(checkedPiece)) {
			TQTileType combinedType = checkedPiece.GetTileTypeOnSide(m_side);
			if ((combinedType & p_type) != 0) {
				p_openList.Add(checkedPiece);
			}
		}
	}
	
	private Vector2 FindPiecePosition(TQCubePiece p_piece) {
		for (int x = 0; x < m_size; x++) {
			for (int y = 0; y < m_size; y++) {
				if (m_pieces[x,y] == p_piece) {
					return new Vector2(x,y);
				}
			}
		}
		
		//this should not occur
		return new Vector2(-1, -1);
	}

	public bool IsPieceWalkable (TQCubePiece p_piece) {
		foreach (TQCubePiece piece in m_pieces) {
			if (piece == p_piece) {
				return true;	
			}
		}
		
		//else
		return false;
	}
	
	public void HighlightSelection(bool p_doHighlight) {
		if (m_pieces == null)
			return;
		
		foreach (TQCubePiece piece in m_pieces) {
			if (piece != null) {
				piece.Highlight(p_doHighlight);
			}
		}
	}
	
	public void HighlightTiles(bool p_doHighlight) {
		if (m_pieces == null)
			return;
		
		foreach (TQCubePiece piece in m_pieces) {
			if (piece != null) {
				piece.HighlightTileOnSide(m_side, p_doHighlight);
			}
		}
	}
	
	public TQCubePiece[,] RotateCW(float p_rotationTime) {
		// StartCoroutine runs Rotate up to its first yield immediately, so the pieces are parented
		// while the old grid is still stored.
		StartCoroutine(Rotate(p_rotationTime, 90));
		
		TQCubePiece[,] newMatrix = new TQCubePiece[m_size, m_size];
		for (int x = 0; x < m_size; x++) {
			for (int y = 0; y < m_size; y++) {
				// Size 3 example: on side Y new[0,0] takes old[2,0] and new[0,2] takes old[0,0];
				// on other sides the opposite mapping gives new[0,0] = old[0,2].
				if (m_side == CubeSide.Y) {
					newMatrix[x,y] = m_pieces[m_size - 1 - y , x];
				} else {
					newMatrix[x,y] = m_pieces[y , m_size - 1 - x];
				}
			}
		}
		
		m_pieces = newMatrix;
		return m_pieces;
	}
	
	public TQCubePiece[,] RotateCCW(float p_rotationTime) {
		StartCoroutine(Rotate(p_rotationTime, -90));
		
		TQCubePiece[,] newMatrix = new TQCubePiece[m_size, m_size];
		for (int x = 0; x < m_size; x++) {
			for (int y = 0; y < m_size; y++) {
				// Each branch is the inverse of RotateCW's mapping for that side, so a CW turn
				// followed by a CCW turn restores the grid.
				if (m_side == CubeSide.Y) {
					newMatrix[x,y] = m_pieces[y , m_size - 1 - x];
				} else {
					newMatrix[x,y] = m_pieces[m_size - 1 - y , x];
				}
			}
		}
		
		m_pieces = newMatrix;
		return m_pieces;
	}

    private static Vector3 GetAxisForSide(CubeSide p_side) {
    	Vector3 axis;
		if (p_side == CubeSide.X) {
			axis = Vector3.right;
		} else if (p_side == CubeSide.Y) {
			axis = Vector3.up;
		} else {
			// Any side other than X or Y, None included, turns about the forward axis.
			axis = Vector3.forward;
		}
		
		return axis;
    }
	
	private IEnumerator Rotate(float p_rotationTime, float p_targetRotation) {
		Quaternion targetRotation = Quaternion.Euler(m_rotationAxis * p_targetRotation);
		
		//re-parent to self
		foreach (var piece in m_pieces) {
			if (piece == null) {
				Debug.LogError("warning, selection piece is null!");
			}
			piece.transform.parent = transform;
		}
		
		float timePassed = 0;
		while (timePassed < p_rotationTime) {
			// Progress is taken before time advances, so the first frame shows no turn; a
			// non-positive duration skips the loop and snaps to the target.
			float progress = timePassed / p_rotationTime;
			
			transform.rotation = Quaternion.Lerp(Quaternion.identity, targetRotation, progress);
			
			timePassed += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		transform.rotation = targetRotation;
		
		//re-parent our pieces to our original parent
		foreach (var piece in m_pieces) {
			piece.transform.parent = transform.parent;
		}
		
		//notify our parent we are finished with our rotation
		transform.parent.SendMessage("MsgRotationFinished", m_pieces);
	}
}
