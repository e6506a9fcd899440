/*
 * Deactivates its own GameObject when DisableSelfCall is called, for example from an event.
 */
using UnityEngine;

public class DisableSelf : MonoBehaviour {

	public void DisableSelfCall () {
		this.gameObject.SetActive(false);
	}
}
