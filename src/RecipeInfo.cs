using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A recipe asset: what it makes, on which machine, in how many seconds and from what.
/// </summary>
public class RecipeInfo : ScriptableObject {
	public enum VariantWork {
		Melting,
		Manufacture,
		TankCreated
	}

	[Serializable]
	public class Component {
		public string name;
		public int count;
	}

	public string nameRecipe;
	public VariantWork variantWork;
	public float timeCreated;
	public List<Component> components = new List<Component>();
}
