/// <summary>
/// Sells one of the shown item from storage for its price.
/// </summary>
public class SellDialogWindow : DialogWindow {
	public void OnSellClick() {
		Item item = Items.GetItem(_itemName);

		if (item.StorageCount > 0) {
			item.SetStorageCount(item.StorageCount - 1);

			GameController.Instance.Coins += item.price;

			OnSold();

			Hide();
		}
	}

	protected virtual void OnSold() {
	}
}
