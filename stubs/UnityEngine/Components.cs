// Stand-in for the Unity engine: GUI elements, camera, box colliders and ray casts, meshes, renderers, audio,
// animation and assets. Plain: nothing is drawn, simulated or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 p_screenPosition)
		{
			return GetScreenRect().Contains(p_screenPosition);
		}

		public virtual Rect GetScreenRect()
		{
			return new Rect(0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Placed at its transform's viewport position, sized by its scale (a share of the screen) plus pixelInset.
	/// </summary>
	public sealed class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		public override Rect GetScreenRect()
		{
			Vector3 pos = transform.position;
			Vector3 scale = transform.lossyScale;
			Rect inset = pixelInset;
			float w = Screen.width;
			float h = Screen.height;
			return new Rect(pos.x * w - scale.x * w / 2 + inset.x, pos.y * h - scale.y * h / 2 + inset.y, scale.x * w + inset.width, scale.y * h + inset.height);
		}
	}

	/// <summary>
	/// Anchored at its upper left corner; each line is 20 pixels high and each character 10 pixels wide.
	/// </summary>
	public sealed class GUIText : GUIElement
	{
		internal static Material s_defaultMaterial;
		private Material m_material;

		public string text { get; set; } = "";
		public Font font { get; set; }
		public TextAlignment alignment { get; set; }
		public Vector2 pixelOffset { get; set; }

		public Material material
		{
			get
			{
				if(m_material != null)
				{
					return m_material;
				}
				if(font != null && font.material != null)
				{
					return font.material;
				}
				if(s_defaultMaterial == null)
				{
					s_defaultMaterial = new Material();
					s_defaultMaterial.name = "Font Material";
				}
				return s_defaultMaterial;
			}
			set { m_material = value; }
		}

		public override Rect GetScreenRect()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach(string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			Vector3 pos = transform.position;
			// Line height and character width are fixed numbers, so the rect ignores the font and
			// its size, where Unity measures the text with the font; the two lines "ab" and "cde"
			// give 2 lines and a longest line of 3, so 30 pixels wide and 40 high.
			float height = lines.Length * 20;
			return new Rect(pos.x * Screen.width + pixelOffset.x, pos.y * Screen.height + pixelOffset.y - height, longest * 10, height);
		}
	}

	/// <summary>
	/// A perspective camera looking along its local +Z.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;

		public static Camera main
		{
			get
			{
				foreach(Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)o;
					if(camera.enabled && camera.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		private float TanHalf
		{
			get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		private float Aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public Vector3 WorldToScreenPoint(Vector3 p_position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p_position - transform.position);
			float x = local.x / (local.z * TanHalf * Aspect);
			float y = local.y / (local.z * TanHalf);
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p_position)
		{
			return new Vector3(p_position.x / Screen.width, p_position.y / Screen.height, p_position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p_position)
		{
			Vector3 local = new Vector3((p_position.x * 2 - 1) * TanHalf * Aspect * p_position.z, (p_position.y * 2 - 1) * TanHalf * p_position.z, p_position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 p_position)
		{
			Vector3 local = new Vector3((p_position.x / Screen.width * 2 - 1) * TanHalf * Aspect, (p_position.y / Screen.height * 2 - 1) * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }

		public Transform transform
		{
			get { return collider == null ? null : collider.transform; }
		}
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 p_origin, Vector3 p_direction, out RaycastHit p_hit)
		{
			return Raycast(new Ray(p_origin, p_direction), out p_hit);
		}

		/// <summary>
		/// Nearest hit on the boxes of active box colliders; a box that holds the origin is not hit.
		/// </summary>
		public static bool Raycast(Ray p_ray, out RaycastHit p_hit)
		{
			p_hit = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach(Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				float distance;
				if(box.enabled && box.Intersect(p_ray, out distance) && distance < nearest)
				{
					nearest = distance;
					p_hit.collider = box;
					p_hit.distance = distance;
					p_hit.point = p_ray.GetPoint(distance);
				}
			}
			return p_hit.collider != null;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds result = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for(int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
					result.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
				}
				return result;
			}
		}

		/// <summary>
		/// Slab test in the box's own space, where a distance along the ray stays a world distance.
		/// </summary>
		internal bool Intersect(Ray p_ray, out float p_distance)
		{
			Vector3 origin = transform.InverseTransformPoint(p_ray.origin) - center;
			Vector3 dir = transform.InverseTransformPoint(p_ray.origin + p_ray.direction) - center - origin;
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			p_distance = 0;
			for(int axis = 0; axis < 3; axis++)
			{
				float half = Mathf.Abs(size[axis]) / 2;
				if(Mathf.Abs(dir[axis]) < 1e-9f)
				{
					if(origin[axis] < -half || origin[axis] > half)
					{
						return false;
					}
					continue;
				}
				float t1 = (-half - origin[axis]) / dir[axis];
				float t2 = (half - origin[axis]) / dir[axis];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if(near > far || near <= 0)
			{
				return false;
			}
			p_distance = near;
			return true;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int p_width, int p_height)
		{
			width = p_width;
			height = p_height;
		}
	}

	public sealed class TextAsset : Object
	{
		private byte[] m_bytes;

		public TextAsset(byte[] p_bytes)
		{
			m_bytes = p_bytes;
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}
	}

	public sealed class Material : Object
	{
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Material()
		{
			m_colors["_Color"] = Color.white;
		}

		public Material(Material p_source)
		{
			name = p_source.name;
			mainTexture = p_source.mainTexture;
			m_colors = new Dictionary<string, Color>(p_source.m_colors);
		}

		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return m_colors["_Color"]; }
			set { m_colors["_Color"] = value; }
		}

		public void SetColor(string p_propertyName, Color p_color)
		{
			m_colors[p_propertyName] = p_color;
		}
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }
	}

	public sealed class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private int[] m_triangles = new int[0];
		private Vector3[] m_normals = new Vector3[0];

		/// <summary>
		/// Changes only when RecalculateBounds is called; assigning vertices or triangles leaves
		/// the old value, while Unity recomputes the bounds when triangles are assigned.
		/// </summary>
		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set { m_triangles = (int[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = (Vector3[])value.Clone(); }
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.m_vertices = m_vertices;
			copy.m_uv = m_uv;
			copy.m_triangles = m_triangles;
			copy.m_normals = m_normals;
			copy.bounds = bounds;
			return copy;
		}

		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[m_vertices.Length];
			for(int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				Vector3 a = m_vertices[m_triangles[i]];
				Vector3 face = Vector3.Cross(m_vertices[m_triangles[i + 1]] - a, m_vertices[m_triangles[i + 2]] - a);
				for(int k = 0; k < 3; k++)
				{
					normals[m_triangles[i + k]] += face;
				}
			}
			for(int i = 0; i < normals.Length; i++)
			{
				normals[i] = normals[i].normalized;
			}
			m_normals = normals;
		}

		public void RecalculateBounds()
		{
			Bounds result = new Bounds(m_vertices.Length > 0 ? m_vertices[0] : Vector3.zero, Vector3.zero);
			foreach(Vector3 v in m_vertices)
			{
				result.Encapsulate(v);
			}
			bounds = result;
		}
	}

	/// <summary>
	/// mesh makes an own copy of the shared mesh on first use, as the engine does.
	/// </summary>
	public sealed class MeshFilter : Component
	{
		private Mesh m_sharedMesh;
		private Mesh m_mesh;

		public Mesh sharedMesh
		{
			get { return m_mesh ?? m_sharedMesh; }
			set { m_sharedMesh = value; m_mesh = null; }
		}

		public Mesh mesh
		{
			get
			{
				if(m_mesh == null && m_sharedMesh != null)
				{
					m_mesh = m_sharedMesh.Copy();
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}

		internal override void OnCloned()
		{
			m_sharedMesh = sharedMesh;
			m_mesh = null;
		}
	}

	/// <summary>
	/// material makes an own copy of the shared material on first read, as the engine does.
	/// </summary>
	public class Renderer : Component
	{
		private Material m_sharedMaterial;
		private bool m_ownsMaterial;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; m_ownsMaterial = false; }
		}

		public Material material
		{
			get
			{
				if(!m_ownsMaterial && m_sharedMaterial != null)
				{
					m_sharedMaterial = new Material(m_sharedMaterial);
				}
				m_ownsMaterial = true;
				return m_sharedMaterial;
			}
			set
			{
				m_sharedMaterial = value;
				m_ownsMaterial = true;
			}
		}

		internal override void OnCloned()
		{
			m_ownsMaterial = false;
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
	}

	public sealed class AudioClip : Object
	{
		public AudioClip(string p_name, float p_length)
		{
			name = p_name;
			length = p_length;
		}

		public float length { get; private set; }
	}

	/// <summary>
	/// Keeps track of what would sound: its clip from Play until Stop (or the clip's end unless it loops),
	/// and each one-shot for its clip's length.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		private bool m_playing;
		private float m_startTime;
		private List<KeyValuePair<AudioClip, float>> m_oneShots = new List<KeyValuePair<AudioClip, float>>();

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		public bool isPlaying
		{
			// After Play with no clip set, isPlaying stays true until Stop, whereas in Unity a
			// source without a clip does not play; with a clip it turns false once Time.time
			// reaches start plus length, so a 2-second clip played at time 5 reports true until 7.
			get { return m_playing && (loop || clip == null || Time.time < m_startTime + clip.length); }
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void PlayOneShot(AudioClip p_clip)
		{
			if(p_clip != null)
			{
				m_oneShots.Add(new KeyValuePair<AudioClip, float>(p_clip, Time.time + p_clip.length));
			}
		}

		internal List<string> PlayingClips()
		{
			List<string> result = new List<string>();
			if(isPlaying)
			{
				result.Add(clip == null ? "" : clip.name);
			}
			m_oneShots.RemoveAll(delegate(KeyValuePair<AudioClip, float> p_shot) { return Time.time >= p_shot.Value; });
			foreach(KeyValuePair<AudioClip, float> shot in m_oneShots)
			{
				result.Add(shot.Key.name);
			}
			return result;
		}

		internal override void OnCloned()
		{
			m_playing = false;
			m_oneShots = new List<KeyValuePair<AudioClip, float>>();
		}
	}

	/// <summary>
	/// Plays named clips of one second each; nothing moves.
	/// </summary>
	public sealed class Animation : Behaviour
	{
		private const float c_clipLength = 1f;
		private string m_clip;
		private float m_startTime = float.NegativeInfinity;

		public bool isPlaying
		{
			get { return m_clip != null && Time.time < m_startTime + c_clipLength; }
		}

		public void CrossFade(string p_clip)
		{
			m_clip = p_clip;
			m_startTime = Time.time;
		}

		public void Play()
		{
			// Restarts the one-second timer of the clip last given to CrossFade; before any
			// CrossFade isPlaying stays false, unlike Unity, where Play starts the component's
			// default clip.
			m_startTime = Time.time;
		}
	}
}
