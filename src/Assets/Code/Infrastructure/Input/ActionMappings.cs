/*
 * Input action maps; TestingState enables Debug.
 */
namespace Code.Infrastructure.Input
{
    public enum ActionMappings
    {
        Debug,
        BattleMode
    }
}
