// Stand-in for the Unity engine: objects, game objects, components, behaviours, the transform hierarchy and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class Object
	{
		private string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		internal static bool IsNull(Object p_object)
		{
			return ReferenceEquals(p_object, null) || p_object.m_destroyed;
		}

		public static implicit operator bool(Object p_object)
		{
			return !IsNull(p_object);
		}

		public static bool operator ==(Object p_a, Object p_b)
		{
			bool aNull = IsNull(p_a);
			bool bNull = IsNull(p_b);
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(p_a, p_b);
		}

		public static bool operator !=(Object p_a, Object p_b)
		{
			return !(p_a == p_b);
		}

		public override bool Equals(object p_other)
		{
			return p_other is Object ? this == (Object)p_other : (p_other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object p_original)
		{
			return Host.Instantiate(p_original, null, null);
		}

		public static Object Instantiate(Object p_original, Vector3 p_position, Quaternion p_rotation)
		{
			return Host.Instantiate(p_original, p_position, p_rotation);
		}

		/// <summary>
		/// Deferred to the end of the frame, as the engine does.
		/// </summary>
		public static void Destroy(Object p_object)
		{
			if(!IsNull(p_object))
			{
				Host.s_toDestroy.Add(p_object);
			}
		}

		public static Object FindObjectOfType(Type p_type)
		{
			Object[] found = FindObjectsOfType(p_type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// Live, active scene objects only.
		/// </summary>
		public static Object[] FindObjectsOfType(Type p_type)
		{
			List<Object> result = new List<Object>();
			foreach(GameObject go in Host.s_objects)
			{
				if(!go.m_active || !go.InScene)
				{
					continue;
				}
				if(p_type.IsAssignableFrom(typeof(GameObject)))
				{
					result.Add(go);
					continue;
				}
				foreach(Component c in go.m_components)
				{
					if(p_type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						result.Add(c);
					}
				}
			}
			return result.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_isPrefabRoot;

		/// <summary>
		/// This stub stores any string as the tag, whereas Unity throws when a tag that is not
		/// defined is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string p_name)
		{
			name = p_name;
			Transform t = new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			Host.s_objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)m_components[0]; }
		}

		public bool active
		{
			get { return m_active; }
			// Only the flag changes here, whereas Unity also runs OnEnable or OnDisable on the
			// object's behaviours when its active state changes.
			set { m_active = value; }
		}

		/// <summary>
		/// Not destroyed and not part of a prefab.
		/// </summary>
		internal bool InScene
		{
			get { return !m_destroyed && !transform.root.gameObject.m_isPrefabRoot; }
		}

		public void SetActiveRecursively(bool p_state)
		{
			m_active = p_state;
			foreach(Transform child in transform.m_children.ToArray())
			{
				child.gameObject.SetActiveRecursively(p_state);
			}
		}

		internal void Attach(Component p_component)
		{
			p_component.m_gameObject = this;
			m_components.Add(p_component);
			if(p_component is MonoBehaviour)
			{
				Host.s_behaviours.Add((MonoBehaviour)p_component);
			}
		}

		public Component AddComponent(Type p_type)
		{
			Component c = (Component)Activator.CreateInstance(p_type, true);
			Attach(c);
			if(c is MonoBehaviour)
			{
				Host.ComponentAdded((MonoBehaviour)c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type p_type)
		{
			foreach(Component c in m_components)
			{
				if(p_type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// This object and its descendants, active ones only.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> result = new List<T>();
			CollectInChildren(result);
			return result.ToArray();
		}

		private void CollectInChildren<T>(List<T> p_result) where T : Component
		{
			if(!m_active)
			{
				return;
			}
			foreach(Component c in m_components)
			{
				if(c is T && !c.m_destroyed)
				{
					p_result.Add((T)c);
				}
			}
			foreach(Transform child in transform.m_children)
			{
				child.gameObject.CollectInChildren(p_result);
			}
		}

		public static GameObject Find(string p_name)
		{
			foreach(GameObject go in Host.s_objects)
			{
				if(go.name == p_name && go.m_active && go.InScene)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string p_methodName, object p_value)
		{
			SendMessage(p_methodName, p_value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string p_methodName, SendMessageOptions p_options)
		{
			SendMessage(p_methodName, null, p_options);
		}

		public void SendMessage(string p_methodName, object p_value, SendMessageOptions p_options)
		{
			if(!Host.Send(this, p_methodName, p_value) && p_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + p_methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string p_methodName)
		{
			SendMessageUpwards(p_methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string p_methodName, object p_value)
		{
			SendMessageUpwards(p_methodName, p_value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string p_methodName, SendMessageOptions p_options)
		{
			SendMessageUpwards(p_methodName, null, p_options);
		}

		public void SendMessageUpwards(string p_methodName, object p_value, SendMessageOptions p_options)
		{
			bool received = false;
			for(Transform t = transform; t != null; t = t.parent)
			{
				received |= Host.Send(t.gameObject, p_methodName, p_value);
			}
			if(!received && p_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + p_methodName + " has no receiver!");
			}
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		/// <summary>
		/// Called on the copy after Instantiate has copied the fields.
		/// </summary>
		internal virtual void OnCloned()
		{
		}

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string p_methodName, object p_value)
		{
			m_gameObject.SendMessage(p_methodName, p_value);
		}

		public void SendMessage(string p_methodName, SendMessageOptions p_options)
		{
			m_gameObject.SendMessage(p_methodName, p_options);
		}

		public void SendMessageUpwards(string p_methodName)
		{
			m_gameObject.SendMessageUpwards(p_methodName);
		}

		public void SendMessageUpwards(string p_methodName, object p_value)
		{
			m_gameObject.SendMessageUpwards(p_methodName, p_value);
		}

		public void SendMessageUpwards(string p_methodName, SendMessageOptions p_options)
		{
			m_gameObject.SendMessageUpwards(p_methodName, p_options);
		}

		public void SendMessageUpwards(string p_methodName, object p_value, SendMessageOptions p_options)
		{
			m_gameObject.SendMessageUpwards(p_methodName, p_value, p_options);
		}

		public Renderer renderer
		{
			get { return m_gameObject.renderer; }
		}

		public Collider collider
		{
			get { return m_gameObject.collider; }
		}

		public Animation animation
		{
			get { return m_gameObject.animation; }
		}
	}

	public class Behaviour : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			// Only the flag changes here, whereas Unity also calls OnEnable or OnDisable on the
			// behaviour when it is toggled on an active game object.
			set { m_enabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator p_routine)
		{
			return Host.StartCoroutine(this, p_routine);
		}

		public Coroutine StartCoroutine(string p_methodName)
		{
			return StartCoroutine((IEnumerator)Host.FindMethod(GetType(), p_methodName, 0).Invoke(this, null));
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine c in Host.s_coroutines)
			{
				if(ReferenceEquals(c.m_owner, this))
				{
					c.m_done = true;
				}
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float p_seconds)
		{
			m_seconds = p_seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_waitFor;
		internal float m_resumeTime;
		internal int m_lastFrame;
		internal bool m_done;
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		/// <summary>
		/// Setting the parent keeps the world pose.
		/// </summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if(m_parent != null)
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = value;
				if(value != null)
				{
					value.m_children.Add(this);
				}
				position = pos;
				rotation = rot;
				m_localScale = value == null ? scale : Divide(scale, value.lossyScale);
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Transform root
		{
			get { return m_parent == null ? this : m_parent.root; }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int p_index)
		{
			return m_children[p_index];
		}

		public void LookAt(Vector3 p_target)
		{
			Vector3 dir = p_target - position;
			if(dir != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}

		public void Rotate(float p_x, float p_y, float p_z)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(p_x, p_y, p_z);
		}

		public void RotateAround(Vector3 p_point, Vector3 p_axis, float p_angle)
		{
			Quaternion q = Quaternion.AngleAxis(p_angle, p_axis);
			position = p_point + q * (position - p_point);
			rotation = q * rotation;
		}

		public Vector3 TransformPoint(Vector3 p_point)
		{
			Vector3 inParent = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p_point);
			return m_parent == null ? inParent : m_parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p_point)
		{
			Vector3 inParent = m_parent == null ? p_point : m_parent.InverseTransformPoint(p_point);
			return Divide(Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition), m_localScale);
		}

		public Vector3 InverseTransformDirection(Vector3 p_direction)
		{
			return Quaternion.Inverse(rotation) * p_direction;
		}

		private static Vector3 Divide(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_b.x != 0 ? p_a.x / p_b.x : 0, p_b.y != 0 ? p_a.y / p_b.y : 0, p_b.z != 0 ? p_a.z / p_b.z : 0);
		}
	}
}
