/*
 * Makes the lava's object active when StartLavaFalling is called.
 */
using UnityEngine;

public class Lava : MonoBehaviour {
	public void StartLavaFalling() {
		gameObject.SetActive(true);
	}
}
