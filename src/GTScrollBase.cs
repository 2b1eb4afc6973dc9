/*
 * Animates a three-part scroll graphic open or closed by moving its top and bottom end pieces
 * apart along one axis and stretching the middle piece between them. Start takes the end pieces'
 * current pixel insets as the closed positions and derives open positions half of m_openWidth away
 * on each side. OpenScroll and CloseScroll run Scroll, which lerps between those positions over
 * m_openingTime and then sends ScrollFinished to parents.
 */
using UnityEngine;
using System.Collections;

public class GTScrollBase : MonoBehaviour {
	public int m_openWidth;
	public float m_openingTime;
	
	public GUITexture m_scrollTop;
	public GUITexture m_scrollMiddle;
	public GUITexture m_scrollBottom;
	
	public bool m_scrollHorizontal;
	
	private Vector2 m_topClosedPos;
	private Vector2 m_bottomClosedPos;
	
	private Vector2 m_topOpenPos;
	private Vector2 m_bottomOpenPos;
	
	// Use this for initialization
	void Start () 
	{
		m_topClosedPos = new Vector2(m_scrollTop.pixelInset.x, m_scrollTop.pixelInset.y);
		m_bottomClosedPos = new Vector2(m_scrollBottom.pixelInset.x, m_scrollBottom.pixelInset.y);
		
		if(m_scrollHorizontal)
		{
			// m_openWidth is an int, so the halving is integer division: 101 gives 50 per side,
			// opening 100 pixels in all.
			m_topOpenPos = m_topClosedPos + new Vector2(m_openWidth/2, 0);
			m_bottomOpenPos = m_bottomClosedPos + new Vector2(-m_openWidth/2, 0);
		}
		else
		{
			m_topOpenPos = m_topClosedPos + new Vector2(0, m_openWidth/2);
			m_bottomOpenPos = m_bottomClosedPos + new Vector2(0, -m_openWidth/2);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void OpenScroll()
	{
		StartCoroutine(Scroll(true));
	}
	
	public void CloseScroll()
	{
		StartCoroutine(Scroll(false));
	}
	
	private IEnumerator Scroll(bool p_doOpen)
	{
		float t = 0;
		float timePassed = 0;
		
		// Insets are copied once and written back each frame, because pixelInset is a struct. The
		// end pieces keep their width and height.
		Rect scrollTopInset = m_scrollTop.pixelInset;
		Rect scrollBottomInset = m_scrollBottom.pixelInset;
		Rect scrollMiddleInset = m_scrollMiddle.pixelInset;
		
		while(t < 1)
		{
			timePassed += Time.deltaTime;
			t = timePassed/m_openingTime;
			if(t >= 1)t = 1;
			float tempT = (p_doOpen ? t : 1-t);
			
			Vector2 topCurrent = Vector2.Lerp(m_topClosedPos, m_topOpenPos, tempT);
			Vector2 bottomCurrent = Vector2.Lerp(m_bottomClosedPos, m_bottomOpenPos, tempT);
			
			scrollTopInset.x = topCurrent.x;
			scrollTopInset.y = topCurrent.y;
			
			scrollBottomInset.x = bottomCurrent.x;
			scrollBottomInset.y = bottomCurrent.y;
			
			float middleSize = 0;
			if(m_scrollHorizontal)
			{
				middleSize = Mathf.Abs(topCurrent.x - bottomCurrent.x);
				// The middle starts half an end piece's width past the bottom piece's inset and
				// spans the gap between the two ends.
				scrollMiddleInset.x = bottomCurrent.x + scrollBottomInset.width/2.0f;
				scrollMiddleInset.width = middleSize;
			}
			else
			{
				middleSize = Mathf.Abs(topCurrent.y - bottomCurrent.y);
				scrollMiddleInset.y = bottomCurrent.y + scrollBottomInset.height/2.0f;
				scrollMiddleInset.height = middleSize;
			}
			
			m_scrollTop.pixelInset = scrollTopInset;
			m_scrollMiddle.pixelInset = scrollMiddleInset;
			m_scrollBottom.pixelInset = scrollBottomInset;

			yield return new WaitForEndOfFrame();
		}
		
		SendMessageUpwards("ScrollFinished", SendMessageOptions.DontRequireReceiver);
	}
}
