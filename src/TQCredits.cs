using UnityEngine;

public class TQCredits : MonoBehaviour 
{
	public float m_speed;
	public float m_delay;

	// Use this for initialization
	void Start () 
	{
		Vector3 pos = transform.position;
		// Starts with the credits' top edge at y = 0. For a height of 10, y starts at -5.
		pos.y = transform.localScale.y/-2;
		transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 pos = transform.position;
		float shift = m_speed*Time.deltaTime;
		pos.y += shift;
		// Wraps back to the start once y passes half the height plus 1 plus m_delay. For example,
		// a height of 10 and a delay of 2 wraps at y = 8.
		if ( pos.y > transform.localScale.y/2+1+m_delay )
			pos.y = transform.localScale.y/-2;
		transform.position = pos;
	}
}
