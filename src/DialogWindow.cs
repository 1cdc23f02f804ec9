using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog about one item, shown through its CanvasGroup.
/// </summary>
public class DialogWindow : MonoBehaviour {
	public CanvasGroup canvasGroup;
	public Text nameText;

	protected string _itemName;

	public void Show(string itemName) {
		_itemName = itemName;

		nameText.text = itemName;

		canvasGroup.alpha = 1;
		canvasGroup.blocksRaycasts = true;
		canvasGroup.interactable = true;
	}

	public void Hide() {
		canvasGroup.alpha = 0;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.interactable = false;
	}
}
