/*
 * Data asset, created from the Crafting/Weapon menu, holding a weapon's icon, name, sounds, prop,
 * dash speed, attack cooldown in milliseconds, damage and level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Weapon", menuName = "Crafting/Weapon")]
public class Weapon : ScriptableObject
{
    public Sprite Icon;
    public string Name;
    public WeaponType WeaponType;
    public List<AudioClip> Sfx;
    public WeaponProp Prop;
    public AudioClip CraftedSfx;
    public float DashSpeed = 4f;
    public int AttackCooldownMs = 500;
    public int Damage = 1;
    public int Level = 1;
}
