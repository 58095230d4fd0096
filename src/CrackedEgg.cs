/*
 * A pooled pair of egg halves that burst apart when spawned and despawn after 800 ms. Awake
 * records each half's resting local position so every reuse starts from there. Each spawn replaces
 * the despawn timer, and destroying the object cancels it. While active the egg follows world
 * toggles, and switching to reality hides and despawns it at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class CrackedEgg : DreamWorldProp
{
  [SerializeField] private Rigidbody _top;
  [SerializeField] private Rigidbody _bot;

  private Vector3 _initialPosTop;
  private Vector3 _initialPosBot;
  private CancellationTokenSource _cancellationToken;
  private const int DurationMs = 800;
  private bool _isActive;
  
  private void Awake()
  {
    _initialPosTop = _top.transform.localPosition;
    _initialPosBot = _bot.transform.localPosition;
  }

  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    base.Spawn(position, rotation);
    _isActive = true;
    _top.transform.localPosition = _initialPosTop;
    _bot.transform.localPosition = _initialPosBot;
    var angle = UnityEngine.Random.Range(0f, 360f);
    // For a random angle of 30 the second is 150, which keeps the z component of 0.5 and flips x
    // from 0.866 to -0.866.
    var secondAngle = 180f - angle;
    // Each half flies out at horizontal speed 20 and upward speed 5, the bottom one mirrored
    // across the z axis from the top one's random direction.
    _top.velocity = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * 20, 5, Mathf.Sin(angle * Mathf.Deg2Rad) * 20);
    _bot.velocity = new Vector3(Mathf.Cos(secondAngle * Mathf.Deg2Rad) * 20, 5, Mathf.Sin(secondAngle * Mathf.Deg2Rad) * 20);
    AwaitDespawn();
  }
  
  private async void AwaitDespawn()
  {
    _cancellationToken?.Cancel();
    _cancellationToken = new CancellationTokenSource();
    var cT = _cancellationToken;

    try
    {
      await Task.Delay(DurationMs, cT.Token);
      _cancellationToken.Token.ThrowIfCancellationRequested();

      if (!gameObject) return;

      Despawn();
    }
    catch (Exception)
    {
    }
  }
  
  protected override void TurnDream()
  {
    // An egg that is not active ignores world toggles.
    if (!_isActive) return;
    base.TurnDream();
  }

  protected override void TurnReality()
  {
    if (!_isActive) return;

    base.TurnReality();
    
    gameObject.SetActive(false);
    // Cancelling stops the pending timed despawn, so only this Despawn runs.
    _cancellationToken?.Cancel();
    
    _isActive = false;
    Despawn();
  }
  
  private void OnDestroy()
  {
    _cancellationToken?.Cancel();
  }
}
