/*
 * Renders a scrollable level-information panel with Unity's immediate-mode GUI. On each Layout
 * event, Draw picks which of eight stacked sections (a global summary, then Strength, Dexterity,
 * Intelligence, Artifice, Resilience, Wisdom and Luck) lie near the scroll position. It draws
 * three or four of them and fills the rest of the column with empty labels, so the nominal total
 * height stays the same. Each section method reads display values from the GameData given to the
 * constructor, milestone state from the stat classes and LevelingSystem, and switches from
 * Bonfire.Instance.Status. Ability buttons write straight back into that shared Status, using the
 * rotate helpers for the multi-state abilities.
 */
using BonfireSilksong.GUIComponents;
using UnityEngine;
using static BonfireSilksong.Leveling.UI.Constants;

namespace BonfireSilksong.Leveling.UI
{
    /// <summary>
    /// Keeps only one piece of drawing state, the cached region; everything else shown is read
    /// again from GameData, the stat classes and Status on every call to Draw.
    /// </summary>
    public class LevelInfo
    {
        public static bool LevelingColorsInitialized = false;

        public static Color InfoButtonColor;

        /// <summary>
        /// Region index from 0 to 5, as chosen by GetDrawRegion. It is kept between calls so that
        /// events after the Layout pass reuse the region picked during that pass instead of
        /// recomputing it.
        /// </summary>
        private int _drawRegion = 0;

        /// <summary>
        /// Backdrop tint for the ability buttons. Each section saves GUI.backgroundColor before
        /// applying this tint and restores it before drawing its milestone labels.
        /// </summary>
        private Color _infoButtonColor;
        
        /// <summary>
        /// Source of the preformatted values shown in every section; this class only reads from it.
        /// </summary>
        private readonly GameData _d;

        /// <summary>
        /// Only stores the data source and sets the button tint. The region stays at 0, which draws
        /// the top sections, until the first Layout event reaches Draw.
        /// </summary>
        public LevelInfo(GameData data)
        {
            _d = data;
            _infoButtonColor = new Color(0f, 0.5f, 0.8f);
        }

