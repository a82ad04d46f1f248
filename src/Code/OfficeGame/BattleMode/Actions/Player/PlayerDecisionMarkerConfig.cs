/*
 * A config asset holding the decision marker prefab; CreateAssetMenu adds it to the editor's
 * Create menu, and the Config attribute gives its path.
 */
using Code.Infrastructure.Generators;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Player
{
    [Config("Configs/PlayerDecisionMarker")]
    [CreateAssetMenu(fileName = "PlayerDecisionMarkerConfig", menuName = "Configs/PlayerDecisionMarker")]
    public class PlayerDecisionMarkerConfig : ScriptableObject
    {
        public Player.PlayerDecisionMarker PlayerDecisionMarkerPrefab;
    }
}
