/*
 * Keeps the mesh visible in the dream, and hides it in reality unless DoNoteHideMesh is set.
 */
using UnityEngine;

public class DreamWorldProp : DreammableProp
{
    protected override void TurnReality()
    {
        if (!DoNoteHideMesh)
        {
            Renderer.enabled = false;
        }
    }
    protected override void TurnDream()
    {
        Renderer.enabled = true;
    }
}
