/*
 * Shows the current crafting level's recipes as pooled UI rows in a vertical layout and resizes
 * the layout to fit them. Clicking a row crafts when the inventory covers the recipe: it consumes
 * the ingredients, plays the weapon's sound, equips the weapon on the player and levels up.
 * Levelling up despawns every row and shows the next branch until the tree runs out. Inventory
 * changes are passed to each row so that ingredient colours track the totals. Awake subscribes to
 * the inventory and OnDestroy unsubscribes; Start builds the first branch after all Awake calls
 * have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CraftingManager : MonoBehaviour {
    [SerializeField] private List<CraftingBranch> _craftingTree;

    [SerializeField] private UICraftableRecipe _craftableRecipePrefab;
    [SerializeField] private VerticalLayoutGroup _layoutGroup;

    private InventoryManager _inventoryManager;
    private PoolableObjectManager _poolableObjectManager;

    /// <summary>
    /// Keyed by recipe, so showing the same recipe twice at once makes Add throw; in debug mode
    /// that covers every branch.
    /// </summary>
    private Dictionary<CraftingRecipe, UICraftableRecipe> _displayedRecipes;

    private RectTransform _rect;
    private GameplayManager _gameplayManager;

    private AudioManager _audioManager;
    [SerializeField] private bool _debugTest;

    private Player _player;

    private void Start() {
        Initialize();
    }

    private void Awake() {
        // This manager keeps its own pool, separate from the inventory's pool.
        _poolableObjectManager = new PoolableObjectManager();
        _gameplayManager = FindObjectOfType<GameplayManager>();
        _displayedRecipes = new Dictionary<CraftingRecipe, UICraftableRecipe>();

        _inventoryManager = FindObjectOfType<InventoryManager>();
        _inventoryManager.InventoryUpdated += OnInventoryUpdated;

        _rect = _layoutGroup.GetComponent<RectTransform>();

        _audioManager = FindObjectOfType<AudioManager>();

        _player = FindObjectOfType<Player>();
    }

    private void InitializeRecipe(CraftingRecipe recipe) {
        UICraftableRecipe uiRecipe =
            (UICraftableRecipe)_poolableObjectManager.SpawnObject(_craftableRecipePrefab, false);
        uiRecipe.transform.SetParent(_layoutGroup.transform);
        // Reparenting keeps the world scale by default, which changes the local scale under the
        // canvas, so it is set back to one.
        uiRecipe.transform.localScale = Vector3.one;
        uiRecipe.Initialize(recipe, _inventoryManager);
        uiRecipe.Button.onClick.AddListener(() => {
            CraftItem(recipe);
        });
        _displayedRecipes.Add(recipe, uiRecipe);
    }

    private void CraftItem(CraftingRecipe recipe) {
        // The button can be pressed at any time, so the counts are checked again here before
        // anything is consumed.
        if (!recipe.CheckIngredients(_inventoryManager.Inventory)) {
            return;
        }
        
        _inventoryManager.ConsumeInventory(recipe.Requirements.Dic);
        var weapon = recipe.CraftedWeapon;
        _audioManager.PlayCue(weapon.CraftedSfx, 0.98f, 1.02f, 0.6f, 0.65f);
        _player.ChangeWeapon(weapon);
        LevelUp();
    }

    private void LevelUp() {
        _gameplayManager.LevelUp();
        // Rows are returned to the pool before the dictionary is cleared; Despawn does not touch
        // the dictionary, so iterating it here is fine.
        foreach (KeyValuePair<CraftingRecipe, UICraftableRecipe> pair in _displayedRecipes) {
            pair.Value.Despawn();
        }

        _displayedRecipes.Clear();

        // Reads the level after LevelUp has raised it; with 3 branches, reaching level 3 leaves
        // the panel empty.
        if (_gameplayManager.CurrentLevel >= _craftingTree.Count) {
            return;
        }

        ShowRecipes(_craftingTree[_gameplayManager.CurrentLevel]);
    }

    private void ShowRecipes(CraftingBranch branch) {
        foreach (CraftingRecipe recipe in branch.Recipes) {
            InitializeRecipe(recipe);
        }

        // Example: padding 10 + 10, spacing 5 and three rows of height 40 give 20 + 3 × 45 = 155,
        // minus one spacing = 150.
        float height = _layoutGroup.padding.bottom + _layoutGroup.padding.top;
        foreach (KeyValuePair<CraftingRecipe, UICraftableRecipe> pair in _displayedRecipes) {
            height += _layoutGroup.spacing;
            height += pair.Value.LayoutElement.preferredHeight;
        }

        // n rows have n − 1 gaps, so the extra spacing added for the first row is taken off; with
        // no rows the height stays equal to the padding.
        if (_displayedRecipes.Count >= 1) {
            height -= _layoutGroup.spacing;
        }

        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, height);
    }

    private void OnInventoryUpdated(object sender, CraftingIngredient ingredient) {
        // The total is read once and shared by every row.
        int total = _inventoryManager.GetTotal(ingredient);
        foreach (KeyValuePair<CraftingRecipe, UICraftableRecipe> pair in _displayedRecipes) {
            pair.Value.UpdateIngredientColor(ingredient, total);
        }
    }

    private void Initialize() {
        // The debug flag, or an empty tree, shows every branch at once and skips the normal
        // first-level path.
        if (_debugTest || _craftingTree.Count == 0) {
            foreach (var branch in _craftingTree) {
                ShowRecipes(branch);
            }

            print($"Debug Testing: {GetType()}");
            return;
        }
        
        ShowRecipes(_craftingTree[0]);
    }

    private void OnDestroy() {
        _inventoryManager.InventoryUpdated -= OnInventoryUpdated;
    }
}
