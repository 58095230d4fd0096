using UnityEngine;

/// <summary>
/// An object handed out by a PoolableObjectManager and handed back to it on Despawn.
/// </summary>
public class PoolableObject : MonoBehaviour
{
    /// <summary>
    /// The pool that spawned this object; null for an object no pool spawned.
    /// </summary>
    public PoolableObjectManager PoolableObjectManager { get; internal set; }

    public virtual void Spawn(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
    }

    public void Despawn()
    {
        if (PoolableObjectManager == null)
        {
            Deactivate();
            return;
        }

        PoolableObjectManager.Despawn(this);
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
