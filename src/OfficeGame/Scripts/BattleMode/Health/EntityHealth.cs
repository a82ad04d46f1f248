/*
 * Keeps an entity's health in a reactive property so that listeners see each change. Damage is
 * scaled per hit-box part by a multiplier from the inspector, and negative damage is routed to
 * healing. Every change replaces the whole HealthData value, so subscribers are notified.
 */
using System.Linq;
using Code.OfficeGame.BattleMode.HitBoxes;
using R3;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health
{
    public class EntityHealth : MonoBehaviour
    {
        [SerializeField] 
        private HealthData healthData;
        
        [SerializeField]
        public HitBoxPartValue<int>[] hitBoxPartModifier = { };

        private ReactiveProperty<HealthData> _healthData;
        public ReadOnlyReactiveProperty<HealthData> HealthData => _healthData;

        /// <summary>
        /// Zero counts as dead, and so does any negative value, because damage is never clamped.
        /// </summary>
        public bool IsDead => _healthData.CurrentValue.CurrentHealth <= 0;

        private void Awake()
        {
            // The reactive wrapper exists only after Awake, so calls made before it would hit a
            // null property.
            _healthData = new ReactiveProperty<HealthData>(healthData);
        }

        public virtual void GetDamage(int damage, HitBoxPartType hitBoxPart)
        {
            // Negative damage becomes a heal: -5 damage heals 5.
            if (damage < 0)
            {
                GetHeal(-damage);
                return;
            }
            
            // Damage is multiplied by the matching part's modifier: 10 damage with a modifier of 2
            // removes 20. First throws if no modifier is configured for the part.
            int currentHealth = _healthData.CurrentValue.CurrentHealth - damage * hitBoxPartModifier.First(x => x.PartType == hitBoxPart).Value;
            _healthData.Value = new HealthData
            {
                MaxHealth = _healthData.CurrentValue.MaxHealth,
                CurrentHealth = currentHealth
            };
                
            Debug.Log($"{GetEntityId()} got {damage} damage in {hitBoxPart} and have {currentHealth} health");
        }
        
        public virtual void GetHeal(int heal)
        {
            // Negative heals are ignored. Healing is not capped at MaxHealth.
            if (heal < 0) return;

            int currentHealth = _healthData.CurrentValue.CurrentHealth + heal;
            _healthData.Value = new HealthData
            {
                MaxHealth = _healthData.CurrentValue.MaxHealth,
                CurrentHealth = currentHealth
            };
        }

        public virtual void SetHealthData(HealthData newHealthData)
        {
            _healthData.Value = newHealthData;
        }
    }
}
