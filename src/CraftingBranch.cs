/*
 * Asset listing one crafting level's recipes; CraftingManager shows branch n at level n.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Branch", menuName = "Crafting/Branch")]
public class CraftingBranch : ScriptableObject {
    public List<CraftingRecipe> Recipes;
}
