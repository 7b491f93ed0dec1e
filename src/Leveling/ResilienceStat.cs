/*
 * Resilience points drive hit blocking, a capped pool of blue masks and two selectable blue mask
 * states, reflect and glass cannon, which get stronger at milestones. Milestone checks add
 * LevelingSystem.MilestoneBonus to the stored stat. IsInBlueState and IsInBlueStateAndPlasmified
 * gate the state effects; plasmified means the hero is in the lifeblood state at milestone 3.
 * Blocking runs in two steps that share static state: HandleBlockCheck rolls the block and sets
 * BlockNextHit, then PreventHPLossOnBlock turns the next damage amount into zero and clears the
 * flag. In reflect state, HandleReflectDamageHitLogic hits nearby enemies through
 * DealReflectDamage and grants silk for enemy hits.
 */
using BonfireSilksong.GUIComponents;
using System;
using System.Collections;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class ResilienceStat
    {
        /// <summary>
        /// HandleBlockCheck sets this after a successful roll. PreventHPLossOnBlock consumes it by
        /// zeroing one damage amount and clearing the flag.
        /// </summary>
        public static bool BlockNextHit = false;

        // Blue state private functions and properties
        public static bool BlueMaskStateUnlocked { get => CheckResilienceMilestone(1); }

        /// <summary>
        /// Checks the selected state directly, without the milestone 1 requirement that
        /// IsInBlueState adds, and is false while that state is plasmified.
        /// </summary>
        public static bool GlassCannonButNotPlasmified =>
            Bonfire.Instance.Status.BlueMaskState == (int)BlueState.GLASSCANNON &&
            !IsInBlueStateAndPlasmified(BlueState.GLASSCANNON);

        /// <summary>
        /// Counts unblocked enemy hits since the last block. HandleBlockCheck resets it to zero on
        /// a block and caps the value it reads at 7.
        /// </summary>
        private static int _hitsSinceShielded = 0;

        /// <summary>
        /// Points needed for each milestone; any other index returns 99.
        /// </summary>
        public static int ResilienceMilestone(int m) =>
            m switch
            {
                1 => 1,
                2 => 15,
                3 => 30,
                _ => 99,
            };

        /// <summary>
        /// The milestone bonus counts toward the threshold, but at least one real point is
        /// required, so a bonus alone unlocks nothing. Example: 10 points plus a bonus of 5 reach
        /// milestone 2 at 15.
        /// </summary>
        public static bool CheckResilienceMilestone(int m)
        {
            int currentRes = Bonfire.Instance.Status.ResilienceStat;
            int milestoneBonus = LevelingSystem.MilestoneBonus;
            return ((currentRes + milestoneBonus) >= ResilienceMilestone(m)) && (currentRes >= 1);
        }

        // Additional Blue Masks at each threshold 
        public static int BlueMasks(int totalRes) =>
           totalRes <= 0 ? 0 :
           totalRes < 2 ? 1 :
           totalRes < 4 ? 2 :
           totalRes < 7 ? 3 :
           totalRes < 11 ? 4 :
           totalRes < 16 ? 5 :
           totalRes < 23 ? 6 :
           totalRes < 30 ? 7 : 8;

        // The chance to block a hit without losing health (not affected by milestone) 
        public static float BlockChance(int totalRes) =>
            totalRes <= 0 ? 0f : (float)(0.72 / (1 + 12 * Math.Exp(-0.07 * totalRes)));

        /// <summary>
        /// Averages the block chance over the seven streak weights that HandleBlockCheck uses for
        /// one to seven unblocked hits, which gives a percent-scale figure. BlockChance follows a
        /// logistic curve: about 0.059 at 1 point, about 0.29 at 30, approaching 0.72. At 30 points
        /// the weights average 50, so the result is about 14.6.
        /// </summary>
        public static float AverageBlockChance(int totalRes)
        {
            float singleChance = BlockChance(totalRes);
            float[] chanceMultipliers = [10, 20, 30, 50, 70, 80, 90];
            float sum = 0;
            foreach (float multiplier in chanceMultipliers)
                sum += multiplier * singleChance;
            return sum / chanceMultipliers.Length;
        }

        // Reflect damage 
        public static int ReflectDamage(int totalRes, bool isGUI = false, bool GUIPlasmified = false)
        {
            var state = BlueState.REFLECT;
            // Returns 0 unless reflect state is active, and this holds for GUI previews too.
            if (totalRes <= 0 || !IsInBlueState(state)) return 0;
            // Base damage grows with the blue mask cap and with each max health above 5. Example:
            // 10 points give 4 blue masks, so 5 + 12 + 0 = 17 at 5 max health.
            int reflectDmg = 5 + 3 * BlueMasks(totalRes) + 5 * (PlayerData.instance.maxHealthBase - 5);
            // Plasmified reflect adds 10 per current health, and the GUI can preview this with
            // GUIPlasmified. At 3 health, 17 becomes 47.
            if (IsInBlueStateAndPlasmified(state) || (isGUI && GUIPlasmified))
                reflectDmg += 10 * PlayerData.instance.health;
            // GUI callers pass isGUI to keep their queries out of the debug log.
            if (!isGUI)
                Bonfire.Log.LogDebug($"[ResilienceStat] Reflect damage: {reflectDmg}");
            return reflectDmg;
        }

        // Range of the reflect effect  
        public static float ReflectArea(bool isGUI = false, bool GUIPlasmified = false)
        {
            var state = BlueState.REFLECT;
            if (!IsInBlueState(state)) return 0f;
            // Radius is 2, plus 1 at milestone 2 and plus 3 when plasmified, so at most 6.
            float range = 2.0f;
            if (IsInBlueState(state) && CheckResilienceMilestone(2)) range += 1;
            if (IsInBlueStateAndPlasmified(state) || (isGUI && GUIPlasmified)) range += 3;
            if (!isGUI) Bonfire.Log.LogDebug($"[ResilienceStat] Reflect effect area: {range}");
            return range;
        }

        // Logic that handles reflect damage when in reflect state.
        public static void HandleReflectDamageHitLogic(GlobalEnums.HazardType hazard)
        {
            var state = BlueState.REFLECT;
            if (IsInBlueState(state) && HeroController.instance.CanTakeDamage())
            {
                // DealReflectDamage hits enemies first and reports whether a secondary-range enemy
                // was hit, which picks the indicator and the silk amount below.
                bool inSecondaryRange = DealReflectDamage();
                // isGUI is passed only to skip the log line. GUIPlasmified stays false, so the
                // radius still follows the real plasmified state.
                var range = ReflectArea(true);
                // The secondary ring is drawn at twice the radius, matching the distance
                // DealReflectDamage searches.
                var secondaryRange = range * 2;
                if (Bonfire.Instance.Status.ShowCustomRangeIndicator)
                {
                    if (inSecondaryRange)
                    {
                        var lightBlueColor = new Color(0.6f, 0.8f, 1f); // Lighter blue for secondary aoe
                        RangeIndicator.Display("reflectSecondary", secondaryRange, lightBlueColor, lightBlueColor);
                    }
                    var blueColor = new Color(0.4f, 0.4f, 1f);
                    RangeIndicator.Display("reflect", range, blueColor, blueColor);
                }
                // Silk is granted only for enemy hazards: 2 when the secondary target was hit,
                // otherwise 1.
                if (hazard == GlobalEnums.HazardType.ENEMY)
                {
                    if (inSecondaryRange) HeroController.instance.AddSilk(2);
                    else HeroController.instance.AddSilk(1);
                }

            }
        }

        // Healing Blue masks if room for it.
        public static bool ReflectStateHealedBlueMasks()
        {
            var state = BlueState.REFLECT;
            // The lifeblood state blocks this heal, and the method then returns false, as it does
            // when reflect is inactive.
            if (IsInBlueState(state) && !HeroController.instance.IsInLifebloodState)
            {
                int heals = 2; // Base heal of 2 blue masks
                int currentRes = Bonfire.Instance.Status.ResilienceStat;
                if (CheckResilienceMilestone(2)) heals++; // Milestone 2: 3 blue masks  
                var updatedBlueHealth = PlayerData.instance.healthBlue + heals;
                // The cap uses the stored stat only, without the milestone bonus.
                var maxBlueHealth = BlueMasks(currentRes);
                // Example: 4 blue masks, a cap of 5 and 3 heals give 7, so heals drops to 1.
                if (updatedBlueHealth > maxBlueHealth)
                    heals -= (updatedBlueHealth - maxBlueHealth); // Heal only amount that is left for full blue hp  
                Bonfire.Log.LogDebug($"[ResilienceStat] Blue hp healed in Reflect state: {heals}");
                // The queued amount is set before the event is raised, so the event sees this
                // call's value.
                GameManager.instance.QueuedBlueHealth = heals;
                EventRegister.SendEvent(EventRegisterEvents.AddQueuedBlueHealth);
                // Returns true whenever reflect is active outside lifeblood, even if the cap
                // leaves nothing to heal.
                return true;
            }
            return false;
        }

        // Heals blue masks after a short delay
        public static IEnumerator BlueStateHealBlueMasksDelayed(int amount)
        {
            // The wait uses real time, so the 0.25 seconds pass regardless of Time.timeScale. The
            // cap is then computed from blue health at that moment, not at call time.
            yield return new WaitForSecondsRealtime(0.25f);
            int masks = amount;
            int updatedBlueHealth = PlayerData.instance.healthBlue + amount;
            int maxBlueHealth = BlueMasks(Bonfire.Instance.Status.ResilienceStat);
            if (updatedBlueHealth > maxBlueHealth)
                masks -= (updatedBlueHealth - maxBlueHealth);
            Bonfire.Log.LogDebug($"[ResilienceStat] Healed {masks} blue masks after delay.");
            GameManager.instance.QueuedBlueHealth = masks;
            EventRegister.SendEvent(EventRegisterEvents.AddQueuedBlueHealth);
        }

        // Glass cannon damage bonus 
        public static int ApplyGlassCannonDamageBonus(int baseDamage)
        {
            // The multiplier is 1.5 plus GlassCannonDamageMaskBonus, which is 0 outside glass
            // cannon. Example: base 10 with 4 blue masks and 5 max health gives 10 × 1.78 = 17.8,
            // rounded to 18, then 28 with the milestone 2 flat bonus.
            int damage = (int)Math.Round(baseDamage * (1.5f + GlassCannonDamageMaskBonus()));
            if (CheckResilienceMilestone(2) && IsInBlueState(BlueState.GLASSCANNON))
            {
                damage += 10;
                Bonfire.Log.LogDebug("[ResilienceStat] Applied glass cannon flat bonus");
            }
            return damage;
        }

        public static float GlassCannonDamageMaskBonus(bool isGUI = false, bool GUIPlasmified = false)
        {
            var state = BlueState.GLASSCANNON;
            if (!IsInBlueState(state)) return 0f;
            float bonus = 0f;
            // Plasmified scales with current health at 0.2 each instead of blue masks at 0.07
            // each; both add 0.08 per max health above 5.
            if (IsInBlueStateAndPlasmified(state) || (isGUI && GUIPlasmified))
            {
                bonus += PlayerData.instance.health * 0.2f + (PlayerData.instance.maxHealthBase - 5) * 0.08f;
            } else
            {
                bonus += PlayerData.instance.healthBlue * 0.07f + (PlayerData.instance.maxHealthBase - 5) * 0.08f;
            }
            if (!isGUI) Bonfire.Log.LogDebug($"[ResilienceStat] Glass cannon mask bonus: {bonus}");
            return bonus;
        }

        // Returns milestone bonus damage for glass cannon state
        public static int GetGlassCannonMilestoneBonus(int totalRes, bool isGUI = false, bool GUIPlasmified = false)
        {
            var state = BlueState.GLASSCANNON;
            // Returns 0 without points or outside glass cannon. Otherwise it picks 10 when
            // plasmified or previewed as such, 5 at milestone 2, and 3 otherwise.
            if (totalRes <= 0 || !IsInBlueState(state)) return 0;
            int bonus;
            if (IsInBlueStateAndPlasmified(state) || (isGUI && GUIPlasmified))
            {
                bonus = 10;
            } else if (IsInBlueState(state) && CheckResilienceMilestone(2))
            {
                bonus = 5;
            } else if (IsInBlueState(state))
            {
                bonus = 3;
            } else
            {
                bonus = 0;
            }
            if (!isGUI) Bonfire.Log.LogDebug($"[ResilienceStat] Glass cannon milestone bonus: {bonus}");
            return bonus;
        }   

        /// <summary>
        /// Milestone 1 is required in addition to the selected state.
        /// </summary>
        public static bool IsInBlueState(BlueState state) =>
            (CheckResilienceMilestone(1) && Bonfire.Instance.Status.BlueMaskState == (int)state);

        public static bool IsInAnyBlueState()
        {
            return IsInBlueState(BlueState.REFLECT) || IsInBlueState(BlueState.GLASSCANNON);
        }

        /// <summary>
        /// Milestone 3 already implies milestone 1, so no separate unlock check is needed here.
        /// </summary>
        public static bool IsInBlueStateAndPlasmified(BlueState state) =>
            HeroController.instance.IsInLifebloodState && 
            CheckResilienceMilestone(3) && 
            Bonfire.Instance.Status.BlueMaskState == (int)state;

        public static bool IsInAnyBlueStateAndPlasmified()
        {
            return HeroController.instance.IsInLifebloodState && CheckResilienceMilestone(3) && IsInAnyBlueState();
        } 

        public static int UpdateBlueStateDamageTaken(int amount)
        {
            // Adjusts incoming damage by state, checked in this order: plasmified glass cannon
            // adds 2, plasmified reflect leaves it unchanged, any blue state with no blue masks
            // left multiplies by 10, and any blue state with blue masks lowers it by 1 to a
            // minimum of 1. Example: 2 damage becomes 20 at zero blue masks and 1 otherwise.
            int result = amount;
            bool inAnyBlue = IsInAnyBlueState();
            if (IsInBlueStateAndPlasmified(BlueState.GLASSCANNON))
            {
                result += 2;
            } 
            else if (IsInBlueStateAndPlasmified(BlueState.REFLECT)) 
            {
                result = amount; // no longer loses additional health while plasmified
            }
            else if (inAnyBlue && PlayerData.instance.healthBlue <= 0) 
            {
                result *= 10;
            } else if (inAnyBlue)
            {
                result = Math.Max(1, amount - 1); // Ensure result is at least 1
            }
            if (inAnyBlue) Bonfire.Log.LogDebug($"[ResilienceStat] Damage taken in blue state: {result}");
            return result;
        }

        // Block chance calc
        public static void HandleBlockCheck(HeroController instance, GlobalEnums.HazardType hazardType)
        {
            // Returns early when the hero cannot take damage, so such hits neither roll nor count
            // toward the streak.
            if (!instance.CanTakeDamage()) return;
            
            Bonfire.Log.LogDebug("[ResilienceStat] Took damage from hazard type: " + hazardType.ToString());
            
            // Only enemy hazards roll for a block or count toward the streak.
            if (hazardType != GlobalEnums.HazardType.ENEMY) return;

            var playerStatus = Bonfire.Instance.Status;
            
            if (playerStatus.ResilienceStat <= 0) return;

            
            // The streak is capped at 7 for the lookup, while _hitsSinceShielded itself keeps
            // growing.
            int displayedHits = _hitsSinceShielded;
            if (displayedHits > 7) displayedHits = 7;

            // The integer overload of Random.Range excludes the max, so the roll is 1 to 99.
            float hitChanceRange = UnityEngine.Random.Range(1, 100);
            float currentHitChance = BlockChance(playerStatus.ResilienceStat);
            // With no unblocked hits since the last block the weight stays 0, so the hit right
            // after a block can never be blocked.
            float baseHitChance = 0f;

            switch (displayedHits)
            {
                case 1:
                    baseHitChance = 10;
                    break;
                case 2:
                    baseHitChance = 20;
                    break;
                case 3:
                    baseHitChance = 30;
                    break;
                case 4:
                    baseHitChance = 50;
                    break;
                case 5:
                    baseHitChance = 70;
                    break;
                case 6:
                    baseHitChance = 80;
                    break;
                case 7:
                    baseHitChance = 90;
                    break;
            }
            Bonfire.Log.LogDebug($"Range value {hitChanceRange} <= {baseHitChance} * {currentHitChance}");
            // The weight times the block chance acts as the percent threshold. Example: 7
            // unblocked hits at 30 points give 90 × 0.29 ≈ 26, so rolls 1 to 26 block.
            if (baseHitChance > 0 && hitChanceRange <= baseHitChance * currentHitChance)
            {
                _hitsSinceShielded = 0;
                BlockNextHit = true;
                SpawnPrefab.SpawnHero(HeroController.instance.luckyDiceShieldEffectPrefab, 3.0f, 1f, 1f);
                Bonfire.Log.LogDebug("Blocked a hit!");
                return;
            }

            _hitsSinceShielded++; // Increment only if the hit is not blocked
        }

        public static int PreventHPLossOnBlock(int amount)
        {
            // Without resilience the amount passes unchanged and BlockNextHit is left as it is.
            if (Bonfire.Instance.Status.ResilienceStat <= 0) return amount;

            if (BlockNextHit) // Prevent block overtaking and destroying alpha hit rng mechanic so we can add the effect after the hit
            {
                BlockNextHit = false;
                return 0;
            }

            return amount;
        }

        private static HitInstance CreateReflectHitInstance(HeroController instance, bool inSecondaryRange)
        {
            // The name is set on the hero object itself and stays after this call.
            instance.gameObject.name = "Bonfire-Reflect"; // Validation against recursion
            int damageValue = ReflectDamage(Bonfire.Instance.Status.ResilienceStat);
            // The secondary target takes 1.5 times the damage, truncated, so 17 becomes 25.
            if (inSecondaryRange)
            {
                damageValue = (int)(1.5 * damageValue);
            } 
            // Builds a generic hit flagged as hero damage, with no hit effects, a zero magnitude
            // multiplier and no silk generation.
            return new HitInstance
            {
                DamageDealt = damageValue,
                Source = instance.gameObject,
                AttackType = AttackTypes.Generic,
                IsFirstHit = false,
                HitEffectsType = global::EnemyHitEffectsProfile.EffectsTypes.None,
                Direction = 0,
                MagnitudeMultiplier = 0,
                Multiplier = 1,
                IsHeroDamage = true,
                SilkGeneration = HitSilkGeneration.None
            };
        }

        private static bool DealReflectDamage()
        {
            Bonfire.Log.LogDebug("[ResilienceStat] Reflecting damage to enemies.");

            var instance = HeroController.instance;
            // The reflect radius is read with logging on here, unlike the GUI-flagged call in
            // HandleReflectDamageHitLogic.
            float reflectRange = ReflectArea();
            float secondaryReflectRange = 2 * reflectRange;
            float secondaryRangeClosestEnemyDist = float.MaxValue;
            HealthManager secondaryRangeClosestEnemy = null;
            // Iterates the keys of EnemyHealth.EnemyMaxHp. Destroyed Unity objects compare equal
            // to null and are skipped.
            foreach (HealthManager enemyHP in EnemyHealth.EnemyMaxHp.Keys)
            {
                if (enemyHP == null) continue;
                var distance = Vector2.Distance(instance.transform.position, enemyHP.transform.position);
                // Every enemy inside the radius takes a full reflect hit, with distance measured
                // in 2D from the hero's position.
                if (distance <= reflectRange)
                {
                    HitInstance hit = CreateReflectHitInstance(instance, false);
                    enemyHP.Hit(hit);
                } else
                {
                    // Outside the radius, and only at milestone 2, the closest enemy within twice
                    // the radius is kept for a single boosted hit.
                    if (distance <= secondaryReflectRange && CheckResilienceMilestone(2) && distance < secondaryRangeClosestEnemyDist)
                    {
                        secondaryRangeClosestEnemy = enemyHP;
                        secondaryRangeClosestEnemyDist = distance;
                        Bonfire.Log.LogDebug("Secondary range: closest enemy updatet to " + secondaryRangeClosestEnemy.name);
                    }
                }
            }

            // Returns true only when that secondary hit was dealt.
            if (secondaryRangeClosestEnemy != null)
            {
                Bonfire.Log.LogDebug("Secondary range: dealt damage to closest enemy '" + secondaryRangeClosestEnemy.name + "'");
                HitInstance hit = CreateReflectHitInstance(instance, true);
                secondaryRangeClosestEnemy.Hit(hit);
                return true;
            }
            return false;
        }
    }


}
