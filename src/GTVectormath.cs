/*
 * Rotates 2D vectors by an angle in radians through a small 2x2 matrix: Matrix2x2.Rotate builds a
 * counter-clockwise rotation, the * operator applies it, and RotateAroundPoint moves the vector so
 * the origin point is at zero, rotates it and moves it back.
 */
using UnityEngine;

public class GTVectormath
{
	public struct Matrix2x2
	{
		public float m_11;
		public float m_12;
		public float m_21;
		public float m_22;

		public static Matrix2x2 Rotate ( float angle )
		{
			Matrix2x2 result = new Matrix2x2 ();
			
			// Create rotation matrix:
			float c = Mathf.Cos ( angle );
			float s = Mathf.Sin ( angle);
			
			result.m_11 = c;
			result.m_12 = -s;
			result.m_21 = s;
			result.m_22 = c;
			
			return result;
		}
		
		public static Vector2 operator * (Vector2 p_vec, Matrix2x2 p_mat) 
		{
			// The vector is treated as a column on the right despite the operand order, so (1,0)
			// rotated by pi/2 gives (0,1).
			float x = p_mat.m_11 * p_vec.x + p_mat.m_12 * p_vec.y;
			float y = p_mat.m_21 * p_vec.x + p_mat.m_22 * p_vec.y;
			
			return new Vector2 ( x, y );
		} 
	}
	
	public static Vector2 Rotate ( Vector2 p_vec, float p_angle )
	{
		Matrix2x2 rot;

		rot = Matrix2x2.Rotate ( p_angle );

		return p_vec * rot;
	}

	public static Vector2 RotateAroundPoint ( Vector2 p_vec, Vector2 p_origin, float p_angle )
	{
		Vector2 tempVec;
		Matrix2x2 rot;

		tempVec = p_vec - p_origin;
		rot = Matrix2x2.Rotate ( p_angle );

		tempVec *= rot;

		return tempVec + p_origin;
	}
}
