using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the words of the words file, a TextAsset of key=value lines.
/// </summary>
public class LocalizationManager : MonoBehaviour {
	public static LocalizationManager instance;

	public TextAsset words;

	protected Dictionary<string, string> _words = new Dictionary<string, string>();

	protected void Awake() {
		instance = this;

		foreach (string line in words.text.Split('\n')) {
			string[] pair = line.Split('=', 2);

			if (pair.Length == 2)
				_words[pair[0]] = pair[1].Trim();
		}
	}

	public string GetWord(string key) {
		return _words[key];
	}
}
