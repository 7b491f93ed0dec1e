/*
 * Holds stat levels, rosary and relic levelling counters, and the mod's menu, display, quest and
 * progress settings as plain public fields with defaults. BenchTeleport reads DebugTeleport and
 * reads and sets VisitedAbyssSecondTime through Bonfire.Instance.Status.
 */
using System;
using BonfireSilksong.Leveling;

namespace BonfireSilksong {
    /// <summary>
    /// Marked Serializable and made of public fields with no logic, so a serializer that honours
    /// the attribute can write and restore every field directly. A new instance starts from the
    /// values given here.
    /// </summary>
    [Serializable]
    public class PlayerStatus {
        public int StrengthStat = 0;
        public int DexterityStat = 0;
        public int IntelligenceStat = 0;
        public int ArtificeStat = 0;
        public int ResilienceStat = 0;
        public int WisdomStat = 0;
        public int LuckStat = 0;

        /// <summary>
        /// Of the rosary and relic counters, only TotalRosaryLevels starts above zero, at 1.
        /// </summary>
        public int TotalRosaryLevels = 1;
        public int TotalSpentRosaries = 0;
        public int PendingRosaryLevels = 0;
        public int PendingRosaries = 0;

        public int RespecRelicLevels = 0;
        public int ConsumedRelicLevels = 0;
        public int PendingRelicLevels = 0;
        public int RespecCost = 0;

        public int LevelingInfoStyle = 1;
        public int BenchMenuStyle = 1;

        public bool AutoReleaseNeedleStrike = false;
        public int WeaverAuraMode = 0;
        public bool WeakBindEnabled = false;
        public int BlueMaskState = 0;
        public bool SilkNailsEnabled = false;
        public bool CogflyWarriorEnabled = false;
        public bool PinwielderEnabled = false;

        public int AdjustButtonStep = 5;

        public bool DebugTeleport = false;
        public bool DebugLogs = false;

        public bool DisplayPlayerCritEffect = true;
        public bool DisplayEnemyCritEffect = true;

        public int CustomCursorSpeed = 500;
        public bool DisplayGameCursorWithGamepad = false;
        public bool ShowCustomRangeIndicator = true;

        public bool ShowDamageOverlay = false;
        public int DamageOverlayX = 200;
        public int DamageOverlayY = 5;

        public bool ResetMusicAfterTeleport = false;

        public bool EnemyHealthBarsEnabled = false;
        public bool EnemyHpBarColorProgression = false;
        public bool EnemyHpDisplayNumbers = false;

        public bool DeliveryQuestsRemoveTimer = false;
        public bool DeliveryQuestsRemoveDamage = false;

        public bool ReduceFleaGamesScoreLimit = false;
        public bool EasierSprintmasterRaces = false;

        public bool VisitedWandererChapel = false;
        public bool VisitedReaperChapel = false;
        public bool VisitedArchitectChapel = false;

        /// <summary>
        /// Set by PrepareTeleportLocation when the Abyss_03_bell_fixed bench is chosen. Once set,
        /// it lets AbyssChecks allow Abyss targets after the ascent is complete.
        /// </summary>
        public bool VisitedAbyssSecondTime = false;
    }
}
