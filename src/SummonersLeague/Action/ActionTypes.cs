namespace SummonersLeague.Action
{
    public enum Type
    {
        None,
        Group,
        Attack,
        Healer,
        Leadership,
        MeleeAttack,
        Movement,
        NavMeshMovement,
        RangedAttack,
        Stationary,
        Taunt,
    }

    public enum Parameter
    {
        None,
        TargetID,
        Range,
        Damage,
        Projectile,
        ArmorPiercing,
        IgnoreEvasion,
    }

    /// <summary>
    /// An action an ActionGroup runs: Act() once per group turn, after OnEntered().
    /// </summary>
    public interface IGroupedAction
    {
        bool Act();
        void OnEntered();
    }
}
