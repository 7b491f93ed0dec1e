/*
 * Implements the Dexterity stat: milestone thresholds, needle attack speed, critical damage and
 * healing, Clawline damage bonuses and a Harpoon Dash silk refund. AttackSpeed feeds two
 * reflection-based updates that divide HeroController's private attack cooldown and duration.
 * CritDamage feeds ApplyCritDamage. Static fields carry state between calls: a Clawline hit
 * counter that triggers a bonus on the seventh counted hit, and a one-shot flag set by UsedHarpoon
 * and cleared by CheckHarpoonCostRefund.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class DexterityStat
    {
        public const int ClawlineHitLimit = 7;

        public static int DexterityMilestone(int m)
        {
            // Thresholds for milestones 1 to 3. Any other number maps to 99.
            return m switch
            {
                1 => 5,
                2 => 10,
                3 => 25,
                _ => 99
            };
        }

        /// <summary>
        /// Checks Dexterity milestone requirements
        /// </summary>
        /// <param name="m">Milestone value</param>
        /// <returns></returns>
        public static bool CheckDexterityMilestone(int m)
        {
            int dex = Bonfire.Instance.Status.DexterityStat;
            int milestone = LevelingSystem.MilestoneBonus;
            return dex + milestone >= DexterityMilestone(m) && !(dex < 1);
        }

        #region Logic codes

        /// <summary>
        /// Gets the total attack speed
        /// </summary>
        /// <param name="totalDex"></param>
        /// <returns></returns>
        public static float AttackSpeed(int totalDex)
        {
            // A logistic curve toward about 2.69, rounded to 2 places. Example: 1 Dexterity gives
            // 2.7 / (1 + 1.82e^-0.1) - 0.01 ≈ 1.01, and 20 Dexterity gives about 1.64.
            if (totalDex <= 0) return 1f;
            else return (float)Math.Round(2.7 / (1.0 + 1.82 * Math.Exp(-0.05 * (totalDex + 1))) - .01, 2);
        }

        /// <summary>
        /// Calculates damage from 'Critical Hit' milestone
        /// </summary>
        /// <param name="needleDamage">Needle charge</param>
        /// <returns></returns>
        public static int CritDamage(int totalDex, int needleDamage)
        {
            // The multiplier is 1.2 plus ln(1 + Dex/5), truncated to an int. Example: 5 Dexterity
            // and 10 damage give 10 × (1.2 + ln 2) ≈ 18.9, which becomes 18.
            if (totalDex <= 0) return (int)(needleDamage * 1.2f);
            else return (int)(needleDamage * (1.2 + Math.Log(1.0 + totalDex / 5.0)));
        }

        /// <summary>
        /// Applies 'CritDamage'
        /// </summary>
        /// <param name="baseDamage"></param>
        /// <returns></returns>
        public static int ApplyCritDamage(int baseDamage) 
        {
            int newDamage = baseDamage;
            // Glass Cannon without the plasmified state gets no crit bonus and no flash.
            if (ResilienceStat.GlassCannonButNotPlasmified)
            {
                return newDamage;
            }

            newDamage = CritDamage(Bonfire.Instance.Status.DexterityStat, baseDamage);
            if (Bonfire.Instance.Status.DisplayPlayerCritEffect) HeroController.instance.GetComponent<SpriteFlash>().FlashGrimmflame();

            Bonfire.Log.LogDebug($"[DexterityStat] Applied Crit Damage, damage = {newDamage}");
            return newDamage;
        }

        private static int _clawlineHitCounter = 0; // Increases each non-triggering Clawline hit
        /// <summary>
        /// Applies 'Enhanced Sting', 'Blitzpin Jab' and 'Lethal Stingshot' damage values
        /// </summary>
        /// <param name="baseDamage">Current needle damage</param>
        /// <returns>New needle damage</returns>
        public static int ApplyClawlineDamageBonuses(int baseDamage)
        {
            // Handle Counter
            if (CheckDexterityMilestone(1))
            {
                // Counts each call while milestone 1 holds, and resets once the milestone is lost.
                _clawlineHitCounter++;
            } else if (_clawlineHitCounter > 0)
            {
                _clawlineHitCounter = 0; // Reset counter in case
            }

            int newDamage = baseDamage;
            if (Bonfire.Instance.Status.DexterityStat < 1)
               return baseDamage;

            Bonfire.Log.LogDebug($"[DexterityStat] Apply Clawline damage bonuses (hits: {_clawlineHitCounter})");

            if (CheckDexterityMilestone(3))
            {
                // Milestone 3 replaces the ×1.25 rather than stacking with it. Math.Round rounds
                // halves to even, so 10 damage at ×1.25 gives 12.5, which becomes 12.
                newDamage = (int)Math.Round(newDamage * 1.50f);
                Bonfire.Log.LogDebug("Applied x1.5 multiplier");
            }
            else if (CheckDexterityMilestone(1))
            {
                newDamage = (int)Math.Round(newDamage * 1.25f);
                Bonfire.Log.LogDebug("Applied x1.25 multiplier");
            }
                

            // The seventh counted hit doubles the damage after the multiplier and resets the
            // counter. At milestone 3 it also heals one mask and casts Silk Spear. Example: 10
            // base at milestone 3 gives 15, and 30 on the seventh hit.
            if (CheckDexterityMilestone(1) && _clawlineHitCounter >= ClawlineHitLimit)
            {
                if (CheckDexterityMilestone(3))
                {
                    SilkSpearSpawner.CastSilkSpear();
                    HeroController.instance.AddHealth(1);
                    Bonfire.Log.LogDebug($"Clawline {ClawlineHitLimit}. hit: healed 1 mask and cast Silk Spear");
                }
                newDamage *= 2;
                Bonfire.Log.LogDebug($"Clawline {ClawlineHitLimit}. hit: applied x2 multiplier");
                _clawlineHitCounter = 0;
            }

            Bonfire.Log.LogDebug($"Clawline updated damage={newDamage}");
            return newDamage;
        }

        /// <summary>
        /// Adds 1 mask after landing a Critical hit
        /// </summary>
        /// <param name="wasCrit">Boolean from 'ApplyHitEffect'</param>
        public static void ApplyCritHeal(bool wasCrit) 
        {
            // The single & evaluates both sides but gives the same result as &&. In a blue state
            // outside Lifeblood, the heal goes to blue masks through a delayed coroutine instead.
            if (CheckDexterityMilestone(3) & wasCrit)
            {
                Bonfire.Log.LogDebug("[DexterityStat] Crit heal");
                if (ResilienceStat.IsInAnyBlueState() && !HeroController.instance.IsInLifebloodState)
                {
                    Bonfire.Instance.StartCoroutine(ResilienceStat.BlueStateHealBlueMasksDelayed(1));
                }
                else
                    HeroController.instance.AddHealth(1);
            }
        }

        private static readonly FieldInfo _attackCooldownField = typeof(HeroController).GetField("attack_cooldown", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Updates HC private field 'attack_cooldown'
        /// </summary>
        /// <param name="instance"></param>
        public static void UpdateNeedleAttackCooldown(HeroController instance) 
        {
            HeroControllerConfig config = instance.Config;

            if (config == null)
                return;
            if (Bonfire.Instance.Status.DexterityStat < 1)
                return;

            float attackSpeed = AttackSpeed(Bonfire.Instance.Status.DexterityStat);

            // Each call divides the field's current value, so two calls on the same value divide
            // it twice. Example: 0.4 s at speed 1.64 gives about 0.24 s.
            _attackCooldownField?.SetValue(instance, (float)_attackCooldownField.GetValue(instance) / attackSpeed);
        }

        private static readonly FieldInfo _attackDurationField = typeof(HeroController).GetField("attackDuration", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Updates 'attackDuration' field in HC
        /// </summary>
        /// <param name="instance"></param>
        public static void UpdateNeedleAttackDuration(HeroController instance)
        {
            HeroControllerConfig config = instance.Config;

            if (config == null)
                return;
            if (Bonfire.Instance.Status.DexterityStat < 1)
                return;

            float attackSpeed = AttackSpeed(Bonfire.Instance.Status.DexterityStat);

            _attackDurationField?.SetValue(instance, (float)_attackDurationField.GetValue(instance) / attackSpeed);
        }

        private static bool _usedHarpoon = false;
        /// <summary>
        /// Marks that a player has used Harpoon Dash
        /// </summary>
        public static void UsedHarpoon() => _usedHarpoon = true;

        /// <summary>
        /// Checks if the harpoon used costs no silk
        /// </summary>
        /// <param name="cost">Tool cost</param>
        /// <returns></returns>
        public static bool CheckHarpoonCostRefund(int cost)
        {
            // The flag clears on every check, so one Harpoon Dash gives at most one refund, and
            // only with a cost of 1 at milestone 3.
            bool refunded = _usedHarpoon && cost == 1 && CheckDexterityMilestone(3);
            _usedHarpoon = false;
            return refunded;
        }

        #endregion
    }
}
