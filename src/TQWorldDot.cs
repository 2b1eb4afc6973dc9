/*
 * A dot whose filler object is shown when it is on. Start reapplies the stored state.
 */
using UnityEngine;

public class TQWorldDot : MonoBehaviour 
{
	private bool m_isOn;
	public GameObject m_filler;
	public bool IsOn 
	{ 
		get { return m_isOn; } 
		set { m_isOn = value; m_filler.active = m_isOn; } 
	}

	// Use this for initialization
	void Start () 
	{
		IsOn = m_isOn;
	}
}
