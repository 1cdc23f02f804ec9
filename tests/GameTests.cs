/*
 * Each test seeds PlayerPrefs, builds a Player, taps or plays frames and checks the controller's
 * state, prefs and notifications. Test parallelization is turned off because all tests share
 * static state: PlayerPrefs, MonoBehaviour.Scene, the scheduled notifications and the current
 * culture. The constructor, which xUnit runs again for each test, clears prefs and notifications
 * first. Prefs are set before a Player is built, so the new scene starts from them; most tests
 * shrink times with scale 0.25.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene, with its times shortened, through the game's own handlers.
/// </summary>
public class GameTests {
	public GameTests() {
		// A temporary file keeps tests away from the prefs file in the working directory.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "GameTestsPrefs.txt");

		// Clears whatever an earlier test or the file left in memory.
		PlayerPrefs.DeleteAll();

		NotificationManager.CancelAll();
	}

	// Every trigger set so far, each after the name of its animator.
	static IEnumerable<string> Triggers(GameController game) {
		// Every public Animator field of the controller, plus the crane's own animator reached
		// through game.crane.
		IEnumerable<(string name, Animator animator)> animators = typeof(GameController).GetFields().Where(f => f.FieldType == typeof(Animator)).Select(f => (f.Name, (Animator)f.GetValue(game))).Append(("crane", game.crane.animator));

		// Each entry reads like "FurnaceAnimator StartFurnaceBending".
		return animators.SelectMany(a => a.animator.triggers.Select(t => a.name + " " + t));
	}

	[Fact]
	public void StartsFreshThenFromSavedPrefs() {
		// With no prefs the game starts at 50 coins, level 1, with only the first machine and the
		// first level's recipe active.
		GameController game = new Player(1).game;

		Assert.Equal(("Recipes", "Congratulations!", "Sell"), (game.recipesTabText.text, game.completeLabelText.text, game.sellButtonText.text));
		Assert.Equal((50, 1, 0, "0/2"), (game.Coins, game.Lvl, game.Exp, game.ExpText.text));
		Assert.Equal((1f, 0f, 0f), (game.ReciepeCG.alpha, game.StorageCG.alpha, game.ShopCG.alpha));
		Assert.Equal(new[] { true, false, false }, game.productionMachines.Select(m => m.activeSelf));
		Assert.Equal(new[] { true, false, false }, game.Levels.Select(l => l.openRecipes[0].activeSelf));

		// Prefs are kept in memory, so the next Player reads these without a Save.
		PlayerPrefs.SetInt("coins", 7);
		PlayerPrefs.SetInt("lvl", 2);
		PlayerPrefs.SetInt("exp", 1);
		PlayerPrefs.SetInt("OreItem", 4);

		game = new Player(1).game;

		Assert.Equal((7, 2, 1), (game.Coins, game.Lvl, game.Exp));
		// Level 2 opens both the first and the second level's recipe and shop element.
		Assert.Equal(new[] { true, true, false }, game.Levels.Select(l => l.openRecipes[0].activeSelf && l.openShopElements[0].activeSelf));
		Assert.Equal((4, true), (Items.GetItem("Ore").StorageCount, Items.GetItem("Ore").storageObj.activeSelf));
	}

	/// <summary>
	/// Each row gives the recipe, its component, how many it takes, the level needed, the machine
	/// index and the exp expected after one job.
	/// </summary>
	[Theory]
	[InlineData("Steel", "Ore", 1, 1, 0, 1)]
	[InlineData("Plate", "Steel", 2, 2, 1, 1)]
	[InlineData("Tank", "Plate", 2, 3, 2, 0)]
	public void ProducesOnEachMachine(string recipe, string component, int count, int lvl, int machine, int exp) {
		PlayerPrefs.SetInt("lvl", lvl);
		PlayerPrefs.SetInt(component + "Item", 4);

		// At scale 0.25 Steel takes 1.25 s and the others 1 s, so Play(2) below covers a whole
		// job.
		Player player = new Player(0.25f);

		GameController game = player.game;

		player.Tap("recipe " + recipe);

		Assert.True(game.productionMachines[machine].activeSelf && game.timerText.gameObject.activeSelf);
		Assert.Equal(4 - count, Items.GetItem(component).StorageCount);
		Assert.Equal(recipe, PlayerPrefs.GetString("curItem"));
		// Starting a job schedules exactly one notification, which is cancelled once the product
		// is ready.
		Assert.Single(NotificationManager.Scheduled);

		player.Play(2);

		Assert.Equal((1, exp), (Items.GetItem(recipe).StorageCount, game.Exp));
		Assert.Equal((1f, "Your product is ready", recipe), (game.CompleteCG.alpha, game.completeInfoText.text, string.Join(", ", player.Icons())));
		Assert.Empty(NotificationManager.Scheduled);
		Assert.False(game.timerText.gameObject.activeSelf);

		// The next job starts at its first phase, whatever time the last one left over.
		int before = Triggers(game).Count();

		player.Tap("recipe " + recipe);

		// Exactly one new trigger means only the first phase started.
		Assert.Single(Triggers(game).Skip(before));
	}

	[Fact]
	public void RefusesATapForAShortComponentOrWhileBusy() {
		// Plate needs 2 Steel but storage holds 1, so the tap must consume nothing, schedule
		// nothing and save no curItem.
		PlayerPrefs.SetInt("lvl", 2);
		PlayerPrefs.SetInt("OreItem", 2);
		PlayerPrefs.SetInt("SteelItem", 1);

		Player player = new Player(1);

		player.Tap("recipe Plate");

		Assert.Equal(1, Items.GetItem("Steel").StorageCount);
		Assert.Empty(NotificationManager.Scheduled);
		Assert.False(PlayerPrefs.HasKey("curItem"));

		player.Tap("recipe Steel");
		// The second tap comes while the furnace is busy, so only one Ore is used and one
		// notification is kept.
		player.Tap("recipe Steel");

		Assert.Equal(1, Items.GetItem("Ore").StorageCount);
		Assert.Single(NotificationManager.Scheduled);
	}

	/// <summary>
	/// At scale 2 a Steel job lasts 10 s and the others 8 s. Each row gives the seconds left on the
	/// saved job and the triggers resuming must set; -1 means it already ended.
	/// </summary>
	[Theory]
	[InlineData("Steel", 9.5, "FurnaceAnimator StartFurnaceShaking")]
	[InlineData("Steel", 7.5, "FurnaceAnimator StartFurnaceBending")]
	[InlineData("Plate", 7.5, "pressedAnim move")]
	[InlineData("Plate", 5, "crateAnim move")]
	[InlineData("Tank", 7.5, "crane BottomDesc")]
	[InlineData("Tank", 3, "")]
	[InlineData("Steel", -1, "")]
	public void ResumesAtThePhaseTheTimeLeftPicks(string recipe, double left, string triggers) {
		PlayerPrefs.SetString("curItem", recipe);
		// The date is written in the invariant culture.
		PlayerPrefs.SetString("dateTime", DateTime.Now.AddSeconds(left).ToString(CultureInfo.InvariantCulture));

		// The device's region has changed since the job was saved.
		CultureInfo.CurrentCulture = new CultureInfo("en-GB");

		// The scene is built, and the saved date read, while the current culture differs from the
		// one used to write it.
		Player player = new Player(2);

		// Restored so the culture change does not reach later tests.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		GameController game = player.game;

		Assert.Equal(triggers, string.Join(", ", Triggers(game)));

		player.Frame();

		// After one frame, only the job that had already ended has delivered its product.
		Assert.Equal(left < 0 ? 1 : 0, Items.GetItem(recipe).StorageCount);
	}

	[Fact]
	public void LevelsUpAndOpensTheNextLevel() {
		// Exp 1 plus one finished Steel job should reach level 2 and reset exp to 0.
		PlayerPrefs.SetInt("exp", 1);
		PlayerPrefs.SetInt("OreItem", 1);

		Player player = new Player(0.25f);

		player.Tap("recipe Steel");
		player.Play(2);

		GameController game = player.game;

		Assert.Equal((2, 0, 2), (game.Lvl, game.Exp, PlayerPrefs.GetInt("lvl")));
		Assert.True(game.Levels[1].openRecipes[0].activeSelf && game.Levels[1].openShopElements[0].activeSelf);
		Assert.Equal(("You have reached level 2", "Plate"), (game.completeInfoText.text, string.Join(", ", player.Icons())));
	}

	[Fact]
	public void OpensAndClosesThePanels() {
		Player player = new Player(1);

		GameController game = player.game;

		player.Tap("OnStorageTabClick");

		Assert.Equal((1f, 0f), (game.StorageCG.alpha, game.ReciepeCG.alpha));

		player.Tap("OnRecipeTabClick");
		player.Tap("OnShopOpen");

		Assert.Equal((0f, 1f, 1f), (game.StorageCG.alpha, game.ReciepeCG.alpha, game.ShopCG.alpha));

		player.Tap("OnShopClose");

		// Called directly, because Tap passes at most one string argument and this handler takes a
		// string and two sprites.
		game.OnCompleteOpen("done", new Sprite(), new Sprite());

		player.Tap("OnCompleteClose");

		Assert.Equal((0f, 0f, ""), (game.ShopCG.alpha, game.CompleteCG.alpha, string.Join(", ", player.Icons())));
	}

	[Fact]
	public void HoldingDWipesProgressAndLoadsTheSceneAgain() {
		PlayerPrefs.SetInt("coins", 7);

		Player player = new Player(1);

		GameController before = player.game;

		// Tap's Frame runs Update with d held and then the reload it asks for, so player.game is
		// already the new controller.
		player.Tap("hold d");

		Assert.NotSame(before, player.game);
		Assert.Equal((50, false), (player.game.Coins, PlayerPrefs.HasKey("coins")));
	}

	[Fact]
	public void SellsFromStorageUnlessNoneIsLeft() {
		// Ore sells for 5, so coins go from 50 to 55.
		PlayerPrefs.SetInt("OreItem", 1);

		Player player = new Player(1);

		GameController game = player.game;

		player.Tap("OpenSellItemDialogWindow Ore");
		player.Tap("sell");

		Assert.Equal((55, 55, 0, 0f), (game.Coins, PlayerPrefs.GetInt("coins"), Items.GetItem("Ore").StorageCount, game.SellDialogWindow.canvasGroup.alpha));

		player.Tap("OpenSellItemDialogWindow Ore");
		player.Tap("sell");

		// With none left, nothing is sold and the dialog stays shown, since Hide runs only after a
		// sale.
		Assert.Equal((55, 0, 1f), (game.Coins, Items.GetItem("Ore").StorageCount, game.SellDialogWindow.canvasGroup.alpha));
	}

	[Fact]
	public void BuysInTheShopUnlessCoinsAreShort() {
		// Steel costs 15: 20 leaves 5, and a second buy with 5 coins is refused with the dialog
		// left open.
		PlayerPrefs.SetInt("coins", 20);

		Player player = new Player(1);

		GameController game = player.game;

		player.Tap("OpenShopItemDialogWindow Steel");
		player.Tap("buy");

		Assert.Equal((5, 1, 1, 0f), (game.Coins, Items.GetItem("Steel").StorageCount, PlayerPrefs.GetInt("SteelItem"), game.ShopDialogWindow.canvasGroup.alpha));

		player.Tap("OpenShopItemDialogWindow Steel");
		player.Tap("buy");

		Assert.Equal((5, 1, 1f), (game.Coins, Items.GetItem("Steel").StorageCount, game.ShopDialogWindow.canvasGroup.alpha));
	}

	[Fact]
	public void FillsAnOrderThenDrawsTheNextAfterTheWaitAcrossRestarts() {
		// Level 2 and scale 0.25 make the order wait 2 seconds.
		PlayerPrefs.SetInt("lvl", 2);

		Player player = new Player(0.25f);

		GameController game = player.game;

		// One frame is run before the ordered item is read from prefs.
		player.Frame();

		Item item = Items.GetItem(PlayerPrefs.GetString("OrderItem"));

		player.Tap("OnOrderOpen");
		// With none of the item in storage the order sells nothing, so coins stay 50 and the order
		// is still open.
		player.Tap("order");

		Assert.Equal((50, "true", 1f), (game.Coins, PlayerPrefs.GetString("isOrder"), game.OrderCG.alpha));

		item.SetStorageCount(1);

		player.Tap("order");

		Assert.Equal((50 + item.price, 0, "orderBtnClose", 0f), (game.Coins, item.StorageCount, game.orderBtnAnim.triggers.Last(), game.OrderCG.alpha));

		// A restart within the wait: there is no order yet and no button trigger.
		player = new Player(0.25f);

		player.Frame();

		Assert.Equal((false, 0), (player.game.isOrder, player.game.orderBtnAnim.triggers.Count));

		// Playing past the 2 second wait draws the next order.
		player.Play(2.1f);

		Assert.Equal(("orderBtnOpen", "true"), (player.game.orderBtnAnim.triggers.Single(), PlayerPrefs.GetString("isOrder")));

		player = new Player(0.25f);

		// After another restart the open order is still there, and its button opens at load.
		Assert.Equal((true, "orderBtnOpen"), (player.game.isOrder, player.game.orderBtnAnim.triggers.Single()));
	}
}
