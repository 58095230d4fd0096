/*
 * Asset for one ingredient, used as an inventory key and as a pickup icon.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Ingredient", menuName = "Crafting/Ingredient")]
public class CraftingIngredient : ScriptableObject {
    public string Name;
    public Sprite Icon;
}
