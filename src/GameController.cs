/*
 * Runs a timed crafting loop and saves the player's coins, level, experience and stock in
 * PlayerPrefs. A started recipe takes its components out of storage and sets a wall-clock
 * deadline. One of three machines is then animated in repeating cycles, advanced by frame-time
 * stage timers in Update and by the public On... callbacks. Once isEndAnim is set and the deadline
 * has passed, Update grants one experience point and one unit of the crafted item. Start restores
 * all state while isStart is true, so the setters neither write back nor level up. Update also
 * raises a random order once the level reaches lvlToStartOrder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	[Serializable]
	public class Level {
		public int maxExps;
		public List<GameObject> openRecipes = new List<GameObject>();
		public List<GameObject> openStorageElements = new List<GameObject>();
		public List<GameObject> openShopElements = new List<GameObject>();
	}

	protected int _coins;
	protected int _lvl;
	protected int _exp;
	protected int _expToUp;
	/// <summary>
	/// Selects which of the three machines is shown; each machine has its own stage enum, and only
	/// the selected one is advanced.
	/// </summary>
	protected VariantWork _variantWork;
	protected MeltingState _meltingState;
	protected ManufactureState _manufactureState;
	protected TankCreatedState _tankCreatedState;
	/// <summary>
	/// Seconds accumulated from Time.deltaTime within the current timed stage; it is reset to zero
	/// at each stage switch.
	/// </summary>
	protected float _currentTime;

	public static GameController Instance;

	public Items items;
	public RecipesList recipes;
	public GameObject completeContainer;
	public List<GameObject> productionMachines = new List<GameObject>();
	public List<Level> Levels = new List<Level>();
	public bool isStart = true;

	/// <summary>
	/// Stage lengths in seconds, compared against _currentTime: OreMelting, Pressing and Crate end
	/// when their time is reached.
	/// </summary>
	public float TimeOreMelting;
	public float TimeLavaFalling;
	public float TimePressing;
	public float TimeCrate;
	public float TimeCraneMove;
	public float TimeTankMove;

	/// <summary>
	/// Length of one full animation cycle per machine. A new cycle starts only if at least this
	/// many seconds remain before the deadline; otherwise the job just waits for the deadline.
	/// </summary>
	public float timeIterationMelting;
	public float timeIterationManufacture;
	public float timeIterationTankCreated;

	public Animator FurnaceAnimator;
	public Animator LavaAnimator;
	public Animator SteelBrickAnimator;
	public Animator pressedAnim;
	public Animator crateAnim;
	public Animator tankAnim;

	public string StartFurnaceShaking;
	public string StartFurnaceBending;
	public string StartLavaFalling;
	public string StopLavaFalling;
	public string SteelBrickGoes;
	public string move;
	public string stopAnim;
	public string orderBtnOpen;
	public string orderBtnClose;

	public Crane crane;
	public Lava Lava;

	public Text recipesTabText;
	public Text storageTabText;
	public Text recipesLabelText;
	public Text storageLabelText;
	public Text shopButtonText;
	public Text sellButtonText;
	public Text buyButtonText;
	public Text CoinsAmountText;
	public Text LevelText;
	public Text ExpText;
	public Text completeLabelText;
	public Text completeInfoText;

	public CanvasGroup StorageCG;
	public CanvasGroup ReciepeCG;
	public CanvasGroup ShopCG;
	public CanvasGroup CompleteCG;
	public CanvasGroup OrderCG;

	public int StartCoins;
	public int SteelPrice;
	public float timeToOrderStatic;
	/// <summary>
	/// Moment the next order is generated. With no saved value it stays default(DateTime), which is
	/// far in the past, so an order appears on the first qualifying Update.
	/// </summary>
	public DateTime timeToOrderCur;
	public int lvlToStartOrder;

	public ProgressBar ProgressBar;
	public Text timerText;
	public Animator orderBtnAnim;

	public SellDialogWindow SellDialogWindow;
	public ShopDialogWindow ShopDialogWindow;
	public OrderDialogWindow OrderDialogWindow;

	public bool isOrder;

	/// <summary>
	/// The label always updates, but the value is saved only after startup, so loading coins does
	/// not rewrite them.
	/// </summary>
	public int Coins {
		get {
			return _coins;
		}
		set {
			_coins = value;
			CoinsAmountText.text = _coins.ToString();

			if (!isStart) {
				PlayerPrefs.SetInt("coins", _coins);
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Lvl must lie between 1 and Levels.Count, since Levels[_lvl - 1] is read. The threshold is 0
	/// for the last configured level. Example: with 3 levels, Lvl = 2 takes Levels[1].maxExps,
	/// while Lvl = 3 fails Count &gt; 3 and gets 0, so Exp then stays at 0. Only this level's
	/// recipes and shop items are unlocked here; Start unlocks the earlier ones.
	/// </summary>
	public int Lvl {
		get {
			return _lvl;
		}
		set {
			_lvl = value;

			if (Levels.Count > _lvl)
				_expToUp = Levels[Lvl - 1].maxExps;
			else
				_expToUp = 0;

			// Skipped during startup so the saved experience loaded after Lvl is not wiped.
			if (!isStart)
				Exp = 0;

			LevelText.text = _lvl.ToString();

			foreach (GameObject o in Levels[_lvl - 1].openRecipes)
				o.SetActive(true);

			foreach (GameObject o in Levels[_lvl - 1].openShopElements) 
				o.SetActive(true);
		}
	}

	/// <summary>
	/// With a zero threshold every value collapses to 0. Example of a level-up: _exp 4 of 5, then
	/// Exp++ sets _exp to 5, and Lvl++ runs. Its setter sets a new threshold and re-enters this
	/// setter with 0, so the final label and save below show 0. During startup a loaded value at or
	/// above the threshold is kept without levelling up.
	/// </summary>
	public int Exp {
		get {
			return _exp;
		}
		set {
			if (_expToUp > 0) {
				_exp = value;

				if (_exp >= _expToUp) {
					if (!isStart) {
						Lvl++;

						// Sprites of storage elements unlocked by the new level, shown in the
						// congratulation panel. The level number fills the CompInfoNewLevel format
						// string.
						Sprite[] comps = new Sprite[Levels[Lvl - 1].openStorageElements.Count];

						for (int i = 0; i < comps.GetLength(0); i++)
							comps[i] = Levels[Lvl - 1].openStorageElements[i].GetComponent<Image>().sprite;

						OnCompleteOpen(String.Format(CompInfoNewLevel, Lvl), comps);

						// No Save call follows here; the PlayerPrefs.Save further down this setter
						// flushes it.
						PlayerPrefs.SetInt("lvl", Lvl);
					}
				}
			}
			else
				_exp = 0;
			
			ExpText.text = _exp + "/" + _expToUp;

			if (!isStart) {
				PlayerPrefs.SetInt("exp", _exp);
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// A machine may be switched only while its current machine is Idle; otherwise nothing starts,
	/// and SelectVariantWork just reshows the busy machine. If the recipe's variant equals the
	/// current one, _variantWork stays unchanged.
	/// </summary>
	public void OnMeltingStartPressed(RecipeInfo recipe) {
		bool isEnablePress = false;

		if (_variantWork == VariantWork.Melting && _meltingState == MeltingState.Idle) {
			if (recipe.variantWork == RecipeInfo.VariantWork.Manufacture)
				_variantWork = VariantWork.Manufacture;
			else if (recipe.variantWork == RecipeInfo.VariantWork.TankCreated)
				_variantWork = VariantWork.TankCreated;

			isEnablePress = true;
		}
		else if (_variantWork == VariantWork.Manufacture && _manufactureState == ManufactureState.Idle) {
			if (recipe.variantWork == RecipeInfo.VariantWork.Melting)
				_variantWork = VariantWork.Melting;
			else if (recipe.variantWork == RecipeInfo.VariantWork.TankCreated)
				_variantWork = VariantWork.TankCreated;

			isEnablePress = true;
		}
		else if (_variantWork == VariantWork.TankCreated && _tankCreatedState == TankCreatedState.Idle) {
			if (recipe.variantWork == RecipeInfo.VariantWork.Melting)
				_variantWork = VariantWork.Melting;
			else if (recipe.variantWork == RecipeInfo.VariantWork.Manufacture)
				_variantWork = VariantWork.Manufacture;

			isEnablePress = true;
		}

		SelectVariantWork();

		if (isEnablePress) {
			// Every component is checked before any stock is taken, so a shortage leaves all
			// counts untouched.
			foreach (RecipeInfo.Component comp in recipe.components) {
				Item itemNow = Items.GetItem(comp.name);

				// An unknown component name aborts before any stock changes.
				if (itemNow == null)
					throw new Exception("Item == null");

				if (itemNow.StorageCount < comp.count) {
					isEnablePress = false;
					break;
				}
			}

			if (isEnablePress) {
				ProcessTotalTimeCreated = recipe.timeCreated;

				// The deadline is absolute wall-clock time, so the job keeps running while the app
				// is closed.
				dateTime = DateTime.Now.AddSeconds(ProcessTotalTimeCreated);

				ProgressBar.Show();

				timeSpan = dateTime.Subtract(DateTime.Now);

				timerText.text = ((int)timeSpan.TotalSeconds).ToString();

				timerText.gameObject.SetActive(true);

				// The notification is scheduled one second past the deadline.
				NotificationManager.SendWithAppIcon(
					TimeSpan.FromSeconds(timeSpan.TotalSeconds + 1),
					LocalizationManager.instance.GetWord("CompInfoProductReady"),
					LocalizationManager.instance.GetWord(recipe.nameRecipe),
					new Color(0, 0.6f, 1),
					NotificationIcon.Message);

				foreach (RecipeInfo.Component comp in recipe.components) {
					Item itemNow = Items.GetItem(comp.name);

					itemNow.SetStorageCount(itemNow.StorageCount - comp.count);
				}

				// The deadline and recipe name are the resume record read by Start; Update deletes
				// curItem when the job completes.
				PlayerPrefs.SetString("dateTime", dateTime.ToString(CultureInfo.InvariantCulture));
				PlayerPrefs.SetString("curItem", recipe.nameRecipe);
				PlayerPrefs.Save();

				// Restarts stage timing for the first stage set just below.
				_currentTime = 0;

				switch (_variantWork) {
					case VariantWork.Melting:
						_meltingState = MeltingState.OreMelting;

						FurnaceAnimator.SetTrigger(StartFurnaceShaking);
						break;
					case VariantWork.Manufacture:
						_manufactureState = ManufactureState.Pressing;

						pressedAnim.SetTrigger(move);
						break;
					case VariantWork.TankCreated:
						_tankCreatedState = TankCreatedState.TankCreated;

						crane.StartAnim(Crane.TankPart.BottomDesc);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Hides every level-gated recipe and shop element, so only those re-enabled by the Lvl setter
	/// and Start are visible. Storage objects of all items are hidden too.
	/// </summary>
	protected void Awake() {
		Instance = this;

		foreach (Level l in Levels) {
			foreach (GameObject o in l.openRecipes)
				o.SetActive(false);

			foreach (GameObject o in l.openShopElements)
				o.SetActive(false);

			foreach(Item i in items.ItemsList) 
				i.storageObj.SetActive(false);
		}
	}

	/// <summary>
	/// Reassigned on every enable, so the most recently enabled controller is the static Instance.
	/// </summary>
	protected void OnEnable() {
		Instance = this;
	}

	protected void Start() {
		isStart = true;

		recipesTabText.text = LocalizationManager.instance.GetWord("Recipes");
		storageTabText.text = LocalizationManager.instance.GetWord("Storage");
		recipesLabelText.text = LocalizationManager.instance.GetWord("Recipes");
		storageLabelText.text = LocalizationManager.instance.GetWord("Storage");
		completeLabelText.text = LocalizationManager.instance.GetWord("CONGRATULATIONS");

		CompInfoProductReady = LocalizationManager.instance.GetWord("CompInfoProductReady");
		CompInfoNewLevel = LocalizationManager.instance.GetWord("CompInfoNewLevel");

		shopButtonText.text = LocalizationManager.instance.GetWord("Shop");
		sellButtonText.text = LocalizationManager.instance.GetWord("Sell");
		buyButtonText.text = LocalizationManager.instance.GetWord("Buy");

		if (PlayerPrefs.HasKey("coins"))
			Coins = PlayerPrefs.GetInt("coins");
		else
			Coins = StartCoins;

		// Lvl must be set before Exp, because Exp's setter reads the _expToUp that Lvl computes.
		if (PlayerPrefs.HasKey("lvl")) {
			Lvl = PlayerPrefs.GetInt("lvl");

			// The Lvl setter unlocks only its own level, so the earlier levels are opened here.
			// Example: Lvl 3 opens Levels[0] and Levels[1] here, and Levels[2] in the setter.
			if (Lvl > 1) 
				for (int i = 0; i < Lvl - 1; i++) {
					foreach (GameObject o in Levels[i].openRecipes)
						o.SetActive(true);

					foreach (GameObject o in Levels[i].openShopElements) 
						o.SetActive(true);
				}
		}
		else 
			Lvl = 1;


		if (PlayerPrefs.HasKey("exp"))
			Exp = PlayerPrefs.GetInt("exp");
		else 
			Exp = 0;
		
		// isSave is cleared before loading counts, so SetStorageCount does not write them straight
		// back.
		foreach(Item i in items.ItemsList) {
			i.isSave = false;

			if(PlayerPrefs.HasKey(i.Name + "Item"))
				i.SetStorageCount(PlayerPrefs.GetInt(i.Name + "Item"));
			else
				i.SetStorageCount(0);
		}

		// The timer stays hidden unless a saved job is resumed below.
		timerText.gameObject.SetActive(false);

		OnShopClose();

		ReciepeCG.alpha = 1;
		StorageCG.alpha = 0;
		StorageCG.blocksRaycasts = false;
		StorageCG.interactable = false;

		// Resumes an unfinished job from the saved recipe name and deadline.
		if (PlayerPrefs.HasKey("curItem") && PlayerPrefs.HasKey("dateTime")) {
			RecipeInfo recipeInfo = recipes.Recipes.Find(i => i.nameRecipe == PlayerPrefs.GetString("curItem"));

			if (recipeInfo != null) {
				switch (recipeInfo.variantWork) {
					case RecipeInfo.VariantWork.Melting:
						_variantWork = VariantWork.Melting;
						break;
					case RecipeInfo.VariantWork.Manufacture:
						_variantWork = VariantWork.Manufacture;
						break;
					case RecipeInfo.VariantWork.TankCreated:
						_variantWork = VariantWork.TankCreated;
						break;
					default:
						_variantWork = VariantWork.Melting;
						break;
				}

				ProcessTotalTimeCreated = recipeInfo.timeCreated;

				// The value is written and read in the invariant culture, so it still parses back
				// after the device's region changes.
				dateTime = Convert.ToDateTime(PlayerPrefs.GetString("dateTime"), CultureInfo.InvariantCulture);

				timeSpan = dateTime.Subtract(DateTime.Now);

				double totalSec = timeSpan.TotalSeconds;

				ProgressBar.Show();

				timerText.gameObject.SetActive(true);

				SelectVariantWork();

				// The stage is chosen from the remaining time. Example: timeIterationMelting 10,
				// TimeOreMelting 3. With 12 s left it starts OreMelting, with 8 s left
				// RotatingFurnace, and with 5 s left no animation, only waiting. A deadline
				// already passed gives a negative value, so the first Update completes the job.
				switch (_variantWork) {
					case VariantWork.Melting:
						if (totalSec >= timeIterationMelting) {
							_meltingState = MeltingState.OreMelting;

							FurnaceAnimator.SetTrigger(StartFurnaceShaking);
						}
						else if (totalSec >= timeIterationMelting - TimeOreMelting) {
							_meltingState = MeltingState.RotatingFurnace;

							FurnaceAnimator.SetTrigger(StartFurnaceBending);
						}
						else
							isEndAnim = true;

						break;
					case VariantWork.Manufacture:
						if (totalSec >= timeIterationManufacture) {
							_manufactureState = ManufactureState.Pressing;

							pressedAnim.SetTrigger(move);
						}
						else if (totalSec >= timeIterationManufacture - TimePressing) {
							_manufactureState = ManufactureState.Crate;

							crateAnim.SetTrigger(move);
						}
						else
							isEndAnim = true;

						break;
					case VariantWork.TankCreated:
						if (totalSec >= timeIterationTankCreated) {
							_tankCreatedState = TankCreatedState.TankCreated;

							crane.StartAnim(Crane.TankPart.BottomDesc);
						}
						else
							isEndAnim = true;
						
						break;
				}
			}
		}
		else 
			SelectVariantWork();
			

		// A pending order is restored with its item and the button reopened; otherwise only the
		// next order time is read.
		if (PlayerPrefs.HasKey("TimeToOrder") && PlayerPrefs.HasKey("isOrder")) {
			if (PlayerPrefs.GetString("isOrder") == "true" && PlayerPrefs.HasKey("OrderItem")) {
				isOrder = true;
				orderItem = PlayerPrefs.GetString("OrderItem");

				orderBtnAnim.SetTrigger(orderBtnOpen);	
			}
			else {
				isOrder = false;
				timeToOrderCur = Convert.ToDateTime(PlayerPrefs.GetString("TimeToOrder"), CultureInfo.InvariantCulture);
			}
		}

		// From here on the Coins, Lvl and Exp setters persist their values.
		isStart = false;
	}

	protected enum VariantWork {
		Melting,
		Manufacture,
		TankCreated,
	}

	protected enum MeltingState {
		Idle,
		OreMelting,
		RotatingFurnace,
		LavaFalling,
		SteelBrickGoing
	}
	protected enum ManufactureState {
		Idle,
		Pressing,
		Crate
	}
	protected enum TankCreatedState {
		Idle,
		TankCreated
	}

	/// <summary>
	/// Localized texts cached once in Start.
	/// </summary>
	private string CompInfoProductReady;
	private string CompInfoNewLevel;

	/// <summary>
	/// Set when no full cycle fits before the deadline; Update then grants the reward once the
	/// deadline passes.
	/// </summary>
	private bool isEndAnim = false;
	/// <summary>
	/// Total job length in seconds, used as the progress denominator.
	/// </summary>
	private float ProcessTotalTimeCreated = 0;
	private TimeSpan timeSpan = new TimeSpan();
	/// <summary>
	/// Absolute deadline of the current job.
	/// </summary>
	private DateTime dateTime = new DateTime();

	private string orderItem;

	protected void Update() {
		// Holding D erases every saved preference and reloads scene index 0.
		if (Input.GetKey("d")) {
			PlayerPrefs.DeleteAll();

			SceneManager.LoadScene(0);
		}

		// Timer and progress update only while the selected machine is not Idle. Remaining time is
		// clamped at zero. Example: total 60 and 15 s remaining give (60 - 15) / 60 = 0.75, and a
		// passed deadline gives 1.
		if (_variantWork == VariantWork.Melting) {
			if (_meltingState != MeltingState.Idle) {
				timeSpan = dateTime.Subtract(DateTime.Now);

				double totalSeconds = timeSpan.TotalSeconds;

				if (totalSeconds < 0)
					totalSeconds = 0;

				timerText.text = ((int)totalSeconds).ToString();

				ProgressBar.Value = (ProcessTotalTimeCreated - (float)totalSeconds) / ProcessTotalTimeCreated;

				_currentTime += Time.deltaTime;
			}

			if (_meltingState == MeltingState.OreMelting) {
				if (_currentTime >= TimeOreMelting) {
					_currentTime = 0;

					_meltingState = MeltingState.RotatingFurnace;

					FurnaceAnimator.SetTrigger(stopAnim);
					FurnaceAnimator.SetTrigger(StartFurnaceBending);
				}
			}
			else if (_meltingState == MeltingState.LavaFalling) {
				if (_currentTime >= TimeLavaFalling) {
					_currentTime = 0;

					FurnaceAnimator.SetTrigger(stopAnim);
				}
			}
		}
		else if (_variantWork == VariantWork.Manufacture) {
			if (_manufactureState != ManufactureState.Idle) {
				timeSpan = dateTime.Subtract(DateTime.Now);

				double totalSeconds = timeSpan.TotalSeconds;

				if (totalSeconds < 0)
					totalSeconds = 0;
				
				timerText.text = ((int)totalSeconds).ToString();

				ProgressBar.Value = (ProcessTotalTimeCreated - (float)totalSeconds) / ProcessTotalTimeCreated;

				_currentTime += Time.deltaTime;
			}


			if (_manufactureState == ManufactureState.Pressing) {
				if (_currentTime >= TimePressing) {
					_currentTime = 0;

					_manufactureState = ManufactureState.Crate;

					pressedAnim.SetTrigger(stopAnim);
					crateAnim.SetTrigger(move);
				}
			}
			else if (_manufactureState == ManufactureState.Crate) {
				if (_currentTime >= TimeCrate) {
					_currentTime = 0;

					crateAnim.SetTrigger(stopAnim);

					OnSteelBrickDone();
				}
			}
		}
		else if (_variantWork == VariantWork.TankCreated) {
			// This branch has no timed stage; TankCreated changes only through OnSteelBrickDone or
			// completion below.
			if (_tankCreatedState != TankCreatedState.Idle) {
				timeSpan = dateTime.Subtract(DateTime.Now);

				double totalSeconds = timeSpan.TotalSeconds;

				if (totalSeconds <= 0)
					totalSeconds = 0;
			
				timerText.text = ((int)totalSeconds).ToString();

				ProgressBar.Value = (ProcessTotalTimeCreated - (float)totalSeconds) / ProcessTotalTimeCreated;
			}
		}

		// Completion: all notifications are cancelled, the machine goes Idle, and one unit of the
		// item named by curItem is added. The recipe name serves as the item name.
		if (isEndAnim) {
			TimeSpan timeLeft = dateTime.Subtract(DateTime.Now);

			if (timeLeft.TotalSeconds <= 0) {
				NotificationManager.CancelAll();

				switch (_variantWork) {
					case VariantWork.Melting:
						_meltingState = MeltingState.Idle;

						break;
					case VariantWork.Manufacture:
						_manufactureState = ManufactureState.Idle;

						break;
					case VariantWork.TankCreated:
						_tankCreatedState = TankCreatedState.Idle;
						break;
				}

				// Captured before Exp++ so a level-up can be detected afterwards.
				int lvl = Lvl;

				Exp++;

				Item item = Items.GetItem(PlayerPrefs.GetString("curItem"));

				item.SetStorageCount(item.StorageCount + 1);

				ProgressBar.Hide();

				timerText.gameObject.SetActive(false);

				ProgressBar.Value = 0f;

				timeSpan = new TimeSpan(0);

				PlayerPrefs.DeleteKey("curItem");

				isEndAnim = false;

				// The panel is skipped when Exp++ caused a level-up, which already opened its own
				// panel.
				if (Lvl == lvl)
					OnCompleteOpen(CompInfoProductReady, item.Icon);
			}
		}

		// Orders start at lvlToStartOrder; none is generated while one is pending.
		if (Lvl >= lvlToStartOrder && !isOrder) {
			timeSpan = timeToOrderCur.Subtract(DateTime.Now);

			double totalSec = timeSpan.TotalSeconds;

			if (totalSec <= 0) {
				isOrder = true;

				List<string> allItems = new List<string>();

				// Collects the recipe names unlocked on levels 1 to Lvl. Random.Range with ints
				// excludes its upper bound, so the index stays within 0 to Count - 1.
				for (int i = 0; i < Lvl; i++)
					foreach (GameObject o in Levels[i].openRecipes)
						allItems.Add(o.GetComponent<Recipe>().nameRecipe);

				orderItem = allItems[UnityEngine.Random.Range(0, allItems.Count)];

				PlayerPrefs.SetString("OrderItem", orderItem);
				PlayerPrefs.SetString("isOrder", "true");
				PlayerPrefs.Save();

				orderBtnAnim.SetTrigger(orderBtnOpen);
			}
		}
	}

	/// <summary>
	/// productionMachines must hold at least three entries, with indices 0, 1 and 2 matching
	/// Melting, Manufacture and TankCreated. Any other value falls back to the melting machine.
	/// </summary>
	private void SelectVariantWork() {
		switch (_variantWork) {
			case VariantWork.Melting:
				productionMachines[0].SetActive(true);
				productionMachines[1].SetActive(false);
				productionMachines[2].SetActive(false);

				break;
			case VariantWork.Manufacture:
				productionMachines[0].SetActive(false);
				productionMachines[1].SetActive(true);
				productionMachines[2].SetActive(false);

				break;
			case VariantWork.TankCreated:
				productionMachines[0].SetActive(false);
				productionMachines[1].SetActive(false);
				productionMachines[2].SetActive(true);

				break;
			default:
				productionMachines[0].SetActive(true);
				productionMachines[1].SetActive(false);
				productionMachines[2].SetActive(false);
				break;
		}
	}

	/// <summary>
	/// _currentTime is not reset here, so the TimeLavaFalling check in Update counts from the
	/// moment the furnace started bending.
	/// </summary>
	public void OnLavaStartFalling() {
		Lava.StartLavaFalling();

		LavaAnimator.SetTrigger(StartLavaFalling);

		_meltingState = MeltingState.LavaFalling;
	}

	public void OnLavaStopFallingFirst() {
		LavaAnimator.SetTrigger(StopLavaFalling);
	}

	public void OnLavaStopFallingSecond() {
		SteelBrickAnimator.SetTrigger(SteelBrickGoes);

		_meltingState = MeltingState.SteelBrickGoing;
	}

	/// <summary>
	/// Ends one cycle and starts another if a full cycle still fits before the deadline. Otherwise
	/// isEndAnim is set and the state is left non-Idle, so the timer keeps updating until Update
	/// completes the job. Example: timeIterationManufacture 8 with 10 s left restarts pressing;
	/// with 5 s left it waits.
	/// </summary>
	public void OnSteelBrickDone() {
		switch (_variantWork) {
			case VariantWork.Melting:
				if (dateTime.Subtract(DateTime.Now).TotalSeconds >= timeIterationMelting) {
					_meltingState = MeltingState.OreMelting;

					FurnaceAnimator.SetTrigger(StartFurnaceShaking);
				}
				else 
					isEndAnim = true;

				break;
			case VariantWork.Manufacture:
				if (dateTime.Subtract(DateTime.Now).TotalSeconds >= timeIterationManufacture) {
					_manufactureState = ManufactureState.Pressing;

					pressedAnim.SetTrigger(move);
				}
				else 
					isEndAnim = true;

				break;
			case VariantWork.TankCreated:
				if (dateTime.Subtract(DateTime.Now).TotalSeconds >= timeIterationTankCreated) {
					_tankCreatedState = TankCreatedState.TankCreated;

					crane.StartAnim(Crane.TankPart.BottomDesc);
				}
				else 
					isEndAnim = true;

				break;
		}
	}

	/// <summary>
	/// Alpha, raycast blocking and interactable change together so the hidden panel neither shows
	/// nor catches clicks.
	/// </summary>
	public void OnStorageTabClick() {
		StorageCG.alpha = 1;
		StorageCG.blocksRaycasts = true;
		StorageCG.interactable = true;

		ReciepeCG.alpha = 0;
		ReciepeCG.blocksRaycasts = false;
		ReciepeCG.interactable = false;
	}

	public void OnRecipeTabClick() {
		StorageCG.alpha = 0;
		StorageCG.blocksRaycasts = false;
		StorageCG.interactable = false;

		ReciepeCG.alpha = 1;
		ReciepeCG.blocksRaycasts = true;
		ReciepeCG.interactable = true;
	}

	public void OnShopClose() {
		ShopCG.alpha = 0;
		ShopCG.blocksRaycasts = false;
		ShopCG.interactable = false;
	}

	public void OnShopOpen() {
		ShopCG.alpha = 1;
		ShopCG.blocksRaycasts = true;
		ShopCG.interactable = true;
	}

	public void OpenSellItemDialogWindow(string itemName) {
		SellDialogWindow.Show(itemName);
	}

	public void OpenShopItemDialogWindow(string itemName) {
		ShopDialogWindow.Show(itemName);
	}

	/// <summary>
	/// Creates one 140 by 140 Image per sprite under completeContainer; the images remain until
	/// OnCompleteClose destroys them.
	/// </summary>
	public void OnCompleteOpen(string info, params Sprite[] components) {
		completeInfoText.text = info;

		if (components.GetLength(0) > 0) {
			foreach (Sprite sprite in components) {
				GameObject instance = new GameObject();

				Image img = instance.AddComponent<Image>();

				img.sprite = sprite;

				instance.transform.parent = completeContainer.transform;

				LayoutElement layout = instance.AddComponent<LayoutElement>();

				layout.preferredWidth = 140;
				layout.preferredHeight = 140;
			} 
		}

		CompleteCG.alpha = 1;
		CompleteCG.blocksRaycasts = true;
		CompleteCG.interactable = true;
	}

	public void OnCompleteClose() {
		CompleteCG.alpha = 0;
		CompleteCG.blocksRaycasts = false;
		CompleteCG.interactable = false;

		Transform completeTransform = completeContainer.transform;

		// childCount is read once; Destroy is deferred to the end of the frame, so the indices
		// stay valid during the loop.
		int childCount = completeTransform.childCount;

		if (childCount > 0) {
			for (int i = 0; i < childCount; i++) {
				if (completeTransform.GetChild(i)) {
					Destroy(completeTransform.GetChild(i).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// orderItem is set by Start or Update and is null until an order exists.
	/// </summary>
	public void OnOrderOpen() {
		OrderDialogWindow.Show(orderItem);
	}

	public void OnOrderClose() {
		OrderDialogWindow.Hide();
	}
}
