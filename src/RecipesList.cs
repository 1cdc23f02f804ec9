/*
 * Holds the scene's recipe assets; the example's Player fills it while building.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipesList : MonoBehaviour {
	public List<RecipeInfo> Recipes = new List<RecipeInfo>();
}
