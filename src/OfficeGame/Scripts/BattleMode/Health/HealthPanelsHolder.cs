/*
 * Builds one health panel for each entity that has a HealthBarTarget child. Each panel is anchored
 * to that target's transform and subscribed to the entity's health stream, and all panels are kept
 * in PanelList. The injected Construct passes the camera to the panels already in PanelList, so it
 * only reaches panels created before it runs. Dispose disposes every listed panel.
 */
using System;
using System.Collections.Generic;
using Code.Infrastructure.Camera;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Health.UI;
using Cysharp.Threading.Tasks;
using Reflex.Attributes;

namespace Code.OfficeGame.BattleMode.Health
{
    public class HealthPanelsHolder : IDisposable
    {
        public List<EntityHealthPanel> PanelList;

        [Inject]
        private void Construct(CameraStateMachine cameraStateMachine)
        {
            foreach (var panel in PanelList)
                panel.Construct(cameraStateMachine);
        }

        public async UniTask SpawnHealthBars(IUIFactory factory, List<EntityProperties> entities)
        {
            // Each call starts a new list, so panels from an earlier call are no longer tracked or
            // disposed here.
            PanelList = new();
            
            foreach (var entity in entities)
            {
                var healthBarTarget = entity.GetComponentInChildren<HealthBarTarget>();

                // Entities without a HealthBarTarget get no panel, so the list can be shorter than
                // the entity list.
                if(!healthBarTarget) continue;
                
                // Panels are loaded one at a time, each await finishing before the next entity is
                // handled. The result is cast to EntityHealthPanel.
                var panel = (EntityHealthPanel)await factory.LoadPanel(UIPanelType.EntityHealthBar, false, null);
                
                panel.SetTarget(healthBarTarget.transform);
                panel.SubscribeHealthPanel(entity.EntityHealth);
                
                PanelList.Add(panel);
            }
        }

        public void Dispose()
        {
            foreach (var panel in PanelList)
                panel.Dispose();
        }
    }
}
