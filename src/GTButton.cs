/*
 * Touch-driven button that swaps its background between a default and a pressed texture and runs
 * an assigned action on release. Update polls the first touch: a touch beginning over the button
 * presses it, sliding off unpresses it, and ending the touch while pressed calls ExecuteAction,
 * which plays the menu click and invokes m_btnAction. HitTest is virtual so subclasses can test a
 * different layer.
 */
using UnityEngine;

public class GTButton : MonoBehaviour {
	public delegate void Action();
	
	public GUITexture m_background;
	public Texture2D m_imgDefault;
	public Texture2D m_imgPressed;
	
	public GUIText m_text;
	
	public bool m_pressed;
	private AudioSource m_source;
	
	/// <summary>
	/// Width and Height are the background transform's scale.
	/// </summary>
	public float Width
	{
		get{return m_background.transform.localScale.x;}
	}
	
	public float Height
	{
		get{return m_background.transform.localScale.y;}
	}
	
	public Action m_btnAction;
	
	public bool m_enabled = true;
	public bool Enabled
	{
		get { return m_enabled;}
		set 
		{
			m_enabled = value; 
			if(m_text != null)
			{
				// Disabling only dims the label to alpha 0.3, and HitTest then refuses all input.
				Color col = m_text.material.color;
				if(m_enabled)
				{
					col.a = 1.0f;
				}
				else col.a = .3f;
				m_text.material.color = col;
			}
		}
	}
	
	public bool Pressed
	{
		get{ return m_pressed;}
		set
		{
			m_pressed = value;
			m_background.texture = (m_pressed ? m_imgPressed : m_imgDefault);
		}
	}
	
	public virtual bool HitTest(Vector3 p_screenPosition)
	{
		if(!m_enabled)return false;
		return m_background.HitTest(p_screenPosition);
	}
	
	// Use this for initialization
	protected virtual void Start () 
	{
		m_source = GetComponent<AudioSource>();
		m_background.texture = m_imgDefault;
		if(m_text != null)AlignText();
	}
	
	// Update is called once per frame
	protected virtual void Update () 
	{
		if(!m_pressed)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					if(HitTest(Input.GetTouch(0).position))
					{
						Pressed = true;
						return;
					}
				}
			}
		}
		
		if(m_pressed)
		{
			if(Input.touchCount > 0)
			{
				if(!HitTest(Input.GetTouch(0).position))
				{
					Pressed = false;
					return;
				}
			}
			
			// Having no touches also counts as a release, so the action still fires if the Ended
			// phase was missed.
			if (Input.touchCount <= 0 || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)))
			{
				ExecuteAction();
				Pressed = false;
			}
		}
	}
	
	protected virtual void ExecuteAction()
	{
		TQMenuAudio.Instance.PlayClick();
		if(m_btnAction != null)m_btnAction();
	}
	
	private void AlignText()
	{
		
	}
}
