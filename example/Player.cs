/*
 * The constructor hooks SceneManager.loader so that a scene load only sets a flag, then Load
 * empties MonoBehaviour.Scene, builds the scene and sends Awake, OnEnable and Start, each to every
 * behaviour before the next begins. Frame sets Time.deltaTime from a stopwatch that keeps running
 * across reloads and sends Update. It then turns triggers newly set on the watched animators into
 * events timed by the clip table, fires those now due, applies pending destroys and, last, reloads
 * if a load was asked for. Tap runs one command and then one Frame; Screen reads texts and panel
 * alphas into a text report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part and no more: builds the scene, sends Awake, OnEnable, Start and Update, calls
/// the furnace's animation events as its clips would, takes the player's taps and tells what the
/// screen shows. Every time in the scene is multiplied by scale.
/// </summary>
public class Player {
	/// <summary>
	/// The controller of the current scene. Each Load replaces it, so a reference taken before a
	/// reload points at the old scene's controller.
	/// </summary>
	public GameController game;

	/// <summary>
	/// Multiplies every duration set in BuildScene: at 0.25 the Steel recipe's 5 seconds become
	/// 1.25.
	/// </summary>
	protected float _scale;
	/// <summary>
	/// Set by the loader, and acted on only at the end of Frame, so the current frame's Update pass
	/// and events finish on the old scene.
	/// </summary>
	protected bool _load;
	/// <summary>
	/// Started once per Player and never reset; _lastFrame starts at 0, so the first frame's
	/// deltaTime is all the time since construction.
	/// </summary>
	protected Stopwatch _clock = Stopwatch.StartNew();
	protected float _lastFrame;
	protected Dictionary<string, (float length, Action animationEvent)> _clips;
	/// <summary>
	/// For each watched animator, how many of its triggers have already been looked up in _clips.
	/// Only animators listed here produce events.
	/// </summary>
	protected Dictionary<Animator, int> _seenTriggers;
	/// <summary>
	/// Pending animation events, each with the absolute Now time at which it fires.
	/// </summary>
	protected List<(float time, Action animationEvent)> _events = new List<(float, Action)>();

	public Player(float scale) {
		_scale = scale;

		// The build index is ignored, so any LoadScene reloads this same scene.
		SceneManager.loader = index => _load = true;

		Load();
	}

	protected float Now {
		get {
			// Seconds since this Player was built, across reloads.
			return (float)_clock.Elapsed.TotalSeconds;
		}
	}

	protected void Load() {
		_load = false;

		// Events still pending are bound to the old controller's handlers, so they are dropped
		// rather than fired into the new scene.
		_events.Clear();

		// Every MonoBehaviour adds itself to Scene when constructed, so clearing before BuildScene
		// leaves only the new scene's behaviours to receive messages.
		MonoBehaviour.Scene.Clear();

		BuildScene();

		// Each message reaches every behaviour before the next message is sent, so any Start runs
		// after all Awakes, such as the ones that set Items and LocalizationManager instances.
		MonoBehaviour.SendToAll("Awake");
		MonoBehaviour.SendToAll("OnEnable");
		MonoBehaviour.SendToAll("Start");
	}

	protected void BuildScene() {
		float s = _scale;

		// The controller is made first because the loop below fills its public fields by
		// reflection.
		game = new GameObject { name = "GameController" }.AddComponent<GameController>();

		// Every component that the controller names gets an object of its own, and every trigger
		// the name of its field.
		foreach (FieldInfo f in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(game, new GameObject { name = f.Name }.AddComponent(f.FieldType));
			else if (f.FieldType == typeof(string))
				f.SetValue(game, f.Name);

		// The words file is read from the program's own directory while the scene is built; being
		// a MonoBehaviour, the manager then gets Awake with the rest.
		new GameObject().AddComponent<LocalizationManager>().words = new TextAsset(System.IO.File.ReadAllText(AppContext.BaseDirectory + "words.txt"));

		// Machines are added in the order of RecipeInfo.VariantWork, so machine i matches the
		// recipe whose variantWork is i.
		foreach (string machine in new[] { "furnace", "press", "crane" })
			game.productionMachines.Add(new GameObject { name = machine });

		game.completeContainer = new GameObject();
		// A new CanvasGroup starts at alpha 1, so the complete panel is hidden here explicitly.
		game.CompleteCG.alpha = 0;
		game.crane.animator = game.crane.gameObject.AddComponent<Animator>();
		game.Lava.gameObject.SetActive(false);
		// Because the order dialog shares OrderCG, the ??= below keeps that group, and the Order
		// line in Screen follows this dialog.
		game.OrderDialogWindow.canvasGroup = game.OrderCG;

		foreach (DialogWindow d in new DialogWindow[] { game.SellDialogWindow, game.ShopDialogWindow, game.OrderDialogWindow }) {
			d.canvasGroup ??= d.gameObject.AddComponent<CanvasGroup>();
			d.canvasGroup.alpha = 0;
			d.nameText = d.gameObject.AddComponent<Text>();
		}

		game.StartCoins = 50;
		game.lvlToStartOrder = 2;
		// With scale 0.25 the wait between orders is 2 seconds.
		game.timeToOrderStatic = 8 * s;
		game.TimeOreMelting = game.TimeLavaFalling = game.TimeCraneMove = game.TimeTankMove = s;
		game.TimePressing = game.TimeCrate = 1.5f * s;
		game.timeIterationMelting = 4 * s;
		game.timeIterationManufacture = game.timeIterationTankCreated = 3 * s;

		// The furnace's clips: the trigger that starts each, its length and its animation event.
		_clips = new Dictionary<string, (float, Action)> {
			// Trigger name to clip length and the event fired at its end: at scale 2, an event for
			// StopLavaFalling fires 1 second after that trigger is set.
			["StartFurnaceBending"] = (s, game.OnLavaStartFalling),
			["StartLavaFalling"] = (s, game.OnLavaStopFallingFirst),
			["StopLavaFalling"] = (s / 2, game.OnLavaStopFallingSecond),
			["SteelBrickGoes"] = (s / 2, game.OnSteelBrickDone)
		};

		// Triggers on any other animator, such as the crane's or the order button's, are never
		// turned into events.
		_seenTriggers = new Dictionary<Animator, int> { [game.FurnaceAnimator] = 0, [game.LavaAnimator] = 0, [game.SteelBrickAnimator] = 0 };

		// Recipe i, on machine i, makes item i + 1 from item i; level i opens it.
		string[] names = { "Ore", "Steel", "Plate", "Tank" };

		int[] prices = { 5, 15, 40, 100 };

		// Items are added in the order Ore, Steel, Plate, Tank, with prices at the same index; the
		// recipe and level loop below relies on that order.
		for (int i = 0; i < names.Length; i++) {
			GameObject storageObj = new GameObject { name = names[i] };

			Item item = new Item { Name = names[i], price = prices[i], Icon = new Sprite { name = names[i] }, storageObj = storageObj, countText = storageObj.AddComponent<Text>() };

			storageObj.AddComponent<Image>().sprite = item.Icon;

			game.items.ItemsList.Add(item);
		}

		for (int i = 0; i < 3; i++) {
			// Recipe 0 makes Steel from 1 Ore in 5 s on Melting; recipes 1 and 2 make Plate and
			// Tank from 2 of the item before in 4 s. The cast needs VariantWork's order to match.
			RecipeInfo recipe = new RecipeInfo { nameRecipe = names[i + 1], variantWork = (RecipeInfo.VariantWork)i, timeCreated = (i == 0 ? 5 : 4) * s };

			recipe.components.Add(new RecipeInfo.Component { name = names[i], count = i == 0 ? 1 : 2 });

			game.recipes.Recipes.Add(recipe);

			// The first two levels get a maxExps of 2, the third 0.
			GameController.Level level = new GameController.Level { maxExps = i < 2 ? 2 : 0 };

			level.openRecipes.Add(new GameObject { name = names[i + 1] });
			level.openRecipes[0].AddComponent<Recipe>().nameRecipe = names[i + 1];
			level.openShopElements.Add(new GameObject { name = names[i] });
			level.openStorageElements.Add(game.items.ItemsList[i + 1].storageObj);

			game.Levels.Add(level);
		}

		// Ore's storage is opened by level 0 as well, so each of the four storage objects belongs
		// to a level.
		game.Levels[0].openStorageElements.Insert(0, game.items.ItemsList[0].storageObj);
	}

	public void Frame() {
		float now = Now;

		// Real time, not scaled: frames in Play are about 0.02 s apart.
		Time.deltaTime = now - _lastFrame;

		_lastFrame = now;

		MonoBehaviour.SendToAll("Update");

		// For each watched animator, triggers from the last seen index on are looked up. At Now
		// 3.0 and scale 1, StartFurnaceBending schedules OnLavaStartFalling for 4.0; a trigger
		// with no clip is counted and schedules nothing.
		foreach (Animator a in _seenTriggers.Keys.ToArray())
			for (; _seenTriggers[a] < a.triggers.Count; _seenTriggers[a]++)
				if (_clips.TryGetValue(a.triggers[_seenTriggers[a]], out (float length, Action animationEvent) clip))
					_events.Add((now + clip.length, clip.animationEvent));

		// A copy is taken because the loop removes entries from _events.
		foreach ((float time, Action animationEvent) e in _events.Where(e => e.time <= now).ToList()) {
			_events.Remove(e);

			// Triggers the event sets are picked up in the next Frame.
			e.animationEvent();
		}

		// Destroys made this frame take effect here, detaching destroyed objects from their
		// parents, so Icons no longer counts them.
		UnityEngine.Object.EndFrame();

		if (_load)
			Load();
	}

	public void Play(float seconds) {
		// The time check comes before each sleep, so Play(0) runs no frame and the last frame may
		// fall slightly after the end.
		for (float end = Now + seconds; Now < end;) {
			Thread.Sleep(20);

			Frame();
		}
	}

	/// <summary>
	/// One tap: "recipe Steel" presses an open recipe's button, "hold d" holds a key for a frame,
	/// sell, buy and order press the dialogs' buttons, and anything else calls the controller's
	/// handler of that name, with its argument if one follows.
	/// </summary>
	public void Tap(string line) {
		// Splits at the first space only, so everything after the command is one argument.
		string[] words = line.Split(' ', 2);

		if (words[0] == "recipe") {
			// Only a recipe whose button is active in some level can be tapped; any other name
			// throws before the controller is called.
			if (!game.Levels.Any(l => l.openRecipes.Any(o => o.activeSelf && o.name == words[1])))
				throw new ArgumentException("no open recipe " + words[1]);

			game.OnMeltingStartPressed(game.recipes.Recipes.Find(r => r.nameRecipe == words[1]));
		}
		else if (words[0] == "hold")
			Input.heldKey = words[1];
		else if (words[0] == "sell")
			game.SellDialogWindow.OnSellClick();
		else if (words[0] == "buy")
			game.ShopDialogWindow.OnBuyClick();
		else if (words[0] == "order")
			game.OrderDialogWindow.OnSellClick();
		else
			(typeof(GameController).GetMethod(words[0]) ?? throw new ArgumentException("no tap " + words[0])).Invoke(game, words.Skip(1).ToArray());

		// The Frame lets Update see a held key, and completes any reload the tap asked for before
		// Tap returns.
		Frame();

		Input.heldKey = null;
	}

	public string Screen() {
		StringBuilder s = new StringBuilder();

		s.AppendLine($"coins {game.CoinsAmountText.text}, level {game.LevelText.text}, exp {game.ExpText.text}");
		// Names the first active machine in productionMachines.
		s.Append("machine " + game.productionMachines.Find(m => m.activeSelf).name);

		if (game.timerText.gameObject.activeSelf)
			s.Append($", timer {game.timerText.text}, progress {game.ProgressBar.Value:P0}");

		s.AppendLine();

		Show(s, game.ReciepeCG, game.recipesLabelText.text, game.Levels.SelectMany(l => l.openRecipes).Where(o => o.activeSelf).Select(o => o.name));
		Show(s, game.StorageCG, game.storageLabelText.text, game.items.ItemsList.Where(i => i.storageObj.activeSelf).Select(i => i.Name + " " + i.countText.text));
		Show(s, game.ShopCG, game.shopButtonText.text, game.Levels.SelectMany(l => l.openShopElements).Where(o => o.activeSelf).Select(o => o.name));
		Show(s, game.CompleteCG, game.completeLabelText.text + " " + game.completeInfoText.text, Icons().Select(name => "icon " + name));
		Show(s, game.SellDialogWindow.canvasGroup, game.sellButtonText.text, new[] { game.SellDialogWindow.nameText.text });
		Show(s, game.ShopDialogWindow.canvasGroup, game.buyButtonText.text, new[] { game.ShopDialogWindow.nameText.text });
		Show(s, game.OrderCG, "Order", new[] { game.OrderDialogWindow.nameText.text });

		// The order button's latest trigger stands for its current state.
		if (game.orderBtnAnim.triggers.Count > 0)
			s.AppendLine("order button: " + game.orderBtnAnim.triggers.Last());

		foreach ((TimeSpan delay, string title, string message) n in NotificationManager.Scheduled)
			s.AppendLine($"notification in {n.delay.TotalSeconds:0} s: {n.title}: {n.message}");

		return s.ToString();
	}

	/// <summary>
	/// The names of the icons in the complete panel.
	/// </summary>
	public IEnumerable<string> Icons() {
		Transform icons = game.completeContainer.transform;

		// Each child of the complete container is expected to carry an Image, whose sprite name is
		// returned.
		return Enumerable.Range(0, icons.childCount).Select(i => icons.GetChild(i).gameObject.GetComponent<Image>().sprite.name);
	}

	/// <summary>
	/// A panel at alpha 0 is left out of the report entirely.
	/// </summary>
	protected static void Show(StringBuilder s, CanvasGroup panel, string title, IEnumerable<string> content) {
		if (panel.alpha > 0)
			s.AppendLine(title + ": " + string.Join(", ", content));
	}
}
