/*
 * Turns a disk holding centre, left and right world images around a point on the vertical through
 * the centre image. CalculateStartingPositions finds that point and a step angle, and SetAllImages
 * replaces all three images. GoToNextWorld and GoToPreviousWorld shift the references, add an
 * image further out, and run RotateDisk to turn by one step while swapping light and dark colours.
 * The image that leaves view waits in m_tempImage until the turn ends.
 */
using UnityEngine;
using System.Collections;

public class TQWorldSelectDisk : MonoBehaviour
{
	public GUITexture m_worldImageCenter;
	public GUITexture m_worldImageLeft;
	public GUITexture m_worldImageRight;
	private GUITexture m_tempImage;
	public float m_translationDuration;
	
	private float m_baseAngle;
	private Vector2 m_rightStartPos;
	private Vector2 m_leftStartPos;
	private Vector2 m_centerStartPos;
	
	private Color m_lightColor;
	private Color m_darkColor;
	
	private bool m_isRotating;
	
	public bool IsRotating
	{
		get { return m_isRotating; }	
	}
	
	void Start()
	{
		m_isRotating = false;
		
		CalculateStartingPositions();
	}
	
	void CalculateStartingPositions()
	{
		// The light and dark colours are taken from the centre and right images as they are when
		// this is called.
		m_lightColor = m_worldImageCenter.color;
		m_darkColor = m_worldImageRight.color;
		// calculate angle and move amounts
		Vector3 centerPos = m_worldImageCenter.transform.position;
		Vector3 rightPos = m_worldImageRight.transform.position;
		Vector3 leftPos = m_worldImageLeft.transform.position;
		Vector2 vLeft 	= new Vector2(leftPos.x, leftPos.y);
		Vector2 vCenter = new Vector2(centerPos.x, centerPos.y);
		
		// calculate the center of the circle of which vLeft and vCenter are two points
		float x1 = vCenter.x;
		// This is the centre of the circle through both points, with x fixed under the centre
		// image, found by setting the squared distances equal; e.g. centre (0.5, 0.5) and left
		// (0.2, 0.4) give y1 = 0 and radius 0.5. Equal heights make the denominator zero.
		float y1 = ( (vLeft.x - vCenter.x)*(vLeft.x - vCenter.x) + vLeft.y*vLeft.y - vCenter.y*vCenter.y ) / ( 2f*(vLeft.y - vCenter.y) );
		
		Vector2 rotationCenter 	= new Vector2(x1, y1);			
		
		m_baseAngle = Vector2.Angle(vLeft - rotationCenter, vCenter - rotationCenter); 
		m_centerStartPos 	= vCenter;
		// New images start two steps either side of the centre position; RotateAroundPoint takes
		// the angle in radians.
		m_rightStartPos 	= GTVectormath.RotateAroundPoint(vCenter, rotationCenter, 2f * - m_baseAngle * Mathf.Deg2Rad); 
		m_leftStartPos 		= GTVectormath.RotateAroundPoint(vCenter, rotationCenter, 2f * m_baseAngle * Mathf.Deg2Rad);
		// Moving the disk would carry any images parented to it, so the positions read earlier are
		// written back below.
		transform.position 	= new Vector3(rotationCenter.x, rotationCenter.y, 1f);
		
		// only position the next and previous images, when starting the scene, so that tweeninig place is available in the static images of the menu
		m_worldImageCenter.transform.position 	= centerPos;
		m_worldImageLeft.transform.position 	= leftPos;
		m_worldImageRight.transform.position 	= rightPos;
	}
	
	public void SetAllImages( 	string p_pathCenter, bool p_centerUnlocked, 
								string p_pathLeft, bool p_leftUnlocked,
								string p_pathRight, bool p_rightUnlocked 
							)
	{
		CalculateStartingPositions();
		
		// New images are cloned from m_worldImageCenter, so they must be made before the old
		// images are destroyed.
		GUITexture centerImage 	= AddNewImage( p_centerUnlocked, p_pathCenter, m_centerStartPos ); 
		GUITexture leftImage  	= AddNewImage( p_leftUnlocked, p_pathLeft, m_leftStartPos );
		GUITexture rightImage 	= AddNewImage( p_rightUnlocked, p_pathRight, m_rightStartPos );
		
		leftImage.transform.position  = m_worldImageLeft.transform.position;
		rightImage.transform.position = m_worldImageRight.transform.position;
		
		
		// Only the centre image is lit; it keeps the alpha that marks it locked or unlocked.
		Color color = m_lightColor;
		color.a = centerImage.color.a;
		centerImage.color = color;
		
		Destroy(m_worldImageCenter.gameObject);
		Destroy(m_worldImageLeft.gameObject);
		Destroy(m_worldImageRight.gameObject);
		
		m_worldImageCenter 	= centerImage;
		m_worldImageLeft 	= leftImage;
		m_worldImageRight 	= rightImage;
	}
	
