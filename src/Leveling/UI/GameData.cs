/*
 * Builds the display strings for the level-up screen from Bonfire.Instance.Status, LevelingSystem
 * and PlayerData. UpdateGUIFields resets the change-tracking snapshots once, while the static
 * DataInitialized flag is false, then sets CurrentLvl, then asks CacheUpdated whether any of
 * fourteen tracked values differs from its snapshot. Only when one does are all the text
 * properties rebuilt. Each attribute total is the base stat plus the leveling system's pending
 * increase, and those totals feed every stat formula. CacheUpdated compares and overwrites the
 * snapshots in the same pass, so a second call with unchanged state returns false and leaves the
 * texts as they were.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling.UI
{
    /// <summary>
    /// GameData is a class designed for tracking and displaying information within the SilkenGrace GUI.
    /// 
    /// Since the game's GUI only updates when there's a change in values, it's important to have
    /// the relevant text components always reflect the correct information. This class handles
    /// tracking relevant changes in integer values that directly affect the level stats.
    /// 
    /// The primary function to call for Game GUI updating is UpdateGUIFields().
    /// </summary>
    public class GameData
    {
        /// <summary>
        /// Static, so it is shared by every GameData instance; while it is false, the next
        /// UpdateGUIFields call zeroes the snapshots first, and that call then sets it true.
        /// </summary>
        public static bool DataInitialized;

        /// <summary>
        /// Set on every UpdateGUIFields call before the change check, so it stays current even when
        /// the other properties are not rebuilt.
        /// </summary>
        public int CurrentLvl { get; private set; }
        public int RosaryLevel { get; private set; }
        public int RosariesToLvlUp { get; private set; }
        public int AvailableRelicLevels { get; private set; }
        public bool GotFreeLevel { get; private set; }
        public string ApplyText { get; private set; }
        public string RespecText { get; private set; }
        public string TotalStr { get; private set; }
        public string TotalDex { get; private set; }
        public string TotalInt { get; private set; }
        public string TotalArt { get; private set; }
        public string TotalRes { get; private set; }
        public string TotalWsdm { get; private set; }
        public string TotalLuck { get; private set; }
        public string RosaryBaseIncrease { get; private set; }
        public string RosaryMultiplier { get; private set; }
        public string NeedleBaseDamage { get; private set; }
        public string AttackSpeed { get; private set; }
        public string CritDamageBonus { get; private set; }
        public string SpellDamageBonus { get; private set; }
        public string BindCost { get; private set; }
        public string WeakbindBolaDamage { get; private set; }
        public string WeaverAuraDamage { get; private set; }
        public string WeaverAuraRange { get; private set; }
        public string ToolDamageBonus { get; private set; }
        public string ToolRegenInterval { get; private set; }
        public string ExtraMasks { get; private set; }
        public string BlockChance { get; private set; }
        public string ReflectDamage { get; private set; }
        public string ReflectArea { get; private set; }
        public string GlassCannonMaskBonus { get; private set; }
        public string GlassCannonMilestoneBonus { get; private set; }
        public string ExtraSilkOnHit { get; private set; }
        public string ExtraSilkTotal { get; private set; }
        public string SilkNailsDamage { get; private set; }
        public string SilkNailsSpawnCooldown { get; private set; }
        public string CogflyDamage { get; private set; }
        public string CogflyAttackCooldown { get; private set; }
        public string LanternAttackCooldown { get; private set; }
        public string LanternSpawnCooldown { get; private set; }
        public string CritChance { get; private set; }

        // Additional modifier statuses
        public string NeedleAutoChargeStatus { get; private set; }
        public string WeaverAuraStatus { get; private set; }
        public string WeakBindStatus { get; private set; }
        public string BlueStateStatus { get; private set; }
        public string SilkNailsStatus { get; private set; }
        public string CogflyWarriorStatus { get; private set; }
        public string PinWielderStatus { get; private set; }

        // Pending batch tracking
        private int _cachedLvl = 0;
        /// <summary>
        /// Snapshots compared in CacheUpdated; each one is overwritten with the live value whenever
        /// the two differ. A value that is displayed but has no snapshot here only shows its
        /// changes after some tracked value also changes.
        /// </summary>
        private int _cachedPendingRosaryLevels = 0;
        private int _cachedRelicsObtained = 0;
        private int _cachedConsumedRelics = 0;
        private int _cachedRespecRelics = 0;
        private int _cachedRespecCost = 0;
        private bool _cacheAutoRelease = false;
        private int _cacheWeaverAuraMode = 0;
        private bool _cacheWeakBindEnabled = false;
        private int _cacheBlueMaskMode = 0;
        private bool _cacheSilkNailsEnabled = false;
        private bool _cacheCogflyWarriorEnabled = false;
        private bool _cachePinwielderEnabled = false;
        private int _cacheNeedleUpgrades = 0;

        /// <summary>
        /// Recomputes all displayed values whenever any tracked value has changed.
        /// </summary>
        public void UpdateGUIFields()
        {
            // reset all cached values
            if (!DataInitialized)
            {
                // The reset runs before any comparison, so the first check compares live values
                // against 0 and false. If every tracked value is still 0 or false, nothing counts
                // as changed and the texts keep their previous values, which are null on a new
                // instance.
                ResetCachedValues();
                DataInitialized = true;
            }
            var status = Bonfire.Instance.Status;
            var leveling = LevelingSystem.Instance;
            int curLvl = LevelingSystem.GetCurrentLevel();
            CurrentLvl = curLvl;
            
            // This returns before any text is rebuilt, but CurrentLvl has already been refreshed.
            if (!CacheUpdated(curLvl)) return;

            // Base stat plus the not-yet-applied increase, for example 3 base and 2 pending gives
            // 5. Every formula below uses these totals, so the screen previews stats as they will
            // be after the level-up is applied.
            int totalStr = status.StrengthStat + leveling.StrengthIncrease;
            int totalDex = status.DexterityStat + leveling.DexterityIncrease;
            int totalInt = status.IntelligenceStat + leveling.IntelligenceIncrease;
            int totalArt = status.ArtificeStat + leveling.ArtificeIncrease;
            int totalRes = status.ResilienceStat + leveling.ResilienceIncrease;
            int totalWsdm = status.WisdomStat + leveling.WisdomIncrease;
            int totalLuck = status.LuckStat + leveling.LuckIncrease;

            AvailableRelicLevels = leveling.GetAvailableRelicLevels();
            // True whenever GetAvailableRelicLevels reports more than zero. This flag picks the
            // free-level wording for ApplyText below.
            GotFreeLevel = AvailableRelicLevels > 0;
            
            // update non-conditional text(level, atk speed, bind cost, weaver's aura range, ...)
            RosaryLevel = LevelingSystem.DisplayPendingRosaryLevel();
            // The requirement is looked up for the displayed pending rosary level, not for curLvl.
            RosariesToLvlUp = LevelingSystem.GetLevelUpRosaryRequirement(RosaryLevel);
            TotalStr = totalStr.ToString();
            TotalDex = totalDex.ToString();
            TotalInt = totalInt.ToString();
            TotalArt = totalArt.ToString();
            TotalRes = totalRes.ToString();
            TotalWsdm = totalWsdm.ToString();
            TotalLuck = totalLuck.ToString();

            RosaryBaseIncrease = "+" + GlobalStat.IncreaseCurrencyBaseDrops(CurrentLvl, false);
            RosaryMultiplier = (GlobalStat.GetCurrencyMultiplier(curLvl) * 100f).ToString("F0") + "%";
            // The base needle damage passed in is 5 plus 4 per nail upgrade, for example 2
            // upgrades gives 13, before strength scaling. nailUpgrades is tracked in CacheUpdated,
            // so an upgrade triggers a rebuild.
            NeedleBaseDamage = StrengthStat.NeedleDamage(5 + 4 * PlayerData.instance.nailUpgrades, totalStr).ToString();
            AttackSpeed = DexterityStat.AttackSpeed(totalDex).ToString();
            // The formula is fed a base of 100, and 100 is subtracted from the result to show only
            // the bonus. For example, a result of 125 is shown as "25%". The spell and tool
            // bonuses use the same pattern.
            CritDamageBonus = (DexterityStat.CritDamage(totalDex, 100) - 100).ToString() + "%";
            SpellDamageBonus = (IntelligenceStat.SpellDamage(100, totalInt) - 100).ToString() + "%";
            BindCost = IntelligenceStat.BindCost(totalInt).ToString();
            WeakbindBolaDamage = IntelligenceStat.BolaDamage(totalInt).ToString();
            // The two calls differ only in their last argument. The second result is shown in
            // parentheses as the silk-bonus value.
            WeaverAuraDamage = IntelligenceStat.WeaverAuraDamage(totalInt, true, false).ToString() 
                + " (With Silk Bonus: " 
                + $"{IntelligenceStat.WeaverAuraDamage(totalInt, true, true)})";
            WeaverAuraRange = IntelligenceStat.WeaverAuraRange(totalInt, true).ToString();
            ToolDamageBonus = (ArtificeStat.ToolDamage(100, totalArt) - 100).ToString() + "%";
            // Stays "-" when artifice is 0 or when the computed interval is not positive.
            ToolRegenInterval = "-";
            if (totalArt > 0)
            {
                var toolTimer = ArtificeStat.ToolRegenInterval(totalArt);
                ToolRegenInterval = toolTimer > 0 ? toolTimer.ToString() + " s" : "-" ;
            }
            ExtraMasks = ResilienceStat.BlueMasks(totalRes).ToString();
            // With no resilience the formula is skipped and "0%" is shown. Otherwise the average
            // chance is rounded to a whole percent.
            BlockChance = totalRes > 0 ? ResilienceStat.AverageBlockChance(totalRes).ToString("F0") + "%" : "0%";
            // Defaults shown when total resilience is 0, because the block below only runs for a
            // positive total.
            ReflectDamage = "0";
            ReflectArea = "0";
            GlassCannonMaskBonus = "0%";
            GlassCannonMilestoneBonus = "0%";
            if (totalRes > 0)
            {
                var reflectDmgStr = ResilienceStat.ReflectDamage(totalRes, true, false).ToString();
                var reflectAreaStr = ResilienceStat.ReflectArea(true, false).ToString();
                // The mask bonus is a fraction scaled to a percent, for example 0.25 becomes
                // "25%". It is only computed in the GLASSCANNON blue state and is "0%" otherwise.
                var glassCannonMask = ResilienceStat.IsInBlueState(BlueState.GLASSCANNON) ? 
                    (ResilienceStat.GlassCannonDamageMaskBonus(true, false) * 100f).ToString("F0") + "%"
                    : "0%";
                var glassCannonMilestone = ResilienceStat.GetGlassCannonMilestoneBonus(totalRes, false, false).ToString();
                // The Plasmified suffixes need resilience milestone 3 and are appended to only one
                // pair of values: the reflect pair in the REFLECT state, or the glass-cannon pair
                // in the GLASSCANNON state.
                if (ResilienceStat.CheckResilienceMilestone(3))
                {
                    if (ResilienceStat.IsInBlueState(BlueState.REFLECT))
                    {
                        reflectDmgStr += $" (Plasmified: {ResilienceStat.ReflectDamage(totalRes, true, true)})";
                        reflectAreaStr += $" (Plasmified: {ResilienceStat.ReflectArea(true, true)})";
                    }
                    else if (ResilienceStat.IsInBlueState(BlueState.GLASSCANNON))
                    {
                        glassCannonMask += $" (Plasmified: {(ResilienceStat.GlassCannonDamageMaskBonus(true, true) * 100f).ToString("F0")}%)";
                        glassCannonMilestone += $" (Plasmified: {ResilienceStat.GetGlassCannonMilestoneBonus(totalRes, true, true).ToString("F0")})";
                    }
                }
                ReflectDamage = reflectDmgStr;
                ReflectArea = reflectAreaStr;
                GlassCannonMaskBonus = glassCannonMask;
                GlassCannonMilestoneBonus = glassCannonMilestone;
            }
            // Both silk values fall back to "-" when wisdom is 0 or the computed amount is not
            // positive.
            ExtraSilkOnHit = "-";
            ExtraSilkTotal = "-";
            if (totalWsdm > 0)
            {
                var wsdmOnHit = WisdomStat.ExtraSilkThreshold(totalWsdm);
                ExtraSilkOnHit = wsdmOnHit > 0 ? wsdmOnHit.ToString() : "-";
                var wsdmTotal = WisdomStat.SpoolExtraSilk(totalWsdm);
                ExtraSilkTotal = wsdmTotal > 0 ? wsdmTotal.ToString() : "-";
            }
            SilkNailsDamage = WisdomStat.SilkNailsDamage(totalWsdm).ToString();
            SilkNailsSpawnCooldown = WisdomStat.SilkNailsSpawnCooldown(totalWsdm).ToString("F2");
            CogflyDamage = WisdomStat.CogflyWarriorDamage(totalWsdm, true).ToString();
            CogflyAttackCooldown = WisdomStat.CogflyWarriorAttackCooldown(totalWsdm).ToString("F2");
            (float lanternAtkCooldown, float lanternSpawnCooldown) = WisdomStat.WispLanternSpeed();
            LanternAttackCooldown = lanternAtkCooldown.ToString();
            LanternSpawnCooldown = lanternSpawnCooldown.ToString();
            CritChance = LuckStat.CritChance(totalLuck).ToString() + "%";
            // update conditional texts

            // if player has pending relics+rosaries, they do not have any "free" level ups to consider
            var pendRelicsInt = status.PendingRelicLevels;
            // Branch order decides the wording. With 300 pending rosaries and 2 relic levels the
            // text is "Apply \n(300 rosaries + 2 relics)". With relics only, it reads "Apply (1
            // relic level)". Free levels are mentioned only when no relic levels are pending. The
            // default reads "Apply (0 rosaries)" when nothing is pending.
            var pendRosariesInt = status.PendingRosaries;
            if (pendRelicsInt > 0 && pendRosariesInt > 0)
            {
                ApplyText = $"Apply \n({pendRosariesInt} rosaries + {pendRelicsInt} " +
                    $"{(pendRelicsInt > 1 ? "relics" : "relic")})";
            }
            else if (pendRelicsInt > 0)
            {
                    ApplyText = $"Apply ({pendRelicsInt} relic " +
                        $"{(pendRelicsInt > 1 ? "levels" : "level")})";
            }
            else if (GotFreeLevel)
            {
                ApplyText = $"{AvailableRelicLevels} Free {(AvailableRelicLevels > 1 ? "Levels" : "Level")} available!";
            }
            else
            {
                // default case - just apply pending rosaries
                ApplyText = $"Apply ({pendRosariesInt} rosaries)";
            }
            
            int respecCost = status.RespecCost;
            // With a cost of 0 the text is just "Respec". A cost of 1 gives "Respec (1
            // Silkeater)", and a cost of 3 uses the plural "Silkeaters".
            RespecText = "Respec" + (respecCost > 0 ? $" ({respecCost} " +
                    $"{(respecCost > 1 ? "Silkeaters" : "Silkeater")})" : "");
            
            // special modifier status values
            NeedleAutoChargeStatus = "Needle strike auto-release: " + (Bonfire.Instance.Status.AutoReleaseNeedleStrike ? "ENABLED" : "DISABLED");
            // The stored int is cast straight to the enum. Any value the helper does not map is
            // shown as DISABLED.
            WeaverAura weaverState = (WeaverAura) Bonfire.Instance.Status.WeaverAuraMode;
            WeaverAuraStatus = "Cast Weaver's Light when taunting: " + GetWeaverAuraString(weaverState);
            WeakBindStatus = "Toggle Weak Bind: " + (Bonfire.Instance.Status.WeakBindEnabled ? "ENABLED" : "DISABLED");
            BlueState blueState = (BlueState) Bonfire.Instance.Status.BlueMaskState;
            BlueStateStatus = "Current blue mask state: " + GetBlueStateString(blueState);
            SilkNailsStatus = "Silk Nails: " + (Bonfire.Instance.Status.SilkNailsEnabled ? "ENABLED" : "DISABLED");
            CogflyWarriorStatus = "Cogfly Warrior: " + (Bonfire.Instance.Status.CogflyWarriorEnabled ? "ENABLED" : "DISABLED");
            PinWielderStatus = "Pinwielder: " + (Bonfire.Instance.Status.PinwielderEnabled ? "ENABLED" : "DISABLED");

        }

        /// <summary>
        /// Checks whether any tracked value changed since the last call, refreshes the cache and
        /// returns the result. Called every time UpdateGUIFields() is called.
        /// </summary>
        private bool CacheUpdated(int currentLevel)
        {
            // Every comparison runs even after one has already found a change. This refreshes all
            // the snapshots in one pass. Returning at the first difference would leave later
            // snapshots stale and force another rebuild on the next call.
            var status = Bonfire.Instance.Status;
            bool cacheOutdated = false;
            // Check if level changed
            if (_cachedLvl != currentLevel)
            {
                _cachedLvl = currentLevel;
                cacheOutdated = true;
            }

            // The relic count comes from the LevelingSystem instance rather than from the status
            // object.
            if (_cachedRelicsObtained != LevelingSystem.Instance.CachedRelicsObtained)
            {
                _cachedRelicsObtained = LevelingSystem.Instance.CachedRelicsObtained;
                cacheOutdated = true;
            }

            if (_cachedPendingRosaryLevels != status.PendingRosaryLevels)
            {
                _cachedPendingRosaryLevels = status.PendingRosaryLevels;
                cacheOutdated = true;
            }

            if (_cachedConsumedRelics != status.ConsumedRelicLevels)
            {
                _cachedConsumedRelics = status.ConsumedRelicLevels;
                cacheOutdated = true;
            }

            if (_cachedRespecRelics != status.RespecRelicLevels)
            {
                _cachedRespecRelics = status.RespecRelicLevels;
                cacheOutdated = true;
            }

            if (_cachedRespecCost != status.RespecCost)
            {
                _cachedRespecCost = status.RespecCost;
                cacheOutdated = true;
            }

            if (_cacheAutoRelease != status.AutoReleaseNeedleStrike)
            {
                _cacheAutoRelease = status.AutoReleaseNeedleStrike;
                cacheOutdated = true;
            }

            if (_cacheWeaverAuraMode != status.WeaverAuraMode)
            {
                _cacheWeaverAuraMode = status.WeaverAuraMode;
                cacheOutdated = true;
            }

            if (_cacheWeakBindEnabled != status.WeakBindEnabled)
            {
                _cacheWeakBindEnabled = status.WeakBindEnabled;
                cacheOutdated = true;
            }

            if (_cacheBlueMaskMode != status.BlueMaskState)
            {
                _cacheBlueMaskMode = status.BlueMaskState;
                cacheOutdated = true;
            }

            if (_cacheSilkNailsEnabled != status.SilkNailsEnabled)
            {
                _cacheSilkNailsEnabled = status.SilkNailsEnabled;
                cacheOutdated = true;
            }

            if (_cacheCogflyWarriorEnabled != status.CogflyWarriorEnabled)
            {
                _cacheCogflyWarriorEnabled = status.CogflyWarriorEnabled;
                cacheOutdated = true;
            }

            if (_cachePinwielderEnabled != status.PinwielderEnabled)
            {
                _cachePinwielderEnabled = status.PinwielderEnabled;
                cacheOutdated = true;
            }
            if (_cacheNeedleUpgrades != PlayerData.instance.nailUpgrades)
            {
                _cacheNeedleUpgrades = PlayerData.instance.nailUpgrades;
                cacheOutdated = true;
            }
            return cacheOutdated;
        }

        /// <summary>
        /// Helper function to reset cached values
        /// </summary>
        private void ResetCachedValues()
        {
            // These values match the field initializers, so a reset instance behaves like a new
            // one on its next comparison.
            _cachedLvl = 0;
            _cachedPendingRosaryLevels = 0;
            _cachedRelicsObtained = 0;
            _cachedConsumedRelics = 0;
            _cachedRespecRelics = 0;
            _cachedRespecCost = 0;
            _cacheAutoRelease = false;
            _cacheWeaverAuraMode = 0;
            _cacheWeakBindEnabled = false;
            _cacheBlueMaskMode = 0;
            _cacheSilkNailsEnabled = false;
            _cacheCogflyWarriorEnabled = false;
            _cachePinwielderEnabled = false;
            _cacheNeedleUpgrades = 0;
        }

        /// <summary>
        /// AURA and BURST get their own labels. Any other value, including one outside the enum, is
        /// shown as DISABLED.
        /// </summary>
        private static string GetWeaverAuraString(WeaverAura state)
        {
            switch (state)
            {
                case WeaverAura.AURA: return "ENABLED";
                case WeaverAura.BURST: return "VOID BURST";
                default: return "DISABLED";
            }
        }
        /// <summary>
        /// REFLECT and GLASSCANNON are shown under the labels VENGEFUL and HOLLOW. Every other
        /// value is shown as DISABLED.
        /// </summary>
        private static string GetBlueStateString(BlueState state)
        {
            switch (state)
            {
                case BlueState.REFLECT: return "VENGEFUL";
                case BlueState.GLASSCANNON: return "HOLLOW";
                default: return "DISABLED";
            }
        }
    }
}
