// Game class missing from the source, written from its callers: the tap events of a collider object.

using UnityEngine;

/// <summary>
/// Turns mouse presses on the object's collider into events that carry the object, so a
/// handler can tell which object was tapped. Nothing is raised while it is not interactable.
/// </summary>
public class ClickEvent : MonoBehaviour {

	/// <summary>
	/// Handles a press or release on the object.
	/// </summary>
	public delegate void MouseEventHandler(GameObject obj);

	/// <summary>
	/// While false, presses and releases raise no event.
	/// </summary>
	public bool interactable = true;

	/// <summary>
	/// Raised with this object when it is pressed.
	/// </summary>
	public event MouseEventHandler MouseDownEvent;

	/// <summary>
	/// Raised with this object when the press on it is released.
	/// </summary>
	public event MouseEventHandler MouseUpEvent;

	/// <summary>
	/// Unity message sent when the object's collider is pressed.
	/// </summary>
	protected void OnMouseDown() {
		if (interactable && MouseDownEvent != null) {
			MouseDownEvent(gameObject);
		}
	}

	/// <summary>
	/// Unity message sent when the press on the object's collider is released.
	/// </summary>
	protected void OnMouseUp() {
		if (interactable && MouseUpEvent != null) {
			MouseUpEvent(gameObject);
		}
	}

}
