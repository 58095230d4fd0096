/*
 * A pooled enemy projectile. It despawns after 10 s, on switching to reality, or on touching the
 * player after dealing _damage. It also despawns, leaving a particle, when a player attack hits
 * it. SetVelocity points the bullet along its direction of travel, and a spinning bullet keeps
 * re-aiming along its turning forward, so it moves in a circle.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class EnemyBullet : DreamWorldProp, IHittable
{
  [SerializeField] private PoolableParticle _poolableParticlePrefab;

  private CancellationTokenSource _cancellationToken;
  public Rigidbody Rigidbody { get; private set; }
  [SerializeField] private bool _spin;
  [SerializeField] private float _damage = 10;
  [SerializeField] private float _speed = 7;

  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    Rigidbody = GetComponent<Rigidbody>();
    base.Spawn(position, rotation);
    AwaitDespawn();
  }

  private async void AwaitDespawn()
  {
    _cancellationToken?.Cancel();
    _cancellationToken = new CancellationTokenSource();
    var cT = _cancellationToken;

    try
    {
      await Task.Delay(10000, cT.Token);
      _cancellationToken.Token.ThrowIfCancellationRequested();

      if (!gameObject) return;

      Despawn();
    }
    catch
    {
      // ignored
    }
  }

  public void SetVelocity(Vector3 direction, float speed)
  {
    // The bullet faces its direction of travel before the velocity is set.
    transform.LookAt(transform.position + direction);
    Rigidbody.velocity = direction * speed;
  }

  private void Update()
  {
    if (!_spin) return;

    // While its Renderer is off the bullet neither turns nor hurts.
    if (!Renderer.enabled) return;
    // At 18.5 degrees per second one full circle takes about 19.5 s.
    transform.Rotate(Vector3.up * (18.5f * Time.deltaTime));

    SetVelocity(transform.forward, _speed);
  }

  protected override void TurnReality()
  {
    base.TurnReality();
    _cancellationToken?.Cancel();
    Despawn();
  }

  private void OnTriggerEnter(Collider other)
  {
    if (!Renderer.enabled) return;

    if (!other.gameObject.CompareTag("Player"))
    {
      return;
    }

    // The Player component is looked up from the collider's object up through its parents.
    var player = other.GetComponentInParent<Player>();
    if (player == null)
    {
      return;
    }

    player.Damage(_damage);
    Despawn();
  }

  private void OnDestroy()
  {
    _cancellationToken?.Cancel();
  }

  public void Hit(DamagingObject sender)
  {
    // Only player attacks can destroy a bullet.
    if (!sender.WasPlayer)
    {
      return;
    }

    EnemyManager.PoolableObjectManager.SpawnObject(_poolableParticlePrefab, transform.position);
    Despawn();
  }
}
