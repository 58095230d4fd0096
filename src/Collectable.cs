/*
 * Runs a pooled pickup that shows either an ingredient icon or an apple image on its mesh and
 * turns that mesh to face the main camera each frame. After spawning it waits about a second,
 * then, while within 10 units of the player, speeds up toward them through its rigidbody. Within
 * 2.7 units it is collected: an ingredient goes to the player through CollectItem, or an apple
 * heals 2, a sound plays and the object despawns. Spawn resets the chase state, and Initialize or
 * InitializeApple must follow it to set what the pickup gives.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;


[RequireComponent(typeof(Rigidbody))]
public class Collectable : PoolableObject {
    /// <summary>
    /// Receives a property block, so each pickup gets its own texture without changing the shared
    /// material.
    /// </summary>
    [SerializeField] private MeshRenderer _renderer;
    [SerializeField] private Sprite _appleImage;
    [SerializeField] private AudioClip _collectedSfx;

    /// <summary>
    /// Decides in HandleCollection between healing the player and handing over _ingredient.
    /// </summary>
    private bool _isApple;

    private Rigidbody _rigidbody;
    public Rigidbody Rigidbody => _rigidbody;
    private Vector3 _targetSpeed;
    private CraftingIngredient _ingredient;

    private Camera _camera;

    private Player _player;

    /// <summary>
    /// _tweenSpeed is the current chase speed, ramped up over time; _followCD counts the time since
    /// the last Spawn.
    /// </summary>
    private float _tweenSpeed, _followCD;

    /// <summary>
    /// Cached ID of the material's base texture property, set through the property block rather
    /// than looked up by name each time.
    /// </summary>
    private static readonly int MainTexture = Shader.PropertyToID("_BaseMap");

    private MaterialPropertyBlock _propertyBlock;
    private Texture2D _texture;

    private AudioManager _audioManager;

    private void Awake() {
        _camera = Camera.main;
        _propertyBlock = new MaterialPropertyBlock();

        _player = FindObjectOfType<Player>();
        _audioManager = FindObjectOfType<AudioManager>();

        _rigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Resetting both values before the base spawn makes a reused pickup start from rest with a
    /// fresh one-second delay.
    /// </summary>
    public override void Spawn(Vector3 position, Quaternion rotation) {
        _tweenSpeed = 0f;
        _followCD = 0f;
        base.Spawn(position, rotation);
    }

    public void Initialize(CraftingIngredient ingredient) {
        _ingredient = ingredient;
        // Cleared so that a pooled instance last used as an apple now hands over the ingredient;
        // on a missing icon the mesh keeps whatever texture the block last held.
        _isApple = false;
        if (ingredient.Icon == null) {
            Debug.LogError("Icon does not exist for: " + ingredient.Name);
            return;
        }

        Sprite sprite = ingredient.Icon;
        // Copies the sprite's region into its own texture so an atlas-packed icon shows alone on
        // the mesh. The copy an earlier spawn made is released first, so reuse does not pile up.
        if (_texture) {
            Destroy(_texture);
        }
        Texture2D tex = _texture = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
        Color[] rec = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y,
            (int)sprite.textureRect.width, (int)sprite.textureRect.height);
        tex.SetPixels(rec);
        tex.Apply();
        
        _propertyBlock.SetTexture(MainTexture, tex);
        _renderer.SetPropertyBlock(_propertyBlock);
    }

    /// <summary>
    /// Leaves _ingredient untouched and uses the apple sprite's whole texture, with no per-region
    /// copy.
    /// </summary>
    public void InitializeApple() {
        _isApple = true;
        _propertyBlock.SetTexture(MainTexture, _appleImage.texture);
        _renderer.SetPropertyBlock(_propertyBlock);
    }

    private void Update() {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        LookAtCamera();
    }

    private void FixedUpdate() {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        // Movement and pickup both run at the physics rate because they drive or depend on the
        // rigidbody.
        GotoPlayer();

        HandleCollection();
    }

    private void GotoPlayer() {
        if (!_player) {
            return;
        }

        float distanceToPlayer = (transform.position - _player.Position).magnitude;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts physics time;
        // it keeps counting while the player is far away, so a pickup older than one second chases
        // as soon as the player comes within range.
        _followCD += Time.deltaTime;
        if (distanceToPlayer >= 10f) {
            return;
        }
        
        if (_followCD <= 1f) {
            return;
        }
        
        // Acceleration is 15 units/s each second, capped at 120; with a 0.02 s step it gains 0.3
        // per step and reaches the cap after 400 steps (8 s).
        _tweenSpeed += 15f * Time.fixedDeltaTime;
        if (_tweenSpeed > 120f) {
            _tweenSpeed = 120f;
        }

        _targetSpeed = (_player.Position - transform.position).normalized * _tweenSpeed;

        // With a 0.02 s step the blend factor is min(1, 0.4) = 0.4, so velocity closes 40% of the
        // gap to the target each step.
        _rigidbody.velocity =
            Vector3.Lerp(_rigidbody.velocity, _targetSpeed, Mathf.Min(1f, 20f * Time.fixedDeltaTime));
    }

    private void HandleCollection() {
        if (!_player) {
            return;
        }

        float distanceToPlayer = (transform.position - _player.Position).magnitude;
        if (distanceToPlayer >= 2.7f) {
            return;
        }

        // Without a PoolableObjectManager reference nothing is collected, so Despawn below is only
        // reached when one is set.
        if (PoolableObjectManager == null) {
            return;
        }

        if (!_isApple) {
            _player.CollectItem(_ingredient);
        }
        else {
            _player.Heal(2f);
        }

        _audioManager.PlayCue(_collectedSfx, 0.8f, 1.3f, 0.2f, 0.3f);
        Despawn();
    }

    private void LookAtCamera() {
        if (!_camera) {
            return;
        }

        // LookAt points the forward axis at the camera, so the icon faces the viewer.
        transform.LookAt(_camera.transform);
    }
}
