using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's items; GetItem finds one by name for any caller.
/// </summary>
public class Items : MonoBehaviour {
	protected static Items _instance;

	public List<Item> ItemsList = new List<Item>();

	protected void Awake() {
		_instance = this;
	}

	public static Item GetItem(string name) {
		return _instance.ItemsList.Find(i => i.Name == name);
	}
}

[Serializable]
public class Item {
	public string Name;
	public Sprite Icon;
	public GameObject storageObj;
	public Text countText;
	public int price;
	public bool isSave = true;

	public int StorageCount { get; protected set; }

	/// <summary>
	/// Shows the item in storage while it has some, and saves the count unless isSave was cleared
	/// for this one call.
	/// </summary>
	public void SetStorageCount(int count) {
		StorageCount = count;

		storageObj.SetActive(count > 0);

		countText.text = count.ToString();

		if (isSave) {
			PlayerPrefs.SetInt(Name + "Item", count);
			PlayerPrefs.Save();
		}

		isSave = true;
	}
}
