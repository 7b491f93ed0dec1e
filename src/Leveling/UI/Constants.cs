/*
 * Fixed layout positions and sizes for the leveling controls and for the info panel, which has a
 * box, a milestone section and a total height for the global section and for each stat.
 */
namespace BonfireSilksong.Leveling.UI
{
    public static class Constants
    {
        /// <summary>
        /// Top-left corner and default size of the leveling area; two Apply/Cancel buttons of 265
        /// fit side by side within its 560 width.
        /// </summary>
        public const float LevelingAreaRectTopX = 20f;
        public const float LevelingAreaRectTopY = 275f;
        public const float LevelingAreaDefaultRectWidth = 560f;
        public const float LevelingAreaDefaultRectHeight = 350f;
        public const float LevelingAreaTextAndButtonsHeight = 155f;
        public const float LevelingAreaButtonHeight = 40f;
        public const float ApplyCancelButtonsWidth = 265f;

        /// <summary>
        /// The info panel starts at (650, 130), to the right of the leveling area's 20 + 560
        /// extent.
        /// </summary>
        public const float InfoAreaRectTopX = 650f;
        public const float InfoAreaRectTopY = 130f;
        public const float InfoAreaRectWidth = 1200f;
        public const float InfoAreaRectHeight = 885f;
        public const float RowWidth = 1145f;
        /// <summary>
        /// Exactly half of RowWidth, so two boxes fill one 1145 row.
        /// </summary>
        public const float BoxWidth = 572.5f;
        public const float InfoButtonWidth = 480f;
        public const float InfoButtonHeight = 40f;
        /// <summary>
        /// Each section's Total equals Box plus Milestone (340 + 490 = 830, 80 + 270 = 350, and so
        /// on), so a change to one needs its Total updated too.
        /// </summary>
        public const float GlobalBoxHeight = 340f;
        public const float GlobalMilestoneHeight = 490f;
        public const float GlobalTotalHeight = 830f;
        public const float StrengthBoxHeight = 80f;
        public const float StrengthMilestoneHeight = 270f;
        public const float StrengthTotalHeight = 350f;
        public const float DexterityBoxHeight = 120f;
        public const float DexterityMilestoneHeight = 300f;
        public const float DexterityTotalHeight = 420f;
        public const float IntelligenceBoxHeight = 210f;
        public const float IntelligenceMilestoneHeight = 750f;
        public const float IntelligenceTotalHeight = 960f;
        public const float ArtificeBoxHeight = 120f;
        public const float ArtificeMilestoneHeight = 370f;
        public const float ArtificeTotalHeight = 490f;
        public const float ResilienceBoxHeight = 260f;
        public const float ResilienceMilestoneHeight = 1130f;
        public const float ResilienceTotalHeight = 1390f;
        public const float WisdomBoxHeight = 370f;
        public const float WisdomMilestoneHeight = 920f;
        public const float WisdomTotalHeight = 1290f;
        public const float LuckBoxHeight = 300f;
        public const float LuckMilestoneHeight = 580f;
        public const float LuckTotalHeight = 880f;
    }
}
