using UnityEngine;

/// <summary>
/// Keeps a radar object over its target: the radar parent over the player, each blob over its
/// opponent. It follows the target's x and z and keeps its own height.
/// </summary>
public class radarFollow : MonoBehaviour
{
	private Transform target;

	// gameController hands the player's Transform, or an opponent's GameObject.
	public void setRadarTarget(Object aTarget)
	{
		if (aTarget is GameObject)
		{
			target = ((GameObject)aTarget).transform;
		}
		else
		{
			target = (Transform)aTarget;
		}
	}

	void LateUpdate()
	{
		if (target)
		{
			transform.position = new Vector3(target.position.x, transform.position.y, target.position.z);
		}
	}
}
