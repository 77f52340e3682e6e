// Stand-in for the MegaShapes spline asset: a shape holds splines, each a polyline through the
// knots that a level's data gives; a loft builds its road along a layer's path.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MegaSpline {
  public List<Vector3> knots = new List<Vector3>();

  public float length {
    get {
      var l = 0f;
      for (var i = 1; i < knots.Count; i++) l += Vector3.Distance(knots[i - 1], knots[i]);
      return l;
    }
  }

  /// <summary>The point, in the shape's space, at a fraction of the spline's length; k gets its segment.</summary>
  public Vector3 InterpCurve3D(float alpha, bool type, ref int k) {
    var target = Mathf.Clamp01(alpha) * length;
    for (k = 0; k < knots.Count - 2; k++) {
      var segment = Vector3.Distance(knots[k], knots[k + 1]);
      if (target <= segment) break;
      target -= segment;
    }
    var seg = Vector3.Distance(knots[k], knots[k + 1]);
    return Vector3.Lerp(knots[k], knots[k + 1], seg > 0 ? target / seg : 0);
  }
}

public class MegaShape : MonoBehaviour {
  public List<MegaSpline> splines = new List<MegaSpline>();

  /// <summary>The nearest point of the first spline, in world space; u gets its fraction of the length.</summary>
  public Vector3 FindNearestPointWorld(Vector3 point, int iterations, ref int seg, ref Vector3 tangent, ref float u) {
    var knots = splines[0].knots;
    var p = transform.InverseTransformPoint(point);
    var best = knots[0];
    float bestDistance = float.MaxValue, along = 0, bestAlong = 0;
    for (var i = 0; i + 1 < knots.Count; i++) {
      var d = knots[i + 1] - knots[i];
      var l = d.magnitude;
      var t = l > 0 ? Mathf.Clamp(Vector3.Dot(p - knots[i], d) / (l * l), 0, 1) : 0;
      var q = knots[i] + d * t;
      if (Vector3.Distance(p, q) < bestDistance) {
        bestDistance = Vector3.Distance(p, q);
        best = q;
        bestAlong = along + l * t;
        seg = i;
        tangent = d.normalized;
      }
      along += l;
    }
    u = along > 0 ? bestAlong / along : 0;
    return transform.TransformPoint(best);
  }

  public void Reverse(int curve) { splines[curve].knots.Reverse(); }
}

public class MegaLoftLayer {
  public MegaShape layerPath;
}

public class MegaShapeLoft : MonoBehaviour {
  public bool realtime = true, rebuild;
  public MegaLoftLayer[] Layers = new MegaLoftLayer[0];
}

public class MegaWalkLoftSmooth : MonoBehaviour {}
