/*
 * An empty marker component whose transform gives a health panel its anchor.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health.UI
{
    public class HealthBarTarget : MonoBehaviour
    {
    }
}