        public void Draw(float scrollHeight)
        {
            // Unity's layout pass and the events that follow it must issue the same sequence of
            // GUILayout calls. Recomputing the region only at Layout stops a scroll change between
            // the two passes from swapping sections mid-frame, which would make the control lists
            // disagree.
            if (Event.current.type == EventType.Layout)
                _drawRegion = GetDrawRegion(scrollHeight);

            // Spacers and sections stack top to bottom in this single vertical group, so a
            // spacer's height sets where the next drawn section begins.
            GUILayout.BeginVertical();

            // Nominal section heights are Global 830, Strength 350, Dexterity 420, Intelligence
            // 960, Artifice 490, Resilience 1390, Wisdom 1290 and Luck 880. Leading and trailing
            // spacers stand in for the skipped sections, so every case adds up to 6610. Changing
            // any section height means updating these spacers and the thresholds in GetDrawRegion
            // together.
            switch (_drawRegion)
            {
                case 0:
                    DrawGlobalLevelInfo();
                    DrawStrengthInfo();
                    DrawDexterityInfo();
                    DrawIntelligenceInfo();
                    // Stands in for Artifice, Resilience, Wisdom and Luck: 490 + 1390 + 1290 + 880
                    // = 4050.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(4050f));
                    break;
                case 1:
                    // Replaces the 830-high Global box, so Strength starts at the same offset as
                    // in case 0.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(GlobalTotalHeight));
                    DrawStrengthInfo();
                    DrawDexterityInfo();
                    DrawIntelligenceInfo();
                    GUILayout.Label(GUIContent.none, GUILayout.Height(4050f));
                    break;
                case 2:
                    // 830 + 350 covers Global and Strength, so Dexterity starts at 1180.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(1180f));
                    DrawDexterityInfo();
                    DrawIntelligenceInfo();
                    DrawArtificeInfo();
                    // Stands in for Resilience, Wisdom and Luck: 1390 + 1290 + 880 = 3560.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(3560f));
                    break;
                case 3:
                    // 1180 + 420 covers everything through Dexterity, so Intelligence starts at
                    // 1600.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(1600f));
                    DrawIntelligenceInfo();
                    DrawArtificeInfo();
                    DrawResilienceInfo();
                    // Stands in for Wisdom and Luck: 1290 + 880 = 2170.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(2170f));
                    break;
                case 4:
                    // 1600 + 960 covers everything through Intelligence, so Artifice starts at
                    // 2560.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(2560f));
                    DrawArtificeInfo();
                    DrawResilienceInfo();
                    DrawWisdomInfo();
                    // Stands in for the 880-high Luck section.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(LuckTotalHeight));
                    break;
                case 5:
                    // 2560 + 490 covers everything through Artifice. No trailing spacer is needed
                    // because Luck is the last section.
                    GUILayout.Label(GUIContent.none, GUILayout.Height(3050f));
                    DrawResilienceInfo();
                    DrawWisdomInfo();
                    DrawLuckInfo();
                    break;
            }
                
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Shows each counter as its value before the pending level-ups are applied. When the two
        /// values differ, it follows that with a tinted arrow to the value after them.
        /// </summary>
        private void DrawGlobalLevelInfo()
        {
            // Key given to LevelingSystem.HighLightStatMilestone to select the global milestones
            // rather than a stat's own milestones.
            string stat = "Global";
            var status = Bonfire.Instance.Status;
            
            //Progress bars and stats
            GUILayout.BeginVertical("box", GUILayout.Height(GlobalTotalHeight));
            // Saved so the tinted arrow labels and the coloured unlock groups can each put the
            // tint back afterwards.
            Color origGUIColor = GUI.color;
            
            // Opens the row that holds the progress box and the bonus box; the row is closed after
            // the bonus box.
            GUILayout.BeginHorizontal();
            
            // CurrentLvl already counts the pending levels, so they are subtracted to get the
            // current level. For example, CurrentLvl 12 with 1 pending relic level and 2 pending
            // rosary levels shows "Current Level: 9 -› 12".
            int lvl = _d.CurrentLvl - status.PendingRelicLevels - status.PendingRosaryLevels;
            int rosaries = PlayerData.instance.geo;
            // The geo balance has not been reduced yet, so pending rosaries are subtracted to
            // preview the balance. For example, 500 geo with 300 pending shows "Rosaries: 500 -›
            // 200".
            int rosariesPostLvlUp = rosaries - status.PendingRosaries;
            int rosaryLevels = _d.RosaryLevel - status.PendingRosaryLevels;
            int rosariesSpentPostLvlUp = status.TotalSpentRosaries + status.PendingRosaries;
            // Relic levels are whatever part of CurrentLvl did not come from rosaries. For
            // example, CurrentLvl 12, RosaryLevel 7, 1 pending relic level and
            // AvailableRelicLevels 2 give "Relic Levels: 4 (3 available) -› 5 (2 available)".
            int relicLevels = _d.CurrentLvl - _d.RosaryLevel;
            int relicLevelsPostLvlUp = relicLevels - status.PendingRelicLevels;
            int availableRelics = _d.AvailableRelicLevels + status.PendingRelicLevels;
            // Borrows the data style's text colour as a GUI.color tint. The tint multiplies over
            // the style each arrow label is drawn with, including the plain label style.
            Color changedDataFontColor = GUIStyles.LvlInfoGlobalLvlDataStyle.normal.textColor;
            // Fixed width of the left-hand labels, so the arrow parts of all rows start in the
            // same column.
            float firstColWidth = 320f;
                
            //Progress & levels
            GUILayout.BeginVertical("box", GUILayout.Height(GlobalBoxHeight), GUILayout.Width(BoxWidth));
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Current Level: {lvl}", GUIStyles.LvlInfoHeaderPrimaryStyle, GUILayout.Width(firstColWidth));
            // With no pending levels, lvl equals CurrentLvl and the arrow is left out.
            if (_d.CurrentLvl > lvl)
            {
                GUI.color = changedDataFontColor;
                GUILayout.Label($" -› {_d.CurrentLvl}", GUIStyles.LvlInfoGlobalLvlDataStyle);
                GUI.color = origGUIColor;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Rosary Levels: {rosaryLevels}", GUIStyles.LvlInfoLabelStyle, GUILayout.Width(firstColWidth));
            if (_d.RosaryLevel > rosaryLevels)
            {
                GUI.color = changedDataFontColor;
                GUILayout.Label($" -› {_d.RosaryLevel}", GUIStyles.LvlInfoLabelStyle);
                GUI.color = origGUIColor;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Relic Levels: {relicLevelsPostLvlUp} ({availableRelics} available)", GUIStyles.LvlInfoLabelStyle, GUILayout.Width(firstColWidth));
            // Tests the pending count directly; when it is zero, both sides of the arrow would be
            // equal.
            if (status.PendingRelicLevels > 0)
            {
                GUI.color = changedDataFontColor;
                GUILayout.Label($" -› {relicLevels} ({_d.AvailableRelicLevels} available)", GUIStyles.LvlInfoLabelStyle);
                GUI.color = origGUIColor;
            }
            GUILayout.EndHorizontal();
                
            //Spent Rosaries
            GUILayout.Space(10f);
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Rosaries: {PlayerData.instance.geo}", GUIStyles.LvlInfoHeaderPrimaryStyle, GUILayout.Width(firstColWidth));
            // Pending rosaries only ever lower the previewed balance here, so the arrow appears
            // only when PendingRosaries is positive.
            if (rosariesPostLvlUp < rosaries)
            {
                GUI.color = changedDataFontColor;
                GUILayout.Label($" -› {rosariesPostLvlUp}", GUIStyles.LvlInfoGlobalLvlDataStyle);
                GUI.color = origGUIColor;
            }
            GUILayout.EndHorizontal();
                
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Rosaries spent in total: {status.TotalSpentRosaries}", GUIStyles.LvlInfoLabelStyle, GUILayout.Width(firstColWidth));
            // Mirrors the balance row: positive pending rosaries raise the previewed lifetime
            // total by the same amount.
            if (rosariesSpentPostLvlUp > status.TotalSpentRosaries)
            {
                GUI.color = changedDataFontColor;
                GUILayout.Label($" -› {rosariesSpentPostLvlUp}", GUIStyles.LvlInfoLabelStyle);
                GUI.color = origGUIColor;
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            
            // Clears any tint left from the arrow labels before the bonus box is drawn.
            GUI.color = origGUIColor;
            bool currencyMultiplierUnlocked = GlobalStat.CheckGlobalMilestone(GlobalMilestone.CURRENCYMULTIPLIER);
            
            // Right-hand box in the same row, next to the fixed-width progress box, with the same
            // 340 height.
            GUILayout.BeginVertical("box", GUILayout.Height(GlobalBoxHeight));
            
            GUILayout.Label("Bonus", GUIStyles.LvlInfoGlobalBonusStyle);
            Components.InfoStatLabel($"Enemy Currency Drop Count: {_d.RosaryBaseIncrease}");
            // The drop count is always shown, but the multiplier value appears only once the
            // CURRENCYMULTIPLIER milestone is reached.
            Components.InfoStatLabel($"Enemy Currency Drop Multiplier: {(currencyMultiplierUnlocked ? _d.RosaryMultiplier : "- (locked)")}");
            
            GUILayout.Label("Active states", GUIStyles.LvlInfoGlobalBonusStyle);

            // Lists the same status strings that the stat sections show on their buttons, one line
            // per unlocked ability. If nothing is unlocked, the heading stands alone.
            if (StrengthStat.NeedleStrikeAutoReleaseUnlocked)
                GUILayout.Label(_d.NeedleAutoChargeStatus, GUIStyles.LvlInfoLabelStyle);
            if (IntelligenceStat.WeaverAuraUnlocked)
                GUILayout.Label(_d.WeaverAuraStatus, GUIStyles.LvlInfoLabelStyle);
            if (IntelligenceStat.WeakBindUnlocked)
                GUILayout.Label(_d.WeakBindStatus, GUIStyles.LvlInfoLabelStyle);
            if (ResilienceStat.BlueMaskStateUnlocked)
                GUILayout.Label(_d.BlueStateStatus, GUIStyles.LvlInfoLabelStyle);
            if (WisdomStat.SilkNailsUnlocked)
                GUILayout.Label(_d.SilkNailsStatus, GUIStyles.LvlInfoLabelStyle);
            if (WisdomStat.CogflyWarriorUnlocked)
                GUILayout.Label(_d.CogflyWarriorStatus, GUIStyles.LvlInfoLabelStyle);
            if (LuckStat.PinWielderUnlocked)
                GUILayout.Label(_d.PinWielderStatus, GUIStyles.LvlInfoLabelStyle);
            
            GUILayout.EndVertical();
            // Closes the row opened before the progress box.
            GUILayout.EndHorizontal();

            //Global milestones
            GUILayout.BeginHorizontal("box", GUILayout.Height(GlobalMilestoneHeight));
            GUILayout.BeginVertical();
            GUILayout.Label("Unlocks", GUIStyles.LvlInfoGlobalUnlockStyle);
            
            // The unlocks are tinted in three colour groups. The index passed to
            // HighLightStatMilestone is each milestone's own slot, not its place in this list. So
            // SHARDREFILL uses 3, MAGGOTREPEL and EXTRADOTDAMAGE use 5 and 6, and
            // CURRENCYMULTIPLIER in the next group uses 4. Reordering these lines must keep each
            // index with its milestone.
            GUI.color = new Color(1f, 0.8f, 0.7f);
            // A highlighted milestone uses the normal label style and any other milestone uses the
            // disabled style; the group's GUI.color tint applies in both cases.
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.CURRENCYBASE), LevelingSystem.HighLightStatMilestone(stat, 0) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.BENCHTELEPORT), LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.QOLTOOLS), LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);

            GUI.color = new Color(0.8f, 0.7f, 1f);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.SHARDREFILL), LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.MAGGOTREPEL), LevelingSystem.HighLightStatMilestone(stat, 5) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.EXTRADOTDAMAGE), LevelingSystem.HighLightStatMilestone(stat, 6) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            
            GUI.color = new Color(1f, 0.6f, 0.5f);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.CURRENCYMULTIPLIER), LevelingSystem.HighLightStatMilestone(stat, 4) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.SILKREGEN), LevelingSystem.HighLightStatMilestone(stat, 7) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            // The free respec line is drawn only when PlayerData exists and permadeath mode is
            // None; otherwise the list is one line shorter.
            if (PlayerData.instance != null && PlayerData.instance.permadeathMode == GlobalEnums.PermadeathModes.None)
            {
                GUILayout.Label(LevelInfoContent.GetGlobalInfoContent(GlobalMilestone.RESPECFREE), LevelingSystem.HighLightStatMilestone(stat, 8) ? GUIStyles.LvlInfoLabelStyle : GUIStyles.LvlInfoLabelDisabledStyle);
            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            // Removes the group tint so the following sections are drawn untinted.
            GUI.color = origGUIColor;
            
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Builds the layout shared by every stat section: a title, a primary box with the stat's
        /// current effects, then a milestone box with any ability buttons above the milestone
        /// labels. Its outer height of 350 is the value the spacers in Draw assume.
        /// </summary>
        private void DrawStrengthInfo()
        {
            string stat = "Strength";
            
            GUILayout.BeginVertical("box", GUILayout.Height(StrengthTotalHeight));
            
            GUILayout.Label("Strength", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();
            
            //Primary effect
            GUILayout.BeginVertical("box", GUILayout.Height(StrengthBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Needle Damage: {_d.NeedleBaseDamage}");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            //Milestones
            GUILayout.BeginHorizontal("box", GUILayout.Height(StrengthMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);

            // Saved before the button tint is applied and restored before the milestone labels.
            Color origBGColor = GUI.backgroundColor;
            
            // While the ability is locked, GUI.enabled is false, so the button is drawn greyed out
            // and never reports a click. It still takes up its 40 pixels, so the layout does not
            // shift when the ability unlocks.
            GUI.enabled = StrengthStat.NeedleStrikeAutoReleaseUnlocked;
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button(_d.NeedleAutoChargeStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                // Flips the shared Status flag directly; the button's caption comes from GameData
                // rather than from this flag.
                Bonfire.Instance.Status.AutoReleaseNeedleStrike = !Bonfire.Instance.Status.AutoReleaseNeedleStrike;
            }

            // Must be reset before the labels; otherwise everything drawn after it, including the
            // following sections, would stay disabled.
            GUI.enabled = true;
            GUILayout.Space(5f);
            
            GUI.backgroundColor = origBGColor;
            
            // Each label prefixes the requirement from StrengthMilestone(n) via MilestoneHeader.
            // It uses the milestone-n style when LevelingSystem reports that milestone
            // highlighted, and the disabled style otherwise.
            GUILayout.Label($"{MilestoneHeader(StrengthStat.StrengthMilestone(1))}{LevelInfoContent.StrengthMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(StrengthStat.StrengthMilestone(2))}{LevelInfoContent.StrengthMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(StrengthStat.StrengthMilestone(3))}{LevelInfoContent.StrengthMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Has no ability buttons: it shows two primary values and three milestone labels inside
        /// the 420-high box that Draw assumes.
        /// </summary>
        private void DrawDexterityInfo()
        {
            string stat = "Dexterity";
            
            GUILayout.BeginVertical("box", GUILayout.Height(DexterityTotalHeight));
            GUILayout.Label("Dexterity", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();
            
            //Primary effect
            GUILayout.BeginVertical("box", GUILayout.Height(DexterityBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Slash Speed Multiplier: {_d.AttackSpeed}");
            Components.InfoStatLabel($"Crit Damage Bonus: {_d.CritDamageBonus}");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            // 120 for the primary box plus 300 here makes up the 420 outer height.
            GUILayout.BeginHorizontal("box", GUILayout.Height(DexterityMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);
            GUILayout.Label($"{MilestoneHeader(DexterityStat.DexterityMilestone(1))}{LevelInfoContent.DexterityMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(DexterityStat.DexterityMilestone(2))}{LevelInfoContent.DexterityMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(DexterityStat.DexterityMilestone(3))}{LevelInfoContent.DexterityMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Shows the primary box beside a box for the two Intelligence abilities, then two ability
        /// buttons and four milestone labels. The 960 outer height is what places Artifice at 2560
        /// in Draw.
        /// </summary>
        private void DrawIntelligenceInfo()
        {
            string stat = "Intelligence";
            
            GUILayout.BeginVertical("box", GUILayout.Height(IntelligenceTotalHeight));
            GUILayout.Label("Intelligence", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical("box", GUILayout.Height(IntelligenceBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Silk Skill Damage Bonus: {_d.SpellDamageBonus}");
            Components.InfoStatLabel($"Bind Cost: {_d.BindCost}");
            
            GUILayout.EndVertical();
            
            GUILayout.BeginVertical("box", GUILayout.Height(IntelligenceBoxHeight));
            
            GUILayout.Label("Weaver's Light", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Damage: {_d.WeaverAuraDamage}");
            Components.InfoStatLabel($"Range: {_d.WeaverAuraRange}");

            GUILayout.Label("Weak Bind", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Bola Damage: {_d.WeakbindBolaDamage}");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal("box", GUILayout.Height(IntelligenceMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);

            Color origBGColor = GUI.backgroundColor;

            //Weaver's light
            GUI.enabled = IntelligenceStat.WeaverAuraUnlocked;
            
            // Status stores the mode as an int, so it is cast to the enum for rotation and cast
            // back when stored.
            WeaverAura curAuraState = (WeaverAura)Bonfire.Instance.Status.WeaverAuraMode;
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button(_d.WeaverAuraStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                // Cycles from the mode read before the button was drawn; RotateWeaverAuraState
                // decides whether BURST is part of the cycle.
                Bonfire.Instance.Status.WeaverAuraMode = (int)RotateWeaverAuraState(curAuraState);
            }
            
            GUI.enabled = true;
            GUILayout.Space(5f);
            
            //Weak Bind
            GUI.enabled = IntelligenceStat.WeakBindUnlocked;
            
            // Unlike the other buttons, this caption is built here from the Status flag rather
            // than taken from GameData.
            var bindStr = Bonfire.Instance.Status.WeakBindEnabled ? "ENABLED" : "DISABLED";
            
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button($"Toggle Weak Bind: {bindStr}", GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                Bonfire.Instance.Status.WeakBindEnabled = !Bonfire.Instance.Status.WeakBindEnabled;
            }
            
            GUI.enabled = true;
            GUILayout.Space(5f);
            
            GUI.backgroundColor = origBGColor;
            
            // Intelligence has four milestones, each label using its own numbered style when
            // highlighted.
            GUILayout.Label($"{MilestoneHeader(IntelligenceStat.IntelligenceMilestone(1))}{LevelInfoContent.IntelligenceMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(IntelligenceStat.IntelligenceMilestone(2))}{LevelInfoContent.IntelligenceMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(IntelligenceStat.IntelligenceMilestone(3))}{LevelInfoContent.IntelligenceMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(IntelligenceStat.IntelligenceMilestone(4))}{LevelInfoContent.IntelligenceMilestone4}", LevelingSystem.HighLightStatMilestone(stat, 4) ? GUIStyles.LvlInfoLabelMilestone4Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Shows two primary values and four milestone labels with no buttons, inside the 490-high
        /// box that Draw assumes.
        /// </summary>
        private void DrawArtificeInfo()
        {
            var stat = "Artifice";
            
            GUILayout.BeginVertical("box", GUILayout.Height(ArtificeTotalHeight));
            GUILayout.Label("Artifice", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();
            
            //Primary effect
            GUILayout.BeginVertical("box", GUILayout.Height(ArtificeBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Tool Damage Bonus: {_d.ToolDamageBonus}");
            // GameData reports "-" when there is no interval yet. That placeholder is replaced
            // with the requirement text, and any other value is shown as it is.
            Components.InfoStatLabel($"Tool Regen Interval: {(_d.ToolRegenInterval == "-" ? "- (requires 5 stat points)" : _d.ToolRegenInterval)}");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal("box", GUILayout.Height(ArtificeMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);
            GUILayout.Label($"{MilestoneHeader(ArtificeStat.ArtificeMilestone(1))}{LevelInfoContent.ArtificeMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(ArtificeStat.ArtificeMilestone(2))}{LevelInfoContent.ArtificeMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(ArtificeStat.ArtificeMilestone(3))}{LevelInfoContent.ArtificeMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(ArtificeStat.ArtificeMilestone(4))}{LevelInfoContent.ArtificeMilestone4}", LevelingSystem.HighLightStatMilestone(stat, 4) ? GUIStyles.LvlInfoLabelMilestone4Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Has the largest box of all sections, 1390 high, containing the primary values, the
        /// Vengeful and Hollow values, the blue-mask state button and three milestone labels.
        /// </summary>
        private void DrawResilienceInfo()
        {
            string stat = "Resilience";
            
            GUILayout.BeginVertical("box", GUILayout.Height(ResilienceTotalHeight));
            
            GUILayout.Label("Resilience", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical("box", GUILayout.Height(ResilienceBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            // ExtraMasks is a string, so the cap check is a text comparison with "8". Any other
            // text, such as "7", gets the "max value is 8" suffix instead.
            Components.InfoStatLabel($"Lifeblood Masks: {_d.ExtraMasks}{(_d.ExtraMasks == "8" ? " (max value reached)" : " (max value is 8)")}");
            Components.InfoStatLabel($"Block Chance: {_d.BlockChance}");
            
            GUILayout.EndVertical();
            
            GUILayout.BeginVertical("box", GUILayout.Height(ResilienceBoxHeight));
            
            GUILayout.Label("Vengeful", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Reflect Damage: {_d.ReflectDamage}");
            Components.InfoStatLabel($"Reflect Area: {_d.ReflectArea}");

            GUILayout.Label("Hollow", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Mask Damage Bonus: {_d.GlassCannonMaskBonus}");
            Components.InfoStatLabel($"Milestone Bonus: {_d.GlassCannonMilestoneBonus}");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal("box", GUILayout.Height(ResilienceMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);

            //Blue mask switch
            GUI.enabled = ResilienceStat.BlueMaskStateUnlocked;
            
            // The state is stored as an int in Status and cast to the enum so that it can be
            // rotated.
            BlueState curState = (BlueState)Bonfire.Instance.Status.BlueMaskState;

            Color origBGColor = GUI.backgroundColor;
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button(_d.BlueStateStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                // Clicks cycle REFLECT, GLASSCANNON and DISABLED through RotateBlueState, starting
                // from the state read before the button was drawn.
                Bonfire.Instance.Status.BlueMaskState = (int)RotateBlueState(curState);
            }
            
            GUI.enabled = true;
            GUILayout.Space(5f);

            GUI.backgroundColor = origBGColor;

            GUILayout.Label($"{MilestoneHeader(ResilienceStat.ResilienceMilestone(1))}{LevelInfoContent.ResilienceMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(ResilienceStat.ResilienceMilestone(2))}{LevelInfoContent.ResilienceMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(ResilienceStat.ResilienceMilestone(3))}{LevelInfoContent.ResilienceMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Shows the primary values and three summon-type abilities, then a summons status line,
        /// two toggle buttons and four milestone labels in a 1290-high box.
        /// </summary>
        private void DrawWisdomInfo()
        {
            string stat = "Wisdom";
            
            GUILayout.BeginVertical("box", GUILayout.Height(WisdomTotalHeight));
            
            GUILayout.Label("Wisdom", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical("box", GUILayout.Height(WisdomBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Gain Silk After {_d.ExtraSilkOnHit} Hits");
            // As with the tool interval, the "-" placeholder becomes the requirement text, and any
            // other value is shown unchanged.
            Components.InfoStatLabel($"Extra Silk in Spool {(_d.ExtraSilkTotal == "-" ? "- (requires 5 stat points)" : _d.ExtraSilkTotal)}");

            GUILayout.EndVertical();

            GUILayout.BeginVertical("box", GUILayout.Height(WisdomBoxHeight));
            
            GUILayout.Label("Silk Nails", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Damage (single nail): {_d.SilkNailsDamage}");
            Components.InfoStatLabel($"Spawn Cooldown: {_d.SilkNailsSpawnCooldown} s");
            
            GUILayout.Label("Cogfly Warrior", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Damage: {_d.CogflyDamage}");
            Components.InfoStatLabel($"Attack Cooldown: {_d.CogflyAttackCooldown} s");

            GUILayout.Label("Wispfire Lantern", GUIStyles.LvlInfoHeaderSecondaryStyle);
            Components.InfoStatLabel($"Attack Cooldown: {_d.LanternAttackCooldown} s");
            Components.InfoStatLabel($"Spawn Delay: {_d.LanternSpawnCooldown} s");
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal("box", GUILayout.Height(WisdomMilestoneHeight));
            GUILayout.BeginVertical();

            // Saved so the yellow highlight applies only to the summons status line.
            Color origContentColor = GUI.color;
            
            GUI.color = Color.yellow;
            // The trailing newline adds a blank line under the status text before the Milestones
            // heading.
            GUILayout.Label($"[Summons] => {(WisdomStat.BlockSummons ? "BLOCKED" : "ALLOWED")}\n", GUIStyles.LvlInfoLabelStyle);
            GUI.color = origContentColor;
            
            GUI.enabled = true;
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);
            
            Color origBGColor = GUI.backgroundColor;
            
            //Silk Nails toggle
            GUI.enabled = WisdomStat.SilkNailsUnlocked;
            
            //Button backdrop
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button(_d.SilkNailsStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                Bonfire.Instance.Status.SilkNailsEnabled = !Bonfire.Instance.Status.SilkNailsEnabled;
            }
            
            GUI.enabled = true;
            GUILayout.Space(5f);
            
            //Cogfly Warrior toggle
            GUI.enabled = WisdomStat.CogflyWarriorUnlocked;
            
            //Button backdrop
            GUI.backgroundColor = new Color(0f, 0.5f, 0.8f);
            // The same colour as _infoButtonColor, written out as a literal.
            if (CustomCursor.Button(_d.CogflyWarriorStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                Bonfire.Instance.Status.CogflyWarriorEnabled = !Bonfire.Instance.Status.CogflyWarriorEnabled;
            }
            
            GUI.enabled = true;
            GUILayout.Space(5f);
            
            // Restored after both buttons, so the milestone labels use the original background.
            GUI.backgroundColor = origBGColor;
            
            GUILayout.Label($"{MilestoneHeader(WisdomStat.WisdomMilestone(1))}{LevelInfoContent.WisdomMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(WisdomStat.WisdomMilestone(2))}{LevelInfoContent.WisdomMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(WisdomStat.WisdomMilestone(3))}{LevelInfoContent.WisdomMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(WisdomStat.WisdomMilestone(4))}{LevelInfoContent.WisdomMilestone4}", LevelingSystem.HighLightStatMilestone(stat, 4) ? GUIStyles.LvlInfoLabelMilestone4Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Shows crit chance and the crit bonuses contributed by other stats, then one ability
        /// button and four milestone labels. It is the bottom section, so its 880 height is the
        /// trailing spacer in cases 0 to 4.
        /// </summary>
        private void DrawLuckInfo()
        {
            string stat = "Luck";
            
            GUILayout.BeginVertical("box", GUILayout.Height(LuckTotalHeight));
            
            GUILayout.Label("Luck", GUIStyles.LabelStyle);

            GUILayout.BeginHorizontal();
            
            //Primary effect
            GUILayout.BeginVertical("box", GUILayout.Height(LuckBoxHeight));
            
            GUILayout.Label("Primary", GUIStyles.LvlInfoHeaderPrimaryStyle);
            Components.InfoStatLabel($"Crit Chance: {_d.CritChance}");
            
            GUILayout.EndVertical();
            
            GUILayout.BeginVertical("box", GUILayout.Height(LuckBoxHeight));
            
            // Each bonus comes from LuckStat.GetBonusCritChance and is shown with a percent sign.
            // Only the Resilience entry passes true as the second argument.
            GUILayout.Label("Crit chance bonuses (G = global bonus)", GUIStyles.LvlInfoHeaderSecondaryStyle);

            GUILayout.Label("Dexterity", GUIStyles.LvlInfoLabelStyle);
            GUILayout.Label($"- Final milestone (G): {LuckStat.GetBonusCritChance(CritBonus.DEXTERITYFINALMILESTONE, false)}%\n", GUIStyles.LvlInfoLabelStyle);
            
            GUILayout.Label("Intelligence", GUIStyles.LvlInfoLabelStyle);
            GUILayout.Label("- Silk skills, Claw Mirror & Weaver's Light: " + $"{LuckStat.GetBonusCritChance(CritBonus.INTELLIGENMILESTONE3, false)}%\n", GUIStyles.LvlInfoLabelStyle);
            
            GUILayout.Label("Resilience", GUIStyles.LvlInfoLabelStyle);
            GUILayout.Label("- Vengeful/Hollow + Plasmified (G): " + $"{LuckStat.GetBonusCritChance(CritBonus.BLUESTATEPLASMIFIED, true)}%\n", GUIStyles.LvlInfoLabelStyle);

            GUILayout.Label("Wisdom", GUIStyles.LvlInfoLabelStyle);
            GUILayout.Label($"- Silk Nails: {LuckStat.GetBonusCritChance(CritBonus.SILKNAILS, false)}%\n", GUIStyles.LvlInfoLabelStyle);
            
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal("box", GUILayout.Height(LuckMilestoneHeight));
            GUILayout.BeginVertical();
            
            GUILayout.Label("Milestones", GUIStyles.LvlInfoHeaderMilestoneStyle);
            
            // Follows the same disable, tint and restore pattern as the other sections' buttons.
            GUI.enabled = LuckStat.PinWielderUnlocked;
            
            Color origBGColor = GUI.backgroundColor;
            GUI.backgroundColor = _infoButtonColor;
            if (CustomCursor.Button(_d.PinWielderStatus, GUIStyles.LvlInfoButtonStyle, GUILayout.Width(InfoButtonWidth), GUILayout.Height(InfoButtonHeight)))
            {
                // Flips the Pinwielder flag in the shared Status.
                Bonfire.Instance.Status.PinwielderEnabled = !Bonfire.Instance.Status.PinwielderEnabled;
            }

            GUI.enabled = true;
            GUILayout.Space(5f);

            GUI.backgroundColor = origBGColor;
            
            GUILayout.Label($"{MilestoneHeader(LuckStat.LuckMilestone(1))}{LevelInfoContent.LuckMilestone1}", LevelingSystem.HighLightStatMilestone(stat, 1) ? GUIStyles.LvlInfoLabelMilestone1Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(LuckStat.LuckMilestone(2))}{LevelInfoContent.LuckMilestone2}", LevelingSystem.HighLightStatMilestone(stat, 2) ? GUIStyles.LvlInfoLabelMilestone2Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(LuckStat.LuckMilestone(3))}{LevelInfoContent.LuckMilestone3}", LevelingSystem.HighLightStatMilestone(stat, 3) ? GUIStyles.LvlInfoLabelMilestone3Style : GUIStyles.LvlInfoLabelDisabledStyle);
            GUILayout.Label($"{MilestoneHeader(LuckStat.LuckMilestone(4))}{LevelInfoContent.LuckMilestone4}", LevelingSystem.HighLightStatMilestone(stat, 4) ? GUIStyles.LvlInfoLabelMilestone4Style : GUIStyles.LvlInfoLabelDisabledStyle);

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Returns the next Weaver's Light mode after state, for the button in the Intelligence
        /// section. With Intelligence milestone 4 reached, the modes cycle AURA, BURST, DISABLED
        /// and back to AURA; without it, they alternate between AURA and DISABLED.
        /// </summary>
        private WeaverAura RotateWeaverAuraState(WeaverAura state)
        {
            if (IntelligenceStat.CheckIntelligenceMilestone(4))
            {
                switch (state)
                {
                    case WeaverAura.AURA:
                        return WeaverAura.BURST;
                    
                    case WeaverAura.BURST:
                        return WeaverAura.DISABLED;
                    
                    case WeaverAura.DISABLED:
                        return WeaverAura.AURA;

                    // Any value outside the three named modes resets to DISABLED.
                    default:
                        return WeaverAura.DISABLED;
                }
            }
            else
            {
                switch (state)
                {
                    case WeaverAura.AURA:
                        return WeaverAura.DISABLED;
                    
                    case WeaverAura.DISABLED:
                        return WeaverAura.AURA;
                    
                    // BURST is not part of this shorter cycle, so a stored BURST mode, or any
                    // unknown value, falls to DISABLED on the next click.
                    default:
                        return WeaverAura.DISABLED;
                }
            }
        }

        /// <summary>
        /// Returns the next blue-mask state in the fixed cycle REFLECT, GLASSCANNON, DISABLED and
        /// back to REFLECT, with no milestone check.
        /// </summary>
        private BlueState RotateBlueState(BlueState state)
        {
            switch (state)
            {
                case BlueState.REFLECT:
                    return BlueState.GLASSCANNON;
                    
                case BlueState.GLASSCANNON:
                    return BlueState.DISABLED;
                    
                case BlueState.DISABLED:
                    return BlueState.REFLECT;
                
                // Any value outside the three named states resets to DISABLED.
                default:
                    return BlueState.DISABLED;
            }
        }
        
        /// <summary>
        /// Builds the requirement prefix for a milestone label; the trailing newline puts the
        /// description on the next line of the same label. 1 gives "[1 point]", and every other
        /// value, including 0, gives the plural, so 5 gives "[5 points]".
        /// </summary>
        private string MilestoneHeader(int req)
        {
            if (req == 1)
                return $"[{req} point]\n";
            
            return $"[{req} points]\n";
        }

        /// <summary>
        /// Maps the scroll position to one of Draw's six cases. Each threshold is the top of a
        /// section, which is also the bottom of the one above it, plus a margin.
        /// </summary>
        private int GetDrawRegion(float scrollHeight)
        {
            // A section above the view is dropped only once the scroll position is 50 past its
            // bottom edge. For example, Global ends at 830, so region 1 starts at 880.
            float topOffset = 50f;

            // Checked in increasing order, so the first threshold above the position wins. For
            // example, 1000 fails the 880 test but passes 1230, giving region 1: the 830 spacer,
            // then Strength from 830 to 1180.
            if (scrollHeight < 830f + topOffset)
            {
                return 0;
            }
            else if (scrollHeight < 1180f + topOffset)
            {
                return 1;
            }
            else if (scrollHeight < 1600f + topOffset)
            {
                return 2;
            }
            else if (scrollHeight < 2560f + topOffset)
            {
                return 3;
            }
            else if (scrollHeight < 3050f + topOffset)
            {
                return 4;
            }
            
            // Any position from 3100 up, including one past the end of the content, draws
            // Resilience, Wisdom and Luck.
            return 5;
        }
    }
}
