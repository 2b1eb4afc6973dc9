/*
 * Shows a tutorial picture over the paused game. SetScreen loads the picture from Resources under
 * the tutorial folder. The back button removes this screen, lifts the fade and unpauses the game.
 */
using UnityEngine;

public class TQIngameHelp : MonoBehaviour
{
	private const string c_basePath = "Textures/Frontend/Ingame/Tutorials/";
	public GTButton m_btn_back;
	public GUITexture m_image;
	
	void Start()
	{
		m_btn_back.m_btnAction = Continue;
	}

	// Update is called once per frame
	void Update () 
	{		
	}
	
	void Continue()
	{
		Destroy(gameObject);
		TQGameController.Instance.FadeToBlack(false);
		TQGameController.Instance.Pause(false);
	}
	
	public void SetScreen( string p_screen )
	{
		 Texture2D tex = Resources.Load(c_basePath + p_screen) as Texture2D;
		 m_image.texture = tex;
	}
}
