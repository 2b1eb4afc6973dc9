/*
 * Runs the main menu. Start fades in from black and wires the buttons. Options and Start choose
 * the next screen and fade to black, and the fade's callback then creates that screen and destroys
 * this one.
 */
using UnityEngine;

public class TQMainMenu : MonoBehaviour
{
	public GTButton m_btn_facebook;
	public GTButton m_btn_options;
	public GTButton m_btn_start;
	private GTFadeToBlack m_blackScreen;
	public GameObject m_optionsScreen;
	public GameObject m_levelSelectScreen;
	private GameObject m_nextScreen;

	// Use this for initialization
	void Start () 
	{
		m_blackScreen = GameObject.Find("black_screen").GetComponent<GTFadeToBlack>();
		m_blackScreen.FadeOut(null);
		m_btn_options.m_btnAction = GoToOptions;
		m_btn_start.m_btnAction = GoToLevelSelect;
		m_btn_facebook.m_btnAction = OpenFacebook;
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void GoToOptions()
	{
		m_nextScreen = m_optionsScreen; 
		m_blackScreen.FadeIn(GoToNextScreen);
	}
	
	void GoToLevelSelect()
	{
		m_nextScreen = m_levelSelectScreen; 
		m_blackScreen.FadeIn(GoToNextScreen);
	}
	
	void OpenFacebook()
	{
		Application.OpenURL("http://www.social.example/pages/game-page");
	}
	
	/// <summary>
	/// Called when the fade to black finishes. m_nextScreen must have been set first.
	/// </summary>
	void GoToNextScreen()
	{
		Instantiate(m_nextScreen);
		Destroy(gameObject);
	}
}
