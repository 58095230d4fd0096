/// <summary>
/// Anything a damaging object can strike.
/// </summary>
public interface IHittable
{
    void Hit(DamagingObject sender);
}
