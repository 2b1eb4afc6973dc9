/*
 * Fades a GUITexture's alpha between 0 and 1 over a duration, then calls an optional callback.
 * FadeIn raises alpha to 1 and FadeOut lowers it to 0, and each call starts its own coroutine.
 */
using UnityEngine;
using System.Collections;

public class GTFadeToBlack : MonoBehaviour {
	public delegate void FadingCallback();
	
	private float m_alpha;
	private GUITexture m_texture;
	public float m_defaultSpeed;
	
	// Use this for initialization
	void Awake () 
	{
		m_texture = GetComponent<GUITexture>();
	}
	
	public void FadeIn(FadingCallback p_callback)
	{
		FadeIn(m_defaultSpeed, p_callback);
	}
	
	public void FadeIn(float p_speed, FadingCallback p_callback)
	{
		StartCoroutine(Fade(p_speed, true, p_callback));
	}
	
	public void FadeOut(FadingCallback p_callback)
	{
		FadeOut(m_defaultSpeed, p_callback);
	}
	
	public void FadeOut(float p_speed, FadingCallback p_callback)
	{
		StartCoroutine(Fade(p_speed, false, p_callback));
	}
	
	private IEnumerator Fade(float p_speed, bool p_doFadeIn, FadingCallback p_callback)
	{
		float startTime = Time.time;
		// p_speed is a duration in seconds, not a rate: with 0.5, t goes from 0 to 1 over half a
		// second.
		float endTime = startTime + p_speed;
		Color tempColor = m_texture.color;
		float t = 0;
		
		while(Time.time < endTime)
		{
			t = (Time.time-startTime)/(endTime-startTime);
			if(!p_doFadeIn)t = 1-t;
			float alpha = Mathf.Lerp(0.0f, 1.0f, t);
			tempColor.a = alpha;
			m_texture.color = tempColor;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Alpha is set exactly to the end value because the last loop frame stops short of t = 1.
		tempColor.a = (p_doFadeIn ? 1 : 0);
		m_texture.color = tempColor;
		if(p_callback != null)p_callback();
	}
}
