/*
 * Pooled inventory slot showing an ingredient's icon and an amount label, optionally followed by
 * the ingredient's name. The label can be flashed yellow and enlarged, tweening back to white, or
 * coloured green or grey to mark whether a requirement is met.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIInventoryItem : PoolableObject
{
    [SerializeField]
    private TextMeshProUGUI _text;

    [SerializeField]
    private Image _image;

    private CraftingIngredient _ingredient;
    private Sequence _sequence;

    public void Initialize(CraftingIngredient ingredient, int amount = 0, bool displayName = false)
    {
        _ingredient = ingredient;
        _image.sprite = _ingredient.Icon;
        UpdateText(amount, displayName);
    }

    public void UpdateText(int amount, bool displayName = false)
    {
        // With displayName the name follows in a smaller size, as in "3x <size=70%>Wood";
        // otherwise only "3x" is shown.
        _text.text = displayName ? _text.text = $"{amount}x <size=70%>{_ingredient.Name}" : _text.text = $"{amount}x";
    }

    public void FlashText(bool decrement = false)
    {
        _text.color = Color.yellow;
        // The tween is built once with auto-kill off and restarted on each flash, so rapid flashes
        // start over from size 35 rather than stacking.
        if (_sequence == null)
        {
            _sequence = DOTween.Sequence();
            _sequence.Append(DOTween.To(x => _text.fontSize = x, 35, 28, 0.7f).SetEase(Ease.OutQuad));
            _sequence.Join(_text.DOColor(Color.white, 0.7f).SetEase(Ease.OutQuad));
            _sequence.SetAutoKill(false);
        }
        _sequence.Restart();
    }

    public void UpdateTextColor(bool valid)
    {
        _text.color = valid ? Color.green : Color.grey;
    }
}
