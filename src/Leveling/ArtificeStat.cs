/*
 * Implements the Artifice stat: milestone thresholds, a red tool damage multiplier, timed tool
 * recharging and milestone perks for Silkshot, Rosary Cannon, Sawtooth Circlet and Pimpilo. Some
 * perks are split over two calls that share static state. CanUseTool sets a Silkshot flag that
 * CheckSilkshotSilkCostRefund reads and clears. GetToolCopyCount stores a refund count that
 * CheckToolChargeRefund pays out and clears. Milestone tests add LevelingSystem.MilestoneBonus but
 * need at least one real point.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class ArtificeStat
    {
        private const float SawtoothCircletRangeMultiplier = 1.5f; // X times larger
        private const int ToolRegenUnlockLevel = 5;

        #region Logic codes

        /// <summary>
        /// Exact tool names matched by IsSilkshotTool.
        /// </summary>
        private static readonly string[] _silkshotNames =
        {
            "WebShot Forge",
            "WebShot Architect",
            "WebShot Weaver"
        };

        /// <summary>
        /// Handles to private HeroController fields, looked up once when the class is first used.
        /// GetThrownToolItem and SetThrowFieldValues read and write through them.
        /// </summary>
        private static readonly FieldInfo _willThrowToolField = typeof(HeroController).GetField("willThrowTool", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo _queuedAutoThrowToolField = typeof(HeroController).GetField("queuedAutoThrowTool", BindingFlags.NonPublic | BindingFlags.Instance);

        public static bool HitEnemyWithSawtoothCirclet = false;

        /// <summary>
        /// Thresholds for milestones 1 to 4. Any other number maps to 99, the stat cap.
        /// </summary>
        public static int ArtificeMilestone(int m)
        {
            return m switch
            {
                1 => 5,
                2 => 15,
                3 => 25,
                4 => 30,
                _ => 99
            };
        }

        /// <summary>
        /// Checks Artifice milestone requirements
        /// </summary>
        /// <param name="m">Milestone value</param>
        /// <returns></returns>
        public static bool CheckArtificeMilestone(int m)
        {
            int art = Bonfire.Instance.Status.ArtificeStat;
            int milestone = LevelingSystem.MilestoneBonus;
            // Example: Artifice 3 with bonus 2 meets milestone 1 (5), but Artifice 0 fails
            // whatever the bonus.
            return art + milestone >= ArtificeMilestone(m) && !(art < 1);
        }

        /// <summary>
        /// Gets the total damage multiply for red tools
        /// </summary>
        /// <param name="baseDamage">Tool Damage</param>
        /// <param name="totalArt">Total Artifice</param>
        /// <returns>Damage</returns>
        public static int ToolDamage(int baseDamage, int totalArt)
        {
            // The multiplier follows a logistic curve from about 1.14 at 1 point toward 3.
            // Example: 10 Artifice gives 1 + 2 / (1 + 15e^-1) ≈ 1.31, so 10 base damage rounds to
            // 13.
            if (totalArt <= 0)
                return baseDamage;
            else return (int)Math.Round(baseDamage * (1.0 + 2.0 / (1.0 + 15.0 * Math.Exp(-0.1 * totalArt))));
        }

        /// <summary>
        /// Gets the tool regeneration interval in seconds
        /// </summary>
        /// <param name="totalArt">The player's total artifice</param>
        /// <returns>Time in seconds, rounded. -1 if lower than 'Tool Tincture' artifice stat</returns>
        public static int ToolRegenInterval(int totalArt)
        {
            // The interval falls from 60 s at 5 Artifice toward 2 s. The cast truncates, so 25
            // Artifice gives 2 + 58e^-1.2 ≈ 19.5, which becomes 19.
            if (totalArt < ToolRegenUnlockLevel)
                return -1;
            else return (int)(2.0 + 58.0 * Math.Exp(-0.06 * (totalArt - ToolRegenUnlockLevel)));
        }

        /// <summary>
        /// Applies the Artifice tool damage bonus
        /// </summary>
        /// <param name="baseDamage">Base tool damage</param>
        /// <param name="tool">Tool item</param>
        /// <returns>New damage</returns>
        public static int ApplyToolDamageBonuses(int baseDamage, ToolItem tool)
        {
            int newDamage = baseDamage;
            // The Glass Cannon blue state turns the bonus off and keeps the vanilla damage.
            if (!ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
                newDamage = ToolDamage(baseDamage, Bonfire.Instance.Status.ArtificeStat);

            Bonfire.Log.LogDebug($"[ArtificeStat] Tool damage bonus\n" +
                $"<Vanilla> Tool: {tool}. Damage: {baseDamage}\n" +
                $"<Modded> Tool: {tool}. Damage: {newDamage}"
                );

            return newDamage;
        }

        /// <summary>
        /// Checks if 'tool' fits any of the 'Silkshot' ToolItems
        /// </summary>
        /// <param name="tool"></param>
        /// <returns></returns>
        public static bool IsSilkshotTool(ToolItem tool) => tool != null && _silkshotNames.Contains(tool.name);

        /// <summary>
        /// Countdown to the next recharge. Because it starts at 0, the first qualifying call
        /// recharges at once.
        /// </summary>
        private static float _toolRegenTime = 0f;
        /// <summary>
        /// Recharges red tools
        /// </summary>
        /// <param name="dt">Deltatime</param>
        public static void CheckToolRegen(float dt)
        {
            if (Bonfire.Instance.Status.ArtificeStat < ToolRegenUnlockLevel) return;
            // The timer counts down by the frame delta. When it runs out, one recharge happens and
            // the timer restarts at the current interval, so a changed Artifice value applies from
            // the next cycle.
            if (_toolRegenTime > 0f)
            {
                _toolRegenTime -= dt;
            }
            else
            {
                Bonfire.Log.LogDebug("[ArtificeStat] Checking tool regen conditions");
                int regen = ToolRegenInterval(Bonfire.Instance.Status.ArtificeStat);
                if (regen <= 0)
                {
                    // When no positive interval is available, the method waits 1 second and tries
                    // again.
                    _toolRegenTime = 1f; // Retry
                    return;
                }
                else 
                {
                    _toolRegenTime = regen;

                    foreach (ToolItem tool in Resources.FindObjectsOfTypeAll<ToolItem>()) 
                    {
                        // Scans every loaded ToolItem. Only equipped, auto-replenished tools that
                        // can still reload gain one free charge.
                        if (tool.IsEquipped && tool.IsAutoReplenished() && tool.CanReload())
                            tool.CollectFree(1);
                    }
                    Bonfire.Log.LogDebug($"Replenished 1 charge for all red tools");
                    return;
                }    
            }
        }

        /// <summary>
        /// Checks if the tool can be used through its Artifice milestone
        /// </summary>
        /// <param name="tool">The tool item</param>
        /// <returns>True, if the user passes the game checks. False, if any conditions are still unmet</returns>
        public static bool CanUseTool(ToolItem tool)
        {
            // Setting the Silkshot flag lets the silk cost check that follows the use grant a
            // refund. Rosary Cannon needs milestone 2 instead.
            if (IsSilkshotTool(tool) && CheckArtificeMilestone(1))
            {
                _isUsingSilkshot = true;
                return true;
            }
            else if (tool.name == "Rosary Cannon" && CheckArtificeMilestone(2))
            {
                return true;
            }
            return false;
        }

        private static int _toolRefunds = 0; // Refunds for using a silk cost 0 tool
        private static bool _isUsingSilkshot = false;
        /// <summary>
        /// Checks if the last tool item consumed charges = 0
        /// </summary>
        /// <param name="cost">Tool cost</param>
        /// <returns>True, if silkshot successfully used</returns>
        public static bool CheckSilkshotSilkCostRefund(int cost)
        {
            // A refund needs a Silkshot use flagged by CanUseTool and a cost of 1. The flag clears
            // on every call, so one use gives at most one refund.
            bool refunded = _isUsingSilkshot && cost == 1 && CheckArtificeMilestone(1);
            _isUsingSilkshot = false;
            return refunded;
        }

        /// <summary>
        /// Returns the number of tool item usages to add. Sets '_toolRefunds'.
        /// </summary>
        /// <param name="tool">The tool item used</param>
        /// <returns>Number of usages</returns>
        public static int GetToolCopyCount(ToolItem tool)
        {
            // Copies need milestone 4 and are never made for the listed tools or for skill, blue
            // or yellow tools. Lightning Rod is excluded only while LightningToolToggle is off.
            if (!CheckArtificeMilestone(4))
                return 0;

            ToolItem item = tool;
            if (IsSilkshotTool(item) || item.name == "Rosary Cannon" || item.name == "Screw Attack" || item.name == "Flintstone"
                  || item.name == "Flea Brew" || item.name == "Lifeblood Syringe" || (item.name == "Lightning Rod" && !PlayerData.instance.LightningToolToggle)
                  || item.name == "Silk Snare" || item.name == "Extractor" || tool.Type == ToolItemType.Skill || tool.Type == ToolItemType.Blue
                  || tool.Type == ToolItemType.Yellow
                )
            {
                return 0;
            }

            int count = 0;
            // Reset only after the exclusions pass. Each successful copy adds two charges for
            // CheckToolChargeRefund to return later.
            _toolRefunds = 0;

            // Check primary tool
            if (UnityEngine.Random.Range(0, 3) == 0)
            {
                // Random.Range with int bounds excludes the upper bound, so it yields 0 to 2 and a
                // copy happens one time in three.
                count++;
                _toolRefunds += 2;
                Bonfire.Log.LogDebug("Copied current tool.");
            }
            
            // Check secondary tool
            if (GlobalSettings.Gameplay.QuickSlingTool.IsEquipped)
            {
                if (UnityEngine.Random.Range(0, 3) == 0)
                {
                    count++;
                    _toolRefunds += 2;
                    Bonfire.Log.LogDebug("Copied secondary projectile from Quick Sling tool.");
                }
                // The Quick Sling projectile always counts once, and its own one-in-three copy can
                // add another. Example: both rolls succeed gives count 3 and 4 refunds.
                count++; // Quicksling projectile
            }

            return count;
        }

        /// <summary>
        /// Refunds charges for Silkshot, Rosary Cannon or copied tools depending on the Artifice milestones
        /// </summary>
        /// <param name="tool"></param>
        public static void CheckToolChargeRefund(ToolItem tool) 
        {
            // Only the first matching branch pays out. Silkshot gets 1 charge at milestone 3,
            // Rosary Cannon gets 1000 at milestone 2, and otherwise stored copy refunds are added
            // and cleared.
            if (IsSilkshotTool(tool) && CheckArtificeMilestone(3))
            {
                tool.CollectFree(1);
            } else if (tool != null && tool.name == "Rosary Cannon" && CheckArtificeMilestone(2))
            {
                tool.CollectFree(1000);
            }
            else if (_toolRefunds > 0 && CheckArtificeMilestone(4))
            {
                tool.CollectFree(_toolRefunds);
                _toolRefunds = 0;
            }
        }

        /// <returns>The current willThrowTool ToolItem</returns>
        public static ToolItem GetThrownToolItem()
        {
            return (ToolItem)_willThrowToolField.GetValue(HeroController.instance);
        }

        /// <summary>
        /// Sets the fields to the setter value
        /// </summary>
        /// <param name="tool">Tool item</param>
        /// <param name="setWillThrowTool">Set 'willThrowTool'</param>
        /// <param name="setQueuedAutoThrow">Set 'queuedAutoThrowTool'</param>
        public static void SetThrowFieldValues(ToolItem tool, bool setWillThrowTool, bool setQueuedAutoThrow)
        {
            HeroController hc = HeroController.instance;

            if (setWillThrowTool) _willThrowToolField.SetValue(hc, tool);
            // Sets the queued flag to true no matter what tool is given. The tool is used only for
            // willThrowTool.
            if (setQueuedAutoThrow) _queuedAutoThrowToolField.SetValue(hc, true);
        }

        /// <summary>
        /// Call this inside 'ToolBrolly.Attack' to buff only the main shape/damager.
        /// </summary>
        /// <param name="instance">The ToolBrolly gameobject ('ToolBrolly.Attack(GameObject instance)')</param>
        public static void ScaleSawtoothCircletRange(GameObject instance)
        {
            if (instance == null || !CheckArtificeMilestone(3)) return;
            // Update the visual square
            var visSquare = instance.transform.Find("Brolly_spike_position/brolly_slash_2D");
            // Update the invisible collider
            var collider = instance.transform.Find("Brolly_spike_position/brolly_slash_enemy_damager");
                
            // The scales are written as fixed values, so repeated calls do not compound. Visual X
            // becomes 1.05 × 1.5 = 1.575 and damager X becomes 2.33 × 1.5 = 3.495, and the
            // negative Y values are kept.
            float mult = SawtoothCircletRangeMultiplier;
            if (visSquare != null)
            {
                visSquare.localScale = new Vector3(1.05f * mult, -0.94f, 1f);
                Bonfire.Log.LogDebug($"Brolly Spike visual scale: {visSquare.localScale}");
            }
                
            if (collider != null)
            {
                collider.localScale = new Vector3(2.33f * mult, -0.47f, 1f);
                Bonfire.Log.LogDebug($"Brolly Spike damager scale: {collider.localScale}");
            }
        }

        #endregion

        #region Milestone Application

        /// <summary>
        /// Checks tool hit conditions for casting 'Rune Rage'
        /// </summary>
        /// <param name="hm">Health manager</param>
        /// <param name="hit">Hit instance</param>
        public static void CastRuneRageOnHit(HealthManager hm, in HitInstance hit)
        {
            // Rune Rage is cast only when a red tool named Pimpilo hits an enemy that still has
            // HP, at milestone 3.
            if (hm != null && hm.gameObject != null && hm.hp > 0 && hit.RepresentingTool != null && hit.RepresentingTool.Type == ToolItemType.Red && hit.RepresentingTool.name == "Pimpilo"
                 && CheckArtificeMilestone(3))
            {
                RuneRageSpawner.CastRuneRage(hm.gameObject);
            }
        }
        #endregion
    }
}
