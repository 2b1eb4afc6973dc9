using UnityEngine;

public class GTSplashScreen : MonoBehaviour {
	
	public float m_duration;
	private float m_targetTime;
	
	// Use this for initialization
	void Start () 
	{
		m_targetTime = Time.time + m_duration;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Loads the "menu" level once the set duration has passed since Start.
		if(Time.time > m_targetTime)
		{
			Application.LoadLevel("menu");
		}
	}
}
