/*
 * A pooled floating number: Initialize picks its text and colour, then the number rises 0.6 units
 * over 1.1 s while fading to clear, and it despawns when the sequence ends.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DamageDisplay : PoolableObject
{
  [SerializeField] private TextMeshPro _text;

  public void Initialize(float damage, bool isFriendly, bool healed = false, bool failed = false)
  {
    if (failed)
    {
      _text.text = "requires +lvl";
      _text.color = Color.grey;
    }
    else
    {
      // Damage prints with no decimals, so 2.6 shows as 3.
      _text.text = healed ? $"healed +{damage:0}": $"{damage:0}";

      if (healed)
      {
        _text.color = Color.green;
      }
      else
      {
        _text.color = isFriendly ? Color.yellow : Color.red;
      }
    }

    var mySequence = DOTween.Sequence();
    mySequence.Append(transform.DOMove(transform.position + Vector3.up * 0.6f, 1.1f).SetEase(Ease.OutExpo));
    // A heal fades over 2.2 s, which also delays the despawn callback until then.
    mySequence.Join(_text.DOColor(Color.clear, healed ? 2.2f : 1.1f).SetEase(Ease.InExpo));
    mySequence.AppendCallback(Despawn);
  }
}
