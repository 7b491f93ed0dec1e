/*
 * Wisdom points grant extra silk from hits and a larger spool. At milestones they unlock two
 * summons, silk nails cast at nearby enemies and cogfly warriors, plus a faster wispfire lantern
 * that refunds its cost. Damage and cooldown curves take the point total, while tool flags cached
 * by UpdateToolEquippedState add flat damage. BlockSummons, toggled by ToggleSummonsActivity,
 * switches both summons off. CheckSilkNails counts a cooldown down by the frame delta and retries
 * quickly when no enemy is in range, and cogfly stats are written into private hatchling fields
 * through reflection.
 */
using HarmonyLib;
using System;
using System.Reflection;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class WisdomStat
    {
        /// <summary>
        /// Overrides the per-summon settings; only ToggleSummonsActivity changes it here.
        /// </summary>
        public static bool BlockSummons { get; set; } = false;
        private const int SilkNailsBaseDamage = 1;
        private const float SilkNailsActivationRange = 12f; // Copy of Hornet needle range
        /// <summary>
        /// Seconds until the next silk nails attempt, counted down by CheckSilkNails.
        /// </summary>
        private static float _silkNailCooldown = 0f; 
        /// <summary>
        /// Hits counted toward the next extra silk in GetExtraSilkOnHit.
        /// </summary>
        private static int _hitCounter = 0;
        private const int CogflyWarriorBaseDamage = 2;
        /// <summary>
        /// UpdateToolEquippedState refreshes these two flags, and each adds 2 to its summon's
        /// damage.
        /// </summary>
        private static bool _cogflyToolEquipped = false;
        private static bool _paleNailsSpellEquipped = false;

        /// <summary>
        /// Toggling requires milestone 1 and the needolin.
        /// </summary>
        public static bool CanBlockSummons => CheckWisdomMilestone(1) && PlayerData.instance.hasNeedolin;
        public static bool SilkNailsUnlocked => CheckWisdomMilestone(1) && !BlockSummons;
        public static bool IsSilkNailsEnabled
        {
            get
            {
                if (BlockSummons) return false;
                return Bonfire.Instance.Status.SilkNailsEnabled && CheckWisdomMilestone(1);
            }
        }
        public static bool CogflyWarriorUnlocked => CheckWisdomMilestone(2) && !BlockSummons;
        public static bool IsCogflyWarriorEnabled
        {
            get
            {
                if (BlockSummons) return false;
                return Bonfire.Instance.Status.CogflyWarriorEnabled && CheckWisdomMilestone(2);
            }
        }

        public static int WisdomMilestone(int m) =>
            m switch
            {
                1 => 1,
                2 => 15,
                3 => 25,
                4 => 35,
                _ => 99
            };

        public static bool CheckWisdomMilestone(int m)
        {
            int currentWsdm = Bonfire.Instance.Status.WisdomStat;
            int milestoneBonus = LevelingSystem.MilestoneBonus;
            return ((currentWsdm + milestoneBonus) >= WisdomMilestone(m)) && (currentWsdm >= 1);
        }

        public static int ExtraSilkThreshold(int totalWsdm)
        {
            // Returns -1 to mark no threshold, which GetExtraSilkOnHit treats as never granting
            // silk.
            if (totalWsdm <= 0) return -1;
            // The hits needed fall from 15 at 1 point toward 3, truncated. Example: 20 points give
            // 3 + 13 × 0.497 ≈ 9.46, so 9.
            return (int)(3 + 13 * Math.Exp(-0.035 * totalWsdm));
        }

        public static int SpoolExtraSilk(int totalWsdm)
        {
            // Below 5 points there is no extra silk; from 5 on it is one per 5 points, so 12
            // points give 2.
            if (totalWsdm < 5) return 0;
            return (int)Math.Floor(totalWsdm * 0.2); 
        }

        public static int SilkNailsDamage(int totalWsdm)
        {
            int damage = SilkNailsBaseDamage;
            // At 1 point or less only the base 1 is returned, without the Pale Nails bonus.
            if (totalWsdm <= 1) return damage;
            // Uses integer division, so 10 points add 3 for a total of 4, or 6 with the skill
            // equipped.
            damage += totalWsdm / 3;
            if (_paleNailsSpellEquipped)
            {
                damage += 2;
            }
            return damage;
        }

        public static float SilkNailsSpawnCooldown(int totalWsdm)
        {
            if (totalWsdm <= 1) return 5f; 
            // Seconds between casts, falling from 5 toward 0.75. Example: 20 points give 0.75 +
            // 4.25 × 0.368 ≈ 2.31.
            return (float)(0.75 + 4.25 * Math.Exp(-0.05 * totalWsdm));
        }

        public static int CogflyWarriorDamage(int totalWsdm, bool isGUI = false)
        {
            int damage = CogflyWarriorBaseDamage;
            // GUI previews skip the milestone 2 check, so the value can be shown before it
            // unlocks.
            if (totalWsdm <= 1 || (!CheckWisdomMilestone(2) && !isGUI)) return damage;
            int milestone = WisdomMilestone(2);
            // Up to 15 points adds a fifth of the points. Above 15, those 15 points give 3 and
            // each further point adds half. Example: 25 points give 2 + 3 + 5 = 10, or 12 with the
            // tool.
            if (totalWsdm <= milestone)
            {
                damage += (int)Math.Floor(totalWsdm * 0.2f);
            } else if (totalWsdm > milestone)
            {
                damage += (int)Math.Floor(milestone * 0.2f) + (int)Math.Floor((totalWsdm - milestone) * 0.5f);
            }
            if (_cogflyToolEquipped)
            {
                damage += 2;
            }
            return damage;
        }

        public static float CogflyWarriorAttackCooldown(int totalWsdm)
        {
            if (totalWsdm <= 1) return 1.5f; 
            // Attack cooldown falls from 1.5 s toward 0.05 s; 20 points give about 0.58 s.
            return (float)(0.05 + 1.45 * Math.Exp(-0.05 * totalWsdm));
        }

        public static void UpdateCogflyWarriorSpawnLimit()
        {
            // Milestone 4 allows two cogflies, otherwise one.
            if (CheckWisdomMilestone(4)) CogflySpawner.SetCogflySpawnLimit(2);
            else CogflySpawner.SetCogflySpawnLimit(1);
        }

        public static void UpdateToolEquippedState()
        {
            // Tools are looked up by internal name; when one is not found, its flag keeps its last
            // value.
            ToolItem tool = ToolItemManager.GetToolByName("Cogwork Flier");
            if (tool != null)
            {
                _cogflyToolEquipped = tool.IsEquipped;
                Bonfire.Log.LogDebug($"[WisdomStat] Cogfly tool equipped: {_cogflyToolEquipped}");
            }
            tool = ToolItemManager.GetToolByName("Silk Boss Needle");
            if (tool != null)
            {
                _paleNailsSpellEquipped = tool.IsEquipped;
                Bonfire.Log.LogDebug($"[WisdomStat] Pale Nails silk skill equipped: {_paleNailsSpellEquipped}");
            }
        }


        public static (float, float) WispLanternSpeed()
        {
            // Returns (spawn delay, cooldown) in seconds: 0.3 and 4 by default, 0.15 and 2 at
            // milestone 3, and 0.1 and 1 at milestone 4.
            float delayValue = 0.3f;
            float cooldownValue = 4f;
            if (CheckWisdomMilestone(4))
            {
                delayValue = 0.1f;
                cooldownValue = 1f;
            } else if (CheckWisdomMilestone(3))
            {
                delayValue = 0.15f;
                cooldownValue = 2f;
            }

            return (delayValue, cooldownValue);
        }

        public static void GetExtraSilkOnHit()
        {
            // Hits while at a bench are ignored and leave the counter as it is.
            if (PlayerData.instance.atBench) return;
            int currentWsdm = Bonfire.Instance.Status.WisdomStat;
            // Without wisdom the counter is reset, so stale hits do not carry over once points are
            // gained.
            if (currentWsdm > 0) _hitCounter++;
            else { _hitCounter = 0; return; }
            int hits = ExtraSilkThreshold(currentWsdm);
            if (hits < 0) return;
            bool reachedThreshold = _hitCounter >= hits;
            // Each time the threshold is reached the hero gets 1 silk and the count restarts, so
            // at 20 points every 9th hit pays.
            if (reachedThreshold)
            {
                Bonfire.Log.LogDebug($"Got 1 silk after {hits} hits.");
                HeroController.instance.AddSilk(1);
                _hitCounter = 0;
            }
        }

        public static void HandleSilkSpoolUpdate(bool reset)
        {
            PlayerData playerData = PlayerData.instance;
            if (reset)
            {
                // A reset removes only the silk above the current maximum, for when the spool
                // shrinks.
                if (playerData.silk > playerData.CurrentSilkMax)
                    HeroController.instance.TakeSilk(playerData.silk - playerData.CurrentSilkMax);
            } else
            {
                // Otherwise it adds 100 silk when below the maximum, and only once HasSeenEvaHeal
                // is set.
                if (playerData.HasSeenEvaHeal && playerData.silk < playerData.CurrentSilkMax)
                    HeroController.instance.AddSilk(100);
            }
            // The spool is redrawn in both cases, so the display matches the new silk and maximum.
            GameManager.instance.gameCams.silkSpool.DrawSpool();
        }

        // Silk Nails

        public static void CheckSilkNails(float dt)
        {
            if (!IsSilkNailsEnabled) return;
            // The cooldown counts down by the frame delta. No spawn is attempted on a call that is
            // still counting, even if the value drops below zero here.
            if (_silkNailCooldown > 0)
            {
                _silkNailCooldown -= dt;
                return;
            }


            // After a cast the cooldown comes from the wisdom curve, or 1 s if that is not
            // positive. With no enemy in range, it retries after 0.05 s.
            if (SpawnSilkNails())
            {
                Bonfire.Log.LogDebug("[WisdomStat] Checking Silk Nails cooldown.");
                float cd = SilkNailsSpawnCooldown(Bonfire.Instance.Status.WisdomStat);
                if (cd <= 0)
                {
                    _silkNailCooldown = 1f;
                }
                else _silkNailCooldown = cd;
            } else _silkNailCooldown = 0.05f;
        }


        // Cogfly Warrior AI 

        public static void CheckCogflyWarriorState()
        {
            // Acts on every call: it spawns when enabled and despawns all cogflies when disabled
            // or blocked.
            if (IsCogflyWarriorEnabled) 
            { 
                CogflySpawner.SpawnCogflies();
            } else
            {
                CogflySpawner.DespawnAllCogflies();
            }
        }

        static readonly FieldInfo _hpCurrentField = 
            typeof(ClockworkHatchling).GetField("hpCurrent", BindingFlags.Instance | BindingFlags.NonPublic);
        public static void UpdateCogflyCurrentHP(ClockworkHatchling instance)
        {
            // Writes the hatchling's private current HP to 100.
            _hpCurrentField.SetValue(instance, 100);
        }

        static readonly FieldInfo _cooldownTimer =
            typeof(ClockworkHatchling).GetField("cooldownTimer", BindingFlags.Instance | BindingFlags.NonPublic);
        public static void UpdateCogflyAttackCooldown(ClockworkHatchling instance)
        {
            // Resets the private attack cooldown timer to the wisdom-based value.
            _cooldownTimer.SetValue(instance, CogflyWarriorAttackCooldown(Bonfire.Instance.Status.WisdomStat));
        }


        

        //          Wisp Lantern 

        public static void WispLanternSilkOnSpawn()
        {
            var instance = HeroController.instance;
            // At milestone 3, a spawn with empty silk gives 1 silk back.
            if (CheckWisdomMilestone(3) && instance.playerData.silk <= 0)
                instance.AddSilk(1);
        }

        static readonly FieldInfo _wispSpawnStartDelay = typeof(HeroWispLantern)
            .GetField("wispSpawnStartDelay", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo _wispSpawnCooldown = typeof(HeroWispLantern)
            .GetField("wispSpawnCooldown", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void ApplyWispLanternSpeedBuff(HeroWispLantern instance)
        {
            if (instance == null) return;
            // Both private range values are read and logged, then overwritten.
            var delay = (TeamCherry.SharedUtils.MinMaxFloat)_wispSpawnStartDelay?.GetValue(instance);
            var cooldown = (TeamCherry.SharedUtils.MinMaxFloat)_wispSpawnCooldown?.GetValue(instance);
            Bonfire.Log.LogDebug($"[WisdomStat] Wispfire Lantern stats: " +
                $"Delay start: {delay.Start}, Delay End {delay.End}, " +
                $"Cd start: {cooldown.Start}, Cd End: {cooldown.End}");
            (float delayValue, float cooldownValue) = WispLanternSpeed();
            // Both ends get the same value, so each range collapses to the single value from
            // WispLanternSpeed.
            delay.Start = delay.End = delayValue;
            cooldown.Start = cooldown.End = cooldownValue;
            // The modified values are written back with SetValue so the lantern uses them.
            _wispSpawnStartDelay.SetValue(instance, delay);
            _wispSpawnCooldown.SetValue(instance, cooldown);
        }

        public static bool CheckWispLanternCostRefund(SilkSpool.SilkTakeSource source)
        {
            // The refund applies only to silk taken by the wisp lantern, at milestone 3.
            if (source == SilkSpool.SilkTakeSource.WISP_LANTERN && CheckWisdomMilestone(3))
                return true;
            return false;
        }

        public static bool ToggleSummonsActivity()
        {
            // Returns false without toggling when the requirements are not met.
            if (!CanBlockSummons) return false;
            if (BlockSummons)
            {
                BlockSummons = false;
                Bonfire.Log.LogDebug($"[WisdomStat] Summons are active.");
            }
            else
            {
                BlockSummons = true;
                Bonfire.Log.LogDebug($"[WisdomStat] Summons are blocked.");
            }
            // The hero sprite flash gives visible feedback on each successful toggle.
            HeroController.instance.GetComponent<SpriteFlash>().flashFocusHeal();
            return true;
        }

        private static bool SpawnSilkNails()
        {
            var instance = HeroController.instance;
            // The first enabled enemy within 12 units triggers one cast and ends the search;
            // disabled or destroyed entries are skipped.
            foreach (HealthManager enemyHP in EnemyHealth.EnemyMaxHp.Keys)
            {
                if (enemyHP == null) continue;
                if (!EnemyHealth.IsEnabled(enemyHP))
                {
                    continue;
                }
                var distance = Vector2.Distance(instance.transform.position, enemyHP.transform.position);
                if (distance > SilkNailsActivationRange)
                {
                    continue;
                }
                PaleNailsSpawner.CastPaleNails();
                return true;
            }
            return false;
        }
    }
}
