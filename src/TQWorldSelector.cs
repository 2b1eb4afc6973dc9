/*
 * Runs the world menu for three worlds: a row of dots, a title and the rotating disk, switched by
 * tapping a side image or by swiping. Initialize must run first; it fills the per-world arrays,
 * places the dots, picks the world from TQStateTracker and fills the disk. Update turns touches
 * into SwitchWorld calls, which move the index with wrap-around, turn the disk and write the world
 * number back.
 */
using UnityEngine;

public class TQWorldSelector : MonoBehaviour
{
	private const string c_levelBasePath = "Levels";
	
	public TQWorldDot 		m_dotPrefab;
	public TQWorldSelectDisk m_disk;
	public GUIText 			m_worldTitle;
	
	private TQWorldDot[] 	m_dots;
	
	private int[] 			m_numLevels;
	
	private string[]		m_worldNames;
	private string[] 		m_worldTitles = new string[]{ "The Beginning", "A Quest for Glory", "Soon..." };
	
	private int				m_currentWorld;
	private int 			m_worldsTotal;
	
	private bool			m_isDraging;
	private bool 			m_worldClicked;
	
	public float 			m_dragThreshold;
	
	private Vector3 		m_startDragPosition;
	
	private bool			m_isUnlocked;
		
	public int NumLevels
	{
		get { return m_numLevels[m_currentWorld]; }	
	}
	
	public bool IsUnlocked
	{
		get { return IsWorldUnlocked( m_currentWorld ); }
	}
	
	public void Initialize()
	{
		string[] worlds = { "World1", "World2", "World3" };
		m_worldsTotal = worlds.Length;

		m_numLevels = new int[m_worldsTotal];
		m_worldNames = new string[m_worldsTotal];
		m_dots = new TQWorldDot[m_worldsTotal];
		
		m_isUnlocked = true;
	
		// Dots sit two dot-widths apart around the prefab's x; with 3 worlds the integer division
		// 3 / 2 = 1 places them at offsets of -1, 0 and +1 spacing.
		float startPos = m_dotPrefab.transform.position.x - ( m_worldsTotal / 2 * ( m_dotPrefab.transform.localScale.x * 2 ) );
		// create dots for each world
		for( int i = 0; i < m_worldsTotal; i++ )
		{
			// Every world except the last has 25 levels; the last has 0.
			m_numLevels[i] = i < m_worldsTotal - 1 ? 25 : 0;
			m_worldNames[i] 	= worlds[i];
	
			TQWorldDot dot = Instantiate( m_dotPrefab ) as TQWorldDot;
			dot.transform.parent = transform;

			Vector3 dotPos = dot.transform.position;
			dotPos.x = startPos + i * ( m_dotPrefab.transform.localScale.x * 2 );
			dot.transform.position = dotPos;
			
			m_dots[i] = dot;
		}
		
		// TQStateTracker's world number is 1-based; this index is 0-based.
		m_currentWorld = TQStateTracker.Instance.m_worldNr - 1;
		
		m_worldTitle.text = m_worldTitles[m_currentWorld];
		
		m_dots[m_currentWorld].IsOn = true;
		
		// set fonds
		Material mat = GTFontManager.Instance.GetFontMaterial( GTFontManager.GTFont.Fondamento_Large );
		mat.color = Color.white;
		m_worldTitle.font = GTFontManager.Instance.GetFont( GTFontManager.GTFont.Fondamento_Large );
		m_worldTitle.material = mat;
		
		InitImages();
	}
	
	private void InitImages()
	{
		// get last loaded world images
		int centerWorld = m_currentWorld;
		// Neighbours wrap around: with 3 worlds, index 0 has left neighbour 2 and right neighbour
		// 1.
		int leftWorld   = m_currentWorld - 1 >= 0 ? m_currentWorld - 1 : m_worldsTotal - 1;
		int rightWorld	= m_currentWorld + 1 < m_worldsTotal ? m_currentWorld + 1 : 0;
		
		string centerPath = c_levelBasePath + "/" + m_worldNames[centerWorld] + "/world_image";
		string leftPath = c_levelBasePath + "/" + m_worldNames[leftWorld] + "/world_image";
		string rightPath = c_levelBasePath + "/" + m_worldNames[rightWorld] + "/world_image";
		
		m_disk.SetAllImages( 
							centerPath, IsWorldUnlocked( centerWorld ),
							leftPath, IsWorldUnlocked( leftWorld ),
							rightPath, IsWorldUnlocked( rightWorld )
							);
	}
	
