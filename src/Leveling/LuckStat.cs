/*
 * Turns the Luck stat, plus crit bonuses from other stats, into a per-hit crit roll stored in the
 * shared static Crit, and runs luck-gated on-hit extras. Milestones 1 to 4 need 5, 15, 20 and 30
 * points, counted as the raw stat plus LevelingSystem.MilestoneBonus. PlayCritVisualOnEnemyHit
 * reads Crit, so CheckIfCrit must run for the same hit first or the visual reflects an earlier
 * roll. CastThreadStormOnHit takes its crit flag as a parameter instead, and
 * CheckStraightPinRefund returns the pin tool while Pinwielder is on.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    /// <summary>
    /// Utility class for centralized milestone checks and helper logic
    /// for "Luck" stat.
    /// </summary>
    public static class LuckStat
    {
        public const int CritBonusDexterityFinalMilestone = 5;
        public const int CritBonusIntelligenceMilestone3 = 4;
        public const int CritBonusBlueStatePlasmified = 8;
        public const int CritBonusSilkNails = 6;

        public const float ThreadStormDuration = 0.5f;
        public const float ThreadStormDurationExtended = 2f;
        public const int ThreefoldPinMilestone3DamageBonus = 8;
        public const int ThreefoldPinMilestone4DamageBonus = 35;

        /// <summary>
        /// Result of the last hero hit's roll; it keeps that value until CheckIfCrit sets it again.
        /// </summary>
        public static bool Crit = false;
        public static bool PinWielderUnlocked => CheckLuckMilestone(1);
        public static bool IsPinwielderEnabled => CheckLuckMilestone(1) && Bonfire.Instance.Status.PinwielderEnabled;

        /// <summary>
        /// Returns the level threshold required to unlock a given milestone.
        /// </summary>
        public static int LuckMilestone(int m)
        {
            switch (m)
            {
                case 1: return 5;
                case 2: return 15;
                case 3: return 20;
                case 4: return 30;
                default: return 99;
            }
        }
        /// <summary>
        /// Determines whether the current player meets the required level for a specific milestone.
        /// </summary>
        public static bool CheckLuckMilestone(int m)
        {
            int level = Bonfire.Instance.Status.LuckStat;
            int bonus = LevelingSystem.MilestoneBonus;
            // A stat of 0 never unlocks a milestone, however large the bonus.
            return (level + bonus) >= LuckMilestone(m) && level >= 1;
        }

        /// <summary>
        /// Calculates the crit chance as a percentage.
        /// </summary>
        public static int CritChance(int totalLck)
        {
            if (totalLck <= 0)
                return 0;
            // Logistic curve capped near 75%: 1 Luck gives about 4.8, rounded to 5; 10 Luck gives
            // 75 / (1 + 16e^-0.8) ≈ 9.2, rounded to 9; 30 Luck gives about 31.
            return (int)System.Math.Round(75 / (1 + 16 * System.Math.Exp(-0.08 * totalLck)));
        }

        public static void CastThreadStormOnHit(HealthManager hm, in HitInstance hit, bool crit)
        {
            // Only a Red tool hit on a living enemy, with Pinwielder enabled, can trigger a storm.
            if (hm != null && hm.gameObject != null && hm.hp > 0 && hit.RepresentingTool?.Type == ToolItemType.Red && IsPinwielderEnabled)
            {
                // At milestone 4 the harpoon always casts the long storm, crit or not. Otherwise
                // the short storm needs a crit, from a straight pin at milestone 4 or a harpoon at
                // milestone 3.
                if (hit.RepresentingTool.name == "Harpoon" && CheckLuckMilestone(4))
                {
                    ThreadStormSpawner.CastThreadStorm(hm.gameObject, ThreadStormDurationExtended);
                }
                else if (
                    crit && (
                        (hit.RepresentingTool.name == "Straight Pin" && CheckLuckMilestone(4)) ||
                        (hit.RepresentingTool.name == "Harpoon" && CheckLuckMilestone(3))
                    )
                )
                {
                    ThreadStormSpawner.CastThreadStorm(hm.gameObject, ThreadStormDuration);
                }
            }
        }

        public static int GetBonusCritChance(CritBonus bonus, bool isGUI = false)
        {
            switch (bonus)
            {
                case CritBonus.DEXTERITYFINALMILESTONE:
                    return DexterityStat.CheckDexterityMilestone(3) ? CritBonusDexterityFinalMilestone : 0;
                case CritBonus.INTELLIGENMILESTONE3:
                    return IntelligenceStat.CheckIntelligenceMilestone(3) ? CritBonusIntelligenceMilestone3 : 0;
                case CritBonus.BLUESTATEPLASMIFIED:
                    // With isGUI the bonus is shown once Resilience milestone 3 is reached,
                    // without having to be in the plasmified state.
                    return ResilienceStat.IsInAnyBlueStateAndPlasmified() || (isGUI && ResilienceStat.CheckResilienceMilestone(3)) ? CritBonusBlueStatePlasmified : 0;
                case CritBonus.SILKNAILS:
                    return WisdomStat.CheckWisdomMilestone(4) ? CritBonusSilkNails : 0;
            }
            return 0;
        }

        /// <summary>
        /// Calculates and increases the crit chance by
        /// Whether the hit is done by nail or tools,
        /// different stat will add different amount of crit chance.
        /// </summary>
        /// 
        /// <param name="hit">Hit instance of the hit dealt.</param>
        /// 
        /// <returns>Returns the bonus crit chance.</returns>
        public static int ExtraCritChance(HitInstance hit)
        {
            int totalCrit = 0;

            // These two bonuses apply to every hero hit, including hits with no source object.
            totalCrit += GetBonusCritChance(CritBonus.DEXTERITYFINALMILESTONE);
            totalCrit += GetBonusCritChance(CritBonus.BLUESTATEPLASMIFIED);

            if (hit.Source == null)
                return totalCrit;

            string name = hit.Source.name;

            // Source names distinguish the mod's own attacks; the aura name comes from the hit
            // instance that IntelligenceStat builds.
            if (name == "Bonfire-SilkNails")
            {
                totalCrit += GetBonusCritChance(CritBonus.SILKNAILS);
            }
            else if (name == "Bonfire-WeaverAura")
            {
                totalCrit += GetBonusCritChance(CritBonus.INTELLIGENMILESTONE3);
            }
            else if (hit.RepresentingTool != null)
            {
                var tool = hit.RepresentingTool;

                // Skill tools always qualify; Blue tools qualify only when the hit's source object
                // carries a claw mirror name.
                if (tool.Type == ToolItemType.Skill || (tool.Type == ToolItemType.Blue && (name == "Dazzle Bind" || name == "Dazzle Bind Upgraded")))
                {
                    totalCrit += GetBonusCritChance(CritBonus.INTELLIGENMILESTONE3);
                }
            }

            return totalCrit;
        }

        /// <summary>
        /// Determines if an attack from the hero is critical based on its crit chance, along with the bonus crit chance.
        /// </summary>
        public static void CheckIfCrit(HitInstance hit)
        {
            // Non-hero hits return early and leave Crit unchanged from the previous roll.
            if (!hit.IsHeroDamage)
                return;

            // Glass cannon without plasmified forces no crit, whatever the chance.
            if (ResilienceStat.GlassCannonButNotPlasmified)
            {
                Crit = false;
                return;
            }

            // Bonfire crit chance (by Luck)
            int totalCrit = CritChance(Bonfire.Instance.Status.LuckStat);
            // Bonus crit chance (by Intelligence, Dexterity, Charm bonus)
            totalCrit += ExtraCritChance(hit);

            if (totalCrit <= 0)
            {
                Crit = false;
                return;
            }

            // The upper bound is exclusive, so the roll is 1 to 100: a 9% total crits on rolls 1
            // to 9, and any total of 100 or more always crits.
            int roll = UnityEngine.Random.Range(1, 101);
            Bonfire.Log.LogDebug($"[LuckStat] Crit chance: {totalCrit}. Rolled {roll}.");

            bool isCrit = roll <= totalCrit;

            if (isCrit)
                Bonfire.Log.LogDebug($"Rolled a crit.");

            Crit = isCrit;
        }

        public static void PlayCritVisualOnEnemyHit(GameObject target)
        {
            // Relies on the shared Crit flag, so it should run after CheckIfCrit for the same hit.
            if (Bonfire.Instance.Status.DisplayEnemyCritEffect && Crit)
            {
                SpawnPrefab.Spawn(target,
                    HeroController.instance.takeHitBlackHealthNullifyPrefab);
            }
        }

        public static void CheckStraightPinRefund(ToolItem tool)
        {
            // Only the Straight Pin is affected, and only while Pinwielder is enabled and
            // unlocked.
            if (IsPinwielderEnabled && tool.name == "Straight Pin")
                tool.CollectFree(100);
        }
    }
}
