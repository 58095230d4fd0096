/*
 * Pooled UI entry for one crafting recipe. It shows the crafted weapon's icon and name and one
 * pooled row per required ingredient. Initialize builds the rows and colours each against the
 * inventory totals. It then grows the ingredient container and the layout element's preferred
 * height to fit them. UpdateIngredientColor recolours one row when a total changes. Deactivate
 * returns the rows to the pool and clears the lookups and click listeners so the instance can be
 * initialized again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(LayoutElement))]
public class UICraftableRecipe : PoolableObject
{
    /// <summary>
    /// Static, so ingredient rows for every recipe entry come from one shared pool.
    /// </summary>
    public static PoolableObjectManager poolableObjectManager = new PoolableObjectManager();

    public Button Button { get; private set; }

    [SerializeField]
    private TMPro.TextMeshProUGUI _recipeName;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private VerticalLayoutGroup _itemsContainer;

    [SerializeField]
    private UICraftableIngredient _itemsIngredientPrefab;

    private Dictionary<CraftingIngredient, UICraftableIngredient> _displayedIngredients;
    private Dictionary<CraftingIngredient, int> _totalRequired;
    private CraftingRecipe _recipe;
    private RectTransform _containerRect;
    private LayoutElement _layoutElement;
    public LayoutElement LayoutElement { get { return _layoutElement; } }
    private float _initialHeight;

    private void Awake()
    {
        _displayedIngredients = new Dictionary<CraftingIngredient, UICraftableIngredient>();
        _totalRequired = new Dictionary<CraftingIngredient, int>();

        _containerRect = _itemsContainer.GetComponent<RectTransform>();

        _layoutElement = GetComponent<LayoutElement>();
        // The base height is kept so each Initialize adds ingredient height onto it instead of
        // onto a previous recipe's height.
        _initialHeight = _layoutElement.preferredHeight;
        Button = GetComponent<Button>();
    }

    public void Initialize(CraftingRecipe recipe, InventoryManager manager)
    {
        _recipe = recipe;
        _image.sprite = recipe.CraftedWeapon.Icon;
        _recipeName.text = recipe.CraftedWeapon.Name;
        // Dictionary.Add throws on a key already present, so Initialize needs the clearing done in
        // Deactivate between uses. Last() below throws if the recipe has no requirements.
        foreach (var ingredient in recipe.Requirements.Dic)
        {
            var uiIngredient = (UICraftableIngredient)poolableObjectManager.SpawnObject(_itemsIngredientPrefab);
            uiIngredient.transform.SetParent(_itemsContainer.transform);
            uiIngredient.transform.localScale = Vector3.one;
            uiIngredient.Initialize(ingredient.Key, ingredient.Value, true);

            _displayedIngredients.Add(ingredient.Key, uiIngredient);
            _totalRequired.Add(ingredient.Key, ingredient.Value);

            UpdateIngredientColor(ingredient.Key, manager.GetTotal(ingredient.Key));
        }
        var lastIngredient = _displayedIngredients.Last().Value.GetComponent<RectTransform>();
        // The last row's height is used for every row. For example, spacing 5, rows 40 high, 3
        // rows and padding 10 top and bottom give 45 * 3 + 20 = 155.
        var newHeight = (_itemsContainer.spacing + lastIngredient.sizeDelta.y) * _displayedIngredients.Count + _itemsContainer.padding.bottom + _itemsContainer.padding.top;
        _containerRect.sizeDelta = new Vector2(_containerRect.sizeDelta.x, newHeight);
        _layoutElement.preferredHeight = _initialHeight + newHeight;
    }

    public void UpdateIngredientColor(CraftingIngredient ingredient, int total)
    {
        // Ingredients this recipe does not need are ignored, so callers can pass any inventory
        // change.
        if (!_displayedIngredients.ContainsKey(ingredient))
        {
            return;
        }
        // Holding 3 against a requirement of 2 counts as valid and shows green; holding 1 shows
        // grey.
        var valid = total >= _totalRequired[ingredient];
        _displayedIngredients[ingredient].UpdateTextColor(valid);
    }

    public override void Deactivate()
    {
        foreach (var ingredient in _displayedIngredients)
        {
            ingredient.Value.Despawn();
        }
        _displayedIngredients.Clear();
        _totalRequired.Clear();
        // Listeners are removed so a reused pooled entry does not keep firing the previous
        // recipe's click handlers.
        Button.onClick.RemoveAllListeners();
        base.Deactivate();
    }
}
