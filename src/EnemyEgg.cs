/*
 * A pooled egg that hatches 3 s after spawning. If the world is still in the dream, it leaves a
 * cracked egg with the same pose and scale. Then it either bursts into bullets or spawns an enemy,
 * depending on IsEggBomb, and in every case it despawns. Switching to reality while the egg is
 * active cancels the hatch and despawns it with nothing spawned.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class EnemyEgg : DreamWorldProp
{
  [SerializeField] private EnemyAgent _enemyToSpawn;
  [SerializeField] private CrackedEgg _crackedEggPrefab;
  [SerializeField] private EnemyBullet _enemyBulletPrefab;
  public bool IsEggBomb;
  
  private CancellationTokenSource _cancellationToken;
  private Rigidbody _rigidbody;
  private bool _isActive;
  
  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    if (!_rigidbody)
    {
      _rigidbody = GetComponent<Rigidbody>();
    }

    // Clearing the velocity first keeps a reused egg from carrying its old motion.
    _rigidbody.velocity = Vector3.zero;
    base.Spawn(position, rotation);
    Renderer.enabled = true;
    _isActive = true;
    AwaitDespawn();
  }

  private async void AwaitDespawn()
  {
    _cancellationToken?.Cancel();
    _cancellationToken = new CancellationTokenSource();
    var cT = _cancellationToken;

    try
    {
      await Task.Delay(3000, cT.Token);
      _cancellationToken.Token.ThrowIfCancellationRequested();

      if (!gameObject) return;

      if (GameplayManager.WorldState == WorldState.InDream)
      {
        var crackedEgg = EnemyManager.PoolableObjectManager.SpawnObject(_crackedEggPrefab, transform.position, transform.rotation);
        // The cracked egg copies this egg's scale, so a large egg leaves large halves.
        crackedEgg.transform.localScale = transform.localScale;
        if (IsEggBomb)
        {
          BombShot();
        }
        else
        {
          SpawnEnemy();
        }
      }
      
      _isActive = false;
      Despawn();
    }
    catch (System.Exception)
    {
    }
  }
  private void BombShot()
  {
    var shootAt = (Player.CurrentPlayerPosition - transform.position).normalized;
    var angle = (Mathf.Atan2(shootAt.z, shootAt.x) * Mathf.Rad2Deg);

    var n = 24;
    for (var i = 0; i < n; i++)
    {
      // 24 bullets 15 degrees apart, the first aimed at the player.
      Shoot(angle + (360 * i / n), 7);
    }
  }
  
  private void Shoot(float angle, float speed)
  {
    var bullet = EnemyManager.PoolableObjectManager.SpawnObject(_enemyBulletPrefab, transform.position);
    var vector = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad)) * speed;
    bullet.Rigidbody.velocity = vector;
  }

  protected override void TurnDream()
  {
    // An egg that is not waiting to hatch ignores world toggles.
    if (!_isActive) return;
    base.TurnDream();
  }

  protected override void TurnReality()
  {
    if (!_isActive) return;
    
    base.TurnReality();
    
    gameObject.SetActive(false);
    _cancellationToken?.Cancel();
    
    _isActive = false;
    Despawn();
  }

  private void SpawnEnemy()
  {
    EnemyManager.PoolableObjectManager.SpawnObject(_enemyToSpawn, transform.position);
  }
  
  private void OnDestroy()
  {
    _cancellationToken?.Cancel();
  }
}
