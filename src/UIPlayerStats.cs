/*
 * Mirrors the player's health, mana and weapon onto the HUD. On a health change, the text and
 * front bar move to the new fraction, and after a 0.45 s pause the back bar follows, leaving the
 * lost chunk briefly visible. Mana arrives as a 0–1 fraction: the text shows a percentage, a
 * warning appears at 30% or less, and a tutorial line appears when full. At full mana the bar
 * flashes blue in an endless loop until mana drops again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerStats : MonoBehaviour {
    private Player _player;

    [SerializeField] private TextMeshProUGUI _healthText, _manaText;
    [SerializeField] private Image _healthImage, _healthBackImage, _manaImage, _weaponImage;
    [SerializeField] private TextMeshProUGUI _notEnoughManaText, _tutorialText;

    private bool _wasFlashing;
    private Sequence _sequence, _healthSeq;

    private void Awake() {
        _player = FindObjectOfType<Player>();
        if (!_player) {
            return;
        }

        _player.HealthChanged += OnHealthChanged;
        _player.ManaChanged += OnManaChanged;
        _player.WeaponChanged += OnWeaponChanged;
        // Passes MaxHealth so the bars start full; mana is passed as CurrentMana / MaxMana because
        // that handler expects a fraction.
        OnHealthChanged(this, _player.MaxHealth);
        OnManaChanged(this, _player.CurrentMana / _player.MaxMana);
    }

    private void OnDestroy() {
        if (!_player) {
            return;
        }

        _player.HealthChanged -= OnHealthChanged;
        _player.ManaChanged -= OnManaChanged;
        _player.WeaponChanged -= OnWeaponChanged;
    }

    private void OnWeaponChanged(object sender, Weapon weapon) {
        _weaponImage.sprite = weapon.Icon;
    }

    private void OnHealthChanged(object sender, float total) {
        float percent = total / _player.MaxHealth;
        // "##0" rounds to a whole number, so 47.6 of 100 shows as "48/100hp".
        _healthText.text = $"{total:##0}/{_player.MaxHealth}hp";

        // The running sequence is killed so that a quick second hit restarts both bars from their
        // current fill.
        _healthSeq?.Kill();
        _healthSeq = DOTween.Sequence()
            .Append(_healthImage.DOFillAmount(percent, 0.3f).SetEase(Ease.OutQuad))
            .AppendInterval(0.45f)
            .Append(_healthBackImage.DOFillAmount(percent, 0.3f).SetEase(Ease.InQuad))
            ;
    }

    private void OnManaChanged(object sender, float percent) {
        // A fraction of 0.456 shows as "45.6%".
        _manaText.text = $"{percent * 100:##0.0}%";
        _manaImage.DOFillAmount(percent, 0.2f);
        _notEnoughManaText.gameObject.SetActive(percent <= 0.3f);
        _tutorialText.gameObject.SetActive(percent > 0.999f);
        // 0.999 counts a value just under 1 as full; dropping below it stops the flash and
        // restores the white colour.
        if (percent < 0.999f) {
            if (_wasFlashing) {
                _sequence?.Kill();
                _manaImage.color = Color.white;
                _wasFlashing = false;
            }

            return;
        }

        // _wasFlashing allows only one looping sequence, however many full-mana updates arrive.
        if (_wasFlashing) {
            return;
        }

        _wasFlashing = true;

        _sequence = DOTween.Sequence()
            .Append(_manaImage.DOColor(Color.blue, 0.1f).SetEase(Ease.InQuad))
            .SetLoops(-1, LoopType.Yoyo)
            .Play();
    }
}
