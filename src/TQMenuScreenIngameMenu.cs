/*
 * In-game pause menu with resume, reset and back-to-menu buttons, read from mouse clicks only
 * after the slide in has finished. Resume and reset slide the menu out and clear the fade. When
 * the slide out finishes, it unpauses the game instead of switching screens.
 */
using UnityEngine;

public class TQMenuScreenIngameMenu : GTMenuScreenBase {
	
	public GTButton m_resume;
	public GTButton m_reset;
	public GTButton m_backToMenu;
	
	public void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!m_active) return;
	
		if(Input.GetMouseButtonDown(0))
		{
			if(m_resume.HitTest(Input.mousePosition))
			{
				Close();
			}
			
			if(m_reset.HitTest(Input.mousePosition))
			{
				ResetWorld();
			}
			
			if(m_backToMenu.HitTest(Input.mousePosition))
			{
				BackToMenu();
			}
		}
	}
	
	private void ResetWorld()
	{
		TQGameController.Instance.Reset();
		Close();
	}
	
	private void BackToMenu()
	{
		TQGameController.Instance.Quit();
	}
	
	private void Close()
	{
		m_active = false;
		SlideOut();
		TQGameController.Instance.FadeToBlack(false);
	}
	
	protected override void SlideInFinished()
	{
		base.SlideInFinished();
		m_active = true;
	}

	protected override void SlideOutFinished()
	{
		TQGameController.Instance.Pause(false);
	}
}
