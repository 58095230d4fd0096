/*
 * Asset pairing a crafted weapon with required ingredient counts. CheckIngredients passes only
 * when the inventory holds at least each count, and it passes when there are no requirements.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Recipe", menuName = "Crafting/Recipe")]
public class CraftingRecipe : ScriptableObject {
    public Weapon CraftedWeapon;
    public CraftingRequirementDic Requirements;

    public bool CheckIngredients(Dictionary<CraftingIngredient, int> inventory) {
        foreach (KeyValuePair<CraftingIngredient, int> pair in Requirements.Dic) {
            // A missing key fails even when the required count is 0.
            if (!inventory.ContainsKey(pair.Key)) {
                return false;
            }

            if (inventory[pair.Key] < pair.Value) {
                return false;
            }
        }

        return true;
    }
}
