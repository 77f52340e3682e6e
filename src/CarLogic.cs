using UnityEngine;

/// <summary>
/// A drag car on the loft's first layer path, at lateral position alpha across the road. Gear 0
/// waits at the start line; in each gear the rpm climbs with the speed towards the gear's top
/// speed, and the top fifth of the rpm is the green zone where a shift is on time.
/// </summary>
public class CarLogic : MonoBehaviour
{
	// Speeds in km/h, acceleration in km/h per second, by gear.
	static readonly float[] TOP_SPEED = { 0, 50, 90, 130, 170 };
	static readonly float[] ACCELERATION = { 0, 25, 18, 12, 8 };
	const float GREEN_ZONE = 0.8f;
	const float ROAD_WIDTH = 10f;

	public MegaShapeLoft loft;
	public float alpha;
	public MeshCollider meshCollider;
	public System.Action Finished;
	public float length;
	public int gear;
	public float speed;

	MegaShape path;
	float distance;
	bool finished;

	public void Start()
	{
		path = loft.Layers[0].layerPath;
		length = path.splines[0].length;
		Place();
	}

	void Update()
	{
		if (gear == 0) return;
		speed = Mathf.Min(speed + ACCELERATION[gear] * Time.deltaTime, TOP_SPEED[gear]);
		distance += speed / 3.6f * Time.deltaTime;
		Place();
		if (!finished && distance >= length) {
			finished = true;
			if (Finished != null) Finished();
		}
	}

	void Place()
	{
		transform.position = GetPosDist(distance, alpha);
		transform.rotation = Quaternion.LookRotation(DirectionAt(distance / length));
	}

	public float GetRpmPortion()
	{
		return gear == 0 ? 0 : speed / TOP_SPEED[gear];
	}

	public bool CanChangeGear()
	{
		return gear == 0 || GetRpmPortion() >= GREEN_ZONE;
	}

	public bool IsLastGear()
	{
		return gear == TOP_SPEED.Length - 1;
	}

	/// <summary>
	/// A shift made before the green zone costs Settings.tooEarlyPenalty of the speed.
	/// </summary>
	public void GearUp()
	{
		if (IsLastGear()) return;
		if (!CanChangeGear()) {
			speed -= speed * Settings.tooEarlyPenalty;
		}
		gear++;
	}

	public float GetDistance()
	{
		return distance;
	}

	/// <summary>
	/// The point at a distance along the path, alpha across the road from its left edge.
	/// </summary>
	public Vector3 GetPosDist(float distance, float alpha)
	{
		float u = distance / length;
		Vector3 right = Vector3.Cross(Vector3.up, DirectionAt(u));
		return PointAt(u) + right * ((alpha - 0.5f) * ROAD_WIDTH);
	}

	Vector3 PointAt(float u)
	{
		int k = 0;
		return path.transform.TransformPoint(path.splines[0].InterpCurve3D(u, true, ref k));
	}

	Vector3 DirectionAt(float u)
	{
		u = Mathf.Min(u, 0.999f);
		return (PointAt(u + 0.001f) - PointAt(u)).normalized;
	}
}
