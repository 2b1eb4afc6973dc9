/*
 * Moves this object between m_start and m_end over m_time seconds: TweenIn goes from start to end
 * and TweenOut goes back. The first frame shows t = 0 because time advances only after the yield.
 */
using UnityEngine;
using System.Collections;

public class GTSimpleObjectTween : MonoBehaviour {
	public Vector3 m_start;
	public Vector3 m_end;
	
	public float m_time;
	
	public void TweenIn()
	{
		StartCoroutine(Tween(true));
	}
	
	public void TweenOut()
	{
		StartCoroutine(Tween(false));
	}
	
	private IEnumerator Tween(bool p_forward)
	{
		float t = 0;
		float timePassed = 0;
		
		while(t < 1)
		{
			t = timePassed/m_time;
			if(t > 1)t = 1;
			
			float tFinal = (p_forward ? t : 1-t);
			
			Vector3 current = Vector3.Lerp(m_start, m_end, tFinal);
			transform.position = current;
			
			yield return new WaitForEndOfFrame();
			timePassed += Time.deltaTime;
		}
	}
}
