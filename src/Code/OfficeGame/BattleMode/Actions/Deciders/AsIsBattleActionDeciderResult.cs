/*
 * Decision result subclass adding no fields; BattleActionStugger declares the AsIs decider type.
 */
namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class AsIsBattleActionDeciderResult : BattleActionDecisionResult
    {
    }
}
