using UnityEngine;

/// <summary>
/// The countdown camera: from where gameController puts it, it glides smoothly toward the point
/// that setTargetPos gives, turned to the point that setLookAt gives.
/// </summary>
public class introCamera : MonoBehaviour
{
	public float glideSpeed = 1.0f;
	private Vector3 targetPos;
	private Vector3 lookAtPos;
	private bool gliding;
	private bool looking;

	public void setTargetPos(Vector3 aPos)
	{
		targetPos = aPos;
		gliding = true;
	}

	public void setLookAt(Vector3 aPos)
	{
		lookAtPos = aPos;
		looking = true;
	}

	void LateUpdate()
	{
		if (gliding)
		{
			transform.position = transform.position + (targetPos - transform.position) * Mathf.Clamp01(glideSpeed * Time.deltaTime);
		}
		if (looking)
		{
			transform.LookAt(lookAtPos);
		}
	}
}
