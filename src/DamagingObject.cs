/// <summary>
/// Base for pooled objects that deal Damage, flagged WasPlayer when player-made.
/// </summary>
public abstract class DamagingObject : PoolableObject
{
  public bool WasPlayer { get; protected set; }
  public float Damage = 1;

}
