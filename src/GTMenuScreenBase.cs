/*
 * Base for menu screens that slide horizontally in from x = -1 to 0 and out again, then replace
 * themselves with the next screen. Start slides in when the SlideIn flag is set. SlideOut, called
 * by subclasses, leads through TransitionFinished to SlideOutFinished and SwitchScreen, which
 * spawns m_nextScreen and destroys this object. Subclasses override the Finished hooks to act when
 * a slide ends.
 */
using UnityEngine;
using System.Collections;

public class GTMenuScreenBase : MonoBehaviour {
	/// <summary>
	/// Values are bit flags, so SlideIn_ScrollIn holds both, and Start tests membership with a
	/// mask.
	/// </summary>
	public enum InTransition
	{
		None = 0x00,
		SlideIn = 0x01,
		ScrollIn = 0x02,
		SlideIn_ScrollIn = SlideIn|ScrollIn,
	}
		
	public enum OutTransition
	{
		None = 0x00,
		SlideOut = 0x01,
		ScrollOut = 0x02,
		SlideOut_ScrollOut = SlideOut|ScrollOut,
	}
	
	
	public InTransition m_inTransition;
	public OutTransition m_outTransition;
	
	public float m_transitionTime;
	
	public GTSimpleObjectTween m_buttonContainer;
	
	protected PageState m_state;
	protected bool m_active;
	/// <summary>
	/// Must be assigned before a slide out finishes, since SwitchScreen instantiates it.
	/// </summary>
	protected GTMenuScreenBase m_nextScreen;
	
	protected enum PageState
	{
		Idle,
		TransitionIn,
		TransitionOut
	}

	// Use this for initialization
	protected virtual void Start () 
	{
		m_active = false;
		m_nextScreen = null;
		
		if((m_inTransition & InTransition.SlideIn) == InTransition.SlideIn){SlideIn();}		
	}

	protected void SlideIn()
	{
		m_state = PageState.TransitionIn;
		
		Vector3 start = new Vector3(-1,0,0);
		Vector3 end = new Vector3(0,0,0);
		
		StartCoroutine(Slide(start, end));
	}
	
	protected void SlideOut()
	{
		m_state = PageState.TransitionOut;
		
		Vector3 start = new Vector3(0,0,0);
		Vector3 end = new Vector3(-1,0,0);
		StartCoroutine(Slide(start, end));
	}
	
	protected IEnumerator Slide(Vector3 p_start, Vector3 p_end)
	{
		float t = 0;
		float timePassed = 0;
		// The loop ends on the frame t reaches 1, so a zero transition time ends after one frame.
		// The position is then snapped to p_end in case the last lerp overshot or fell short.
		while(t < 1)
		{
			if(m_transitionTime == 0)t = 1;
			else t = timePassed/m_transitionTime;
			
			transform.position = Vector3.Lerp(p_start, p_end, t);
			
			timePassed += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		transform.position = p_end;
		
		TransitionFinished();
	}
	
	/// <summary>
	/// m_state, set by SlideIn or SlideOut, picks which hook runs; in Idle neither runs.
	/// </summary>
	protected void TransitionFinished()
	{
		if(m_state == PageState.TransitionIn)
		{
			SlideInFinished();
		}
		else if(m_state == PageState.TransitionOut)
		{
			SlideOutFinished();
		}
	}
	
	protected virtual void SlideInFinished()
	{
		m_state = PageState.Idle;
	}
	
	protected virtual void SlideOutFinished()
	{
		SwitchScreen();
	}
	
	protected virtual void SwitchScreen()
	{
		GameObject.Instantiate(m_nextScreen);
		Destroy(gameObject);
	}
	
	protected virtual void SwitchScreen(InTransition p_transition)
	{
		// Setting the field right after Instantiate works because the new screen's Start, which
		// reads it, runs later.
		GTMenuScreenBase page = GameObject.Instantiate(m_nextScreen) as GTMenuScreenBase;
		
		if(page == null)
		{
			return;
		}
		
		page.m_inTransition = p_transition;
		Destroy(gameObject);
	}
}
