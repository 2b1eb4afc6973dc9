/*
 * Button that flips between on and off on each release. It shows an overlay GUITexture only when
 * off, and runs m_btnAction when turned on or m_btnOffAction when turned off. Releases within
 * m_toggleDelay seconds of the last toggle are ignored, and hit tests use the overlay instead of
 * the background.
 */
using UnityEngine;

public class GTToggleButton : GTButton {
	
	public GUITexture m_toggleLayer;
	public Action m_btnOffAction;
	private bool m_canBePressed;
	private float m_canBePressedAgain;
	public float m_toggleDelay;
	
	public bool m_isOn = true;
	public bool IsOn
	{
		get { return m_isOn;}
		set
		{
			m_isOn = value;
			Color col = m_toggleLayer.color;
			if(m_isOn)col.a = 0;
			else col.a = 1;
			m_toggleLayer.color = col;
		}
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		// Reassigning applies the overlay alpha for the start value.
		IsOn = m_isOn;	
		m_canBePressed = true;
		base.Start();
	}
	
	public override bool HitTest(Vector3 p_screenPosition)
	{
		if(!m_enabled)return false;
		return m_toggleLayer.HitTest(p_screenPosition);
	}
	
	// Update is called once per frame
	protected override void Update () 
	{
		base.Update();
		
		if(!m_canBePressed)
		{
			if(Time.time > m_canBePressedAgain)
			{
				m_canBePressed = true;
			}
		}
	}
	
	protected override void ExecuteAction()
	{
		if(!m_canBePressed)return;
		
		IsOn = !m_isOn;
		if(m_isOn)
		{
			if(m_btnAction != null)m_btnAction();
		}
		else
		{
			if(m_btnOffAction != null)m_btnOffAction();
		}
		
		TQMenuAudio.Instance.PlayClick();
		
		m_canBePressed = false;
		m_canBePressedAgain = Time.time + m_toggleDelay;
	}
}
