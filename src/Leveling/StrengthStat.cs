/*
 * Strength points raise needle damage. At milestones 5, 15 and 30, with the milestone bonus
 * counted, they also shorten charge times, enlarge the needle's scale, double downslash damage and
 * keep fire imbuement and the flea brew buff from running out. Several effects write private game
 * fields through reflection. UpdateNeedleChargeTime stores the charge limit that
 * ReleaseNeedleChargeAutomatically later compares against the hero's charge timer before sending
 * BUTTON UP to the Nail Arts FSM.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class StrengthStat
    {
        static readonly Vector2 NeedleRangeMultiplier = new(1.33f, 1.33f);

        /// <summary>
        /// UpdateNeedleChargeTime sets this. Until then it is 0, so any positive charge timer
        /// counts as past the limit.
        /// </summary>
        private static float CurrentChargeLimit;

        public static bool NeedleStrikeAutoReleaseUnlocked => CheckStrengthMilestone(1);

        public static int StrengthMilestone(int m) =>
            m switch
            {
                1 => 5,
                2 => 15,
                3 => 30,
                _ => 99
            };

        /// <summary>
        /// Same rule as the other stats: the bonus counts, but one real point is required.
        /// </summary>
        public static bool CheckStrengthMilestone(int m)
        {
            int currentStr = Bonfire.Instance.Status.StrengthStat;
            int milestoneBonus = LevelingSystem.MilestoneBonus;
            return ((currentStr + milestoneBonus) >= StrengthMilestone(m)) && (currentStr >= 1);
        }

        public static int NeedleDamage(int baseDamage, int totalStr)
        {
            if (totalStr <= 0) return baseDamage;
            // The damage factor grows with log2(points + 1) raised to 3.1. Example: 15 points give
            // log2(16) = 4 and 4^3.1 ≈ 73.5, so the factor is 1.588 and base 10 becomes 16. At 1
            // point the factor is 1.008 and 10 stays 10.
            return (int)Math.Round(baseDamage * (1.0 + 0.008 * Math.Pow(Math.Log(totalStr + 1, 2), 3.1)));
        }

        public static int ApplyNeedleDamageBonuses(int damage, string sourceName)
        {
            Bonfire.Log.LogDebug($"[StrengthStat] Apply needle damage bonuses:");
            int finalDamage = damage;
            // Source names are matched case-insensitively on downslash.
            if (CheckStrengthMilestone(3) && sourceName.ToLower().Contains("downslash"))
            {
                finalDamage *= 2;
                Bonfire.Log.LogDebug($"- Applied pogo damage");
            }
            Bonfire.Log.LogDebug($"Damage after bonuses for {sourceName} = {finalDamage}");
            return finalDamage;
        }

        public static int UpdateNeedleBaseDamage(int baseDamage)
        {
            Bonfire.Log.LogDebug($"[PlayerData.nailDamage] <Vanilla> needle base damage: {baseDamage}");
            int strStat = Bonfire.Instance.Status.StrengthStat;
            // Uses the stored stat only, so the milestone bonus does not raise damage.
            if (strStat < 1) return baseDamage;
            int damage = NeedleDamage(baseDamage, strStat);
            Bonfire.Log.LogDebug($"<Modded> needle base damage: {damage}");
            return damage;
        }


        public static void UpdateNeedleRange(NailAttackBase instance)
        {
            if (!CheckStrengthMilestone(2)) return;
            // Multiplies the current localScale by 1.33 on both axes rather than setting a fixed
            // size.
            Vector3 scale = instance.transform.localScale;
            scale.x *= NeedleRangeMultiplier.x;
            scale.y *= NeedleRangeMultiplier.y;
            instance.transform.localScale = scale;
        }

        static readonly FieldInfo _imbuementTimeLeftField = typeof(HeroNailImbuement)
            .GetField("imbuementTimeLeft", BindingFlags.NonPublic | BindingFlags.Instance);

        public static void RefreshFlintslateBuffDuration(HeroNailImbuement instance)
        {
            if (!CheckStrengthMilestone(3)) return;
            if (instance.CurrentElement != NailElements.Fire) return;
            // Sets the private remaining time to 999 seconds while the needle is fire imbued.
            _imbuementTimeLeftField.SetValue(instance, 999f);
        }

        static readonly FieldInfo _quickeningTimeLeftField = typeof(HeroController)
            .GetField("quickeningTimeLeft", BindingFlags.NonPublic | BindingFlags.Instance);

        public static void RefreshFleaBrewBuffDuration(HeroController instance)
        {
            if (CheckStrengthMilestone(3) && instance.IsUsingQuickening)
            {
                _quickeningTimeLeftField.SetValue(instance, 999f);
            }
        }

        public static float UpdateNeedleChargeBeginTime(float result)
        {
            // Milestone 3 cuts the begin time to 60% and milestone 2 to 80%; milestone 1 alone
            // leaves it unchanged.
            if (CheckStrengthMilestone(3)) result *= 0.6f; 
            else if (CheckStrengthMilestone(2)) result *= 0.8f;
            return result;
        }

        public static float UpdateNeedleChargeTime(float result)
        {
            // Here milestone 1 already gives 80%, so a 1.0 s charge becomes 0.8 s, or 0.6 s at
            // milestone 3.
            if (CheckStrengthMilestone(3)) result *= 0.6f; 
            else if (CheckStrengthMilestone(1)) result *= 0.8f;
            CurrentChargeLimit = result;
            return result;
        }

        static readonly FieldInfo _nailChargeTimerField = typeof(HeroController)
            .GetField("nailChargeTimer", BindingFlags.Instance | BindingFlags.NonPublic);
        public static void ReleaseNeedleChargeAutomatically()
        {
            if (!CheckStrengthMilestone(1) || !Bonfire.Instance.Status.AutoReleaseNeedleStrike) return;
            // Compares the hero's private charge timer to the limit stored by
            // UpdateNeedleChargeTime.
            if ((float)_nailChargeTimerField.GetValue(HeroController.instance) > CurrentChargeLimit)
            {
                Bonfire.Log.LogDebug("[StrengthStat] Attempting to release needle strike automatically");
                PlayMakerFSM NailArtsFsm = FindNeedleStrikeFSM();
                if (NailArtsFsm == null)
                {
                    Bonfire.Log.LogWarning("Nail Arts FSM not found.");
                    return;
                }
                Bonfire.Log.LogDebug("Sending \"BUTTON UP\" event.");
                NailArtsFsm.SendEvent("BUTTON UP");
            }
        }

        /// <summary>
        /// Returns the first PlayMakerFSM on the hero named Nail Arts, or null.
        /// </summary>
        private static PlayMakerFSM FindNeedleStrikeFSM()
        {
            foreach (var fsm in HeroController.instance.GetComponents<PlayMakerFSM>())
            {
                if (fsm.FsmName == "Nail Arts") return fsm;
            }
            return null;
        }

    }
}
