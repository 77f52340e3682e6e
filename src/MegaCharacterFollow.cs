using UnityEngine;

[ExecuteInEditMode]
public class MegaCharacterFollow : MonoBehaviour
{
	public MegaShape path;
	public bool rot         = false;
	public Vector3 rotate   = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
		if ( !path )
			return;

		float u = 0.0f;
		Vector3 tangent = Vector3.zero;
		int seg = 0;

		Vector3 pos = transform.position;
		Vector3 npos    = path.FindNearestPointWorld(pos, 5, ref seg, ref tangent, ref u);

		rigidbody.MovePosition(npos);
	}

	void LateUpdate()
	{
		if ( path )
		{
			Vector3 pos = transform.position;

			float u = 0.0f;
			Vector3 tangent = Vector3.zero;
			int seg = 0;
			Vector3 npos    = path.FindNearestPointWorld(pos, 5, ref seg, ref tangent, ref u);

			if ( rot )
			{
				// Samples a point just ahead of u, in the path's space; tan minus npos taken into that
				// space points along the path in its direction of travel.
				Vector3 tan         = path.splines[0].InterpCurve3D(u + 0.001f, true, ref seg);
				Quaternion quatOffset   = Quaternion.Euler(rotate);
				Quaternion stumpRotation = Quaternion.LookRotation(tan - path.transform.InverseTransformPoint(npos));
				// The rotate offset is multiplied last, so it turns the character in its own
				// frame.
				transform.rotation      = path.transform.rotation * stumpRotation * quatOffset;
			}

			// Only the horizontal position is locked to the path; the height stays as it was.
			npos.y = pos.y;
			transform.position  = npos;
		}
	}
}
