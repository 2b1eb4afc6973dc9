/*
 * A level button in the level-select list. It shows its level number as the label and shows the
 * saved rating as zero to three stars. When pressed, it stores its level number in the state
 * tracker before running the shared button action.
 */
using UnityEngine;

public class TQLevelButton : GTButton
{
	public GameObject m_star1,
					m_star2,
					m_star3;
	private LevelRating m_rating;
	private int m_levelNum;
	public LevelRating Rating 
	{ 
		get { return m_rating; } 
		set 
		{
			m_rating = value;
			switch ( m_rating )
			{
			case LevelRating.None:
				m_star1.active = m_star2.active = m_star3.active = false;
				break;
			case LevelRating.Bronze:
				m_star2.active = m_star3.active = false;
				m_star1.active = true;
				break;
			case LevelRating.Silver:
				m_star3.active = false;
				m_star1.active = m_star2.active = true;
				break;
			case LevelRating.Gold:
				m_star1.active = m_star2.active = m_star3.active = true;
				break;
			}
		}
	}
	public int LevelNum { get { return m_levelNum; } set { m_levelNum = value; m_text.text = m_levelNum.ToString(); } }
	// Use this for initialization
	protected override void Start () 
	{
		// Reapplies the rating so that stars set before Start match the stored value. The label is
		// dimmed to 10% alpha when the button is disabled.
		Rating = m_rating;
		m_text.text = m_levelNum.ToString();
		Material pMat = new Material(GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Medium));
		pMat.color = m_enabled ? Color.white : new Color(1,1,1,0.1f);
		m_text.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Medium);
		m_text.material = pMat;
		base.Start();
	}
	
	protected override void ExecuteAction()
	{
		// The level number must be stored before the base action runs, because that action starts
		// the level from the tracker's value.
		TQStateTracker.Instance.m_levelNr = m_levelNum;
		base.ExecuteAction();
	}
}
