/*
 * Shows one button per battle action type and hands the clicked type back through GetDecision.
 * SetEntityInfo rebuilds the buttons, and GetDecision replaces the completion source that they
 * complete, so a click made before GetDecision is called is lost.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Actions;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.OfficeGame.BattleMode.UI
{
    public class BattleActionDecisionPanel : UIPanel
    {
        [SerializeField]
        private Button actionButtonPrefab;

        [SerializeField]
        private Transform buttonsRoot;

        private readonly List<Button> _buttons = new();
        private TaskCompletionSource<BattleActionType> _decision = new();

        public void SetEntityInfo(IEnumerable<BattleActionType> actionTypes)
        {
            foreach (var button in _buttons)
                Destroy(button.gameObject);
            _buttons.Clear();

            foreach (var actionType in actionTypes)
            {
                var button = Instantiate(actionButtonPrefab, buttonsRoot);
                button.gameObject.name = actionType.ToString();
                button.GetComponentInChildren<TMP_Text>(true).SetText(actionType.ToString());
                // The lambda reads _decision at click time, so it completes the source of the
                // latest GetDecision call; TrySetResult drops every click after the first.
                button.onClick.AddListener(() => _decision.TrySetResult(actionType));
                _buttons.Add(button);
            }
        }

        public async UniTask<BattleActionType> GetDecision(CancellationToken ct)
        {
            _decision = new TaskCompletionSource<BattleActionType>();
            // Cancelling ct makes the await throw OperationCanceledException, and the using
            // removes the callback once the wait ends.
            using (ct.Register(() => _decision.TrySetCanceled(ct)))
                return await _decision.Task;
        }
    }
}
