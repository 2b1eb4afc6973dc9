/*
 * Plays menu music and the click and grind effects through one AudioSource, following the music
 * and sound switches in TQStateTracker.
 */
using UnityEngine;

public class TQMenuAudio : MonoBehaviour {

	private static TQMenuAudio s_instance;
	private AudioSource m_source;
	public AudioClip m_click;
	public AudioClip m_grind;

	public static TQMenuAudio Instance
	{
		get
		{
			// Unity's bool test also treats a destroyed instance as missing, so the lookup runs
			// again.
			if(!s_instance)
			{
				object[] result = FindObjectsOfType(typeof(TQMenuAudio));
				
				if(result.Length <= 0)
				{
					Debug.LogError("There is no Gameobject for TQGameController active!");
				}
				else if(result.Length > 1)
				{
					Debug.LogError("There is more than one instance of TQGameController active!");
				}
				else
				{
					s_instance = (TQMenuAudio) result[0];
				}
			}
			return s_instance;
		}
	}
	private void Start()
	{
		m_source = GetComponent<AudioSource>();
		
		if(TQStateTracker.Instance.MusicOn)
		{
			m_source.Play();
		}
	}
	
	public void StopMusic()
	{
		m_source.Stop();
	}
	/// <summary>
	/// Unlike Start, StartMusic and StopMusic ignore the music switch.
	/// </summary>
	public void StartMusic()
	{
		m_source.Play();
	}
	
	public void PlayClick()
	{
		if(TQStateTracker.Instance.SoundOn)
		{
			// PlayOneShot layers the effect over the music without stopping it.
			m_source.PlayOneShot(m_click);
		}
	}
	
	public void PlayGrind()
	{
		if(TQStateTracker.Instance.SoundOn)
		{
			m_source.PlayOneShot(m_grind);
		}
	}
}
