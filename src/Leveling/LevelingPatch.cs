/*
 * Holds the shared flags and static entry points that patch code calls to change combat numbers,
 * silk costs, summons and enemy drops. Needle base damage comes from the two getter overloads, and
 * each hero hit then passes through ApplyHitBonuses. That method makes one shared crit roll from
 * the luck stat, routes the hit to a single branch by attack name and tool type, then applies the
 * state-wide Glass Cannon, pin and Reflect passes and clears the crit flag. Damage-over-time hits
 * take a separate, smaller path. Currency drops are rescaled from vanilla values read by
 * reflection and cached per enemy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BonfireSilksong.GUIComponents;
using HarmonyLib;

namespace BonfireSilksong.Leveling
{
    public static class LevelingPatch
    {
        /// <summary>
        /// Read by CheckTauntCostRefund, which clears it on every call, so one taunt earns at most
        /// one refund.
        /// </summary>
        public static bool Taunted = false;
        /// <summary>
        /// While false, CheckNeedolinState keeps the countdown reset.
        /// </summary>
        public static bool PlayingNeedolin = false;
        /// <summary>
        /// Silk total read at the start of each CheckTauntCostRefund call, whether or not that call
        /// grants a refund.
        /// </summary>
        public static int TotalSilkCache = 0;

        // Cache commonly used reflection info
        public static readonly MethodInfo PlayerDataInstanceGetter =
            AccessTools.PropertyGetter(typeof(PlayerData), nameof(PlayerData.instance));

        public static readonly MethodInfo PlayerDataNailDamageGetter =
            AccessTools.PropertyGetter(typeof(PlayerData), nameof(PlayerData.nailDamage));

        /// <summary>
        /// Both getters share one name, so each overload is selected by its parameter type; this
        /// one takes DamageEnemies and the next takes HitInstance.
        /// </summary>
        public static readonly MethodInfo CustomNailDamageGetterDamageEnemies =
            AccessTools.Method(typeof(LevelingPatch), nameof(CustomNeedleDamageGetter), new System.Type[] { typeof(DamageEnemies) });

        public static readonly MethodInfo CustomNailDamageGetterHitInstance =
            AccessTools.Method(typeof(LevelingPatch), nameof(CustomNeedleDamageGetter), new System.Type[] { typeof(HitInstance) });

        /// <summary>
        /// Seconds left before the summons block applies; it starts at NeedolinCheckLimit and goes
        /// back to it whenever the Needolin stops.
        /// </summary>
        private static float _needolinTimer = 1f;
        private const float NeedolinCheckLimit = 1f;

        /// <summary>
        /// Patch for DamageEnemies.nailDamage.get.
        /// Caches the original nail damage, updates Needle damage
        /// and returns the updated cache.
        /// </summary>
        /// <returns></returns>
        public static int CustomNeedleDamageGetter(DamageEnemies instance)
        {
            // Cache original nail damage
            int damage = PlayerData.instance.nailDamage;

            // Extra safety check for non-needle damage
            // Return early if silk skill
            if (instance.RepresentingTool?.Type == ToolItemType.Skill)
            {
                // A null RepresentingTool makes the comparison false, so hits without a tool go on
                // to the strength step.
                return damage;
            }

            // Calculate Needle Weapon base damage
            // Only apply if not in Glass Cannon
            if (!ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
                damage = StrengthStat.UpdateNeedleBaseDamage(damage);

            // In Glass Cannon the strength scaling is skipped here, and ApplyHitBonuses applies
            // the Glass Cannon bonus to the final damage instead.
            Bonfire.Log.LogDebug($"[LevelingPatch] getter (DamageEnemies) updated needle damage = {damage}");

            // Return updated damage
            return damage;
        }

        /// <summary>
        /// Patch for HitInstance.NailDamage.get.
        /// Caches the original nail damage, updates Needle damage
        /// and returns the updated cache.
        /// </summary>
        /// <returns></returns>
        public static int CustomNeedleDamageGetter(HitInstance hitInstance)
        {
            // Cache original nail damage
            int damage = PlayerData.instance.nailDamage;

            // Extra safety check for non-needle damage
            // Return early if silk skill
            if (hitInstance.RepresentingTool?.Type == ToolItemType.Skill)
            {
                // A silk skill keeps the raw PlayerData value, just as in the DamageEnemies
                // overload.
                return damage;
            }

            // Calculate Needle Weapon base damage
            // Only apply if not in Glass Cannon
            if (!ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
                damage = StrengthStat.UpdateNeedleBaseDamage(damage);

            // The same Glass Cannon exemption applies here, so both getters return the same value
            // for the same state.
            Bonfire.Log.LogDebug($"[LevelingPatch] getter (HitInstance) updated needle damage = {damage}");

            // Return updated damage
            return damage;
        }

        /// <summary>
        /// Patch for localPlayerData.SilkSkillCost.get
        /// Checks Silk Charm state and health status
        /// to determine whether the skill cost
        /// should change for certain charms.
        /// </summary>
        /// <returns></returns>
        public static int CustomSilkSkillCostGetter()
        {
            // Only apply if flea charm is equipped
            if (GlobalSettings.Gameplay.FleaCharmTool.IsEquippedHud)
            {
                PlayerData localPlayerData = PlayerData.instance;
                // Blue masks granted by the current resilience level; the blue-state case below
                // needs blue health of at least this many.
                int extraBlueHealth = ResilienceStat.BlueMasks(Bonfire.Instance.Status.ResilienceStat);
                // Exemption if regular Silk Charm is used correctly, or no blue health is equipped
                // Plasmified version prevents intended use since gained Silk is lost
                // Regular charm doesn't get deactivated only in blue health
                if (((ResilienceStat.IsInAnyBlueStateAndPlasmified()) && localPlayerData.health == localPlayerData.CurrentMaxHealth) ||
                        (ResilienceStat.IsInAnyBlueState() && localPlayerData.healthBlue >= extraBlueHealth) ||
                        ((!ResilienceStat.IsInAnyBlueState() && localPlayerData.health == localPlayerData.CurrentMaxHealth)))
                {
                    // Worked cases: with the charm equipped, no blue state and full health give 3,
                    // while one missing mask gives 4. In a blue state, either a plasmified state
                    // at full health or blue health at or above the granted count gives 3. Without
                    // the charm the cost is always 4.
                    return 3;
                }
            }
            // Otherwise use original cost
            return 4;
        }

        /// <summary>
        /// Check if silk cost refund of 1 should occur
        /// This is called every time Hornet loses silk after a taunt
        /// through Silk Soar / Surge FSMs.
        /// Does NOT call every time this function is called with any cost value.
        /// </summary>
        /// <param name="cost"></param>
        /// <returns></returns>
        public static bool CheckTauntCostRefund(int cost)
        {
            // Read on every call, before the refund decision.
            TotalSilkCache = PlayerData.instance.silk;

            bool refunded = false;

            // Only a cost of exactly 1 after a taunt with Aura or Burst enabled counts; for
            // example, Taunted true with cost 2 returns false but still clears the flag.
            if (Taunted && cost == 1)
            {
                if (IntelligenceStat.AuraOrBurstEnabled)
                {
                    Bonfire.Log.LogDebug("[LevelingPatch] Refunded Taunt Cost for Aura/Burst");
                    refunded = true;
                }
            }
            // Cleared whatever the outcome, so the next silk loss without a new taunt gets no
            // refund.
            Taunted = false;

            return refunded;
        }

        /// <summary>
        /// Check Needolin state to run the timer
        /// </summary>
        /// <param name="dt"></param>
        public static void CheckNeedolinState(float dt)
        {
            // Handle timer
            if (!LevelingPatch.PlayingNeedolin)
            {
                // Reset timer when Needolin is NOT playing
                _needolinTimer = NeedolinCheckLimit;
                // Because every non-playing call resets the timer, the second of play must be
                // unbroken; a single frame without the Needolin restarts the count.
                return;
            }

            // Countdown timer when Needolin IS playing
            if (_needolinTimer > 0)
            {
                // dt is subtracted until the timer reaches zero or below; with 0.02 s frames this
                // takes about 50 playing calls before the block check can run.
                _needolinTimer -= dt;
                return;
            }
            
            // Apply summons block if allowed for specific Wisdom stat
            if (!WisdomStat.CanBlockSummons)
                return;

            // Apply block once when NOT blocked and Needolin has played for limit
            if (!WisdomStat.BlockSummons)
            {
                // The block is only ever set here and never cleared by this method; stopping the
                // Needolin resets only the timer.
                WisdomStat.BlockSummons = true;
                Bonfire.Log.LogDebug($"[LevelingPatch] Blocked summons after playing Needolin " +
                    $"for {NeedolinCheckLimit.ToString()} second.");
            }
        }

        /// <summary>
        /// Basic state machine for coroutines
        /// </summary>
        /// <returns></returns>
        public static IEnumerator EmptyRoutine()
        {
            // Ends on its first MoveNext without yielding anything, giving an enumerator that
            // finishes at once.
            yield break;
        }

        /// <summary>
        /// Updates currency drops according to level
        /// </summary>
        /// <param name="instance"></param>
        public static void UpdateCurrencyDrops(HealthManager instance)
        {
            // Cache
            if (!EnemyHealth.EnemyCurrencyBaseValues.ContainsKey(instance))
            {
                // Vanilla drops are read once per HealthManager and kept, so repeated calls scale
                // from the original values instead of compounding the values written back below.
                int small = GetRosaries("small", instance);
                int medium = GetRosaries("medium", instance);
                int large = GetRosaries("large", instance);
                int shards = GetShellShards(instance);

                EnemyHealth.EnemyCurrencyBaseValues.Add(instance, (small, medium, large, shards));
            }
            // Get cached values
            int baseSmall = EnemyHealth.EnemyCurrencyBaseValues[instance].Item1;
            int baseMedium = EnemyHealth.EnemyCurrencyBaseValues[instance].Item2;
            int baseLarge = EnemyHealth.EnemyCurrencyBaseValues[instance].Item3;
            int baseShards = EnemyHealth.EnemyCurrencyBaseValues[instance].Item4;

            // Bonus rosaries based on level
            int bonusRos = GlobalStat.IncreaseCurrencyBaseDrops(LevelingSystem.GetCurrentLevel());

            // Modified stat values
            int totalRosaries = baseLarge * 15 + baseMedium * 5
                + baseSmall + bonusRos;
            // Rosaries are pooled as one value, with large worth 15 and medium worth 5; for
            // example, 1 large, 2 medium, 3 small and a bonus of 4 give 15 + 10 + 3 + 4 = 32.
            // Shards simply add the same bonus.
            int totalShards = baseShards + bonusRos;

            // Apply Global Service Medal bonus
            if (GlobalStat.CheckGlobalMilestone(GlobalMilestone.CURRENCYMULTIPLIER))
            {
                // The multiplier works on the pooled totals before they are split back into sizes.
                int curLevel = LevelingSystem.GetCurrentLevel();
                totalRosaries = GlobalStat.ApplyCurrencyMultiplier(totalRosaries, curLevel);
                totalShards = GlobalStat.ApplyCurrencyMultiplier(totalShards, curLevel);
            }

            // Derived values
            int newLarge = totalRosaries / 15;
            // The split is greedy, largest first: 32 gives 2 large (30), and the remainder of 2
            // gives 0 medium and 2 small. The count of pieces can differ from vanilla while the
            // total value is kept.
            int remainder = totalRosaries % 15;
            int newMedium = remainder / 5;
            int newSmall = remainder % 5;

            int computedSmall = newSmall;
            int computedMedium = newMedium;
            int computedLarge = newLarge;
            int computedShards = totalShards;

            Bonfire.Log.LogDebug($"[LevelingPatch] Check currency values for {instance.name}");
            Bonfire.Log.LogDebug($"<Vanilla> small={baseSmall}, medium={baseMedium}, " +
                $"large={baseLarge}, shards={baseShards}");
            Bonfire.Log.LogDebug($"<Modded> base bonus: {bonusRos}, " +
                $"small={computedSmall}, medium={computedMedium}, large={computedLarge}, shards={computedShards}");

            instance.SetGeoSmall(computedSmall);
            instance.SetGeoMedium(computedMedium);
            instance.SetGeoLarge(computedLarge);
            instance.SetShellShards(computedShards);
            
        }

        /// <summary>
        /// Applies damage bonuses depending on Damage type and source
        /// of instance and tool depending on Bonfire stats.
        /// </summary>
        /// <param name="hm">HealthManager of the 'hit'</param>
        /// <param name="hit">HitInstance of the 'hit'</param>
        public static void ApplyHitBonuses(HealthManager hm, ref HitInstance hit)
        {
            // Skip if not for enemies from Hornet
            if (hm == null || !hit.IsHeroDamage || hit.Source == null)
                return;

            
            // Grab attack names
            string attackName = hit.Source.name;
            // Hits that are not hero damage, or that have no source, have already returned, so
            // they never take the crit roll, never clear LuckStat.Crit and never reach the
            // overlay.
            ToolItem tool = hit.RepresentingTool;
            // Damage before any change made here; it goes to the overlay at the end next to the
            // final value.
            int initialDamage = hit.DamageDealt;

            // --- Add custom determinants to special tools
            if (tool != null)
            {
                // Self Silk Needles (Thread Storm)
                if (WisdomStat.IsSilkNailsEnabled && tool.name == "Silk Boss Needle")
                {
                    // Renaming the attack sends these tool hits to the fixed-damage branches
                    // below, ahead of the generic tool branch.
                    attackName = "Bonfire-SilkNails";
                }
                // Self Cogfly Warriors (Pimpilo)
                else if (WisdomStat.IsCogflyWarriorEnabled && tool.name == "Cogwork Flier")
                {
                    attackName = "Bonfire-CogflyWarrior";
                }
            }

            Bonfire.Log.LogDebug($"[LevelingPatch] Recorded a hit => Hit source: {attackName}, "
                + $"Damage: {initialDamage}, Tool Instance: {tool?.name ?? "null"}");

            // Check luck stat crit chance for any attack
            LuckStat.CheckIfCrit(hit);
            LuckStat.PlayCritVisualOnEnemyHit(hm.gameObject);
            // Crit is rolled once per hit before any branch and stays set until the reset near the
            // end, so every branch, the Thread Storm cast and the crit heal all see the same
            // result.
            bool crit = LuckStat.Crit;

            // === Extra Determinants ===

            // Aura of Thistlefrost damage
            // Check = Attack name
            if (attackName == "Bonfire-WeaverAura")
            {
                // Aura damage replaces the incoming damage outright and comes only from the
                // intelligence stat.
                int thistleDamage = IntelligenceStat.WeaverAuraDamage(
                    Bonfire.Instance.Status.IntelligenceStat, false);
                // Roll for crit
                if (IntelligenceStat.CheckIntelligenceMilestone(3) && crit)
                {
                    thistleDamage = DexterityStat.ApplyCritDamage(thistleDamage);
                }

                // Set modified damage output
                hit.DamageDealt = thistleDamage;
            }
            // Reflect damage
            // No need to check blue state because this shouldn't happen outside of it
            else if (attackName == "Bonfire-Reflect")
            {
                // Reflect hits keep their incoming damage and can only gain the crit multiplier;
                // the later Reflect nerf skips this attack name.
                int reflectDamage = hit.DamageDealt;
                // Roll for crit
                if (ResilienceStat.IsInBlueStateAndPlasmified(BlueState.REFLECT) && crit)
                {
                    reflectDamage = DexterityStat.ApplyCritDamage(reflectDamage);
                }

                // Set modified damage output
                hit.DamageDealt = reflectDamage;
            }
            // Silk Needle damage
            else if (attackName == "Bonfire-SilkNails")
            {
                // Silk needle damage comes only from the wisdom stat, and no crit applies to it.
                hit.DamageDealt = WisdomStat.SilkNailsDamage(
                    Bonfire.Instance.Status.WisdomStat);
            }
            // Cogfly damage
            else if (attackName == "Bonfire-CogflyWarrior")
            {
                // Cogfly damage is likewise fixed by the wisdom stat, with no crit.
                hit.DamageDealt = WisdomStat.CogflyWarriorDamage(
                    Bonfire.Instance.Status.WisdomStat);
            }
            // --- Check Tool Type for Damage Bonuses ---

            // Silk Skills
            else if (tool?.Type == ToolItemType.Skill)
            {
                // Apply void/fire damage bonuses for Spells
                int damage = IntelligenceStat.ApplySpellDamageBonuses(hit.DamageDealt, tool);
                // Roll for crit
                if (IntelligenceStat.CheckIntelligenceMilestone(3) && crit)
                {
                    // A silk skill crits only from intelligence milestone 3; the element bonuses
                    // above apply at any level.
                    damage = DexterityStat.ApplyCritDamage(damage);
                }
                // Called before the skill damage is written back, so it receives the hit with its
                // incoming damage.
                IntelligenceStat.CastVoltvesselBolaOnHit(hm, hit);
                // Set modified damage output
                hit.DamageDealt = damage;
            }
            // Red and Blue Tools (RuneRage + SawToothCirclet)
            else if (tool != null && (tool.Type == ToolItemType.Red || tool.Type == ToolItemType.Blue))
            {
                string toolName = tool.name;
                int damage = hit.DamageDealt;
                // Add runerage damage after triggered by toughness
                // this is basically silkshot damage
                if (toolName == "Rosary Cannon" && ArtificeStat.CheckArtificeMilestone(3))
                {
                    // The +2 is added first, so it also passes through the artifice and
                    // intelligence modifiers.
                    damage += 2;
                }

                // Apply artifice modifiers
                damage = ArtificeStat.ApplyToolDamageBonuses(damage, tool);
                // Apply intelligence modifiers
                if (IntelligenceStat.CheckIntelligenceMilestone(3))
                {
                    // For Lightning Rod, when the weak bind requirement holds, the override just
                    // below replaces this result and the artifice result with a flat Bola value.
                    damage = IntelligenceStat.ApplyClawMirrorDamageBonuses(damage, tool);
                }

                // Bola damage stat edit if enabled, otherwise default damage
                // If Bola is NOT enabled, original Bola damage applies
                // Check must be enabled to exclude other tools (they should get the conditional milestone bonus)
                if (IntelligenceStat.CheckWeakBindRequirement() && toolName == "Lightning Rod")
                    damage = IntelligenceStat.BolaDamage(Bonfire.Instance.Status.IntelligenceStat);

                // Only roll if allowed for dexterity stat or needle is exempt
                if (crit)
                {
                    // Check for Bind state with Sharpness milestone for normal and upgraded Bind
                    if (IntelligenceStat.CheckWeakBindRequirement() && (toolName == "Dazzle Bind" || tool.name == "Dazzle Bind Upgraded"))
                    {
                        // The crit checks form an else-if chain, so a tool takes at most one crit
                        // multiplier: the one from the first branch that matches.
                        damage = DexterityStat.ApplyCritDamage(damage);
                    }

                    else if (ArtificeStat.CheckArtificeMilestone(1) && (toolName == "Pimpilo" || toolName == "Brolly Spike"))
                    {
                        damage = DexterityStat.ApplyCritDamage(damage);
                    }

                    // Check if artifice soul on tool for sigilyard rank 2
                    else if (ArtificeStat.CheckArtificeMilestone(2) && ArtificeStat.IsSilkshotTool(tool))
                    {
                        damage = DexterityStat.ApplyCritDamage(damage);
                    }

                    // Check Tri Pin, Harpoon, etc for pinwielder rank 2 and 4 stats
                    else if (LuckStat.IsPinwielderEnabled && (toolName == "Straight Pin" || toolName == "Tri Pin" || toolName == "Harpoon"))
                    {
                        if (toolName == "Tri Pin")
                        {
                            // Milestone 4 is checked first, so its +35 replaces the milestone 2 +8
                            // rather than stacking with it; the flat bonus is added before the
                            // crit multiplier below.
                            if (LuckStat.CheckLuckMilestone(4))
                                damage += LuckStat.ThreefoldPinMilestone4DamageBonus;

                            else if (LuckStat.CheckLuckMilestone(2))
                                damage += LuckStat.ThreefoldPinMilestone3DamageBonus;
                        }
                        // As long as the player has silk, allow it to attempt the crit.
                        else if (tool.name == "Straight Pin")
                        {
                            if (LuckStat.CheckLuckMilestone(2))
                            {
                                // Straight Pin crits also grant one silk, but only from luck
                                // milestone 2; below that the pin takes no crit multiplier.
                                HeroController.instance.AddSilk(1, false);
                                damage = DexterityStat.ApplyCritDamage(damage);
                            }
                                
                        }

                        // Harpoon gets no flat bonus; it and Tri Pin take the crit multiplier
                        // whenever this pinwielder branch is reached.
                        if (toolName == "Tri Pin" || toolName == "Harpoon")
                            damage = DexterityStat.ApplyCritDamage(damage);
                    }
                }

                // Final damage pass after bonuses
                // RuneRage does not change base damage, it only deals 
                // bonus damage on top of it
                ArtificeStat.CastRuneRageOnHit(hm, hit);

                // Cast Thread Storm (does not change damage)
                LuckStat.CastThreadStormOnHit(hm, hit, crit);

                // Check adrenaline status
                if (tool.name == "Brolly Spike" && ArtificeStat.CheckArtificeMilestone(2))
                {
                    // Silk is granted once per time the flag is set; clearing it here means later
                    // Brolly Spike hits give nothing until it is set again.
                    if (ArtificeStat.HitEnemyWithSawtoothCirclet)
                    {
                        HeroController.instance.AddSilk(1, false);
                        ArtificeStat.HitEnemyWithSawtoothCirclet = false;
                    }
                }

                // Set modified damage output
                hit.DamageDealt = damage;
            }
            // Clawline and Whiplash cannot be separated from the usual nail attack names
            // So use PlayerData check is needed
            else if (attackName == "Harpoon Damager" || attackName == "Harpoon Dash Damager")
            {
                // Claw attacks count as nail damage, so they are told apart by source name; this
                // branch comes before the nail check, which keeps them out of the needle bonuses.
                int clawlineDamage = hit.DamageDealt;
                // Whiplash + Clawline Damage
                clawlineDamage = DexterityStat.ApplyClawlineDamageBonuses(clawlineDamage);
                // Roll for Crit
                if (DexterityStat.CheckDexterityMilestone(2) && crit)
                {
                    clawlineDamage = DexterityStat.ApplyCritDamage(clawlineDamage);
                }

                hit.DamageDealt = clawlineDamage;
            }
            else if (hit.IsNailDamage)
            {
                // Reached only by nail hits that no earlier name or tool branch caught; here any
                // crit applies with no milestone needed.
                int finalDamage = hit.DamageDealt;

                // Needle, Pale Oil & Dank Charm damage
                finalDamage = StrengthStat.ApplyNeedleDamageBonuses(finalDamage, attackName);


                // Only roll if allowed for dexterity stat
                // Needle attacks are exempt from tool normalization
                if (crit)
                {
                    finalDamage = DexterityStat.ApplyCritDamage(finalDamage);
                }

                // Set modified damage output
                hit.DamageDealt = finalDamage;
            }

            // --- Final pass ---

            // Resilience Glass Cannon
            if (ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
            {
                // The final passes are separate ifs, so each stacks on whatever damage the branch
                // produced: Glass Cannon first, then the pin and Reflect reductions.
                hit.DamageDealt = ResilienceStat.ApplyGlassCannonDamageBonus(hit.DamageDealt);
            }
            // Luck State (Banolith's Pinwielder)
            // Nerf damage for Straight Pin only
            if (LuckStat.IsPinwielderEnabled && tool?.name == "Straight Pin")
            {
                // Quarter damage rounded up, with a floor of 1: 10 becomes ceil(2.5) = 3, while 2
                // and even 0 become 1.
                hit.DamageDealt = (int)System.Math.Max(System.Math.Ceiling(hit.DamageDealt * 0.25), 1);
                Bonfire.Log.LogDebug($"Pinwielder state enabled, Straight Pin damage reduced to {hit.DamageDealt}");
            }

            // Resilience Reflect state
            // Final damage pass
            if (ResilienceStat.IsInBlueState(BlueState.REFLECT) && attackName != "Bonfire-Reflect")
            {
                // Revenge Crystal and the mod's own reflect hits keep full damage in Reflect;
                // everything else drops to 1% rounded up, so 250 becomes 3 and 40 becomes 1.
                if (tool?.name != "Revenge Crystal")
                {
                    // Nerf all damage output to 1% (min 1) in Reflect State
                    hit.DamageDealt = (int)System.Math.Max(System.Math.Ceiling(hit.DamageDealt * 0.01), 1);
                    Bonfire.Log.LogDebug($"Reflect state enabled, damage reduced to {hit.DamageDealt}");
                }
            }

            // Scar of Pleasure self silk rewarded
            WisdomStat.GetExtraSilkOnHit();
            // Runs on every counted hero hit, after the damage is final, using the same crit
            // result as the branches above.
            DexterityStat.ApplyCritHeal(crit);

            // Reset crit after all damage modifiers and healing
            LuckStat.Crit = false;
            // Update damage overlay if enabled
            DamageOverlay.UpdateData(attackName, tool?.name, initialDamage, hit.DamageDealt);

            // Log modified damage output
            Bonfire.Log.LogDebug("=> Modified Damage Output: " + hit.DamageDealt.ToString());
        }

        /// <summary>
        /// Applies damage bonuses for DoT hits.
        /// Only works for certain enemy instances.
        /// </summary>
        /// <param name="hit"></param>
        public static void ApplyDotDamageBonuses(ref HitInstance hit)
        {
            Bonfire.Log.LogDebug("[LevelingPatch] Apply DoT damage bonuses");

            // There are only three labels; any other hit with a source leaves this null and
            // returns with its damage untouched.
            string attackName = null;

            // Check if blame crest was used by Flintslate
            if (hit.Source == null)
            {
                // Hits with no source always count and are labelled by whether they are hero
                // damage.
                if (hit.IsHeroDamage)
                    attackName = "DoT-Hero";
                else
                    attackName = "DoT-General";
            }
            else
            {
                // Check instance properties for damage
                if (hit.NailElement == NailElements.Fire && hit.HitEffectsType == EnemyHitEffectsProfile.EffectsTypes.Burning)
                {
                    // A hit with a source counts only when it is both fire element and burning
                    // effect.
                    attackName = "DoT-Flintslate";
                }
            }

            if (attackName == null)
                return;


            // For example, 3 damage becomes 6 at the medal milestone and otherwise stays 3; the
            // overlay receives both numbers.
            int initialDamage = hit.DamageDealt;

            // Global Service Medal bonus
            if (GlobalStat.CheckGlobalMilestone(GlobalMilestone.EXTRADOTDAMAGE))
                hit.DamageDealt = GlobalStat.DotDamageMultiplier * initialDamage;

            DamageOverlay.UpdateData(attackName, null, initialDamage, hit.DamageDealt);

            Bonfire.Log.LogDebug("=> Modified DoT damage output: " + hit.DamageDealt.ToString());
        }

        /// <summary>
        /// Reads the private {size}GeoDrops field by name from the enemy's runtime type, so size
        /// must be small, medium or large; a null value counts as 0.
        /// </summary>
        private static int GetRosaries(string size, HealthManager enemy)
        {
            FieldInfo field = enemy.GetType().GetField(
                $"{size}GeoDrops",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            object val = field.GetValue(enemy);

            return val == null ? 0 : (int)val;
        }

        /// <summary>
        /// Same reflective read as GetRosaries, applied to the private shellShardDrops field.
        /// </summary>
        private static int GetShellShards(HealthManager enemy)
        {
            FieldInfo field = enemy.GetType().GetField(
                "shellShardDrops",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            object val = field.GetValue(enemy);

            return val == null ? 0 : (int)val;
        }
    }
}
