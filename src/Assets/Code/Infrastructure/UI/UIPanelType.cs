/*
 * Panel kinds; each name forms the Addressables key "UI/{name}".
 */
namespace Code.Infrastructure.UI
{
    public enum UIPanelType
    {
        BattleActionDecision,
        BattleTimeline,
        EntityHealthBar
    }
}
