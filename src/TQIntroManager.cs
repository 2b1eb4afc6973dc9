/*
 * Shows a storyboard of pages that the player flips by swipe, tap, timeout or the skip button,
 * then hands control back to the game or the level select and destroys itself. LoadScreens builds
 * the pages, Activate supplies a camera and enables input, Update turns touches and elapsed time
 * into flips, and each page reports back through FlipFinished. m_isFlipping starts true, so
 * nothing reacts before Activate; it is set on every flip and cleared when a flip finishes.
 */
using UnityEngine;

public class TQIntroManager : MonoBehaviour 
{
	private static TQIntroManager s_instance;
	
	private bool m_isFlipping = true;
	
	public GTFlippingPage m_page;
	
	private int m_currentPage;
	private GTFlippingPage[] m_pages;
	
	public GTButton m_btnSkip;
	
	private Vector2 m_startTouchPos;
	public float m_flipDistance;
	public float m_tapThreshold;
	
	public float m_autoFlipTime;
	private float m_timePassed;
	
	private GameObject m_camera;
	
	public GameObject m_pageCamPrefab;
	
	public static TQIntroManager Instance
	{
		get{
			// Looks up the single active instance lazily; with none or several it logs an error
			// and keeps returning null.
			if (s_instance == null)
			{
			  object[] result = FindObjectsOfType(typeof(TQIntroManager));

			   if (result.Length <= 0)
			   {
			       Debug.LogError("There is no Gameobject for TQIntroManager active!");
			   }
			   else if (result.Length > 1)
			   {
			       Debug.LogError("There is more than one instance of TQIntroManager active!");
			   }
			   else
			   {
			       s_instance = (TQIntroManager) result[0];
			   }
			}
			return s_instance;
		}
	}
	
	public void LoadScreens( int p_numScreens, int p_numStartScreen)
	{
		if( p_numScreens <= 1 )
		{
			m_btnSkip.gameObject.SetActiveRecursively( false );
		}
		else
		{
			m_btnSkip.gameObject.SetActiveRecursively( true );
		}
		m_pages = new GTFlippingPage[p_numScreens];
		for(int i = 0; i < p_numScreens; i++)
		{
			// Each page loads texture Page_(start + i), e.g. start 9 with one screen loads only
			// Page_9; it gets depth i + 1 and is parented under this manager.
			string path = "Textures/Storyboards/Page_" + (p_numStartScreen + i).ToString();
			GTFlippingPage newPage = Instantiate( m_page ) as GTFlippingPage;
			newPage.SetZPos( (i + 1) );
			newPage.SetImage( path );
			newPage.transform.parent = transform;
			m_pages[i] = newPage;
		}
	}
	
	public void Activate( GameObject p_camera )
	{
		if( p_camera != null )
		{
			m_camera = p_camera;
		}
		else
		{
			m_camera = Instantiate( m_pageCamPrefab ) as GameObject;
		}
		m_isFlipping = false;
		m_btnSkip.m_btnAction = FlipAll;
	}
	
	void Update()
	{
		if( m_isFlipping ) 
		{
			return;
		}
		
		// The auto-flip timer runs only while no finger is down, and a new touch resets it.
		if( Input.touchCount <= 0 )
		{
			m_timePassed += Time.deltaTime;
		}
		
		if( m_timePassed > m_autoFlipTime ) 
		{
			m_timePassed = 0f;
			FlipToNextPage();
			m_startTouchPos = Vector3.zero;
		}		
		
		if( Input.touchCount > 0 )
		{
			// Start dragging on touch Began
			if( Input.GetTouch (0).phase == TouchPhase.Began )
			{
		        m_startTouchPos = Input.GetTouch(0).position;
				
				// skip timeout when skip button was hit
				if( m_btnSkip.HitTest( m_startTouchPos ) )
				{
					// Vector2.zero marks "no gesture pending", so a touch that starts on the skip
					// button causes neither a swipe flip nor a tap flip.
					m_startTouchPos = Vector2.zero;
				}
				m_timePassed = 0f;
				
			// Check drag distance when moving or has moved	and flip page, if threshold is reached
			}
			else if( Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary )
			{
				if( m_startTouchPos != Vector2.zero )
				{
					Vector2 touchDist = Input.GetTouch(0).position - m_startTouchPos;
					// A swipe left of more than m_flipDistance pixels goes forward and a swipe
					// right goes back; zeroing the start position ends the gesture.
					if( touchDist.x < -m_flipDistance )
					{
						FlipToNextPage();
						m_startTouchPos *= 0;
					}
					else if( touchDist.x > m_flipDistance )
					{
						FlipToPreviousPage();
						m_startTouchPos *= 0;
					}
				}
			}
		// Check Tap when touch has ended but no drag was detected
		}
		else if( m_startTouchPos != Vector2.zero )
		{
			// With no finger down but a start position still set, the touch ended without a swipe,
			// so it counts as a tap and goes forward.
			FlipToNextPage();
			m_startTouchPos *= 0;
		}
	}
	
	private void FlipAll()
	{
		if( m_isFlipping )
		{
			return;
		}
		
		// This loop does not check m_isFlipping, so every remaining page flips out in the same
		// frame.
		while( m_currentPage < m_pages.Length )
		{
			FlipToNextPage();
		}
	}
	
	private void FlipToNextPage()
	{
		// Callers must keep m_currentPage below the page count; the early return in Update while a
		// page is flipping keeps input flips to one at a time.
		m_pages[m_currentPage].FlipOut();
		m_isFlipping = true;
		m_currentPage++;
	}
	
	private void FlipToPreviousPage()
	{
		if( m_currentPage == 0 )
		{
			return;
		}
		
		m_pages[m_currentPage - 1].FlipIn();
		m_isFlipping = true;
		m_currentPage--;
	}
	
	public void FlipFinished( GTFlippingPage p_page )
	{
		// The skip button shows unless the current index is the last page.
		if( m_currentPage == m_pages.Length - 1 )
		{
			// last page
			m_btnSkip.gameObject.SetActiveRecursively( false );	
		}
		else
		{
			m_btnSkip.gameObject.SetActiveRecursively( true );	
		}		
		
		m_isFlipping = false;
		
		m_timePassed = 0f;
		
		// Once the index is past the last page, every page is out and the intro ends.
		if( m_currentPage >= m_pages.Length)
		{
			StartGame();
		}
	}
	
	private void StartGame()
	{
		// destroy all pages
		foreach( GTFlippingPage page in m_pages )
		{
			Destroy(page.gameObject);
		}
		

		// Resumes a running game if there is one, otherwise re-enables the level select.
		if( FindObjectOfType( typeof(TQGameController) ) != null )
		{
			TQGameController.Instance.Pause( false );
		}
		else if(FindObjectOfType( typeof(TQLevelSelect) ) != null )
		{
			TQLevelSelect levelSelect = FindObjectOfType( typeof(TQLevelSelect) ) as TQLevelSelect;
			levelSelect.EnableAll( true );
		}
		
		Destroy( m_camera );
		Destroy( gameObject );
	}
}
