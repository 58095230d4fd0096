/*
 * Closed ingredient-to-count dictionary type, marked Serializable, for recipe requirement fields.
 */
using System;
using UnityEngine;

[Serializable]
public class CraftingRequirementDic : ScriptableDictionary<CraftingIngredient, int> {
}