	public bool IsWorldUnlocked( int p_worldNum )
	{		
		bool isUnlocked = false;
			
		if ( p_worldNum == 0 )
		{
			isUnlocked = true;
		}
		else{
			// The key "World" + index names the previous world in 1-based numbering. Its solved
			// bitmask needs a bit for each of that world's levels, so with 25 levels it must reach
			// (1 << 25) - 1 = 33554431.
			int solved = PlayerPrefs.GetInt("World" + p_worldNum.ToString() + "Solved");
			
			if( solved >= ((1 << m_numLevels[p_worldNum - 1]) - 1))
			{
				isUnlocked = true;
			}
		}

		// A world with no levels counts as unlocked, whatever progress is saved.
		if(m_numLevels[p_worldNum] <= 0){
			isUnlocked = true;
		}
		
		return isUnlocked;
	}

	
	private void SwitchWorld(Direction p_direction)
	{
		m_dots[m_currentWorld].IsOn = false;
		
		int newWorldIndex = 0;
		
		if( p_direction == Direction.Next )
		{
			m_currentWorld = m_currentWorld + 1 < m_worldsTotal ? m_currentWorld + 1 : 0;
			// newWorldIndex is the world one beyond the new current one, whose image enters the
			// disk; e.g. going next from index 2 makes current 0 and loads index 1.
			newWorldIndex = m_currentWorld + 1 < m_worldsTotal ? m_currentWorld + 1 : 0;
		}
		else if( p_direction == Direction.Previous )
		{
			m_currentWorld = m_currentWorld - 1 >= 0 ? m_currentWorld - 1 : m_worldsTotal - 1;
			newWorldIndex = m_currentWorld - 1 >= 0 ? m_currentWorld - 1 : m_worldsTotal - 1;
		}
		m_isUnlocked = IsWorldUnlocked( m_currentWorld );
			
		string newImagePath = c_levelBasePath + "/" + m_worldNames[newWorldIndex] + "/world_image";
		if( p_direction == Direction.Next )
		{
			m_disk.GoToNextWorld( IsWorldUnlocked( newWorldIndex ), newImagePath );
		}
		else if( p_direction == Direction.Previous )
		{	
			m_disk.GoToPreviousWorld( IsWorldUnlocked( newWorldIndex ), newImagePath );
		}

		m_dots[m_currentWorld].IsOn = true;
		
		m_worldTitle.text = m_worldTitles[m_currentWorld];
		
		TQStateTracker.Instance.m_worldNr = m_currentWorld + 1;
		
		// SendMessageUpwards calls InitializeButtons on this object's components and on those of
		// its parents.
		SendMessageUpwards("InitializeButtons");
	}
	
	void Update()
	{
		// All input waits until the disk has finished turning.
		if(m_disk.IsRotating)
		{
			return;
		}
		
		if(!m_isDraging && Input.touchCount > 0)
		{
			if( Input.GetTouch (0).phase == TouchPhase.Began )
			{
				// A touch only starts a gesture in the left three quarters of the screen width.
				if( Input.GetTouch(0).position.x < Screen.width * 0.75f )
				{
					// The drag start is kept in viewport units, so m_dragThreshold is a fraction
					// of the screen.
					m_startDragPosition = Camera.main.ScreenToViewportPoint( Input.GetTouch(0).position );
					
					m_worldClicked = m_disk.HitTestRight( Input.GetTouch(0).position ) || m_disk.HitTestLeft( Input.GetTouch(0).position );
					
					m_isDraging = true;
				}
			}
		}
		
		
		if( m_isDraging )
		{
			if( Input.touchCount > 0 )
			{
				if(  Input.GetTouch (0).phase == TouchPhase.Ended || Input.GetTouch (0).phase == TouchPhase.Canceled )
				{
					Vector3 touchPosition = Input.GetTouch(0).position;
					
					m_isDraging = false;
					// A tap switches only if it began on a side image and ends on one: ending on
					// the left goes back, and ending on the right goes forward.
					if( m_worldClicked )
					{
						if( m_disk.HitTestLeft( touchPosition ) )
						{
							SwitchWorld( Direction.Previous );
						}
						else if( m_disk.HitTestRight( touchPosition ) )
						{
							SwitchWorld( Direction.Next );
						}
					}
					m_worldClicked = false;
				}
			}
			
			if(Input.touchCount > 0)
			{
				if(  Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary )
				{
					Vector3 dragDelta = Camera.main.ScreenToViewportPoint( Input.GetTouch(0).position ) - m_startDragPosition;
					// Dragging right past the threshold goes to the previous world and dragging
					// left to the next; each drag switches at most once because dragging stops.
					if( dragDelta.x > m_dragThreshold )
					{
						SwitchWorld( Direction.Previous );
						m_isDraging = false;
					}
					else if( dragDelta.x < -m_dragThreshold )
					{
						SwitchWorld( Direction.Next );
						m_isDraging = false;
					}
				}
			}
		}
	}

	private enum Direction
	{
		Next, Previous	
	}
}
