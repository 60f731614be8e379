/*
 * Records the object's world and parent-relative positions in Awake, then moves the transform to
 * given positions or back to those recorded ones; the Transform overloads copy the other object's
 * matching position.
 */
using UnityEngine;

public class Positioner : MonoBehaviour {
	private Vector3 initialGlobalPosition;
	private Vector3 initialLocalPosition;

	private void Awake() {
		initialGlobalPosition = transform.position;
		initialLocalPosition = transform.localPosition;
	}

	public void SetGlobalPosition(Vector3 newPosition) {
		transform.position = newPosition;
	}

	public void SetGlobalPosition(Transform newPosition) {
		SetGlobalPosition(newPosition.position);
	}

	public void SetLocalPosition(Vector3 newPosition) {
		transform.localPosition = newPosition;
	}

	/// <summary>
	/// Copies the other transform's localPosition, which is relative to that object's parent, not
	/// this one's.
	/// </summary>
	public void SetLocalPosition(Transform newPosition) {
		SetLocalPosition(newPosition.localPosition);
	}

	public void ResetGlobalPosition() {
		transform.position = initialGlobalPosition;
	}

	public void ResetLocalPosition() {
		transform.localPosition = initialLocalPosition;
	}
}
