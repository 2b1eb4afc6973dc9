/*
 * Drives the player character: idle animation cycling, selection, walking a path tile by tile with
 * turns, and settling onto the piece below afterwards. Select passes a click to the piece
 * underneath; Walk receives a path and FollowPath consumes it, calling Turn before each segment
 * and freezing while the game controller is paused. At the end it reparents to the piece hit by a
 * downward ray and ends the game if that tile has the Grail flag. m_isWalking blocks selection
 * during a walk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TQSteve : MonoBehaviour {

	//public fields
	public float m_walkTimePerTile;
	public float m_rotationTime;
	
	//private fields
	private Material[] m_materials = null;
	private bool m_isWalking = false;
	/// <summary>
	/// Seconds spent in the idle pose; past 10 Update plays one of two idle clips at random and
	/// restarts the count.
	/// </summary>
	private float m_timeInIdle = 0;
	private string m_clipName;
	private TQCubePiece m_parentPiece = null;
	
	public TQCubePiece ParentPiece {
		// Filled lazily from the transform parent; Walk clears it and FollowPath sets it again
		// after landing.
		get { 
			if (m_parentPiece == null) {
				m_parentPiece = transform.parent.GetComponent<TQCubePiece>();
			}
			
			return m_parentPiece; 
		}
	}

	void Start () {
		Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
		m_materials = new Material[childRenderers.Length];
		for (int i = 0; i < childRenderers.Length; i++) {
			m_materials[i] = childRenderers[i].material;
		}
		
		m_isWalking = false;
		m_clipName = "idle pose";
		TQCrossfade("idle pose");
		m_timeInIdle = 0;
	}
	
	void Update () {
		if (m_clipName == "idle pose") {
			m_timeInIdle += Time.deltaTime;
			if (m_timeInIdle > 10) {
				string clipName = Random.value > 0.5f ? "idle anim1" : "idle anim2";
				TQCrossfade(clipName);
				m_timeInIdle = 0;
			}
		} else {
			m_timeInIdle = 0;
		}
		
		// Any other clip that has stopped playing returns to the idle pose, which also restarts
		// the idle timer.
		if (m_clipName != "idle pose" && !animation.isPlaying) {
			TQCrossfade("idle pose");
		}
	}
	
	public void TQCrossfade(string p_clipName) {
		m_clipName = p_clipName;
		animation.CrossFade(p_clipName);
	}
	
	public void Highlight(bool p_doHighlight) {
		foreach (Material mat in m_materials) {
			mat.color = p_doHighlight ? Color.yellow : Color.white;
		}
	}
	
	public bool Select() {
		if (m_isWalking) {
			//ignore if already walking
			return false;
		}
		
		if (ParentPiece == null) {
			//cannot move anymore
			return false;
		}
		
		// The ParentPiece check above has just filled this field.
		m_parentPiece.OnSteveSelection(transform.position);
		return true;
	}
	
	public void Walk(List<Vector3> p_path) {
		// A one-point path means no movement, so nothing starts.
		if (p_path.Count > 1) {
			m_isWalking = true;
			m_parentPiece = null;
		
			StartCoroutine(FollowPath(p_path));
		}
	}
	
	private IEnumerator FollowPath(List<Vector3> p_path) {
		AudioSource source = GetComponent<AudioSource>();
		
		if (TQStateTracker.Instance.SoundOn) {
			source.Play();
		}
		
		//get our offset from the last element in the list
		Vector3 offset = transform.position - p_path[p_path.Count - 1];
		
		// The path is read from its end: the last point is the current tile, each segment walks to
		// the second-to-last point and then drops the last, leaving the caller's list with one
		// point.
		while (p_path.Count > 1) {
			
			//rotate until we're facing the new direction
			Vector3 current 	= p_path[p_path.Count - 1];
			Vector3 next 		= p_path[p_path.Count - 2];
			Vector3 direction = (next - current).normalized;
			float angle = Vector3.Angle(direction, transform.forward);
			
			//determine if we should rotate left or right
			Vector3 cross = Vector3.Cross(direction, transform.forward);
			// With forward +z and up +y, direction +x gives cross (0,-1,0), so the angle stays +90
			// and Turn goes right; direction -x gives (0,1,0), so -90 and a left turn.
			if (Vector3.Angle(cross, transform.up) < 5f) {
				angle *= -1f;
			}
			
			if (Mathf.Abs(angle) > 5f) {
				yield return StartCoroutine(Turn(angle));
			}
			
			TQCrossfade("walk cycle");
			
			float timePassed = 0;
			
			float t = 0;
			
			while (t < 1f) {
				// While paused neither t nor timePassed advances, so the walk resumes from the
				// same point.
				if (TQGameController.Instance.m_state == TQGameController.GameState.Paused) {
					//when paused, just stand on the spot where we are chilling
					yield return new WaitForEndOfFrame();
					animation.enabled = false;
				} else {
					animation.enabled = true;
					
					t = Mathf.Clamp01(timePassed / m_walkTimePerTile);
					timePassed += Time.deltaTime;
					
					transform.position = Vector3.Lerp(current, next, t) + offset;
					yield return new WaitForEndOfFrame();
				}
			}
			
			p_path.RemoveAt(p_path.Count - 1);
		}
		
		source.Stop();
		TQCrossfade("idle pose");
		
		m_isWalking = false;
		TQGameController.Instance.SteveFinishedWalking();
		
		//snap to actual position
		RaycastHit hit;
		// Parents to whatever lies straight below so the character moves with that piece.
		Physics.Raycast(transform.position, -transform.up, out hit);
		transform.parent = hit.transform;
		
		//round our position / rotation / scale, in case something deviated slightly
		Vector3 tempRot = transform.localEulerAngles;
		// Rounds to two decimals to remove drift, e.g. 89.996 becomes round(8999.6) / 100 = 90.
		tempRot.x = (int)(Mathf.Round(tempRot.x * 100)) / 100f;
		tempRot.y = (int)(Mathf.Round(tempRot.y * 100)) / 100f;
		tempRot.z = (int)(Mathf.Round(tempRot.z * 100)) / 100f;
		transform.localEulerAngles = tempRot;
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x = (int)(Mathf.Round(tempPos.x * 100)) / 100f;
		tempPos.y = (int)(Mathf.Round(tempPos.y * 100)) / 100f;
		tempPos.z = (int)(Mathf.Round(tempPos.z * 100)) / 100f;
		transform.localPosition = tempPos;
		
		Vector3 tempScale = transform.localScale;
		tempScale.x = (int)(Mathf.Round(tempScale.x * 100)) / 100f;
		tempScale.y = (int)(Mathf.Round(tempScale.y * 100)) / 100f;
		tempScale.z = (int)(Mathf.Round(tempScale.z * 100)) / 100f;
		transform.localScale = tempScale;

		m_parentPiece = hit.transform.GetComponent<TQCubePiece>();
		
		// The side facing the character's feet decides which tile it stands on.
		CubeSide side = TQCubePiece.FindSelectedSide(-transform.up);
		if ((m_parentPiece.GetTileTypeOnSide(side) & TQTileType.Grail) == TQTileType.Grail) {
			TQGameController.Instance.GameFinished();
		}
	}
	
	private IEnumerator Turn(float p_degrees) {
		if (p_degrees > 0) {
			TQCrossfade("turn right");
		}
		else if (p_degrees < 0) {
			TQCrossfade("turn left");
		} else {
			yield break;
		}
		
		float t = 0;
		float timePassed = 0;
		
		Quaternion baseRotation = transform.rotation;
		// The target is found by rotating at once; the loop then interpolates from the saved base.
		transform.Rotate(0, p_degrees, 0);
		Quaternion targetRotation = transform.rotation;
		
		// Turns of 175 degrees or more get twice the time; a zero time finishes in one frame.
		float rotTime = (Mathf.Abs(p_degrees) < 175f) ? m_rotationTime : m_rotationTime * 2f;//larger rotations in 1 step means more rotation time is needed
		
		while (t < 1f) {
			
			if (TQGameController.Instance.m_state == TQGameController.GameState.Paused) {
				//when paused, just stand on the spot where we are chilling
				yield return new WaitForEndOfFrame();
				animation.enabled = false;
			} else {
				animation.enabled = true;
			
                timePassed += Time.deltaTime;
                t = Mathf.Clamp01((rotTime > 0) ? (timePassed / rotTime) : 1f);
			
                transform.rotation = Quaternion.Lerp(baseRotation, targetRotation, t);
			
                yield return new WaitForEndOfFrame();
			}
		}
	}
	
	public void Reset() {
		// Re-enables the component and animation and restarts the idle pose from scratch.
		enabled = true;
		animation.enabled = true;
		TQCrossfade("idle pose");
		animation.Play();
	}
}
