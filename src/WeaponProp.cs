/*
 * Exposes a TrailRenderer, set in the inspector, for a weapon.
 */
using UnityEngine;

public class WeaponProp : MonoBehaviour
{
    public TrailRenderer TrailRenderer;
}
