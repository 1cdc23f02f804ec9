/// <summary>
/// Buys one of the shown item into storage for its price.
/// </summary>
public class ShopDialogWindow : DialogWindow {
	public void OnBuyClick() {
		Item item = Items.GetItem(_itemName);

		if (GameController.Instance.Coins >= item.price) {
			GameController.Instance.Coins -= item.price;

			item.SetStorageCount(item.StorageCount + 1);

			Hide();
		}
	}
}
