/*
 * Fades every GUIText and GUITexture under this object together, scaling each one's own starting
 * alpha. Start records those alphas and hides everything. FadeIn and FadeOut then scale the alphas
 * by a 0 to 1 factor over m_fadeTime and send a FadingFinished message to parents.
 */
using UnityEngine;
using System.Collections;

public class GTFadingGUIContent : MonoBehaviour {

	private GUIText[] m_text;
	private float[] m_textAlphaValues;
	
	private GUITexture[] m_images;
	private float[] m_imageAlphaValues;
	
	public float m_fadeTime;
	
	// Use this for initialization
	void Start () 
	{
		m_text = GetComponentsInChildren<GUIText>();
		m_textAlphaValues = new float[m_text.Length];
		for(int i = 0; i < m_text.Length; i++)
		{
			m_textAlphaValues[i] = m_text[i].material.color.a;
		}
		
		m_images = GetComponentsInChildren<GUITexture>();
		m_imageAlphaValues = new float[m_images.Length];
		for(int i = 0; i < m_images.Length; i++)
		{
			m_imageAlphaValues[i] = m_images[i].color.a;
		}
		
		// Content starts hidden, so FadeIn must be called to show it.
		SetAlphaAll(0);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	private void SetAlphaAll(float p_alpha)
	{
		Color tempColor;
		for(int i = 0; i < m_text.Length; i++)
		{
			tempColor = m_text[i].material.color;
			// A text whose starting alpha was 0.5 reaches 0.25 at factor 0.5.
			tempColor.a = m_textAlphaValues[i]*p_alpha;
			m_text[i].material.color = tempColor;
		}
		
		for(int i = 0; i < m_images.Length; i++)
		{
			tempColor = m_images[i].color;
			tempColor.a = m_imageAlphaValues[i]*p_alpha;
			m_images[i].color = tempColor;
		}
	}
	
	public void FadeIn()
	{
		StartCoroutine(Fade(true));
	}
	
	public void FadeOut()
	{
		StartCoroutine(Fade(false));
	}
	
	private IEnumerator Fade(bool p_doFadeIn)
	{
		float t = 0;
		float timePassed = 0;
		
		while(t < 1)
		{
			t = timePassed/m_fadeTime;
			// Clamping makes the loop end with exactly factor 1 or 0 applied.
			if(t >= 1)t = 1;
			
			float tempT = (p_doFadeIn ? t : 1-t);
			SetAlphaAll(tempT);
			yield return new WaitForEndOfFrame();
			timePassed += Time.deltaTime;
		}

		SendMessageUpwards("FadingFinished", SendMessageOptions.DontRequireReceiver);
	}
}
