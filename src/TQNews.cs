/*
 * A news popup shown over the options screen. Closing it destroys the popup and turns the options
 * buttons back on; the other button opens a fixed store link.
 */
using UnityEngine;

public class TQNews : MonoBehaviour
{
	private TQOptions m_optionsScreen;
	public GTButton m_btn_exit;
	public GTButton m_btn_getItNow;
	
	private string m_link;
	
	// Use this for initialization
	void Start () 
	{
		m_link = "http://store.example/app/other-game";
		// Start finds the options screen on its own. A later Initialize call replaces that
		// reference.
		m_optionsScreen = FindObjectOfType(typeof(TQOptions)) as TQOptions;
		m_btn_exit.m_btnAction = Close;
		m_btn_getItNow.m_btnAction = GetItNow;
	}
	
	public void Initialize( TQOptions p_options )
	{
		m_optionsScreen = p_options;
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void Close()
	{
		Destroy(gameObject);
		m_optionsScreen.EnableAllButtons(true);
	}
	
	void GetItNow()
	{
		Application.OpenURL(m_link);
	}
}
