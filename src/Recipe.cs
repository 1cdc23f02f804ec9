using UnityEngine;

/// <summary>
/// Sits on a recipe's button and names the recipe it starts.
/// </summary>
public class Recipe : MonoBehaviour {
	public string nameRecipe;
}
