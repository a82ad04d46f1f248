/*
 * Shows the battle frame number and the last action's name in two text fields, so frame 12 reads
 * "Frame 12".
 */
using Code.Infrastructure.UI;
using TMPro;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.UI
{
    public class BattleTimelinePanel : UIPanel
    {
        [SerializeField]
        private TMP_Text frameText;

        [SerializeField]
        private TMP_Text previousActionText;

        public void OnFrameTick(int frame) => frameText.SetText($"Frame {frame}");

        public void SetPreviousActionText(string actionName) => previousActionText.SetText($"Previous: {actionName}");
    }
}
