/*
 * Groups for the input service's int-keyed binding calls.
 */
namespace Code.Infrastructure.Input
{
    public enum InputGroupType
    {
        Decider
    }
}
