/*
 * A pooled particle effect that plays on spawn and despawns itself after _duration seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class PoolableParticle : PoolableObject
{
  [SerializeField] private float _duration = 2;
  [SerializeField] private ParticleSystem _particleSystem;

  private CancellationTokenSource _cancellationToken;

  private void Awake()
  {
    // The ParticleSystem on this object replaces whatever the field held.
    _particleSystem = GetComponent<ParticleSystem>();
  }
  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    base.Spawn(position, rotation);
    _particleSystem.Play();
    AwaitDespawn();
  }

  private async void AwaitDespawn()
  {
    // One token source serves every spawn and is cancelled only on destroy, which stops any wait
    // still pending.
    _cancellationToken ??= new CancellationTokenSource();

    try
    {
      // Seconds become whole milliseconds, so 2 gives 2000; the cast drops any fraction below a
      // millisecond.
      await Task.Delay((int)(_duration * 1000), _cancellationToken.Token);
      _cancellationToken.Token.ThrowIfCancellationRequested();

      if (!gameObject) return;

      Despawn();
    }
    catch (Exception)
    {
    }
  }
  private void OnDestroy()
  {
    _cancellationToken?.Cancel();
  }
}
