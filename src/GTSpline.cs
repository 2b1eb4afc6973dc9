/*
 * Builds a path from linear, quadratic and cubic Bezier segments and samples it by a position t in
 * 0..1. Each AddSegment appends a segment and adds its estimated length to a running total.
 * Interpolate turns t into a distance along that total, finds the segment holding it and passes
 * that segment a local fraction. Copies clone every segment, so translating a copy leaves the
 * original unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class GTSpline {

	/// <summary>
	/// Sum of all segment lengths, kept in step by AddSegment and the copy constructor; Interpolate
	/// scales t by it.
	/// </summary>
	private float m_lengthTotal;
	private List<GTSplineSegment> m_segments = new List<GTSplineSegment>();

	public GTSpline(){}

	public GTSpline ( GTSpline p_original )
	{
		foreach ( GTSplineSegment spline in p_original.m_segments ) {
			m_segments.Add (GTSplineSegment.Copy(spline));
		}
		m_lengthTotal = p_original.m_lengthTotal;
	}
	
	public void AddSegment(Vector3 p_P1, Vector3 p_P2)
	{
		GTLinearSplineSegment s = new GTLinearSplineSegment (p_P1, p_P2);

		m_segments.Add (s);
		m_lengthTotal += s.Length;
	}
	public void AddSegment(Vector3 p_P1, Vector3 p_controll, Vector3 p_P2)
	{
		GTQuadraticSplineSegment s = new GTQuadraticSplineSegment (p_P1, p_controll, p_P2);

		m_segments.Add (s);
		m_lengthTotal += s.Length;
	}
	public void AddSegment(Vector3 p_P1, Vector3 p_P2, Vector3 p_controll1, Vector3 p_controll2)
	{
		// Callers pass the end point before the two control points, but the cubic constructor
		// expects it last, so the arguments are reordered here.
		GTCubicSplineSegment s = new GTCubicSplineSegment (p_P1, p_controll1, p_controll2, p_P2);
		
		m_segments.Add (s);
		m_lengthTotal += s.Length;
	}

	public void MoveSplineToTarget(Vector3 p_target, float p_anchorPosition)
	{
		Vector3 anchorPoint;
		Vector3 translation;

		// Every segment is shifted by one offset so the point at p_anchorPosition lands on
		// p_target, e.g. anchor 0 puts the path start on the target; a translation keeps the
		// lengths, so m_lengthTotal stays valid.
		anchorPoint = Interpolate ( p_anchorPosition );
		translation = p_target - anchorPoint;
		foreach ( GTSplineSegment segment in m_segments )
		{
			segment.Translate ( translation );
		}
	}

	public Vector3 Interpolate ( float t )
	{
		float posOnSpline, curLength;
		GTSplineSegment curSegment;

		// constrain position:
		if ( t < 0 ) {
			t = 0;
		} else if ( t > 1.0f ) {
			t = 1.0f;
		}

		// Example: segments of length 2 and 3 (total 5) and t = 0.6 give posOnSpline 3; the first
		// segment ends at 2, so curLength becomes 2 and the second segment is picked with local t
		// (3-2)/3, about 0.33.
		posOnSpline = m_lengthTotal * t;

		curLength = 0;
		curSegment = null;
		// Select current segment:
		foreach ( GTSplineSegment segment in m_segments )
		{
			// check if the current length + segment length is bigger than the
			// target point:
			if ( (curLength + segment.Length) >= posOnSpline )
			{
				// If so, store the current segment.
				curSegment = segment;
				// And stop looping:
				break;
			} else {
				// ... else, add the current segment length to the
				// current length and continue:
				curLength += segment.Length;
			}
		}

		// check if there was even a selected segment:
		// if not, something bad happened and we'll have to print a warning and return zero.
		if ( curSegment == null ) {
			// Reached when, for example, no segment has been added yet.
			Debug.LogWarning ( "Bezier path segment could not be selected!" );
			return Vector3.zero;
		}

		// if there was a segment found, interpolate from the distance of the segment start to the point:
		// first, we get the position between 0 and 1 by scaling the current position with the current segment length:
		float remainder = (posOnSpline - curLength)/curSegment.Length;

		// The chosen segment is the first whose end reaches posOnSpline, so the local fraction
		// lies in 0..1.
		return curSegment.Interpolate ( remainder );
	}

	public GTSpline Copy ()
	{
		return new GTSpline ( this );
	}
	

	
	public void DebugDrawPath()
	{
		float i;
		
		// Draws yellow lines between samples 0.01 apart in t; the last next sample can pass 1 and
		// is clamped to the path end by Interpolate.
		for ( i = 0; i < 1.0f; i += .01f)
		{
			Vector3	curPos;
			Vector3 nextPos;
			
			curPos = Interpolate ( i );
			nextPos = Interpolate ( i  + .01f);
			
			Debug.DrawLine ( curPos, nextPos, Color.yellow );
		}
		

	}
}

/// <summary>
/// A curve from m_P1 to m_P2; m_length starts as their straight distance, and curved subclasses
/// overwrite it with their own estimate.
/// </summary>
public abstract class GTSplineSegment
{
	protected Vector3 m_P1;
	protected Vector3 m_P2;
	protected float m_length;

	protected GTSplineSegment(Vector3 p_P1, Vector3 p_P2)
	{
		m_P1 = p_P1;
		m_P2 = p_P2;
		m_length = (m_P1 - m_P2).magnitude;
	}
	
	protected GTSplineSegment ( GTSplineSegment p_original )
	{
		m_P1 = p_original.m_P1;
		m_P2 = p_original.m_P2;
		m_length = p_original.m_length;
	}

	public float Length
	{
		get
		{
			return m_length;
		}
	}

	public Vector3 StartPoint
	{
		get
		{
			return m_P1;
		}
	}

	public Vector3 EndPoint
	{
		get
		{
			return m_P2;
		}
	}
	
	public abstract Vector3 Interpolate(float t);
	public abstract void Translate( Vector3 p_translate );

	/// <summary>
	/// Picks the copy constructor by exact runtime type; any type that is not linear or quadratic
	/// takes the cubic branch.
	/// </summary>
	public static GTSplineSegment Copy ( GTSplineSegment p_original )
	{
		GTSplineSegment newInstance;
		System.Type type = p_original.GetType ();

		if (type == typeof(GTLinearSplineSegment)) 
		{
			newInstance = new GTLinearSplineSegment ((GTLinearSplineSegment)p_original);
		} else if (type == typeof(GTQuadraticSplineSegment))
		{
			newInstance = new GTQuadraticSplineSegment((GTQuadraticSplineSegment)p_original);
		} else {
			newInstance = new GTCubicSplineSegment((GTCubicSplineSegment)p_original);		
		}
		return newInstance;
	}
}


public class GTLinearSplineSegment : GTSplineSegment
{
	public GTLinearSplineSegment(Vector3 p_P1, Vector3 p_P2)
	:base(p_P1, p_P2)
	{

	}
	
	public GTLinearSplineSegment ( GTLinearSplineSegment p_original )
	:base(p_original)
	{
		
	}

	public override Vector3 Interpolate(float t)
	{
		return Vector3.Lerp(m_P1, m_P2, t);
	}

	public override void Translate (Vector3 p_translate)
	{
		m_P1 += p_translate;
		m_P2 += p_translate;
	}
}

public class GTQuadraticSplineSegment: GTSplineSegment
{
	private Vector3 m_controll;

	public GTQuadraticSplineSegment(Vector3 p_P1, Vector3 p_controll, Vector3 p_P2)
	:base(p_P1, p_P2)
	{
		// control point location is relative
		m_controll = p_controll;

		// The length is the two legs of the control polygon, which by the triangle inequality is
		// never below the straight P1 to P2 distance.
		m_length = (m_P1 - m_controll).magnitude + (m_P2 - m_controll).magnitude;
	}

	public GTQuadraticSplineSegment ( GTQuadraticSplineSegment p_original )
	:base(p_original)
	{
		m_controll = p_original.m_controll;
	}

	public override Vector3 Interpolate(float t)
	{
		Vector3 p;
		
		// The weights (1-t)^2, 2(1-t)t and t^2 sum to 1, so t = 0 gives P1 and t = 1 gives P2; t =
		// 0.5 gives 0.25 P1 + 0.5 control + 0.25 P2.
		p = (((1.0f - t) * (1.0f - t)) * m_P1) + ( 2.0f * (1.0f - t) * t ) * m_controll + ( t * t ) * m_P2;
		
		return p;
		
	}

	public override void Translate (Vector3 p_translate)
	{
		m_P1 += p_translate;
		m_P2 += p_translate;
		m_controll += p_translate;
	}
}

public class GTCubicSplineSegment: GTSplineSegment
{
	private Vector3 m_controll1;
	private Vector3 m_controll2;

	public GTCubicSplineSegment(Vector3 p_P1, Vector3 p_controll1, Vector3 p_controll2, Vector3 p_P2)
	:base(p_P1, p_P2)
	{
		// control point location is relative
		m_controll1 = p_controll1;
		m_controll2 = p_controll2;

		m_length = (m_P1 - m_controll1).magnitude + (m_controll1 - m_controll2).magnitude + (m_P2 - m_controll2).magnitude;
	}

	public GTCubicSplineSegment ( GTCubicSplineSegment p_original )
	:base(p_original)
	{
		m_controll1 = p_original.m_controll1;
		m_controll2 = p_original.m_controll2;
	}

	public override Vector3 Interpolate(float t)
	{
		Vector3 p;
		
		// At t = 0.5 the Bernstein weights for P1, control1, control2 and P2 are 0.125, 0.375,
		// 0.375 and 0.125.
		p = Mathf.Pow( 1.0f - t,3.0f ) * m_P1 + 3.0f * Mathf.Pow( 1.0f - t, 2.0f ) * t * m_controll1 + 3.0f * ( 1.0f - t ) * ( t * t ) * m_controll2 + ( t * t * t ) * m_P2;
		
		return p;
		
	}

	public override void Translate (Vector3 p_translate)
	{
		m_P1 += p_translate;
		m_P2 += p_translate;
		m_controll1 += p_translate;
		m_controll2 += p_translate;
	}
	

}
