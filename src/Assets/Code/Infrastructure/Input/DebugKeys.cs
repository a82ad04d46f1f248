/*
 * Actions of the Debug map; Idle starts battle from Testing.
 */
namespace Code.Infrastructure.Input
{
    public enum DebugKeys
    {
        Idle
    }
}
