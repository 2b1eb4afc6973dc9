// Stands in for the Unity engine's math types (Vector2, Vector3, Quaternion, Color, Rect, Bounds, Ray, Mathf, Random).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);

		public float sqrMagnitude => x * x + y * y;

		public static Vector2 operator +(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x + p_b.x, p_a.y + p_b.y);
		public static Vector2 operator -(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x - p_b.x, p_a.y - p_b.y);
		public static Vector2 operator *(Vector2 p_a, float p_d) => new Vector2(p_a.x * p_d, p_a.y * p_d);
		public static bool operator ==(Vector2 p_a, Vector2 p_b) => (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector2 p_a, Vector2 p_b) => !(p_a == p_b);
		public static implicit operator Vector3(Vector2 p_v) => new Vector3(p_v.x, p_v.y, 0f);
		public static implicit operator Vector2(Vector3 p_v) => new Vector2(p_v.x, p_v.y);

		public static Vector2 Lerp(Vector2 p_a, Vector2 p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Vector2(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t);
		}

		public static float Angle(Vector2 p_a, Vector2 p_b) => Vector3.Angle(p_a, p_b);

		public override bool Equals(object p_other) => p_other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);

		public float this[int p_index]
		{
			get
			{
				switch (p_index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (p_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public Vector3 normalized
		{
			get
			{
				float mag = magnitude;
				return mag > 1e-5f ? this / mag : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
		public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
		public static Vector3 operator -(Vector3 p_a) => new Vector3(-p_a.x, -p_a.y, -p_a.z);
		public static Vector3 operator *(Vector3 p_a, float p_d) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
		public static Vector3 operator *(float p_d, Vector3 p_a) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
		public static Vector3 operator /(Vector3 p_a, float p_d) => new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d);
		public static bool operator ==(Vector3 p_a, Vector3 p_b) => (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 p_a, Vector3 p_b) => !(p_a == p_b);

		public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Vector3(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t, p_a.z + (p_b.z - p_a.z) * p_t);
		}

		public static float Dot(Vector3 p_a, Vector3 p_b) => p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z;

		public static Vector3 Cross(Vector3 p_a, Vector3 p_b) =>
			new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x);

		public static float Angle(Vector3 p_a, Vector3 p_b)
		{
			Vector3 a = p_a.normalized;
			Vector3 b = p_b.normalized;
			if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f)
			{
				return 0f;
			}
			return (float)(Math.Acos(Mathf.Clamp(Dot(a, b), -1f, 1f)) * Mathf.Rad2Deg);
		}

		public static float Distance(Vector3 p_a, Vector3 p_b) => (p_a - p_b).magnitude;
		public static Vector3 Scale(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);

		public override bool Equals(object p_other) => p_other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion operator *(Quaternion p_l, Quaternion p_r) => new Quaternion(
			p_l.w * p_r.x + p_l.x * p_r.w + p_l.y * p_r.z - p_l.z * p_r.y,
			p_l.w * p_r.y + p_l.y * p_r.w + p_l.z * p_r.x - p_l.x * p_r.z,
			p_l.w * p_r.z + p_l.z * p_r.w + p_l.x * p_r.y - p_l.y * p_r.x,
			p_l.w * p_r.w - p_l.x * p_r.x - p_l.y * p_r.y - p_l.z * p_r.z);

		public static Vector3 operator *(Quaternion p_q, Vector3 p_v)
		{
			// v + 2w(q x v) + 2 q x (q x v)
			Vector3 q = new Vector3(p_q.x, p_q.y, p_q.z);
			Vector3 t = Vector3.Cross(q, p_v) * 2f;
			return p_v + t * p_q.w + Vector3.Cross(q, t);
		}

		public static bool operator ==(Quaternion p_a, Quaternion p_b) => Dot(p_a, p_b) > 0.999999f;
		public static bool operator !=(Quaternion p_a, Quaternion p_b) => !(p_a == p_b);

		public static float Dot(Quaternion p_a, Quaternion p_b) => p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z + p_a.w * p_b.w;

		public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
		{
			Vector3 axis = p_axis.normalized;
			double half = p_angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float p_x, float p_y, float p_z) =>
			AngleAxis(p_y, Vector3.up) * AngleAxis(p_x, Vector3.right) * AngleAxis(p_z, Vector3.forward);

		public static Quaternion Euler(Vector3 p_euler) => Euler(p_euler.x, p_euler.y, p_euler.z);

		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix of Ry * Rx * Rz: m12 = -sin x, m02 / m22 give y, m10 / m11 give z.
				double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
				if (n < 1e-12)
				{
					return Vector3.zero;
				}
				double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
				double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qw * qz), m02 = 2 * (qx * qz + qw * qy);
				double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz), m12 = 2 * (qy * qz - qw * qx);
				double m22 = 1 - 2 * (qx * qx + qy * qy);
				double cx = Math.Sqrt(m10 * m10 + m11 * m11);
				double ex = Math.Atan2(-m12, cx), ey, ez;
				if (cx > 1e-6)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ey = m12 < 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
					ez = 0;
				}
				return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float WrapDegrees(double p_radians)
		{
			double deg = p_radians * (180.0 / Math.PI);
			deg -= Math.Floor(deg / 360.0) * 360.0;
			float result = (float)deg;
			return result >= 360f ? 0f : result;
		}

		public static Quaternion LookRotation(Vector3 p_forward, Vector3 p_up)
		{
			Vector3 f = p_forward.normalized;
			// A zero forward gives identity here without any message, whereas Unity also logs an
			// error that the look rotation viewing vector is zero.
			if (f.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(p_up, f);
			if (r.sqrMagnitude < 1e-10f)
			{
				r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.back, f);
			}
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			// Matrix columns are right, up, forward.
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return Normalized(q);
		}

		private static Quaternion Normalized(Quaternion p_q)
		{
			float n = (float)Math.Sqrt(Dot(p_q, p_q));
			return n < 1e-12f ? identity : new Quaternion(p_q.x / n, p_q.y / n, p_q.z / n, p_q.w / n);
		}

		public static Quaternion Lerp(Quaternion p_a, Quaternion p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			if (Dot(p_a, p_b) < 0f)
			{
				p_b = new Quaternion(-p_b.x, -p_b.y, -p_b.z, -p_b.w);
			}
			return Normalized(new Quaternion(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t,
				p_a.z + (p_b.z - p_a.z) * p_t, p_a.w + (p_b.w - p_a.w) * p_t));
		}

		public static Quaternion Inverse(Quaternion p_q)
		{
			float n = Dot(p_q, p_q);
			return new Quaternion(-p_q.x / n, -p_q.y / n, -p_q.z / n, p_q.w / n);
		}

		public override bool Equals(object p_other) =>
			p_other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float p_r, float p_g, float p_b)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = 1f;
		}

		public Color(float p_r, float p_g, float p_b, float p_a)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = p_a;
		}

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public static Color Lerp(Color p_a, Color p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Color(p_a.r + (p_b.r - p_a.r) * p_t, p_a.g + (p_b.g - p_a.g) * p_t,
				p_a.b + (p_b.b - p_a.b) * p_t, p_a.a + (p_b.a - p_a.a) * p_t);
		}

		public static Color operator -(Color p_a, Color p_b) => new Color(p_a.r - p_b.r, p_a.g - p_b.g, p_a.b - p_b.b, p_a.a - p_b.a);

		public static bool operator ==(Color p_a, Color p_b)
		{
			Color d = p_a - p_b;
			return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f;
		}

		public static bool operator !=(Color p_a, Color p_b) => !(p_a == p_b);

		public override bool Equals(object p_other) =>
			p_other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float p_x, float p_y, float p_width, float p_height)
		{
			x = p_x;
			y = p_y;
			width = p_width;
			height = p_height;
		}

		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

		public bool Contains(Vector2 p_point) => p_point.x >= xMin && p_point.x < xMax && p_point.y >= yMin && p_point.y < yMax;
		public bool Contains(Vector3 p_point) => Contains(new Vector2(p_point.x, p_point.y));

		public override string ToString() =>
			string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Bounds
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 p_center, Vector3 p_size)
		{
			m_center = p_center;
			m_extents = p_size * 0.5f;
		}

		public Vector3 center { get => m_center; set => m_center = value; }
		public Vector3 extents { get => m_extents; set => m_extents = value; }
		public Vector3 min => m_center - m_extents;
		public Vector3 max => m_center + m_extents;

		public void Encapsulate(Vector3 p_point)
		{
			Vector3 lower = min;
			Vector3 upper = max;
			lower = new Vector3(Math.Min(lower.x, p_point.x), Math.Min(lower.y, p_point.y), Math.Min(lower.z, p_point.z));
			upper = new Vector3(Math.Max(upper.x, p_point.x), Math.Max(upper.y, p_point.y), Math.Max(upper.z, p_point.z));
			m_center = (lower + upper) * 0.5f;
			m_extents = (upper - lower) * 0.5f;
		}
	}

	public struct Ray
	{
		private Vector3 m_origin;
		private Vector3 m_direction;

		public Ray(Vector3 p_origin, Vector3 p_direction)
		{
			m_origin = p_origin;
			m_direction = p_direction.normalized;
		}

		public Vector3 origin { get => m_origin; set => m_origin = value; }
		public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }

		public Vector3 GetPoint(float p_distance) => m_origin + m_direction * p_distance;
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float p_f) => Math.Abs(p_f);
		public static float Sin(float p_f) => (float)Math.Sin(p_f);
		public static float Cos(float p_f) => (float)Math.Cos(p_f);
		public static float Tan(float p_f) => (float)Math.Tan(p_f);
		public static float Asin(float p_f) => (float)Math.Asin(p_f);
		public static float Sqrt(float p_f) => (float)Math.Sqrt(p_f);
		public static float Pow(float p_f, float p_p) => (float)Math.Pow(p_f, p_p);
		public static float Round(float p_f) => (float)Math.Round(p_f);
		public static int RoundToInt(float p_f) => (int)Math.Round(p_f);
		public static float Sign(float p_f) => p_f >= 0f ? 1f : -1f;
		public static float Max(float p_a, float p_b) => p_a > p_b ? p_a : p_b;
		public static float Clamp(float p_value, float p_min, float p_max) => p_value < p_min ? p_min : (p_value > p_max ? p_max : p_value);
		public static float Clamp01(float p_value) => Clamp(p_value, 0f, 1f);
		public static float Lerp(float p_a, float p_b, float p_t) => p_a + (p_b - p_a) * Clamp01(p_t);
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();

		/// <summary>
		/// NextDouble never returns 1, so this stub gives values from 0 up to but not including 1,
		/// whereas Unity's Random.value can also return 1.
		/// </summary>
		public static float value => (float)s_random.NextDouble();

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_random.NextDouble() * 2.0 * Math.PI;
				double radius = Math.Sqrt(s_random.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}
	}
}
