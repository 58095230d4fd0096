/*
 * Opens the crafting UI when the player is within the radius and the world is not in the dream: it
 * activates CraftingManager, switches the world state to Crafting and moves and zooms the camera
 * to a target. Leaving the radius or entering the dream closes the UI, restores the state and
 * reverses the camera move. Start destroys the station when the player or the manager is missing.
 */
using DG.Tweening;
using UnityEngine;

public class CraftingStation : MonoBehaviour {
    [SerializeField] private float _radius = 10f;

    [SerializeField] private Transform _targetCamPosition;
    [SerializeField] private Transform _initialCamPosition;
    [SerializeField] private float _targetCamZoom;

    private GameplayManager _gameplayManager;

    private CraftingManager _craftingManager;

    private Player _player;

    private float _initialCamZoom;
    private Camera _camera;
    private Sequence _sequence;

    void Start() {
        _camera = Camera.main;
        _initialCamZoom = _camera.fieldOfView;
        _craftingManager = FindObjectOfType<CraftingManager>();
        _gameplayManager = FindObjectOfType<GameplayManager>();
        _player = FindObjectOfType<Player>();

        _sequence = DOTween.Sequence()
            .Append(_camera.transform.DOMove(_targetCamPosition.position, 0.4f)).SetEase(Ease.InOutQuad)
            .Join(_camera.DOFieldOfView(_targetCamZoom, 0.4f)).SetEase(Ease.InOutQuad)
            .SetAutoKill(false);

        // Destroying the station when either reference is missing stops Update from dereferencing
        // null.
        if (_player && _craftingManager) {
            return;
        }

        Destroy(gameObject);
    }

    void Update() {
        if (GameplayManager.WorldState == WorldState.InDream) {
            TryDisableTable();
            return;
        }

        if ((_player.Position - transform.position).magnitude > _radius) {
            TryDisableTable();
            return;
        }

        TryEnableTable();
    }

    private void TryEnableTable() {
        // The manager's active state doubles as the open flag, so opening and closing run once per
        // crossing, not every frame.
        if (_craftingManager.isActiveAndEnabled) {
            return;
        }

        _craftingManager.gameObject.SetActive(true);
        _gameplayManager.ChangeWorldState(WorldState.Crafting, false);
        _sequence.PlayForward();
    }

    private void TryDisableTable() {
        if (!_craftingManager.isActiveAndEnabled) {
            return;
        }

        _craftingManager.gameObject.SetActive(false);
        _gameplayManager.ChangeWorldState(
            GameplayManager.WorldState == WorldState.InDream ? WorldState.InDream : WorldState.InReality,
            false);
        _sequence.PlayBackwards();
    }
}
