/*
 * Editor-creatable Soul asset, from the Configs/Soul menu, adding no members.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Souls
{
    [CreateAssetMenu(fileName = "Soul", menuName = "Configs/Soul")]
    public class PlayerSoul : Soul
    {

    }
}
