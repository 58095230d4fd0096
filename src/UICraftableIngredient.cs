/*
 * Subclass of UIInventoryItem adding no members; it behaves exactly as its base.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICraftableIngredient : UIInventoryItem {
}
