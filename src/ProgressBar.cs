using UnityEngine;

public class ProgressBar : MonoBehaviour {
	/// <summary>
	/// The filled fraction, from 0 to 1.
	/// </summary>
	public float Value;

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
