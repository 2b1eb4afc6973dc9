/*
 * Animates a tutorial pointer. Update bobs the arrow child while in the Jump state. MoveTo flies
 * the pointer along a curved spline to a target, turning it toward a direction. ShowDrag repeats a
 * drag demonstration: a straight trailed stroke, then a curved return, until the state leaves
 * Draging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TQTutorialArrow : MonoBehaviour {

    //private fields
	float m_timePassed;
	
	  //public fields
	public GameObject m_arrow;
	public float m_movementTime;
	public float m_speedMultiplier;
	
	private MotionState m_state;
	public TrailRenderer m_trailRenderer;
	
	/// <summary>
	/// Update acts only on Jump; Draging keeps Drag looping and Moving lasts while Move runs.
	/// </summary>
	private enum MotionState {
		None,
		Jump,
		Moving,
		Draging
	}

	// Use this for initialization
	void Start () {
		m_timePassed = 0;
		m_state = MotionState.None;
		m_trailRenderer = GetComponentInChildren<TrailRenderer>();
		m_trailRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		switch (m_state) {
		case MotionState.Jump:
			Jump();
			break;
			
		case MotionState.None:
		default:
			//do nothing
			break;
		}
	}
	
	public void Reset() {
		// Stops coroutines but keeps the state, so a Jump state keeps bobbing.
		StopAllCoroutines();
	}
	
	public void Halt() {
		StopAllCoroutines();
		m_state = MotionState.None;
	}
	
	public void EnableJump(bool p_doJump) {
		m_state = p_doJump ? MotionState.Jump : MotionState.None;
		if (!p_doJump) {
			m_arrow.transform.localPosition = Vector3.zero;
		}
	}
	
	private void Jump() {
		// The arrow bounces 0 to 1 local units forward, repeating every pi / m_speedMultiplier
		// seconds.
		float xzScale = Mathf.Abs(Mathf.Sin(m_timePassed));
		
		m_arrow.transform.localPosition = Vector3.forward * xzScale;
		
		m_timePassed += Time.deltaTime * m_speedMultiplier;
	}
	
	public void PointTo(Vector3 p_target, Vector3 p_direction) {
		transform.position = p_target;
		transform.LookAt(p_target + p_direction);
	}
	
	public Coroutine MoveTo(Vector3 p_target, Vector3 p_direction) {
		GTSpline path = new GTSpline();
		
		// Control point is the midpoint pushed 2 units further from the world origin; from (0,0,0)
		// to (4,0,0) the midpoint (2,0,0) becomes (4,0,0).
		Vector3 control = (p_target - transform.position) / 2 + transform.position;
		control += control.normalized * 2;
		
		path.AddSegment(transform.position, control, p_target);
			
		return StartCoroutine(Move(path, p_direction));	
	}
	
	public void ShowDrag(Vector3 p_start, Vector3 p_end) {
		m_state = MotionState.Draging;
		StartCoroutine(Drag(p_start, p_end));
	}
	
	private IEnumerator Drag(Vector3 p_start, Vector3 p_end) {
		// Move restores the state it found, so the loop continues until Halt or EnableJump changes
		// it.
		while (m_state == MotionState.Draging) {
			transform.position = p_start;
			m_trailRenderer.enabled = true;
			
			yield return new WaitForSeconds(0.2f);			
			yield return StartCoroutine(Draw(p_start, p_end));
			
			//switch parents temporarily so the trailing effect can "catch up"
			m_trailRenderer.transform.parent = transform.root;
			yield return MoveTo(p_start, m_arrow.transform.forward);
			
			m_trailRenderer.enabled = false;
			m_trailRenderer.transform.parent = m_arrow.transform;
			m_trailRenderer.transform.localPosition = Vector3.zero;
		}
	}
	
	private IEnumerator Draw(Vector3 p_start, Vector3 p_end) {
		float t = 0;
		float timePassed = 0;
		while (t < 1f) {
			// A zero movement time jumps straight to the end in one frame.
			t = (m_movementTime != 0) ? (timePassed / m_movementTime) : 1;
			transform.position = Vector3.Lerp(p_start, p_end, t);
			
			timePassed += Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		transform.position = p_end;
	}
	
	private IEnumerator Move(GTSpline p_path, Vector3 p_direction) {
		m_trailRenderer.enabled = false;
		MotionState previousState = m_state;
		m_state = MotionState.Moving;
		
		m_arrow.transform.localPosition = Vector3.zero;
		
		Quaternion startRot = transform.localRotation;
		// LookAt gives the end rotation; the loop then interpolates from the saved start.
		transform.LookAt(transform.position + p_direction);
		Quaternion endRot = transform.localRotation;
		
		float t = 0;
		float timePassed = 0;
		while (t < 1f) {
			t = (m_movementTime != 0) ? (timePassed / m_movementTime) : 1;
			transform.localRotation = Quaternion.Lerp(startRot, endRot, t);
			
			transform.position = p_path.Interpolate(t);
			
			timePassed += Time.deltaTime;
			
			p_path.DebugDrawPath();
			yield return new WaitForEndOfFrame();
		}
		
		transform.position = p_path.Interpolate(1);
		transform.localRotation = endRot;
		m_state = previousState;
		
		m_arrow.transform.localPosition = Vector3.zero;
		
		// Restarts the bob phase so a following jump begins at zero offset.
		m_timePassed = 0;
	}
	
}
