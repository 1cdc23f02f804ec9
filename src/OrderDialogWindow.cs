using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Fills the order: its button sells one of the ordered item, and then the next order is due
/// timeToOrderStatic seconds on.
/// </summary>
public class OrderDialogWindow : SellDialogWindow {
	protected override void OnSold() {
		GameController game = GameController.Instance;

		game.isOrder = false;

		game.timeToOrderCur = DateTime.Now.AddSeconds(game.timeToOrderStatic);

		PlayerPrefs.SetString("isOrder", "false");
		PlayerPrefs.SetString("TimeToOrder", game.timeToOrderCur.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save();

		game.orderBtnAnim.SetTrigger(game.orderBtnClose);
	}
}
