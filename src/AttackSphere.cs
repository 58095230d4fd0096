/*
 * A short-lived player hitbox: it marks itself player-made, hits any tagged IHittable it touches,
 * and despawns after 100 ms.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AttackSphere : DamagingObject
{
  public override void Spawn(Vector3 position, Quaternion rotation)
  {
    WasPlayer = true;
    base.Spawn(position, rotation);
    AwaitDespawn();
  }

  private async void AwaitDespawn()
  {
    await Task.Delay(100);

    // A destroyed Unity object compares false, so no despawn runs after destruction.
    if (!gameObject) return;

    Despawn();
  }

  private void OnTriggerEnter(Collider other)
  {
    if (!other.gameObject.CompareTag("PlayerHittable") && !other.gameObject.CompareTag("EnemyAtk"))
    {
      return;
    }

    var hittable = other.GetComponent<IHittable>();
    if (hittable == null)
    {
      return;
    }

    hittable.Hit(this);
  }
}
