using System;
using UnityEngine;

/// <summary>
/// Holds the world the player is in, the crafting level and stage, and raises the game's events.
/// </summary>
public class GameplayManager : MonoBehaviour
{
    public static WorldState WorldState { get; private set; }
    public WorldState PreviousWorldState { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentStage { get; private set; }

    public event EventHandler<WorldState> WorldChanged;
    public event EventHandler<bool> PlayerForcedWorldChange;
    public event EventHandler StageFinished;
    public event EventHandler<EndingType> GameFinished;

    private bool _gameFinished;

    private void Awake()
    {
        // Statics outlive a scene, so each scene starts in reality.
        WorldState = WorldState.InReality;
    }

    public void ChangeWorldState(WorldState state, bool forced)
    {
        PreviousWorldState = WorldState;
        WorldState = state;
        PlayerForcedWorldChange?.Invoke(this, forced);
        DreammableProp.UpdateVisibilities();
        WorldChanged?.Invoke(this, state);
    }

    public void LevelUp()
    {
        CurrentLevel++;
        CurrentStage++;
        StageFinished?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Ends the game; only the first ending counts.
    /// </summary>
    public void FinishGame(EndingType ending)
    {
        if (_gameFinished)
        {
            return;
        }

        _gameFinished = true;
        GameFinished?.Invoke(this, ending);
    }
}
