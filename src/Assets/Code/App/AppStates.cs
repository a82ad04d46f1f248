/*
 * Keys for the app states; TestingState handles Testing.
 */
namespace Code.Infrastructure.App
{
    public enum AppStates
    {
        Testing,
        BattleState
    }
}
