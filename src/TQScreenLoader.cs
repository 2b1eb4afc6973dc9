/*
 * Creates the menu screen that the state tracker names, loading it from Resources. If the outro
 * flag is set, it also creates the intro manager and plays its screens as the outro. It then
 * removes itself.
 */
using UnityEngine;

public class TQScreenLoader : MonoBehaviour 
{
	public TQIntroManager m_introManagerPrefab;

	// Use this for initialization
	void Start () 
	{
		Instantiate(Resources.Load(TQStateTracker.Instance.CurrentMenuScreen));
		if(TQStateTracker.Instance.m_showOutro)
		{
			Instantiate(m_introManagerPrefab);
			TQIntroManager.Instance.LoadScreens(1,999);
			TQIntroManager.Instance.Activate(null);
		}
		Destroy(gameObject);
	}
}
