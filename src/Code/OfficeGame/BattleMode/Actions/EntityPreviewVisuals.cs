/*
 * Switches two serialized preview objects: ShowPreviewState turns on exactly one of them, planned
 * or unplanned according to the flag, and HidePreviewState turns both off.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityPreviewVisuals : MonoBehaviour
    {
        [SerializeField]
        private GameObject plannedVisual;

        [SerializeField]
        private GameObject unplannedVisual;

        public void ShowPreviewState(bool hasPlannedAction)
        {
            plannedVisual.SetActive(hasPlannedAction);
            unplannedVisual.SetActive(!hasPlannedAction);
        }

        public void HidePreviewState()
        {
            plannedVisual.SetActive(false);
            unplannedVisual.SetActive(false);
        }
    }
}
