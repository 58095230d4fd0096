/*
 * Prop the player strikes to knock out crafting ingredients. Its hit count and drop depend on the
 * world state. TurnDream and TurnReality replace the inherited renderer toggling: they only reset
 * health and record which world is active. Hit rejects non-player hits and weapons below the level
 * this world requires, showing a damage number and an error sound instead. Accepted hits play a
 * sound and count down health; at zero the prop launches a pooled collectable in a random
 * horizontal direction. In reality it may also launch an apple.
 */
using System.Collections.Generic;
using UnityEngine;

public class HittableProp : RealityWorldProp, IHittable
{
    [SerializeField]
    private float _horizontalVelocity = 40;

    [SerializeField]
    private float _verticalVelocity = 10;

    [SerializeField]
    private CraftingIngredient _realityItem;

    [SerializeField]
    private CraftingIngredient _dreamItem;

    [SerializeField]
    private Collectable _collectablePrefab;
    [SerializeField]
    private Transform _spawnPosition;

    [SerializeField]
    private DamageDisplay _damageDisplayPrefab;

    [SerializeField]
    private bool _shouldDropApple;

    [SerializeField]
    private List<AudioClip> _hitSfx;
    
    [SerializeField]
    private AudioClip _errorSound;

    /// <summary>
    /// This is replaced on every world switch: 2 in the dream, 1 in reality.
    /// </summary>
    private int _maxHealth = 2;
    [SerializeField]
    private int _requiredLevelReality = 1;
    [SerializeField]
    private int _requiredLevelDream = 3;
    private bool _isDream;
    /// <summary>
    /// Static, so every hittable prop spawns collectables and damage numbers from one shared pool.
    /// </summary>
    public static PoolableObjectManager poolableObjectManager = new PoolableObjectManager();

    private int _health;
    private AudioManager _audioManager;

    private void Start()
    {
        DoNoteHideMesh = false;
        _audioManager = FindObjectOfType<AudioManager>();
    }

    protected override void TurnDream()
    {
        // Health starts at 0 so the first accepted hit after a switch drops at once, since 0
        // becomes -1, which is not above 0.
        _health = 0;
        _maxHealth = 2;
        _isDream = true;
    }

    protected override void TurnReality()
    {
        _health = 0;
        _maxHealth = 1;
        _isDream = false;
    }

    public void Hit(DamagingObject sender)
    {
        if (!sender.WasPlayer)
        {
            return;
        }
        // With the defaults, reality needs weapon level 1 and the dream needs 3. A level-2 weapon
        // is therefore refused here in the dream but accepted in reality.
        if (GameplayManager.WorldState == WorldState.InReality && Player.WeaponLevel < _requiredLevelReality)
        {
            var damageDisplay = (DamageDisplay)poolableObjectManager.SpawnObject(_damageDisplayPrefab, transform.position + new Vector3(Random.Range(-1f, 1f), 0.6f + Random.Range(-0.4f, 0.4f), -1.5f));
            damageDisplay.Initialize(sender.Damage, true, false, true);
            
            _audioManager.PlayCue(_errorSound, 1.15f, 1.4f, 0.8f, 0.85f);
            return;
        }
        if (GameplayManager.WorldState == WorldState.InDream && Player.WeaponLevel < _requiredLevelDream)
        {
            var damageDisplay = (DamageDisplay)poolableObjectManager.SpawnObject(_damageDisplayPrefab, transform.position + new Vector3(Random.Range(-1f, 1f), 0.6f + Random.Range(-0.4f, 0.4f), -1.5f));
            damageDisplay.Initialize(sender.Damage, true, false, true);
            _audioManager.PlayCue(_errorSound, 1.15f, 1.4f, 0.8f, 0.85f);
            return;
        }
       
        // Dream hits scale all four cue parameters by 1.3, for example 0.8 to 1.04.
        var multiplier = GameplayManager.WorldState == WorldState.InDream ? 1.3f : 1f;
        _audioManager.PlayCue(_hitSfx, 0.8f * multiplier, 1.05f * multiplier, 0.6f * multiplier, 0.7f * multiplier);

        // Trace in the dream with max 2: the first hit goes 0 to -1 and drops, then resets to 2.
        // The next goes to 1 with no drop, and the one after goes to 0 and drops. In reality, with
        // max 1, every accepted hit drops.
        _health--;
        if (_health > 0)
        {
            return;
        }
        _health = _maxHealth;
        // Sin and Cos take radians, so this range spans many turns. The horizontal speed always
        // has length _horizontalVelocity whatever the angle.
        var angle = Random.Range(-360f, 360f);
        var z = Mathf.Sin(angle) * _horizontalVelocity;
        var x = Mathf.Cos(angle) * _horizontalVelocity;
        var collectable = (Collectable)poolableObjectManager.SpawnObject(_collectablePrefab, _spawnPosition.position);
        // The item follows the world recorded by the last TurnDream or TurnReality call.
        collectable.Initialize(_isDream ? _dreamItem : _realityItem);
        collectable.Rigidbody.velocity = new Vector3(z, _verticalVelocity, x);

        if (_shouldDropApple && GameplayManager.WorldState == WorldState.InReality)
        {
            // Random.Range over 0 to 10 lands at 8 or more about 20% of the time.
            if (Random.Range(0f, 10f) >= 8f)
            {
                var appleCollectable = (Collectable)poolableObjectManager.SpawnObject(_collectablePrefab, _spawnPosition.position);
                var bisousAngle = Random.Range(-360f, 360f);
                // The apple flies at half the horizontal speed of the main drop.
                z = Mathf.Sin(bisousAngle) * _horizontalVelocity * 0.5f;
                x = Mathf.Cos(bisousAngle) * _horizontalVelocity * 0.5f;
                appleCollectable.InitializeApple();
                appleCollectable.Rigidbody.velocity = new Vector3(z, _verticalVelocity, x);
            }
        }
        var damageDisplay2 = (DamageDisplay)poolableObjectManager.SpawnObject(_damageDisplayPrefab, transform.position + new Vector3(Random.Range(-1f, 1f), 0.6f + Random.Range(-0.4f, 0.4f), -1.5f));
        // Compared with the refused paths, the last flag is false here.
        damageDisplay2.Initialize(sender.Damage, true, false, false);
    }
}
