/*
 * Tutorial scroll that shows a text by chaining three animations. First the whole object slides
 * from x = -0.5 to 0, then the top piece rolls right by m_openWidth while the middle piece
 * stretches to fill the gap, and then the text fades in. Closing runs the same steps in reverse.
 * Each coroutine records its step in m_state and starts the next one when done, so CloseScroll can
 * stop whatever is running and reverse from the current step. SwitchText uses m_nextText and
 * m_switchText to reopen with new text after a close.
 */
using UnityEngine;
using System.Collections;

public class TQTutorialScroll : MonoBehaviour {
	public float m_openWidth;
	public float m_slidingTime;
	public float m_openingTime;
	public float m_fadingTime;
	
	public GUITexture m_scrollTop;
	public GUITexture m_scrollMiddle;
	public GUITexture m_scrollBottom;
	public GUIText m_text;
	
	private Vector3 m_topClosedPos;
	private Vector3 m_topOpenPos;
	
	private ScrollTransitionState m_state;
	
	private string m_nextText;
	private bool m_switchText;
	
	// Use this for initialization
	void Start () {
		m_topClosedPos = m_scrollTop.transform.position;
		m_topOpenPos = m_topClosedPos + Vector3.right * m_openWidth;
		
		transform.position = new Vector3(-0.5f, 0, 0);
		// Text starts fully transparent and the object starts off to the left at -0.5, matching
		// the closed state.
		m_text.material.color = new Color(0, 0, 0, 0);
		
		m_state = ScrollTransitionState.Idle;
		
		m_switchText = false;
		
		Material fontMaterial = GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Medium);
		fontMaterial.color = new Color(0, 0, 0, 0);
		m_text.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Medium); 
		m_text.material = fontMaterial;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Same text is ignored unless another text is queued. If the scroll is closed and idle, the
	/// text is set and opened directly.
	/// Otherwise it closes first, and Slide applies m_nextText and reopens once the close has
	/// finished.
	/// </summary>
	public void SwitchText(string p_text)
	{
		if(p_text == m_text.text && !m_switchText)return;
		
		if(m_state == ScrollTransitionState.Idle)
		{
			// An idle scroll left of -0.1 counts as closed; an idle open scroll falls through and
			// closes first.
			if(transform.position.x < -.1f)
			{
				m_text.text = p_text;
				OpenScroll();
				return;
			}
		}
		
		m_nextText = p_text;
		m_switchText = true;
		CloseScroll();
	}
	
	private void OpenScroll()
	{
		StartCoroutine(Slide(true));
	}
	
	public void CloseScroll()
	{
		if(m_state == ScrollTransitionState.Idle)
		{
			StartCoroutine(Fade(false));
		}
		else
		{
			// Each reversing coroutine lerps from the current position or alpha, so a close
			// started midway continues smoothly from there.
			StopAllCoroutines();
			
			switch(m_state)
			{
			case ScrollTransitionState.Fade:
				StartCoroutine(Fade(false));
				break;
			case ScrollTransitionState.Scroll:
				StartCoroutine(Scroll(false));
				break;
			case ScrollTransitionState.Slide:
				StartCoroutine(Slide(false));
				break;
			}
		}
	}
	
	private IEnumerator Slide(bool p_isOpening)
	{
		m_state = ScrollTransitionState.Slide;
		
		Vector3 basePos = transform.position;
		Vector3 targetPos = p_isOpening ? Vector3.zero : new Vector3(-0.5f, 0, 0);
		float t = 0;
		float timePassed = 0;
		
		while(t < 1)
		{
			timePassed += Time.deltaTime;
			// A zero or negative duration finishes the step in one frame instead of dividing by
			// zero.
			t = m_slidingTime > 0f ? timePassed/m_slidingTime : 1f;
			if(t >= 1)t = 1;
			
			transform.position = Vector3.Lerp(basePos, targetPos, t);
			
			yield return new WaitForEndOfFrame();
		}
		
		if(p_isOpening)
		{
			StartCoroutine(Scroll(p_isOpening));
		}
		else 
		{
			m_state = ScrollTransitionState.Idle;
			
			if(m_switchText)
			{
				m_text.text = m_nextText;
				m_switchText = false;
				OpenScroll();
			}
		}
	}
	
	private IEnumerator Scroll(bool p_isOpening)
	{
		m_state = ScrollTransitionState.Scroll;
		
		Vector3 topBasePos = m_scrollTop.transform.position;
		
		Vector3 topTargetPos = p_isOpening ? m_topOpenPos : m_topClosedPos;
		
		float t = 0;
		float timePassed = 0;
		
		while(t < 1)
		{
			timePassed += Time.deltaTime;
			t = m_openingTime > 0f ? timePassed/m_openingTime : 1f;
			if(t >= 1)t = 1;
			
			Vector3 topCurrent = Vector3.Lerp(topBasePos, topTargetPos, t);
			m_scrollTop.transform.position = topCurrent;
			
			// The middle spans from the bottom piece to the top piece: with the bottom at x 0.2
			// and the top at 0.5, it is centred at 0.35 with an x scale of 0.3.
			float middleScale = topCurrent.x - m_scrollBottom.transform.position.x;
			Vector3 middlePos = m_scrollBottom.transform.position + Vector3.right * (middleScale/2.0f);
			middlePos.z = 1;
			m_scrollMiddle.transform.position = middlePos;
			Vector3 tempScale = m_scrollMiddle.transform.localScale;
			tempScale.x = middleScale;
			m_scrollMiddle.transform.localScale = tempScale;
			
			yield return new WaitForEndOfFrame();
		}
		
		if(p_isOpening)
		{
			StartCoroutine(Fade(p_isOpening));
		}
		else StartCoroutine(Slide(p_isOpening));
	}
	
	private IEnumerator Fade(bool p_isOpening)
	{
		m_state = ScrollTransitionState.Fade;
		
		Color color = m_text.material.color;
		float baseAlpha = color.a;
		float targetAlpha = p_isOpening ? 1 : 0;
		float t = 0;
		float timePassed = 0;
		
		while(t < 1)
		{
			timePassed += Time.deltaTime;
			t = m_fadingTime > 0f ? timePassed/m_fadingTime : 1f;
			if(t >= 1)t = 1;
			
			float alpha = Mathf.Lerp(baseAlpha, targetAlpha, t);
			color.a = alpha;
			m_text.material.color = color;
			
			yield return new WaitForEndOfFrame();
		}
		
		if(!p_isOpening)
		{
			StartCoroutine(Scroll(p_isOpening));
		}
		else
		{
			// Only a finished fade in returns an open scroll to Idle; a close returns to Idle at
			// the end of Slide.
			m_state = ScrollTransitionState.Idle;	
		}
	}
	
	private enum ScrollTransitionState
	{
		Idle,
		Fade,
		Scroll,
		Slide
	}
}
