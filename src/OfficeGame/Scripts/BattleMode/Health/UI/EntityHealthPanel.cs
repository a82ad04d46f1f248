/*
 * A screen-space health bar that follows a world-space target. Each LateUpdate projects the target
 * through the camera and moves the panel to that screen point. Health changes arrive through a
 * subscription that updates the text, the fill amount and the bar colour. Subscriptions are
 * collected in a bag and disposed when the object is destroyed. Open and Close only switch the
 * game object on and off.
 */
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.UI;
using Cysharp.Threading.Tasks;
using Reflex.Attributes;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.OfficeGame.BattleMode.Health.UI
{
    public class EntityHealthPanel : UIPanel
    {
        [SerializeField] 
        private TMP_Text healthText;

        [SerializeField] 
        private Image healthBar;

        [SerializeField] 
        private Color criticalColor, fullColor, deadColor;

        [SerializeField, Range(0.1f, 0.9f)] 
        private float criticalPercent;

        /// <summary>
        /// Each SubscribeHealthPanel call adds another subscription to this bag, and all of them
        /// live until OnDestroy.
        /// </summary>
        private DisposableBag _healthSubscriptions;
        private Camera _camera;
        private Transform _target;

        [Inject]
        public void Construct(CameraStateMachine cameraStateMachine)
        {
            _camera = cameraStateMachine.Camera;
        }

        private void LateUpdate()
        {
            // Nothing moves until both SetTarget and Construct have supplied a target and a
            // camera.
            if (!_target || !_camera)
                return;

            var screenPos = _camera.WorldToScreenPoint(_target.position);

            // A positive z means the point lies in front of the camera. Points behind it would
            // project mirrored, so in that case the panel keeps its last position.
            bool isInFront = screenPos.z > 0;

            if (isInFront)
                transform.position = screenPos;
        }
        
        public void SetTarget(Transform target)
        {
            _target = target;
        }
        
        public void SubscribeHealthPanel(EntityHealth entityHealth)
        {
            entityHealth.HealthData
                .Subscribe(SetHealthStatus)
                .AddTo(ref _healthSubscriptions);
        }

        private void SetHealthStatus(HealthData healthData)
        {
            // At zero or below, only the text colour switches to deadColor. The bar is shown full
            // but keeps whatever colour it had last.
            if (healthData.CurrentHealth <= 0)
            {
                healthText.color = deadColor;
                healthText.SetText("Dead");
                healthBar.fillAmount = 1f;
                return;
            }

            // The cast to float avoids integer division. For example, 30 of 120 gives 0.25 instead
            // of 0.
            float healthPercent = (float) healthData.CurrentHealth / healthData.MaxHealth;

            healthBar.fillAmount = healthPercent;
            healthText.SetText($"{healthData.CurrentHealth}/{healthData.MaxHealth}");

            // The threshold includes its own value. With criticalPercent 0.3, 30 of 120 (0.25)
            // turns the bar critical, while 40 of 120 (about 0.33) keeps fullColor.
            if (healthPercent <= criticalPercent)
                healthBar.color = criticalColor;
            else
                healthBar.color = fullColor;
        }

        public override UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public override UniTask Close(CancellationToken cts = default)
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }

        private void OnDestroy()
        {
            _healthSubscriptions.Dispose();
        }
    }
}
