/*
 * Base for props whose visibility follows the global world state. Each instance adds itself to a
 * static list in Awake and applies the current state at once. UpdateVisibilities later reapplies
 * the state to every registered prop, calling TurnDream or TurnReality. OnDestroy removes the prop
 * from the list again.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DreammableProp : PoolableObject
{
    public static List<DreammableProp> DreammableProps = new List<DreammableProp>();
    public bool DoNoteHideMesh;
    protected MeshRenderer Renderer;

    protected abstract void TurnReality();
    protected abstract void TurnDream();

    public static void UpdateVisibilities()
    {
        DreammableProps.ForEach(x => x.HandleVisiblity());
    }

    private void Awake()
    {
        Renderer = GetComponent<MeshRenderer>();
        DreammableProps.Add(this);
        HandleVisiblity();
    }

    public void HandleVisiblity()
    {
        if (GameplayManager.WorldState == WorldState.InDream)
        {
            TurnDream();
        } else
        {
            TurnReality();
        }
    }

    private void OnDestroy()
    {
        if (DreammableProps == null)
        {
            return;
        }
        DreammableProps.Remove(this);
    }
}
