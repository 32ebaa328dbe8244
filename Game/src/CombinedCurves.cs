using UnityEngine;

// Quadratic Bezier curve
[System.Serializable]
public class QuadBez
{
  public Vector3 st,en,ctrl;
  
  public QuadBez(Vector3 st, Vector3 en, Vector3 ctrl)
  {
    this.st = st;
    this.en = en;
    this.ctrl = ctrl;
  }
  
  // Quadratic Bezier interpolation
  public Vector3 Interp(float t)
  {
    // t runs 0..1: t=0 gives st and t=1 gives en.
    float tp = 1 - t;
    return tp*tp*st + 2*tp*t*ctrl + t*t*en;
  }
  
  // Velocity vector (not normalized)
  public Vector3 Velocity(float t)
  {
    // Expanded form of 2(1-t)(ctrl-st) + 2t(en-ctrl); at t=0 it is 2(ctrl-st).
    return (2*st - 4*ctrl + 2*en)*t + 2*ctrl - 2*st;
  }
  
  // Show the curve in the scene view
  public void GizmoDraw(float t)
  {
    Gizmos.color = Color.red;
    Gizmos.DrawLine(st, ctrl);
    Gizmos.DrawLine(ctrl, en);
    Gizmos.color = Color.white;
    Vector3 prev = st;
    // 20 straight segments, sampling every 0.05 of t.
    for(int i = 1; i <= 20; ++i) 
    {
      float param = i / 20.0f;
      Vector3 pt = Interp(param);
      Gizmos.DrawLine(pt, prev);
      prev = pt;
    }
    Gizmos.color = Color.blue;
    Vector3 ptt = Interp(t);
    Gizmos.DrawLine(ptt, ptt + Velocity(t));
  }
}

// Cubic Bezier curve
[System.Serializable]
public class CubicBez
{
  public Vector3 st,en;
  public Vector3 ctrl1, ctrl2;
  
  public CubicBez(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2)
  {
    this.st = st;
    this.en = en;
    this.ctrl1 = ctrl1;
    this.ctrl2 = ctrl2;
  }
  
  // Cubic Bezier interpolation
  public Vector3 Interp(float t)
  {
    float tp = 1 - t;
    return tp*tp*tp*st + 3*tp*tp*t*ctrl1 + 3*tp*t*t*ctrl2 + t*t*t*en;
  }
  
  // Velocity vector (not normalized)
  public Vector3 Velocity(float t)
  {
    // Derivative of Interp: at t=0 it is 3(ctrl1-st), and at t=1 it is 3(en-ctrl2).
    return (-3*st + 9*ctrl1 - 9*ctrl2 + 3*en)*t*t + (6*st - 12*ctrl1 + 6*ctrl2)*t - 3*st + 3*ctrl1;
  }
  
  // Show the curve in the scene view
  public void GizmoDraw(float t)
  {
    Gizmos.color = Color.red;
    Gizmos.DrawLine(st, ctrl1);
    Gizmos.DrawLine(ctrl2, en);
    
    Gizmos.DrawSphere(st, 1.0f);
    Gizmos.DrawSphere(ctrl1, 0.5f);
    Gizmos.color = Color.blue;
    Gizmos.DrawSphere(en, 1.0f);
    Gizmos.DrawSphere(ctrl2, 0.5f);
    
    Gizmos.color = Color.white;
    Vector3 prev = st;
    for(int i = 1; i <= 20; ++i) 
    {
      float param = i / 20.0f;
      Vector3 pt = Interp(param);
      Gizmos.DrawLine(pt, prev);
      prev = pt;
    }
    Gizmos.color = Color.blue;
    Vector3 ptt = Interp(t);
    Gizmos.DrawLine(ptt, ptt + Velocity(t));
  }
}

// Catmull-Rom spline.
[System.Serializable]
public class CRSpline
{
  /// <summary>
  /// The first and last points only shape the ends; the curve runs from pts[1] to
  /// pts[pts.Length-2].
  /// </summary>
  public Vector3[] pts;
  
  // Constructor must have at least 4 points for the 
  // required control points.
  public CRSpline(params Vector3[] pts) 
  {
    this.pts = new Vector3[pts.Length];
    System.Array.Copy(pts, this.pts, pts.Length);
  }
  
  // Catmull-Rom calc: 
  // q(t) = 0.5 *(  	(2 * P1) +
  // 					(-P0 + P2) * t +
  // 					(2*P0 - 5*P1 + 4*P2 - P3) * t2 +
  // 					(-P0 + 3*P1- 3*P2 + P3) * t3)
   public Vector3 Interp(float t)
   {
     // With 6 points there are 3 sections: t=0.5 gives tSec 1 and u 0.5. At t=1 the floor is 3,
     // clamped to 2 with u 1, so pts is never read past its end. t below 0 gives a negative index.
     int numSections = pts.Length - 3;
   	 int tSec = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
   	 float u = t *  numSections - tSec;
   	 
   	 Vector3 c0 = pts[tSec];
   	 Vector3 c1 = pts[tSec + 1];
   	 Vector3 c2 = pts[tSec + 2];
   	 Vector3 c3 = pts[tSec + 3];
   
   	 return 0.5f * (       (-c0 + 3 * c1 - 3 * c2 + c3) * (u * u * u)
   					+ (2*c0 - 5 * c1 + 4 * c2 - c3) * (u * u) 
   					+ (-c0 + c2) * u 
   					+ 2 * c1);
   }
   
  // Catmull-Rom velocity (not normalized)
  // q`(t) = 0.5 * (  (-P0 + 3P1 - 3P2 + P3) * 3t2 +
  //		          (2*P0 - 5*P1 + 4*P2 - P3) * 2t +
  //		          (-P0 + P2))
   public Vector3 Velocity(float t)
   {
     int numSections = pts.Length - 3;
   	 int tSec = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
   	 float u = t *  numSections - tSec;
   	 
   	 Vector3 c0 = pts[tSec];
   	 Vector3 c1 = pts[tSec + 1];
   	 Vector3 c2 = pts[tSec + 2];
   	 Vector3 c3 = pts[tSec + 3];
   	 
   	 // The 0.5 is folded in (1.5 = 0.5*3). The result is per unit of u; one section's u spans
   	 // 1/numSections of t.
   	 return 1.5f * (-c0 + 3 * c1 - 3 * c2 + c3) * (u * u)
   				    + (2*c0 - 5 * c1 + 4 * c2 - c3) * u
   				    + 0.5f * c2 - 0.5f * c0;
   }
   
  public void GizmoDraw(float t)
  {
    Gizmos.color = Color.white;
    // Starts at Interp(0), which is pts[1], not pts[0].
    Vector3 prev = Interp(0.0f);
    for(int i = 1; i <= 20; ++i) 
    {
      float param = i / 20.0f;
      Vector3 pt = Interp(param);
      Gizmos.DrawLine(pt, prev);
      prev = pt;
    }
    Gizmos.color = Color.blue;
    Vector3 ptt = Interp(t);
    Gizmos.DrawLine(ptt, ptt + Velocity(t));
  }
}
