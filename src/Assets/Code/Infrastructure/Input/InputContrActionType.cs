/*
 * Actions used with the Decider group, passed as int casts.
 */
namespace Code.Infrastructure.Input
{
    public enum InputContrActionType
    {
        ChangeRotation,
        Select,
        Confirm,
        Cancel,
        Mark
    }
}
