/*
 * Turns the Intelligence stat into silk skill and claw mirror damage, bind cost and timing, and a
 * pulsing aura that spends silk to hit nearby enemies. Milestones 1 to 4 need 1, 10, 25 and 30
 * points, counted as the raw stat plus LevelingSystem.MilestoneBonus. CheckWeaverAura drives the
 * aura on each tick: the public taunt flags choose the mode, a private cooldown paces pulses, and
 * DealWeaverAuraDamage hits every tracked enemy in range. Void burst instead spends all silk in
 * one pulse and then clears the flags. UpdateBindFSMValues edits the hero's "Bind" PlayMaker FSM
 * once per bind, using two latches to avoid reapplying.
 */
using System;
using BonfireSilksong.GUIComponents;
using HutongGames.PlayMaker;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    /// <summary>
    /// Utility class for centralized milestone checks and helper logic
    /// for "Intelligence" stat.
    /// </summary>
    public static class IntelligenceStat
    {
        public static bool WeaverAuraUnlocked => CheckIntelligenceMilestone(1);
        /// <summary>
        /// WeaverAuraMode 1 selects the aura and 2 the void burst; the burst additionally needs
        /// milestone 4.
        /// </summary>
        public static bool IsWeaverAuraEnabled => Bonfire.Instance.Status.WeaverAuraMode == 1 && CheckIntelligenceMilestone(1);
        public static bool IsVoidBurstEnabled => Bonfire.Instance.Status.WeaverAuraMode == 2 && CheckIntelligenceMilestone(4);
        public static bool AuraOrBurstEnabled => IsWeaverAuraEnabled || IsVoidBurstEnabled;
        public static bool WeaverAuraActive => WeaverAuraTaunt || WeaverAuraRingTaunt;
        /// <summary>
        /// True only for the duration of the TakeSilk calls made by the aura and burst, so code
        /// running inside those calls can tell these drains apart.
        /// </summary>
        public static bool WeaverAuraTakeSilk { get; private set; } = false;
        public static bool WeakBindUnlocked => CheckIntelligenceMilestone(2);

        public const int WeaverAuraBaseDamage = 5;
        public const float WeaverAuraBaseRange = 5f;
        public const int WeaverAuraRingTauntDamageMultiplier = 3;
        public const int BurstSilkDamageMultiplier = 5;
        public const float BurstRangeIncrease = 5f;

        /// <summary>
        /// Both flags false means the aura is inactive and CheckWeaverAura does nothing.
        /// </summary>
        public static bool WeaverAuraTaunt = false;
        public static bool WeaverAuraRingTaunt = false;

        private const float WeaverAuraRangeOffset = 0.2f;
        private const float WeaverAuraRingTauntRangeMultiplier = 0.5f;

        /// <summary>
        /// Latch set when a bind's FSM edits have been applied, and cleared once binding ends.
        /// </summary>
        private static bool _startedBinding = false;
        /// <summary>
        /// Seconds until the next aura pulse, counted down by CheckWeaverAura.
        /// </summary>
        private static float _weaverAuraCooldown = 0f;

        /// <summary>
        /// Returns the level threshold required to unlock a given milestone.
        /// </summary>
        public static int IntelligenceMilestone(int m)
        {
            switch (m)
            {
                case 1: return 1;
                case 2: return 10;
                case 3: return 25;
                case 4: return 30;
                // Unknown milestone numbers need 99.
                default: return 99;
            }
        }

        /// <summary>
        /// Determines whether the current player meets the required level for a specific milestone.
        /// </summary>
        public static bool CheckIntelligenceMilestone(int m)
        {
            int level = Bonfire.Instance.Status.IntelligenceStat;
            int bonus = LevelingSystem.MilestoneBonus;
            // The bonus can lift a stat over a threshold, for example 6 + 4 reaching milestone 2's
            // 10, but a stat of 0 never unlocks anything.
            return (level + bonus) >= IntelligenceMilestone(m) && level >= 1;
        }

        /// <summary>
        /// Calculates the scaled spell damage based on the player's total Intelligence stat.
        /// </summary>
        /// 
        /// <returns>The sum of base damage and the bonus rounded to the nearest integer.</returns>
        public static int SpellDamage(int baseDamage, int totalInt)
        {
            if (totalInt <= 0)
                return baseDamage;
            // Logistic multiplier that rises from about 1.14× at 1 point toward 3×. At 10
            // Intelligence it is 1 + 2 / (1 + 15e^-1) ≈ 1.31, so a base of 20 becomes 26.
            return (int)System.Math.Round(baseDamage * (1 + 2.0 / (1 + 15 * System.Math.Exp(-0.1 * totalInt))));
        }

        /// <summary>
        /// Calculates now much Silk is needed to cast bind based on
        /// the player's total Intelligence stat.
        /// </summary>
        /// 
        /// <returns>The calculated amount of silk required to bind.</returns>
        public static int BindCost(int totalInt)
        {
            if (totalInt <= 0)
                return 9;
            // Falls slowly with Intelligence: 1 point gives 9.1e^-0.03 ≈ 8.8, which rounds to 9,
            // 50 points give about 5.4, which rounds to 5, and 100 points give about 3.3, which
            // rounds to 3.
            return (int)System.Math.Round(9.1 * System.Math.Exp(-0.01 * (totalInt + 2.0)));
        }

        /// <summary>
        /// Calculates the scaled spell damage inflicted by an enemy hits
        /// as a result of taunt.
        /// </summary>
        /// 
        /// <returns>The calculated amount of damage scaling by Intelligence.</returns>
        public static int WeaverAuraDamage(int totalInt, bool isGUI = false, bool GUISilkBonus = false)
        {
            // The base is assigned before the guard, but a stat of 0 or below still returns 0
            // damage.
            int dmg = WeaverAuraBaseDamage;

            if (totalInt <= 0)
                return 0;


            // Half the stat, floored: 15 Intelligence adds 7, for 12 before any silk bonus.
            dmg += (int)Math.Floor(totalInt * 0.5f);

            // In play the silk count is taken as current silk plus one; the GUI preview uses the
            // current silk as is.
            int silks = !isGUI ? PlayerData.instance.silk + 1 : PlayerData.instance.silk;
            if (IsVoidBurstEnabled)
            {
                if (isGUI)
                {
                    dmg += silks * BurstSilkDamageMultiplier;
                }
                else
                {
                    // In play the burst reads the silk total cached by LevelingPatch and zeroes
                    // it, so each cached total feeds only one damage calculation.
                    dmg += LevelingPatch.TotalSilkCache * BurstSilkDamageMultiplier;
                    LevelingPatch.TotalSilkCache = 0;
                }
            }
            else if (WeaverAuraRingTaunt || isGUI && GUISilkBonus)
            {
                // Reached by an active ring taunt, or by a GUI preview asking for the silk bonus
                // (&& binds tighter than ||). At 10 Intelligence with 4 silk in play: 5 + 5 + 5 ×
                // 3 = 25.
                dmg += silks * WeaverAuraRingTauntDamageMultiplier;
            }

            if (!isGUI)
                Bonfire.Log.LogDebug($"[IntelligenceStat] Challenge taunt final damage: {dmg}");
            
            return dmg;
        }

        /// <summary>
        /// Calculates the range of the taunt based on Intelligence.
        /// </summary>
        /// 
        /// <returns>The calculated range scaling by Intelligence.</returns>
        public static float WeaverAuraRange(int totalInt, bool isGUI = false)
        {
            if (totalInt <= 0)
                return 0;

            // The stat bonus is truncated to whole units: 20 Intelligence gives 5 + 3 = 8. A burst
            // makes that 13, and a ring taunt halves it to 4.
            float range = WeaverAuraBaseRange + (int)(0.15 * totalInt);

            if (IsVoidBurstEnabled)
                range += BurstRangeIncrease;
            else if (WeaverAuraRingTaunt)
                range *= WeaverAuraRingTauntRangeMultiplier;

            if (!isGUI)
                Bonfire.Log.LogDebug($"[IntelligenceStat] Challenge taunt range: {range}");
            return range;
        }



        /// <summary>
        /// Calculates the damage bola can deal based on the player's total Intelligence stat.
        /// </summary>
        /// 
        /// <returns>The sum of base damage and the bonus rounded to the nearest integer.</returns>
        public static int BolaDamage(int totalInt)
        {
            // One point plus a quarter of the stat, floored: 10 Intelligence gives 3.
            if (totalInt <= 0)
                return 0;
            return 1 + (int)Math.Floor(totalInt * 0.25);
        }

        /// <summary>
        /// Applies the damage bonus from Intelligence to silk skills.
        /// </summary>
        /// 
        /// <param name="baseDamage">The base damage of the spell.</param>
        /// 
        /// <returns>The damage of the spell after the bonuses.</returns>
        public static int ApplySpellDamageBonuses(int baseDamage, ToolItem spell)
        {
            int finalDamage = baseDamage;

            // The glass cannon blue state removes the Intelligence scaling and leaves the base
            // damage.
            if (!ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
                finalDamage = SpellDamage(baseDamage, Bonfire.Instance.Status.IntelligenceStat);

            Bonfire.Log.LogDebug("[IntelligenceStat] Silk skill damage bonus\n" +
                $"<Vanilla> Skill: {spell}, Damage: {baseDamage}\n" +
                $"<Modded> Skill: {spell}, Damage: {finalDamage}");

            return finalDamage;
        }

        /// <summary>
        /// Applies the damage bonus from Intelligence to claw mirror.
        /// </summary>
        /// 
        /// <param name="baseDamage">The base damage of the spell.</param>
        /// 
        /// <returns>The damage of the spell after the bonuses.</returns>
        public static int ApplyClawMirrorDamageBonuses(int baseDamage, ToolItem tool)
        {
            // Only the two claw mirror tools are changed; any other tool's damage passes through
            // untouched.
            if (tool.name != "Dazzle Bind" && tool.name != "Dazzle Bind Upgraded")
                return baseDamage;

            int finalDamage = baseDamage;

            // The flat bonus is added before the 1.5× weak bind multiplier, so it is multiplied
            // too. Base 10 at 30 Intelligence gives 10 + 15 = 25, then 37.5, which rounds to 38.
            if (CheckIntelligenceMilestone(4))
            {
                finalDamage += (int)Math.Floor(Bonfire.Instance.Status.IntelligenceStat * 0.5f);
                Bonfire.Log.LogDebug($"Applied int scaling");
            }

            if (CheckWeakBindRequirement())
            {
                finalDamage = (int)Math.Round(finalDamage * 1.5f);
                Bonfire.Log.LogDebug("Applied weak binding bonus");
            }

            Bonfire.Log.LogDebug("[IntelligenceStat] Claw mirror damage bonus\n" +
                $"<Vanilla> Damage: {baseDamage}\n" +
                $"<Modded> Damage: {finalDamage}");

            return finalDamage;
        }

        public static bool DealWeaverAuraDamage()
        {
            Bonfire.Log.LogDebug("[IntelligenceStat] Weaver Aura Hit Detection");

            HeroController instance = HeroController.instance;
            bool isHit = false;
            float range = WeaverAuraRange(Bonfire.Instance.Status.IntelligenceStat);

            // Every tracked enemy is tested, and every one in range is hit once per pulse.
            // Destroyed Unity objects compare equal to null and are skipped.
            foreach (var enemy in EnemyHealth.EnemyMaxHp.Keys)
            {
                if (enemy == null)
                    continue;

                // check distance
                float distance = Vector2.Distance(instance.transform.position, enemy.transform.position);

                // The offset extends the effective reach by 0.2 beyond the computed range.
                if ((distance - WeaverAuraRangeOffset) > range)
                    continue;

                HealthManager hm = enemy.GetComponent<HealthManager>();

                if (hm == null)
                    continue;

                // A fresh hit is built for each enemy; building it also renames the hero, which is
                // how crit bonuses recognise aura hits.
                HitInstance hit = CreateWeaverAuraHitInstance(instance);

                hm.Hit(hit);

                isHit = true;
            }
            // True if at least one enemy was hit; the callers use this to decide the weak bind
            // silk refund.
            return isHit;
        }
        public static void CheckWeaverAura(float dt)
        {
            if (!WeaverAuraActive) return;
            // The burst is checked before the cooldown, so it fires on the first tick it is
            // enabled and skips the pacing below.
            if (UseVoidBurst()) return;
            // Re-checks the raw stat against milestone 1's threshold, so an aura left on is
            // ignored if the stat drops below it.
            if (Bonfire.Instance.Status.IntelligenceStat < IntelligenceMilestone(1))
                return;

            // At most one pulse per second of accumulated dt.
            const float tauntCD = 1f;
            if (_weaverAuraCooldown > 0f)
            {
                _weaverAuraCooldown -= dt;
            }
            else
            {
                int silks = PlayerData.instance.silk;
                HeroController hc = HeroController.instance;

                if (WeaverAuraTaunt && silks >= 1)
                {
                    // When the cost getter returns 3 the basic taunt costs no silk; the ring taunt
                    // below pays 1 instead of 2.
                    if (LevelingPatch.CustomSilkSkillCostGetter() != 3)
                    {
                        WeaverAuraTakeSilk = true;
                        hc.TakeSilk(1);
                        WeaverAuraTakeSilk = false;
                    }

                    // give back silk if hit
                    if (DealWeaverAuraDamage() && CheckWeakBindRequirement())
                        hc.AddSilk(1, false);

                    if (IsWeaverAuraEnabled && Bonfire.Instance.Status.ShowCustomRangeIndicator)
                    {
                        RangeIndicator.Display
                            (
                                "weaverAura",
                                WeaverAuraRange(Bonfire.Instance.Status.IntelligenceStat),
                                primaryColor: new Color(0.7f, 0.7f, 0.7f)
                            );
                    }

                    _weaverAuraCooldown = tauntCD;
                    Bonfire.Log.LogDebug("[IntelligenceStat] Weaver Aura: Taunted");
                }
                else if (WeaverAuraRingTaunt && silks >= 2)
                {
                    // The flag wraps both cost branches so either drain is marked as coming from
                    // the aura.
                    WeaverAuraTakeSilk = true;

                    if (LevelingPatch.CustomSilkSkillCostGetter() != 3)
                        hc.TakeSilk(2);
                    else
                        hc.TakeSilk(1);

                    WeaverAuraTakeSilk = false;

                    // give back silk if hit
                    if (DealWeaverAuraDamage() && CheckWeakBindRequirement())
                        hc.AddSilk(1, false);

                    if (IsWeaverAuraEnabled && Bonfire.Instance.Status.ShowCustomRangeIndicator)
                    {
                        RangeIndicator.Display
                            (
                                "weaverAura",
                                WeaverAuraRange(Bonfire.Instance.Status.IntelligenceStat),
                                primaryColor: new Color(0.7f, 0.7f, 0.7f),
                                secondaryColor: new Color(0.75f, 0.45f, 0.25f)
                            );
                    }

                    _weaverAuraCooldown = tauntCD;
                    Bonfire.Log.LogDebug("[IntelligenceStat] Weaver Aura: RingTaunted");
                }
                else
                {
                    // Without enough silk for the active mode, both flags and the cooldown are
                    // cleared, and the aura stays off until the flags are set again.
                    DisableWeaverAura();
                    Bonfire.Log.LogDebug("[IntelligenceStat] Weaver Aura: Disabled");
                }
            }
        }
        public static void DisableWeaverAura()
        {
            _weaverAuraCooldown = 0f;
            WeaverAuraTaunt = false;
            WeaverAuraRingTaunt = false;
        }
        public static bool CheckWeakBindRequirement()
        {
            if (CheckIntelligenceMilestone(2) && Bonfire.Instance.Status.WeakBindEnabled)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Spawns a bola on the enemy only for skill-type tool hits while weak bind is active.
        /// </summary>
        public static void CastVoltvesselBolaOnHit(HealthManager hm, in HitInstance hit)
        {
            if (CheckWeakBindRequirement() && hit.RepresentingTool?.Type == ToolItemType.Skill)
                VoltvesselsBolaSpawner.SpawnBola(hm.gameObject);
        }

        /// <summary>
        /// Renames the hero GameObject itself. LuckStat.ExtraCritChance checks for this name to
        /// grant the Intelligence crit bonus to aura hits.
        /// </summary>
        private static HitInstance CreateWeaverAuraHitInstance(HeroController instance)
        {
            instance.gameObject.name = "Bonfire-WeaverAura";

            return new HitInstance
            {
                DamageDealt = WeaverAuraBaseDamage,
                Source = instance.gameObject,
                AttackType = AttackTypes.Generic,
                IsFirstHit = false,
                HitEffectsType = default(EnemyHitEffectsProfile.EffectsTypes),
                Direction = 0,
                MagnitudeMultiplier = 0f,
                Multiplier = 1f,
                IsHeroDamage = true
            };
        }

        private static bool UseVoidBurst()
        {
            if (!IsVoidBurstEnabled) return false;

            int silks = PlayerData.instance.silk;
            HeroController hc = HeroController.instance;

            WeaverAuraTakeSilk = true;
            // Drains the entire current silk pool in one call.
            hc.TakeSilk(silks);
            WeaverAuraTakeSilk = false;

            // give back silk if hit
            if (DealWeaverAuraDamage() && CheckWeakBindRequirement())
                hc.AddSilk(1, false);

            if (Bonfire.Instance.Status.ShowCustomRangeIndicator)
            {
                RangeIndicator.Display
                    (
                        "weaverAura",
                        WeaverAuraRange(Bonfire.Instance.Status.IntelligenceStat),
                        primaryColor: new Color(0.5f, 0.5f, 0.5f),
                        secondaryColor: new Color(0.2f, 0.2f, 0.4f)
                    );
            }

            SpawnPrefab.SpawnHero(HeroController.instance.takeHitDoubleBlackThreadEffectPrefab);
            HeroController.instance.GetComponent<SpriteFlash>().FlashShadowRecharge();

            // Clearing the flags makes the burst one-shot: it must be re-armed before it fires
            // again.
            DisableWeaverAura();
            Bonfire.Log.LogDebug("[IntelligenceStat] Void Burst cast");
            return true;
        }

        /// <summary>
        /// Lets the very first call apply the bind edits even if the hero is not binding; after
        /// that, edits wait for a bind.
        /// </summary>
        public static bool BindCostInit = false;
        public static bool ExtraBind = false;

        /// <summary>
        /// Polled repeatedly. When the hero is not binding and BindCostInit is set, it only clears
        /// the latch. The first polled call while binding applies the cost, amount and time edits
        /// once, and later calls return early. The latch matters because the amount and time edits
        /// modify the FSM's current values, so applying them every frame would compound.
        /// </summary>
        public static void UpdateBindFSMValues()
        {
            if (HeroController.instance == null)
                return;

            if (!HeroController.instance.cState.isBinding && BindCostInit)
            {
                _startedBinding = false;
            }
            else
            {
                BindCostInit = true;

                if (_startedBinding)
                    return;

                _startedBinding = true;

                // Reset at the start of each bind so it reports only the current bind's extra
                // charge.
                ExtraBind = false;

                if (HeroController.instance == null)
                    return;

                int bindCost = BindCost(Bonfire.Instance.Status.IntelligenceStat);

                // A computed cost below 1 leaves every FSM value as it is for this bind.
                if (bindCost < 1)
                {
                    BindCostInit = true;
                    return;
                }

                PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(HeroController.instance.gameObject, "Bind");

                if (fsm == null) return;

                Bonfire.Log.LogDebug("[IntelligenceStat] Update bind FSM values");

                // ---- Silk Cost ----
                var costVar = fsm.FsmVariables.GetFsmInt("Silk Cost");
                FsmInt traitCost = fsm.FsmVariables.GetFsmInt("Silk Cost Witch");

                if (costVar != null)
                {
                    if (CheckWeakBindRequirement())
                    {
                        // Weak bind charges about a third, rounded: a cost of 9 gives 2.97, which
                        // rounds to 3, and a cost of 5 gives 1.65, which rounds to 2.
                        costVar.Value = (int)Math.Round(bindCost * 0.33f);
                    }
                    else
                    {
                        costVar.Value = bindCost;
                    }
                }

                if (traitCost != null)
                {
                    if (CheckWeakBindRequirement())
                    {
                        traitCost.Value = (int)Math.Round(bindCost * 0.33f);
                    }
                    else
                    {
                        traitCost.Value = bindCost;
                    }
                }

                Bonfire.Log.LogDebug($"Applied cost reduction: Normal = {costVar}, Witch = {traitCost}");

                // ---- Bind Amount ----
                var amountVar = fsm.FsmVariables.GetFsmInt("Bind Amount");

                if (amountVar != null)
                {
                    if (CheckWeakBindRequirement() && (ToolItemManager.IsToolEquipped("Dazzle Bind") || ToolItemManager.IsToolEquipped("Dazzle Bind Upgraded")))
                    {
                        // Adds to whatever the FSM currently holds rather than setting a fixed
                        // amount.
                        amountVar.Value += 1;
                        ExtraBind = true;
                        Bonfire.Log.LogDebug($"Updated bind amount to {amountVar.Value}");
                    }
                }

                // ---- Bind Time ----
                var timeVar = fsm.FsmVariables.GetFsmFloat("Bind Time");

                if (timeVar != null)
                {
                    float originalTime = timeVar.Value;

                    if (CheckIntelligenceMilestone(3) && (ToolItemManager.IsToolEquipped("Dazzle Bind") || ToolItemManager.IsToolEquipped("Dazzle Bind Upgraded")))
                    {
                        // The two 0.67 factors stack: with both active, the bind takes about 0.45
                        // of its original time.
                        timeVar.Value *= 0.67f;
                    }

                    if (CheckWeakBindRequirement())
                    {
                        timeVar.Value *= 0.67f;
                    }

                    Bonfire.Log.LogDebug($"Applied duration reduction ({originalTime} -> {timeVar.Value})");
                }
            }
        }
        /// <summary>
        /// Returns the computed bind cost in place of the incoming value, except while cursed, when
        /// the input passes through unchanged.
        /// </summary>
        public static float UpdateBindCostVisual(float result)
        {
            if (PlayerData.instance.IsAnyCursed)
                return result;

            int bindCost = BindCost(Bonfire.Instance.Status.IntelligenceStat);

            if (CheckWeakBindRequirement())
                bindCost = (int) Math.Round(bindCost * 0.33f);

            return bindCost;
        }
    }
}
