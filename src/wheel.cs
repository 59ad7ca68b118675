using UnityEngine;

/// <summary>
/// Raycast suspension for one wheel of a truck. Each physics step the wheel casts down along the
/// truck's down from its rest point onto the ground (layer 8); on a hit a spring and damper push the
/// truck up and the wheel sits on the ground, without one it hangs at full travel.
/// </summary>
public class wheel
{
	public Transform wheelTransform;
	public Vector3 myPoint;
	public Vector3 myNormal;
	public int lastTreadIndex = -1; // no skid mark yet

	private Transform carTransform;
	private Rigidbody carBody;
	private Vector3 restPoint; // wheel position in the truck's space
	private float suspensionRange = 0.3f; // in m
	private float suspensionForce;
	private float suspensionDamp;
	private float wheelRadius;
	private float compression;
	private bool down;

	public wheel(GameObject aCar, GameObject aWheel) : this(aCar, aWheel, 0, 0, 0)
	{
	}

	// aRange is in cm; a value of 0 keeps the default of the truck or the game controller.
	public wheel(GameObject aCar, GameObject aWheel, float aRange, float aForce, float aDamp)
	{
		carTransform = aCar.transform;
		carBody = aCar.rigidbody;
		wheelTransform = aWheel.transform;
		restPoint = carTransform.InverseTransformPoint(wheelTransform.position);
		wheelRadius = ((main_car_controller)aCar.GetComponent(typeof(main_car_controller))).wheelRadius;
		gameController gameControl = (gameController)Object.FindObjectOfType(typeof(gameController));
		suspensionForce = gameControl.getSuspensionForce();
		suspensionDamp = gameControl.getSuspensionDamp();
		if (aRange > 0) {
			suspensionRange = aRange * 0.01f;
		}
		if (aForce > 0) {
			suspensionForce = aForce;
		}
		if (aDamp > 0) {
			suspensionDamp = aDamp;
		}
	}

	public bool isDown()
	{
		return down;
	}

	public void updateWheelPhysics()
	{
		Vector3 origin = carTransform.TransformPoint(restPoint);
		Vector3 carDown = -carTransform.up;
		RaycastHit hit;
		if (Physics.Raycast(origin, carDown, out hit, suspensionRange + wheelRadius, 1 << 8)) {
			down = true;
			myPoint = hit.point;
			myNormal = hit.normal;
			float newCompression = suspensionRange + wheelRadius - hit.distance;
			// The spring is per unit of the truck's mass; the damper works on the compression speed.
			float push = suspensionForce * carBody.mass * newCompression
				+ suspensionDamp * 0.02f * carBody.mass * (newCompression - compression) / Time.deltaTime;
			compression = newCompression;
			if (push > 0) {
				carBody.AddForce(carTransform.up * push);
			}
			wheelTransform.position = hit.point - carDown * wheelRadius;
		} else {
			down = false;
			compression = 0;
			wheelTransform.position = origin + carDown * suspensionRange;
		}
	}
}
