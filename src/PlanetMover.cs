/*
 * Eases the object toward the target set by Move with SmoothDamp over about 0.03 seconds, and
 * disables itself once it lands exactly there.
 */
using UnityEngine;

public class PlanetMover : MonoBehaviour {
	public const float SMOOTH_PERIOD = 0.03f;

	protected Vector3 target = Vector3.zero;
	protected Vector3 velocity = Vector3.zero;

	public void Move(Vector3 target) {
		this.target = target;
	}

	public void Update() {
		transform.position = Vector3.SmoothDamp(transform.position, target, ref velocity, SMOOTH_PERIOD);

		if(target == transform.position) enabled = false;
	}
}
