/*
 * Restyles the scene whenever GameplayManager reports a world change. It sets post-processing
 * volume weights, light colour, camera background, skybox tint, background music and a list of
 * scene objects. A separate event records whether the switch was forced, and OnWorldChanged reads
 * that flag. So the forced flag must be set before a world change is handled, which is why Awake
 * applies an unforced reality before any event arrives. In the dream, Update animates the hue
 * shift of the colour adjustments taken from the dream volume. OnDestroy unsubscribes the handlers
 * that Awake attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class EnvironmentManager : MonoBehaviour
{
    private GameplayManager _gameplayManager;
    private AudioManager _audioManager;

    [SerializeField]
    private Light _mainLight;

    [SerializeField]
    private AudioClip _realWorldBgm;
    [SerializeField]
    private AudioClip _dreamWorldBgm;

    [SerializeField]
    private Volume _dreamVolume;
    [SerializeField]
    private Volume _forcedRealityVolume;
    [SerializeField]
    private Volume _realityVolume;

    [SerializeField]
    private Color _dreamSkyboxColor;
    [SerializeField]
    private Color _realitySkyboxColor;

    [SerializeField]
    private Color _dreamLightColor;
    [SerializeField]
    private Color _realityLightColor;

    [SerializeField]
    private bool _hueShift;

    [SerializeField]
    private List<GameObject> _objectsToDisableInDream;

    [SerializeField]
    private bool _isGameplayScreen = true;

    private bool _forced;
    public bool DisableBgmChange;

    private ColorAdjustments _colorAdjustments;
    private Camera _camera;

    private float _time = 0;

    private static readonly int Tint = Shader.PropertyToID("_Tint");

    private void Awake()
    {
        _gameplayManager = FindObjectOfType<GameplayManager>();
        // With no GameplayManager in the scene, nothing is subscribed or looked up, and OnDestroy
        // uses the same check to skip unsubscribing.
        if (!_gameplayManager)
        {
            return;
        }
        _gameplayManager.WorldChanged += OnWorldChanged;
        _gameplayManager.PlayerForcedWorldChange += OnPlayerForcedWorldChange;
        _gameplayManager.GameFinished += OnGameFinished;
        _audioManager = FindObjectOfType<AudioManager>();
        _camera = Camera.main;

        // Update writes the hue shift through this override from the dream volume's profile.
        _dreamVolume.profile.TryGet(out _colorAdjustments);
        // The flag is set first because OnWorldChanged branches on _forced when it builds the
        // reality look.
        OnPlayerForcedWorldChange(this, false);
        OnWorldChanged(this, WorldState.InReality);
    }

    private void OnGameFinished(object sender, EndingType ending)
    {
        // A death ending fades the music out to no clip; any other ending puts the world back into
        // unforced reality.
        if (ending == EndingType.Death)
        {
            _audioManager.ChangeBgm(null, 0, 1, 0);
        } else
        {
            _gameplayManager.ChangeWorldState(WorldState.InReality, false);
        }
    }

    private void Update()
    {
        if (GameplayManager.WorldState != WorldState.InDream)
        {
            return;
        }
        // Sin stays within -1 to 1 and repeats about every 5.7 s (2π / 1.1). That gives a hue
        // swing of -100 to 100 here and of -6 to 0 in the other branch.
        if (_hueShift)
        {
            _colorAdjustments.hueShift.value = Mathf.Sin(Time.time * 1.1f) * 100;
        } else
        {
            _colorAdjustments.hueShift.value = Mathf.Sin(Time.time * 1.1f) * 3 - 3;
        }
    }

    private void Start()
    {
        if (_isGameplayScreen)
        {
            _audioManager.ChangeBgm(_realWorldBgm, 0.25f);
        }
    }

    private void OnPlayerForcedWorldChange(object sended, bool forced)
    {
        _forced = forced;
    }

    private void OnWorldChanged(object sender, WorldState state)
    {
        // Each listed object ends up active exactly when the new state is InDream.
        _objectsToDisableInDream.ForEach(x => x.SetActive(state == WorldState.InDream));
        switch (state)
        {
            case WorldState.InReality:
                
                if (_forced)
                {
                    // The current music position is kept so that the next switch to the dream
                    // resumes its track from there; the dream case then resets _time to 0.
                    _time = _audioManager.CurrentBgm.Source.time;
                    _forcedRealityVolume.weight = 0.5f;
                    _realityVolume.weight = 0;
                } else
                {                    
                    _realityVolume.weight = 1;
                }
                if (!DisableBgmChange)
                {
                    // Reality music restarts only when coming out of the dream or off the gameplay
                    // screen. A forced return passes 0.85 instead of 1.
                    if (_gameplayManager.PreviousWorldState == WorldState.InDream || !_isGameplayScreen)
                    {
                        _audioManager.ChangeBgm(_realWorldBgm, 0.25f, _forced ? 0.85f : 1, 0);
                    }
                }
                _dreamVolume.weight = 0;
                _mainLight.color = _realityLightColor;
                _camera.backgroundColor = _realitySkyboxColor;
                // The skybox material's tint is set through the cached property id, alongside the
                // camera background for views without a skybox.
                RenderSettings.skybox.SetColor(Tint, _realitySkyboxColor);
                break;
            case WorldState.InDream:
                if (!DisableBgmChange)
                {
                    _audioManager.ChangeBgm(_dreamWorldBgm, 0.25f, 1, _time);
                }
                _time = 0;
                _realityVolume.weight = 0;
                _dreamVolume.weight = 1;
                _mainLight.color = _dreamLightColor;
                _camera.backgroundColor = _dreamSkyboxColor;
                _forcedRealityVolume.weight = 0;
                _dreamVolume.weight = 1;
                RenderSettings.skybox.SetColor(Tint, _dreamSkyboxColor);
                break;
            default:
                break;
        }
    }

    private void OnDestroy()
    {
        if (!_gameplayManager)
        {
            return;
        }
        // Handlers are detached so the manager does not keep calling into this destroyed
        // component.
        _gameplayManager.WorldChanged -= OnWorldChanged;
        _gameplayManager.PlayerForcedWorldChange -= OnPlayerForcedWorldChange;
        _gameplayManager.GameFinished -= OnGameFinished;
    }
}
