/*
 * Evaluates a quadratic Bezier curve from start, through the center control point, to end. Each
 * GetPos call advances the parameter by deltaTime times the speed, so SetPos must run first to
 * reset it.
 */
using UnityEngine;
using LitJson;

public class bezier
{
	Vector3 p1;
	Vector3 p2;
	Vector3 p3;
	float bzspeed;
	
	float BezierTime;
	float mum1, mum12, mu2;
	Vector3 p;
	public void SetSpeed(float sp)
	{
		bzspeed = sp;
	}
	public void SetPos(Vector3 start_pos, Vector3 end_pos, Vector3 center_pos)
	{
		p1 = start_pos;
		p3 = end_pos;
		p2 = center_pos;
		BezierTime = 0f;
	}
	public Vector3 GetPos()
	{
		// The parameter is never clamped, so values past 1 keep extending the curve beyond
		// end_pos.
		BezierTime += (Time.deltaTime * bzspeed);
		return XYZBezier3(BezierTime);
	}
	private Vector3 XYZBezier3(float mu)
	{
		mu2 = mu * mu;
		mum1 = 1.0f - mu;
		mum12 = mum1 * mum1;
		
		p.x = p1.x * mum12 + 2.0f * p2.x * mum1 * mu + p3.x * mu2;
		p.y = p1.y * mum12 + 2.0f * p2.y * mum1 * mu + p3.y * mu2;
		p.z = p1.z * mum12 + 2.0f * p2.z * mum1 * mu + p3.z * mu2;
		
		return p;
	}
}
