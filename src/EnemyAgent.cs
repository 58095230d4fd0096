/*
 * Drives a pooled, NavMesh-steered enemy. Update runs three steps each frame: a shooting timer
 * that turns toward the player and fires the pattern chosen by EnemyType, a periodic check that
 * walks the enemy back inside a fixed rectangle, and the walk animation blend. Player-made hits
 * show a damage number, cost health and knock the enemy back with physics while the agent is off.
 * At zero health it drops a collectable, despawns and raises EnemyWasKilled. _isActive decides
 * whether the dream toggle shows it again, and _isBeingKnocked pauses boundary steering.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Rigidbody))]
public class EnemyAgent : DreammableProp, IHittable
{
  [SerializeField] private float _maxHealth = 5;
  [SerializeField] private float _atkCooldown = 2;
  [SerializeField] private float _atkCdRandom = 0.4f;
  [SerializeField] private DamageDisplay _damageDisplayPrefab;
  [SerializeField] private EnemyBullet _enemyBulletPrefab;
  /// <summary>
  /// The allowed rectangle on the XZ plane; the y of both corners is unused.
  /// </summary>
  private Vector3 BoundaryMin = new Vector3(-11.84f, 0, -11.34f);
  private Vector3 BoundaryMax = new Vector3(11.30f, 0, 1.28f);
  
  [SerializeField] private Animator _animator;
  private static readonly int Attack = Animator.StringToHash("attack");
  private static readonly int Damaged = Animator.StringToHash("damaged");
  private static readonly int Recover = Animator.StringToHash("recover");
  private static readonly int Property = Animator.StringToHash("blend-speed");
  
  private Rigidbody _rigidbody;
  [SerializeField] private EnemyType _enemyType;
  
  private float _health;
  /// <summary>
  /// These events are static, so listeners hear about every enemy, and the enemy is passed as both
  /// sender and argument.
  /// </summary>
  public static event EventHandler<EnemyAgent> EnemyWasKilled;
  public static event EventHandler<EnemyAgent> EnemyWasSpawned;

  private void Start()
  {
    _agent = GetComponent<NavMeshAgent>();
    _rigidbody = GetComponent<Rigidbody>();
    _audioManager = FindObjectOfType<AudioManager>();
  }

  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    base.Spawn(position, rotation);
    _health = _maxHealth;
    _isActive = true;
    // Death cancels the knockback recovery, so a pooled enemy recovers here.
    _isBeingKnocked = false;
    GetComponent<NavMeshAgent>().enabled = true;
    // A newly spawned enemy faces the player, turning only about the vertical axis.
    LookAt(Player.CurrentPlayerPosition);
    EnemyWasSpawned?.Invoke(this, this);
  }
  [SerializeField] private List<AudioClip> _hitSfx;

  private NavMeshAgent _agent;

  private void Update()
  {
    var dt = Time.deltaTime;

    HandleShooting(dt);
    HandleBoundary(dt);
    
    HandleWalkAnimation();
  }

  private void HandleWalkAnimation()
  {
    // The blend value runs from 0 at rest to 3 at full agent speed.
    _animator.SetFloat(Property, (_agent.velocity.magnitude / _agent.speed) * 3);
  }

  private void LookAt(Vector3 pos)
  {
    transform.LookAt(pos);
    // Pitch and roll are dropped so the enemy stays upright while facing a point.
    transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
  }

  [SerializeField] private Collectable _collectablePrefab;
  [SerializeField] private CraftingIngredient _drop;
  
  private float _cd;
  private float _moveCd;
  private void HandleBoundary(float dt)
  {
    if (_isBeingKnocked) return;
    
    _moveCd -= dt;
    if (_moveCd > 0) return;
    {
      var x = transform.position.x;
      var z = transform.position.z;
      var y = 0;
      // The boundary check reuses the attack cooldown as its period, so with _atkCooldown at 2 it
      // runs every two seconds.
      _moveCd = _atkCooldown;
      // Inside the rectangle nothing happens until the next check. Outside it, each axis is pulled
      // one unit inside the crossed edge, so x 12.5 becomes 10.30.
      if (x > BoundaryMin.x && x < BoundaryMax.x && z > BoundaryMin.z && z < BoundaryMax.z) return;
      if (x > BoundaryMax.x) x = BoundaryMax.x - 1;
      if (x < BoundaryMin.x) x = BoundaryMin.x + 1;
      if (z > BoundaryMax.z) z = BoundaryMax.z - 1;
      if (z < BoundaryMin.z) z = BoundaryMin.z + 1;
      // An enemy that fell below y -5 is teleported to the clamped point at ground height before
      // it is steered there.
      if (transform.position.y < -5)
        transform.position = new Vector3(x, y, z);
      var newPos = new Vector3(x, y, z);
      _agent.SetDestination(newPos);
      LookAt(newPos);
    }
  }
  bool _disabled;
  /// <summary>
  /// This stops shooting only; movement, boundary steering and hits still work.
  /// </summary>
  public void Disable()
  {
    _disabled = true;
  }

  private void HandleShooting(float dt)
  {
    if (_disabled) return; 
    // Within 3.5 units the timer is held at full, so the enemy fires only after the player has
    // stayed farther away for a whole cooldown.
    if ((Player.CurrentPlayerPosition - transform.position).magnitude <= 3.5f)
    {
      _cd = _atkCooldown;
      return;
    }
    _cd -= dt;
    if (_cd > 0) return;
    // The next interval is _atkCooldown plus or minus up to _atkCdRandom, so 2 and 0.4 give 1.6 to
    // 2.4 seconds.
    _cd = _atkCooldown + (Random.Range(-1f, 1f) * _atkCdRandom);
    
    // The turn toward the player takes 0.3 s, and the shot callback runs after it; a Bomber waits
    // a further 1.15 s, and a type with no case only turns.
    var mySequence = DOTween.Sequence();
    mySequence.Join(transform.DORotateQuaternion(Quaternion.LookRotation(Player.CurrentPlayerPosition - transform.position), 0.3f).SetEase(Ease.OutQuad));

    switch (_enemyType)
    {
      case EnemyType.Jumper:
        mySequence.AppendCallback(SingleShot);
        break;
      case EnemyType.SuperJumper:
        mySequence.AppendCallback(TripleShot);
        break;
      case EnemyType.Spiker:
        mySequence.AppendCallback(SpikeShot);
        break;
      case EnemyType.Bomber:
        mySequence.AppendInterval(1.15f);
        mySequence.AppendCallback(BombShot);
        break;
    } 
  }

  private int _singleShotCount;
  private int _singleShotRest;

  private void SingleShot()
  {
    // The enemy fires on three calls, then the next ten calls are silent while the rest counter
    // climbs to 10 and resets both counters, so the 14th call fires again.
    if (_singleShotCount >= 3)
    {
      _singleShotRest++;
      if (_singleShotRest >= 10)
      {
        _singleShotCount = 0;
        _singleShotRest = 0;
      }

      return;
    }
    var shootAt = (Player.CurrentPlayerPosition - transform.position).normalized;
    // Atan2 turns the aim into an angle on the XZ plane, measured from +x toward +z, which is the
    // form Shoot turns back into a vector.
    var angle = (Mathf.Atan2(shootAt.z, shootAt.x) * Mathf.Rad2Deg);
    Shoot(angle, 7);
    _animator.SetTrigger(Attack);
    _singleShotCount++;
  }
  
  private void TripleShot()
  {
    var shootAt = (Player.CurrentPlayerPosition - transform.position).normalized;
    var angle = (Mathf.Atan2(shootAt.z, shootAt.x) * Mathf.Rad2Deg);
    Shoot(angle, 7);
    Shoot(angle + 25, 7);
    Shoot(angle - 25, 7);
    
    _animator.SetTrigger(Attack);
  }
  
  private void SpikeShot()
  {
    var shootAt = (Player.CurrentPlayerPosition - transform.position).normalized;
    var angle = (Mathf.Atan2(shootAt.z, shootAt.x) * Mathf.Rad2Deg);
    Shoot(angle, 7);
    Shoot(angle + 20, 7);
    Shoot(angle - 20, 7);
    // Five shots 20 degrees apart cover 80 degrees centred on the player.
    Shoot(angle + 40, 7);
    Shoot(angle - 40, 7);
    _animator.SetTrigger(Attack);
  }
  private void BombShot()
  {
    var shootAt = (Player.CurrentPlayerPosition - transform.position).normalized;
    var angle = (Mathf.Atan2(shootAt.z, shootAt.x) * Mathf.Rad2Deg);

    var n = 10;
    for (var i = 0; i < n; i++)
    {
      // Ten shots 36 degrees apart, the first aimed at the player; 360 * i / n is integer math, so
      // i = 3 gives 108.
      Shoot(angle + (360 * i / n), 7);
    }
    _animator.SetTrigger(Attack);
  }

  private void Shoot(float angle, float speed)
  {
    // Each bullet plays the hit cue, comes from the pool at the enemy's centre and travels flat at
    // speed units per second.
    _audioManager.PlayCue(_hitSfx, 2.6f, 3.00f, 0.06f, 0.15f);
    var bullet = EnemyManager.PoolableObjectManager.SpawnObject(_enemyBulletPrefab, transform.position);
    var vector = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad));
    bullet.SetVelocity(vector, speed);
  }
  bool _isBeingKnocked;
  public void Hit(DamagingObject sender)
  {
    // Only player-made damage counts; enemy attacks pass through.
    if (!sender.WasPlayer)
    {
      return;
    }
    // Knockback points from the player through the enemy and is taken before anything moves.
    var dir = (transform.position - Player.CurrentPlayerPosition).normalized;
    var damageDisplay = EnemyManager.PoolableObjectManager.SpawnObject(_damageDisplayPrefab, transform.position + Vector3.up);
    damageDisplay.Initialize(sender.Damage, true);
    _audioManager.PlayCue(_hitSfx, 0.8f, 1.05f, 0.3f, 0.5f);
    _health -= sender.Damage;
    
    
    HandleKnockback(dir);
    LookAt(Player.CurrentPlayerPosition);
    
    if (_health <= 0)
    {
      HandleDeath();
    }
  }
  
  private CancellationTokenSource _knockbackToken;
  private bool _isActive;
  private AudioManager _audioManager;
  
  private async void HandleKnockback(Vector3 direction)
  {
    // Each hit replaces the token and cancels an earlier hit's wait, so only the latest hit
    // restores the agent, 420 ms after that hit.
    _knockbackToken?.Cancel();
    _knockbackToken = new CancellationTokenSource();

    var token = _knockbackToken;
    _isBeingKnocked = true;
    
    _rigidbody.AddForce(direction * 900);
    // The agent is turned off so the physics force, not NavMesh steering, moves the enemy.
    _agent.enabled = false;
    _animator.SetTrigger(Damaged);
    try
    {

      await Task.Delay(420, token.Token);
      token.Token.ThrowIfCancellationRequested();

      // Recovery turns the agent back on, sets its destination to where the knock left it and
      // stops any remaining slide.
      _agent.enabled = true;
      _agent.SetDestination(transform.position);
      _rigidbody.velocity = Vector3.zero;
      _isBeingKnocked = false;
      _animator.SetTrigger(Recover);
    }
    catch
    {
      // ignored
    }
  }
  public void HandleDeath()
  {
    // Cancelling keeps the knockback recovery from running after the enemy has despawned.
    _knockbackToken?.Cancel();
    _isActive = false;
    var angle = Random.Range(-360f, 360f);
    
    // The drop flies out at horizontal speed 7 in a random direction, with upward speed 20.
    var x = Mathf.Sin(angle) * 7;
    var z = Mathf.Cos(angle) * 7;

    var collectable = (Collectable)PoolableObjectManager.SpawnObject(_collectablePrefab, transform.position);
    collectable.Initialize(_drop);
    collectable.Rigidbody.velocity = new Vector3(x, 20, z);
    
    Despawn();
    // Listeners are told only after the drop exists and the enemy has despawned.
    EnemyWasKilled?.Invoke(this, this);
  }
  
  public override void Deactivate()
  {
    // A despawned enemy is no longer living, so the next dream does not bring it back.
    _isActive = false;
    base.Deactivate();
  }

  /// <summary>
  /// In reality every enemy is hidden, living or not; only a living one reappears in the dream.
  /// </summary>
  protected override void TurnReality()
  {
    gameObject.SetActive(false);
  }

  protected override void TurnDream()
  {
    if (!_isActive) return;
    gameObject.SetActive(true);
  }
}
