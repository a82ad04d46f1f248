/*
 * The six hitbox parts; GameWorld.Fighter builds one box collider for each.
 */
namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public enum HitBoxPartType
    {
        Body,
        Head,
        LHand,
        RHand,
        LAnkle,
        RAnkle
    }
}
