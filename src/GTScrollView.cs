/*
 * Vertically draggable column of GTButton items inside a GUITexture hit area. Initialize must run
 * before AddItem, which stacks items downward and grows the hit area to cover them. A touch
 * beginning on the hit area starts a drag that moves the list with the finger. On release, the
 * list snaps back when its top edge sits below viewport y 1 or its bottom edge sits above 0. Clear
 * destroys the items and restores the start layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GTScrollView : MonoBehaviour {
	private List<GTButton> m_items;
	
	public GUITexture m_hitArea;
	
	private Vector3 m_initialPos;
	
	public float m_yMargin;
	public float m_xMargin;
	
	private Vector3 m_startDragMousePos;
	private Vector3 m_startDragViewPos;
	
	public float m_snapVelocity;
	
	public float m_deselectButtonThreshold;
	
	private bool m_isDraging; 
	
	/// <summary>
	/// Top-left corner of the hit area in viewport units, found as position plus or minus half the
	/// transform scale; LowerBounds is the bottom-right corner.
	/// </summary>
	public Vector2 UpperBounds
	{
		get
		{
			float y = m_hitArea.transform.position.y+(m_hitArea.transform.localScale.y/2.0f);
			float x = m_hitArea.transform.position.x-(m_hitArea.transform.localScale.x/2.0f);
			return new Vector2(x, y);
		}
	}
	
	public Vector2 LowerBounds
	{
		get
		{
			float y = m_hitArea.transform.position.y-(m_hitArea.transform.localScale.y/2.0f);
			float x = m_hitArea.transform.position.x+(m_hitArea.transform.localScale.x/2.0f);
			return new Vector2(x, y);
		}
	}
	
	// Use this for initialization
	public void Initialize () 
	{
		m_items = new List<GTButton>();
		
		m_initialPos = transform.position;
	}
	
	public void EnableAll(bool p_enable)
	{
		foreach(GTButton b in m_items)
		{
			b.enabled = p_enable;
		}
		this.enabled = p_enable; 
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!m_isDraging)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					if(m_hitArea.HitTest(Input.GetTouch(0).position))
					{
						m_isDraging = true;
						// Stops any snap still running so it does not fight the new drag.
						StopAllCoroutines();
						m_startDragMousePos =Camera.mainCamera.ScreenToViewportPoint(Input.GetTouch(0).position);
						m_startDragViewPos = transform.position;
						return;
					}
				}
			}
		}
	
		if(m_isDraging && Input.touchCount >0)
		{
			float dist = Camera.mainCamera.ScreenToViewportPoint(Input.GetTouch(0).position).y - m_startDragMousePos.y;
			// Movements under the threshold leave the list still and let the buttons keep their
			// press, so a tap stays a tap.
			if(Mathf.Abs(dist) > m_deselectButtonThreshold)
			{
				foreach(GTButton b in m_items)
				{
					b.Pressed = false;
				}
				transform.position = m_startDragViewPos + Vector3.up*dist;
			}
			
		}
		else if(m_isDraging)
		{
			if(Input.touchCount <= 0 || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)))
			{
				m_isDraging = false;
				// Top is checked first, so a list shorter than the view snaps to the top.
				if(UpperBounds.y < 1)
				{
					StartCoroutine(SnapToTop());
				}
				else if(LowerBounds.y > 0)
				{
					StartCoroutine(SnapToBottom());	
				}
			}
		}
	}
	
	private IEnumerator SnapToTop()
	{
		while(UpperBounds.y < 1)
		{
			transform.position += Vector3.up*(m_snapVelocity*Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
		// The loop overshoots by up to one frame's step; this moves back down so the top edge
		// lands exactly on 1.
		transform.position += Vector3.down*(UpperBounds.y-1);
	}
	
	private IEnumerator SnapToBottom()
	{
		while(LowerBounds.y > 0)
		{
			transform.position += Vector3.down*(m_snapVelocity*Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
		
		// LowerBounds.y is zero or below here, so this moves the list up by the overshoot.
		transform.position += Vector3.down*(LowerBounds.y);
	}
	
	public void Clear()
	{
		if(m_items == null)
		{
			m_items = new List<GTButton>();
		}
		
		foreach(GTButton go in m_items)
		{
			Destroy(go.gameObject);
		}
		
		m_items.Clear();
		
		Vector3 tempScale = m_hitArea.transform.localScale;
		tempScale.y = 1;
		m_hitArea.transform.localScale = tempScale;
		
		Vector3 tempPos = m_hitArea.transform.localPosition;
		tempPos.y = m_initialPos.y-0.5f;
		m_hitArea.transform.localPosition = tempPos;
		
		transform.position = m_initialPos;
	}
	
	public void AddItem(GTButton p_item)
	{
		float currentHeight = m_yMargin;
		foreach(GTButton go in m_items)
		{
			currentHeight += go.Height + m_yMargin;
		}
		
		m_items.Add(p_item);
		
		p_item.transform.parent = transform;
		// The x value puts the item's left edge m_xMargin in from the hit area's left side. The y
		// value counts down from 0.5: with a margin of 0.02 and item heights of 0.1, the second
		// item is centred at 0.5 - 0.14 - 0.05 = 0.31.
		p_item.transform.localPosition = new Vector3(-m_hitArea.transform.localScale.x/2.0f + m_xMargin + p_item.Width/2.0f, 0.5f-currentHeight-p_item.Height/2.0f, 15);
		
		float bgChange = currentHeight+p_item.Height+m_yMargin;
		// The hit area only grows, never shrinks. Clear resets its height to 1 and its place to match.
		if(m_hitArea.transform.localScale.y < bgChange)
		{
			Vector3 tempScale = m_hitArea.transform.localScale;
			tempScale.y = bgChange;
			m_hitArea.transform.localScale = tempScale;
			
			Vector3 tempPos = m_hitArea.transform.localPosition;
			tempPos.y = transform.position.y-bgChange/2.0f;
			m_hitArea.transform.localPosition = tempPos;
		}
	}
}
