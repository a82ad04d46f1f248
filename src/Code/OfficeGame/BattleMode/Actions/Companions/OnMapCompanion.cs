/*
 * Empty MonoBehaviour marked as a prefab entity; it has no state or behaviour.
 */
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Companions
{
    [PrefabEntity]
    public class OnMapCompanion : MonoBehaviour
    {

    }
}
