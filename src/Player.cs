using System;
using UnityEngine;

/// <summary>
/// Moves on the movement axes, attacks with the held weapon, spends mana in the dream and holds
/// the player's health.
/// </summary>
public class Player : MonoBehaviour
{
    public static Vector3 CurrentPlayerPosition;
    public static int WeaponLevel;

    [SerializeField] private float _speed = 6f;
    [SerializeField] private float _maxHealth = 100f;
    [SerializeField] private float _maxMana = 100f;
    [SerializeField] private float _manaRefillPerSecond = 10f;
    [SerializeField] private float _manaDrainPerSecond = 10f;
    [SerializeField] private float _attackDistance = 1.5f;
    [SerializeField] private Weapon _startingWeapon;
    [SerializeField] private AttackSphere _attackSpherePrefab;
    [SerializeField] private DamageDisplay _damageDisplayPrefab;

    public event EventHandler<float> HealthChanged;
    public event EventHandler<float> ManaChanged;
    public event EventHandler<Weapon> WeaponChanged;
    public event EventHandler<CraftingIngredient> ItemCollected;

    public Vector3 Position => transform.position;
    public float MaxHealth => _maxHealth;
    public float MaxMana => _maxMana;
    public float CurrentMana { get; private set; }

    private float _health;
    private bool _isDead;
    private float _nextAttackTime;
    private Weapon _weapon;
    private PoolableObjectManager _poolableObjectManager;
    private GameplayManager _gameplayManager;
    private AudioManager _audioManager;

    private void Awake()
    {
        _health = _maxHealth;
        CurrentMana = _maxMana;
        CurrentPlayerPosition = Position;
        _poolableObjectManager = new PoolableObjectManager();
        _gameplayManager = FindObjectOfType<GameplayManager>();
        _audioManager = FindObjectOfType<AudioManager>();
    }

    private void Start()
    {
        // In Start, so listeners that subscribe in their Awake see the starting weapon.
        ChangeWeapon(_startingWeapon);
    }

    private void Update()
    {
        if (_isDead)
        {
            return;
        }

        Move(Time.deltaTime);
        HandleMana(Time.deltaTime);

        if (Input.GetMouseButtonDown(0))
        {
            Attack();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            EnterDream();
        }

        CurrentPlayerPosition = Position;
    }

    private void Move(float dt)
    {
        var direction = new Vector3(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical"));
        if (direction.sqrMagnitude < 0.01f)
        {
            return;
        }

        direction = direction.normalized;
        transform.position += direction * (_speed * dt);
        transform.rotation = Quaternion.LookRotation(direction);
    }

    private void HandleMana(float dt)
    {
        if (GameplayManager.WorldState != WorldState.InDream)
        {
            SetMana(CurrentMana + _manaRefillPerSecond * dt);
            return;
        }

        SetMana(CurrentMana - _manaDrainPerSecond * dt);
        // Out of mana, the dream ends on its own.
        if (CurrentMana <= 0)
        {
            _gameplayManager.ChangeWorldState(WorldState.InReality, true);
        }
    }

    private void SetMana(float mana)
    {
        mana = Mathf.Clamp(mana, 0, _maxMana);
        if (mana == CurrentMana)
        {
            return;
        }

        CurrentMana = mana;
        ManaChanged?.Invoke(this, CurrentMana / _maxMana);
    }

    /// <summary>
    /// Entering the dream takes more than 30% mana, from any world but the dream itself.
    /// </summary>
    private void EnterDream()
    {
        if (GameplayManager.WorldState == WorldState.InDream || CurrentMana / _maxMana <= 0.3f)
        {
            return;
        }

        _gameplayManager.ChangeWorldState(WorldState.InDream, false);
    }

    private void Attack()
    {
        if (_weapon == null || Time.time < _nextAttackTime)
        {
            return;
        }

        _nextAttackTime = Time.time + _weapon.AttackCooldownMs / 1000f;
        var sphere = _poolableObjectManager.SpawnObject(_attackSpherePrefab, Position + transform.forward * _attackDistance);
        sphere.Damage = _weapon.Damage;
        _audioManager.PlayCue(_weapon.Sfx, 0.9f, 1.1f, 0.5f, 0.6f);
    }

    public void CollectItem(CraftingIngredient item)
    {
        ItemCollected?.Invoke(this, item);
    }

    public void Heal(float amount)
    {
        _health = Mathf.Min(_health + amount, _maxHealth);
        HealthChanged?.Invoke(this, _health);
        ShowNumber(amount, true);
    }

    public void Damage(float amount)
    {
        if (_isDead)
        {
            return;
        }

        _health = Mathf.Max(_health - amount, 0);
        HealthChanged?.Invoke(this, _health);
        ShowNumber(amount, false);
        if (_health > 0)
        {
            return;
        }

        _isDead = true;
        _gameplayManager.FinishGame(EndingType.Death);
    }

    private void ShowNumber(float amount, bool healed)
    {
        var damageDisplay = _poolableObjectManager.SpawnObject(_damageDisplayPrefab, Position + Vector3.up * 2);
        damageDisplay.Initialize(amount, false, healed);
    }

    public void ChangeWeapon(Weapon weapon)
    {
        _weapon = weapon;
        WeaponLevel = weapon.Level;
        WeaponChanged?.Invoke(this, weapon);
    }
}
