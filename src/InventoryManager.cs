/*
 * Holds a count for each ingredient plus a pooled UI row for each, parented under this object.
 * Player pickups arrive through ItemCollected and add one each. Every change raises
 * InventoryUpdated with the ingredient; a row is created on the first add and removed once the
 * count drops to 0 or below. With the test flag set, a scripted chain of adds and consumes runs
 * one step per second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;

// this is what manages the player's inventory
public class InventoryManager : MonoBehaviour {
    [SerializeField] private UIInventoryItem _inventoryItemPrefab;

    [SerializeField] private bool _testDebug;

    /// <summary>
    /// Inventory and _display gain and lose keys together, so a display row exists for exactly the
    /// held ingredients.
    /// </summary>
    public Dictionary<CraftingIngredient, int> Inventory { get; private set; }

    public event EventHandler<CraftingIngredient> InventoryUpdated;
    
    private Dictionary<CraftingIngredient, UIInventoryItem> _display;
    private PoolableObjectManager _poolableObjectManager;
    private System.Threading.CancellationTokenSource _token;
    [SerializeField] private List<CraftingIngredient> _test;
    private Player _player;

    public void Awake() {
        Inventory = new Dictionary<CraftingIngredient, int>();
        _display = new Dictionary<CraftingIngredient, UIInventoryItem>();
        _poolableObjectManager = new PoolableObjectManager();
        _player = FindObjectOfType<Player>();
        if (_player) {
            _player.ItemCollected += OnItemCollected;
        }

        if (!_testDebug) {
            return;
        }

        print($"Debug Testing: {GetType()}");
        Test(0);
    }

    private void OnItemCollected(object sender, CraftingIngredient item) {
        UpdateInventory(item);
    }

    public int GetTotal(CraftingIngredient ingredient) {
        if (!Inventory.ContainsKey(ingredient)) {
            return 0;
        }

        return Inventory[ingredient];
    }

    public void UpdateInventory(CraftingIngredient ingredient, int increment = 1) {
        if (!Inventory.ContainsKey(ingredient)) {
            // The first add of an ingredient creates its row and starts the count at the increment
            // instead of adding to a stored value.
            UIInventoryItem ingredientObject =
                (UIInventoryItem)_poolableObjectManager.SpawnObject(_inventoryItemPrefab, false);
            ingredientObject.transform.SetParent(transform);
            ingredientObject.transform.localScale = Vector3.one;
            ingredientObject.Initialize(ingredient, increment);
            ingredientObject.FlashText(false);
            _display.Add(ingredient, ingredientObject);
            Inventory.Add(ingredient, increment);
            InventoryUpdated?.Invoke(this, ingredient);
            return;
        }

        Inventory[ingredient] += increment;
        _display[ingredient].UpdateText(Inventory[ingredient]);
        _display[ingredient].FlashText(false);
        InventoryUpdated?.Invoke(this, ingredient);
    }

    /// <summary>
    /// All or nothing: holding 3, consuming 5 does nothing, while consuming 3 reaches 0 and removes
    /// the ingredient and its row.
    /// </summary>
    public void ConsumeInventory(CraftingIngredient ingredient, int decrement = 0) {
        if (!Inventory.ContainsKey(ingredient)) {
            return;
        }

        if (Inventory[ingredient] < decrement) {
            return;
        }

        Inventory[ingredient] -= decrement;
        // The event fires before removal; GetTotal returns 0 either way, because the stored count
        // is already 0.
        InventoryUpdated?.Invoke(this, ingredient);

        if (Inventory[ingredient] <= 0) {
            Inventory.Remove(ingredient);
            _display[ingredient].Despawn();
            _display.Remove(ingredient);
            return;
        }

        _display[ingredient].FlashText(true);
        _display[ingredient].UpdateText(Inventory[ingredient]);
    }

    /// <summary>
    /// Each ingredient is consumed on its own, so one short count does not stop the others;
    /// CraftItem checks the whole recipe first.
    /// </summary>
    public void ConsumeInventory(Dictionary<CraftingIngredient, int> ingredients) {
        foreach (var pair in ingredients) {
            ConsumeInventory(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Each step waits 1 s, applies one scripted change and calls the next index; index 9 reaches
    /// default and ends the chain. Cancelling from OnDestroy throws out of the delay, and the empty
    /// catch ends the chain without output.
    /// </summary>
    async void Test(int index) {
        if (_token == null) {
            _token = new System.Threading.CancellationTokenSource();
        }

        try {
            await Task.Delay(1000, _token.Token);
            _token.Token.ThrowIfCancellationRequested();
            switch (index) {
                case 0:
                    UpdateInventory(_test[0], 10);
                    break;
                case 1:
                    UpdateInventory(_test[1], 5);
                    break;
                case 2:
                    UpdateInventory(_test[0], 5);
                    break;
                case 3:
                    ConsumeInventory(_test[1], 2);
                    break;
                case 4:
                    ConsumeInventory(_test[1], 6);
                    break;
                case 5:
                    ConsumeInventory(_test[1], 3);
                    break;
                case 6:
                    ConsumeInventory(_test[1], 7);
                    break;
                case 7:
                    ConsumeInventory(_test[0], 5);
                    break;
                case 8:
                    UpdateInventory(_test[1], 222);
                    break;
                default:
                    return;
            }

            Test(index + 1);
        }
        catch {
        }
    }

    private void OnDestroy() {
        // Cancels any pending test delay so no step runs after destruction.
        _token?.Cancel();
        if (_player) {
            _player.ItemCollected -= OnItemCollected;
        }
    }
}
