/*
 * Keeps the mesh visible in reality, and hides it in the dream unless DoNoteHideMesh is set.
 */
using UnityEngine;

public class RealityWorldProp : DreammableProp
{
    protected override void TurnReality()
    {
        Renderer.enabled = true;
    }

    protected override void TurnDream()
    {
        if (!DoNoteHideMesh)
        {
            Renderer.enabled = false;
        }
    }
}
