/*
 * Scrolls two GUI textures sideways at m_speed units per second; Start places them one unit apart,
 * and each frame both move the same amount, with a texture that reaches x -0.5 wrapping ahead.
 */
using UnityEngine;

public class GTScrollingGUITexture : MonoBehaviour {

	public GUITexture m_tex1;
	public GUITexture m_tex2;
	public float m_speed;

	// Use this for initialization
	void Start () 
	{
		Vector3 pos;
		pos = m_tex1.transform.position;
		pos.x = .5f;
		m_tex1.transform.position = pos;
		pos.x = 1.5f;
		m_tex2.transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () {
		float velocity;

		velocity = Time.deltaTime * m_speed;

		MoveTexture ( m_tex1, velocity );
		MoveTexture ( m_tex2, velocity );
	}

	// PRIVATE

	private void MoveTexture ( GUITexture p_texture, float p_velocity )
	{
		Vector3 pos;
		
		pos = p_texture.transform.position;
		pos.x += p_velocity;
		if ( pos.x <= -.5f )
		{
			// Adding 2 moves a texture from -0.5 to 1.5, one unit right of its partner, which sits
			// at 0.5 at that moment.
			pos.x += 2.0f;
		}

		p_texture.transform.position = pos;
	}
}
