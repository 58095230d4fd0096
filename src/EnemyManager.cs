/*
 * Spawns enemy eggs every 2 seconds while the world is in the dream, at random points above a
 * fixed rectangle, up to a per-stage maximum. Live enemies are tracked through the static
 * EnemyAgent spawn and kill events. A finished stage despawns them all, and the game ending
 * disables them once and stops spawning. The egg pool is static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EnemyManager : MonoBehaviour {
    /// <summary>
    /// Created by the first instance that wakes and reused by any later one.
    /// </summary>
    public static PoolableObjectManager PoolableObjectManager;
    [SerializeField] private List<EnemyEgg> _enemyEggPrefabs;

    /// <summary>
    /// Spawn area: x from −11.84 to 11.3, z from −11.34 to 1.28; the y here is ignored, since eggs
    /// drop from a height of 25.
    /// </summary>
    private readonly Vector3 _boundaryMin = new(-11.84f, 0f, -11.34f);
    private readonly Vector3 _boundaryMax = new(11.3f, 0f, 1.28f);

    private List<EnemyAgent> _liveEnemies;

    /// <summary>
    /// Raised when an egg is requested, before any agent exists, so pending eggs count toward the
    /// cap; lowered only when a tracked agent is killed.
    /// </summary>
    private int _totalEnemies;
    /// <summary>
    /// Starts at 1, and OnWorldChanged replaces it according to the stage on entering the dream.
    /// </summary>
    private int _maxEnemies = 1;

    private GameplayManager _gameplayManager;

    private float _cd = 0f;

    private bool _gameEnded;

    private void Awake() {
        if (PoolableObjectManager == null) {
            PoolableObjectManager = new PoolableObjectManager();
        }

        _liveEnemies = new List<EnemyAgent>();

        _gameplayManager = FindObjectOfType<GameplayManager>();
        _gameplayManager.StageFinished += OnStageEnded;
        _gameplayManager.WorldChanged += OnWorldChanged;
        _gameplayManager.GameFinished += OnGameFinished;

        EnemyAgent.EnemyWasSpawned += OnEnemyWasSpawned;
        EnemyAgent.EnemyWasKilled += OnEnemyWasKilled;
        
        // Raises DOTween's tween and sequence capacity to 1000 each.
        DOTween.SetTweensCapacity(1000, 1000);
    }

    private void OnGameFinished(object sender, EndingType ending) {
        if (_gameEnded) {
            return;
        }

        _gameEnded = true;

        _liveEnemies.ForEach(x => {
            // Disabled rather than despawned, and the list is kept.
            x.Disable();
        });
    }

    private void OnStageEnded(object sender, EventArgs args) {
        KillAllEnemies();
    }

    private void OnWorldChanged(object sender, WorldState world) {
        if (world != WorldState.InDream) {
            return;
        }

        // Entering the dream recounts from tracked agents only, so eggs that never hatched no
        // longer count toward the cap.
        _totalEnemies = _liveEnemies.Count;

        // Stages above 13 fall through the switch and keep the previous maximum.
        switch (_gameplayManager.CurrentStage) {
            case 0:
            case 1:
                _maxEnemies = 2;
                break;
            case 2:
                _maxEnemies = 2;
                break;
            case 3:
                _maxEnemies = 3;
                break;
            case 4:
            case 5:
            case 6:
                _maxEnemies = 4;
                break;
            case 7:
            case 8:
                _maxEnemies = 5;
                break;
            case 9:
            case 10:
                _maxEnemies = 6;
                break;
            case 11:
                _maxEnemies = 7;
                break;
            case 12:
            case 13:
                _maxEnemies = 8;
                break;
                
        }
    }

    private void KillAllEnemies() {
        _liveEnemies.ForEach(x => {
            x.Despawn();
        });
        _liveEnemies.Clear();
        _totalEnemies = 0;
    }

    private void Update() {
        if (_gameEnded) {
            return;
        }

        float dt = Time.deltaTime;
        HandleClock(dt);
    }

    private void OnEnemyWasSpawned(object sender, EnemyAgent agent) {
        _liveEnemies.Add(agent);
    }

    private void OnEnemyWasKilled(object sender, EnemyAgent agent) {
        // Agents not in the list, such as those dropped by KillAllEnemies, are ignored so the
        // count is not lowered for them.
        if (!_liveEnemies.Contains(agent)) {
            return;
        }

        _totalEnemies--;
        _liveEnemies.Remove(agent);
    }

    public void SpawnEnemy(int difficulty) {
        if (_totalEnemies >= _maxEnemies) {
            return;
        }

        _totalEnemies++;
        // The integer Range excludes its upper bound: stage 2 picks index 0–2, so the prefab list
        // needs at least CurrentStage + 1 entries.
        int select = UnityEngine.Random.Range(0, 1 + _gameplayManager.CurrentStage);
        Vector3 spawnPosition = new Vector3(
            UnityEngine.Random.Range(_boundaryMin.x, _boundaryMax.x), 25f,
            UnityEngine.Random.Range(_boundaryMin.z, _boundaryMax.z)
        );
        PoolableObjectManager.SpawnObject(_enemyEggPrefabs[select], spawnPosition, false);
    }

    public void HandleClock(float dt) {
        if (GameplayManager.WorldState != WorldState.InDream) {
            return;
        }

        // _cd starts at 0, so the first spawn happens on the first dream frame; the timer resets
        // to 2 s even when the cap blocks the spawn.
        _cd -= dt;
        if (_cd > 0f) {
            return;
        }

        _cd = 2f;
        SpawnEnemy(0);
    }

    private void OnDestroy() {
        // The events are static, so without unsubscribing they would keep calling this destroyed
        // instance.
        EnemyAgent.EnemyWasSpawned -= OnEnemyWasSpawned;
        EnemyAgent.EnemyWasKilled -= OnEnemyWasKilled;
        _gameplayManager.StageFinished -= OnStageEnded;
        _gameplayManager.WorldChanged -= OnWorldChanged;
        _gameplayManager.GameFinished -= OnGameFinished;
    }
}
