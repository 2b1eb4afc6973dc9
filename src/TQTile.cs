/*
 * Gives each tile one of three static materials shared by all tiles: normal, lit and darkened.
 * Awake loads the world's shared material by world number and builds the lit and darkened copies;
 * Start puts the normal one on all child renderers and may start a UV animation on m_animatedPart.
 * Highlight and Darken swap between the shared materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TQTile : MonoBehaviour {
	
	//private fields
	private TQTileType m_type;
	private List<Material> m_materials;
	private Color m_baseMaterialColor;
	private static Material s_sharedMaterialNormal = null;
	private static Material s_sharedMaterialLit = null;
	private static Material s_sharedMaterialDarkened = null;
	private TQCubePiece m_parentPiece = null;
	
	public bool m_isAnimated = false;
	public GameObject m_animatedPart = null;
	
	public TQCubePiece ParentPiece {
		get { 
			if (m_parentPiece == null) {
				m_parentPiece = transform.parent.GetComponent<TQCubePiece>();
			}
			
			return m_parentPiece; 
		}
	}
	
	public TQTileType TileType {
		set { m_type = value; }
		get { return m_type; }
	}

	/// <summary>
	/// Runs per tile; the static lit and darkened copies are made again only when the world's
	/// material changes, so all tiles share one set.
	/// </summary>
	void Awake() {
		string worldNr = TQStateTracker.Instance.m_worldNr.ToString();
		string nameString = "World " + worldNr + "/Materials/world" + worldNr + "_shared_mat";
		Material normal = Resources.Load(nameString) as Material;
		// Skips rebuilding when the same material is loaded and the copies already exist.
		if (normal == s_sharedMaterialNormal && s_sharedMaterialLit != null) return;
		s_sharedMaterialNormal = normal;
		
		s_sharedMaterialLit = new Material(s_sharedMaterialNormal);
		s_sharedMaterialDarkened = new Material(s_sharedMaterialNormal);
		s_sharedMaterialLit.color = Color.yellow;
		s_sharedMaterialDarkened.color = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	void Start () {
		ApplyMaterial(s_sharedMaterialNormal);
		
		if (m_isAnimated) {
			if (m_animatedPart != null) {
				StartCoroutine(MoveUVs());
			}
		}
	}
	
	private IEnumerator MoveUVs() {
		// Start frame from 0 to 8, so tiles step through the frames at different phases.
		int rnd = (int)(Random.value * 100.0f % 9.0f);
		Vector2 offset = new Vector2(0, 0);
		
		MeshFilter filter = m_animatedPart.GetComponent<MeshFilter>();
		Vector2[] uvs = filter.mesh.uv;//meshfilter.uv
		Vector2[] newUVs = new Vector2[uvs.Length];
		
		// Frame size comes from the first three UVs, taking uv[1] as the x neighbour of uv[0] and
		// uv[2] as its y neighbour.
		float xscale = uvs[1].x - uvs[0].x;
		float yscale = uvs[2].y - uvs[0].y;
		
		while (true) {
			// Steps 7 frames per second through 9 frames in a 3x3 grid; integer division by -3
			// gives rows 0, -1 or -2. At 1 s with rnd 3, index is 10 % 9 = 1, column 1, row 0.
			int index = (int)((Time.timeSinceLevelLoad * 7.0f + rnd) % 9.0f);
			
			float xOff = (index % 3);
			float yOff = ( index / -3);

			offset = new Vector2(xOff * xscale + .0092f * xOff, yOff * yscale + .0092f * yOff);
			
			for (int i = 0; i < uvs.Length; ++i) {
				// Offsets are added to the original UVs each frame, so they never accumulate.
				newUVs[i] = uvs[i] + offset;
			}
			
			filter.mesh.uv = newUVs;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void ApplyMaterial(Material p_material) {
		Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in childRenderers) {
			renderer.material = p_material;
		}
	}
	
	public void Initialize() {

	}
	
	public void Highlight(bool p_doHighlight) {
		ApplyMaterial(p_doHighlight ? s_sharedMaterialLit : s_sharedMaterialNormal);
	}
	
	public void Darken(bool p_doDarken) {
		// Switching either state off restores the normal material, so highlight and darkening
		// replace each other.
		ApplyMaterial(p_doDarken ? s_sharedMaterialDarkened : s_sharedMaterialNormal);
	}
}
