/*
 * Runs once on the first frame: it prepares the intro if it is turned on, loads the main_game
 * scene additively and flips away the loading page. When that flip finishes, it either unpauses
 * the game or passes the page camera to TQIntroManager, then destroys itself.
 */
using UnityEngine;

public class TQLoadingScreen : MonoBehaviour
{
	private static TQLoadingScreen s_instance;
	
	public GTFlippingPage m_bgrLoading;
	
	private bool m_isLoading;
	
	public Camera m_pageCamera;
	public TQIntroManager m_introManagerPrefab;
	
	public static TQLoadingScreen Instance
	{
		get{
			if (s_instance == null)
			{
			  object[] result = FindObjectsOfType(typeof(TQLoadingScreen));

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
			       s_instance = (TQLoadingScreen) result[0];
			   }
			}
			return s_instance;
		}
	}
	
	void Start () 
	{

	}
	
	void Update () 
	{
		// The flag makes LoadData run only once, on the first Update.
		if( !m_isLoading )
		{
			m_isLoading = true;
			LoadData();
		}
	}
	
	public void LoadingFinished()
	{
		Debug.Log("loading finished");
	}
	
	public void FlipFinished( GTFlippingPage p_page )
	{
		Destroy( p_page.gameObject );
		// Only the loading background ends the loading step; any other page is just destroyed.
		if( p_page == m_bgrLoading )
		{
			StartGame();
		}
	}
	
	private void StartGame()
	{
		// show intro if turned on
		if( !TQStateTracker.Instance.m_showIntro )
		{
			Destroy( m_pageCamera.gameObject );
			TQGameController.Instance.Pause( false );
		}
		else{
			TQIntroManager.Instance.Activate( m_pageCamera.gameObject );
		}
		Destroy( gameObject );
	}
	
	private void LoadIntroScreens()
	{
		int worldNum	= TQStateTracker.Instance.m_worldNr;

		// World 1 gets pages 1 to 8 and world 2 only page 9; other worlds load no pages.
		switch( worldNum )
		{
			case 1:
				TQIntroManager.Instance.LoadScreens( 8, 1);
				break;
			case 2:
				TQIntroManager.Instance.LoadScreens( 1, 9);
				break;
		}		
	}
	
	
	
	private void LoadData()
	{
		// load intro screens
		if( TQStateTracker.Instance.m_showIntro )
		{
			Instantiate( m_introManagerPrefab );
			LoadIntroScreens();			
		}
		Application.LoadLevelAdditive( "main_game" );
		
		m_bgrLoading.FlipOut();
		
	}
}