	/*
	 * creates a new instance of the prefab image 
	 */
	private GUITexture AddNewImage( bool p_isUnlocked, string p_imagePath, Vector2 p_startPos )
	{
		GUITexture newImage = Instantiate(m_worldImageCenter) as GUITexture;
		// Removes children copied from the template, such as an earlier lock label; Unity delays
		// Destroy until the end of the frame, so childCount stays the same during the loop.
		for( int i = 0; i < newImage.transform.childCount; i++)
		{
			Destroy(newImage.transform.GetChild(i).gameObject);
		}
		
		newImage.texture = Resources.Load(p_imagePath) as Texture;
		
		float alpha = 1f;
		
		// Locked worlds are drawn at 20% alpha with a label, centred by offsetting it by half its
		// screen width and height.
		if( !p_isUnlocked )
		{
			alpha = 0.2f;
			GameObject go = new GameObject("txt_world_locked");
			GUIText text = (GUIText)go.AddComponent( typeof( GUIText ) );
			text.alignment = TextAlignment.Center;
			text.font = GTFontManager.Instance.GetFont( GTFontManager.GTFont.Fondamento_Medium );
			Material mat = GTFontManager.Instance.GetFontMaterial( GTFontManager.GTFont.Fondamento_Medium );
			mat.color = Color.white;
			text.material = mat;
			
			text.text = "Complete the\nprevious world\nfirst!";
			
			
			Rect r = text.GetScreenRect();
			
			text.pixelOffset = new Vector2( r.width / -2, r.height / 2 );
			text.transform.parent = newImage.transform;
			text.transform.localPosition = Vector3.forward * 5;
			
		}
		newImage.transform.parent = transform;
		newImage.transform.position = new Vector3(p_startPos.x, p_startPos.y, newImage.transform.position.z);
		Color color = m_darkColor;
		color.a = alpha;
		newImage.color = color;
		
		return newImage;
	}
	
	public bool HitTestLeft( Vector3 p_position )
	{
		return m_worldImageLeft.HitTest( p_position );
	}
	
	public bool HitTestRight( Vector3 p_position )
	{
		return m_worldImageRight.HitTest( p_position );
	}
	
	
	public void GoToNextWorld( bool p_isUnlocked, string p_imagePath )
	{
		// store old image for removing
		m_tempImage = m_worldImageLeft;
		m_worldImageLeft = m_worldImageCenter;
		m_worldImageCenter = m_worldImageRight;
		m_worldImageRight = AddNewImage( p_isUnlocked, p_imagePath, m_rightStartPos );
		
		
		StartCoroutine(RotateDisk( m_baseAngle, m_worldImageLeft));
	}
	
	public void GoToPreviousWorld( bool p_isUnlocked, string p_imagePath )
	{	
		// store old image for removing
		m_tempImage = m_worldImageRight;
		m_worldImageRight = m_worldImageCenter;
		m_worldImageCenter = m_worldImageLeft;
		m_worldImageLeft = AddNewImage( p_isUnlocked, p_imagePath, m_leftStartPos );
		
		// This mirrors GoToNextWorld: it turns by minus one step and darkens the old centre image,
		// which is now on the right.
		StartCoroutine(RotateDisk(-m_baseAngle, m_worldImageRight));
	}
	
	IEnumerator RotateDisk(float p_angle, GUITexture p_imageToDarken)
	{
		TQMenuAudio.Instance.PlayGrind();
		m_isRotating = true;
		float t = 0f;
		float timePassed = 0f;
		Vector3 startAngles = transform.eulerAngles; 
		
		// t is set before the frame wait and tested after it, so the last pass can use t above 1,
		// which both Lerps clamp; e.g. 0.5 s at 0.2 s frames runs t = 0, 0.4, 0.8, 1.2.
		while(t <= 1f)
		{
			t = timePassed / m_translationDuration;
			
			float angle = Mathf.Lerp(0f, p_angle, t);
			
			transform.eulerAngles = startAngles + new Vector3( 0f, 0f, angle);
			
			// lerp between light and dark colors, keeping each image's alpha
			Color darkColor = Color.Lerp( m_lightColor, m_darkColor, t );
			darkColor.a = p_imageToDarken.color.a;
			p_imageToDarken.color = darkColor;
			
			Color lightColor = Color.Lerp( m_darkColor, m_lightColor, t);
			lightColor.a = m_worldImageCenter.color.a;
			m_worldImageCenter.color = lightColor;
			
			yield return new WaitForEndOfFrame();
			timePassed += Time.deltaTime;
		}
		
		// Snaps to the exact target angle before removing the image that left view.
		transform.eulerAngles = startAngles + new Vector3( 0f, 0f, p_angle);
		Destroy(m_tempImage.gameObject);
		m_isRotating = false;
	}
}
