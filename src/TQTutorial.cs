/*
 * Runs the tutorial screen. It fades in from black on start, and its back button fades out and
 * replaces this screen with the options screen.
 */
using UnityEngine;

public class TQTutorial : MonoBehaviour
{
	public GTButton m_btn_back;
	private GTFadeToBlack m_blackScreen;
	public GameObject m_optionsScreen;
	private GameObject m_nextScreen;

	// Use this for initialization
	void Start () 
	{
		m_blackScreen = GameObject.Find("black_screen").GetComponent<GTFadeToBlack>();
		m_blackScreen.FadeOut(null);
		m_btn_back.m_btnAction = GoToOptions;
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
	
	void GoToNextScreen()
	{
		Instantiate(m_nextScreen);
		Destroy(gameObject);
	}
}
