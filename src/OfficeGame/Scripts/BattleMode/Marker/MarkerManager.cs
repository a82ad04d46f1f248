/*
 * Creates player decision markers from the configured prefab. Each new instance starts hidden and
 * is kept across scene loads, and release destroys its whole game object.
 */
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Player;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Marker
{
    public class MarkerManager
    {
        private PlayerDecisionMarkerConfig _playerDecisionMarkerConfig;
        public MarkerManager(SingleConfig<PlayerDecisionMarkerConfig> config)
        {
            _playerDecisionMarkerConfig = config.Config;
        }
        
        
        public PlayerDecisionMarker GetMarkerInstance()
        {
            var instance = Object.Instantiate(_playerDecisionMarkerConfig.PlayerDecisionMarkerPrefab);
            instance.Toggle(false);
            Object.DontDestroyOnLoad(instance);
            return instance;
        }

        /// <summary>
        /// This destroys the marker's game object, not only the component, so the reference should
        /// not be used afterwards.
        /// </summary>
        public void ReleaseMarkerInstance(PlayerDecisionMarker marker) => Object.Destroy(marker.gameObject);
    }
}
