/*
 * Decides once, in Start, from the world and level numbers in TQStateTracker, which tutorial
 * component to attach to its own game object; when none applies, the arrow and scroll objects are
 * switched off instead. The Steve and teabag objects are only stored by the two setters and read
 * back through the getters, so they stay null until some other code sets them.
 */
using UnityEngine;

/// <summary>
/// Holds the tutorial arrow and scroll and knows where Steve and the teabag are; adds the tutorial
/// script of the first three levels of world 1, which receives the game's tutorial messages.
/// </summary>
public class TQScriptController : MonoBehaviour
{
	public enum ArrowTarget
	{
		None,
		Steve,
		Teabag
	}
	
	private static TQScriptController s_instance;
	
	public TQTutorialArrow m_arrow;
	public TQTutorialScroll m_scroll;
	
	private GameObject m_steve;
	private GameObject m_teabag;
	
	public static TQScriptController Instance
	{
		get{
			// An instance is cached only when exactly one is found; with none or several it logs
			// an error, returns null and searches the scene again on the next read.
			if (s_instance == null)
			{
				object[] result = FindObjectsOfType(typeof(TQScriptController));
				
				if (result.Length <= 0)
				{
					Debug.LogError("There is no Gameobject for TQScriptController active!");
				}
				else if (result.Length > 1)
				{
					Debug.LogError("There is more than one instance of TQScriptController active!");
				}
				else
				{
					s_instance = (TQScriptController) result[0];
				}
			}
			return s_instance;
		}
	}
	
	public GameObject Steve
	{
		get { return m_steve; }
	}
	
	public GameObject Teabag
	{
		get { return m_teabag; }
	}
	
	void Start()
	{
		System.Type tutorial = null;
		if (TQStateTracker.Instance.m_worldNr == 1)
		{
			switch (TQStateTracker.Instance.m_levelNr)
			{
				case 1:
					tutorial = typeof(TQTutorial1Script);
					break;
				case 2:
					tutorial = typeof(TQTutorial2Script);
					break;
				case 3:
					tutorial = typeof(TQTutorial3Script);
					break;
			}
		}
		
		if (tutorial != null)
		{
			gameObject.AddComponent(tutorial);
		}
		else
		{
			m_arrow.gameObject.SetActiveRecursively(false);
			m_scroll.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void SetStevePosition(GameObject p_steve)
	{
		m_steve = p_steve;
	}
	
	public void SetTeabagPosition(GameObject p_teabag)
	{
		m_teabag = p_teabag;
	}
}
