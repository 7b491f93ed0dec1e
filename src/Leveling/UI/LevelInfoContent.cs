/*
 * Supplies the localized help text for each stat milestone and for the global milestones. Each
 * property fetches its text through Loc.Get by key on every read, passing named placeholders as
 * (name, value) tuples. Most values are the stat classes' constants, while ResilienceMilestone2
 * computes its area from ResilienceStat and the map-count text reads PlayerData at call time.
 * GetGlobalInfoContent maps a GlobalMilestone to its text with a switch.
 */
using UnityEngine;

using BonfireSilksong.GUIComponents;
using static BonfireSilksong.Leveling.UI.Components;

namespace BonfireSilksong.Leveling.UI;

public static class LevelInfoContent
{
	/// <summary>
	/// Set once when the class is first used; every property reads this field rather than
	/// Localization.Loc.
	/// </summary>
	public static Localization Loc = Localization.Loc;

	public static string StrengthMilestone1 => Loc.Get("levelinfo.strength.milestone1");
	public static string StrengthMilestone2 => Loc.Get("levelinfo.strength.milestone2");
	public static string StrengthMilestone3 => Loc.Get("levelinfo.strength.milestone3");

	/// <summary>
	/// The number after each placeholder name is the value shown in the text, taken from the
	/// constant the stat code uses.
	/// </summary>
	public static string DexterityMilestone1 => Loc.Get("levelinfo.dexterity.milestone1", ("clawlinehitlimit", DexterityStat.ClawlineHitLimit));
	public static string DexterityMilestone2 => Loc.Get("levelinfo.dexterity.milestone2");
	public static string DexterityMilestone3 => Loc.Get("levelinfo.dexterity.milestone3", ("dexteritycritbonus", LuckStat.CritBonusDexterityFinalMilestone));

	public static string IntelligenceMilestone1 => Loc.Get("levelinfo.intelligence.milestone1", ("weaverauraringmultiplier", IntelligenceStat.WeaverAuraRingTauntDamageMultiplier));
	public static string IntelligenceMilestone2 => Loc.Get("levelinfo.intelligence.milestone2");
	public static string IntelligenceMilestone3 => Loc.Get("levelinfo.intelligence.milestone3", ("intelligencecritbonus", LuckStat.CritBonusIntelligenceMilestone3));
	public static string IntelligenceMilestone4 => Loc.Get("levelinfo.intelligence.milestone4", ("burstrangeincrease", IntelligenceStat.BurstRangeIncrease), ("burstdamagemultiplier", IntelligenceStat.BurstSilkDamageMultiplier));

	public static string ArtificeMilestone1 => Loc.Get("levelinfo.artifice.milestone1");
	public static string ArtificeMilestone2 => Loc.Get("levelinfo.artifice.milestone2");
	public static string ArtificeMilestone3 => Loc.Get("levelinfo.artifice.milestone3");
	public static string ArtificeMilestone4 => Loc.Get("levelinfo.artifice.milestone4");

	public static string ResilienceMilestone1 => Loc.Get("levelinfo.resilience.milestone1");
	public static string ResilienceMilestone2
	{
		get
		{
			// Computed on each read; the extended value is always double the base, so an area of 3
			// gives 6.
			float reflectArea = ResilienceStat.ReflectArea(true, false);
			return Loc.Get("levelinfo.resilience.milestone2", ("reflectarea", reflectArea), ("extendedreflectarea", 2f * reflectArea));
		}
	}
	public static string ResilienceMilestone3 => Loc.Get("levelinfo.resilience.milestone3", ("bluestateplasmifiedcritbonus", LuckStat.CritBonusBlueStatePlasmified));

	public static string WisdomMilestone1 => Loc.Get("levelinfo.wisdom.milestone1");
	public static string WisdomMilestone2 => Loc.Get("levelinfo.wisdom.milestone2");
	public static string WisdomMilestone3 => Loc.Get("levelinfo.wisdom.milestone3");
	public static string WisdomMilestone4 => Loc.Get("levelinfo.wisdom.milestone4", ("silknailscritbonus", LuckStat.CritBonusSilkNails));

	public static string LuckMilestone1 => Loc.Get("levelinfo.luck.milestone1");
	public static string LuckMilestone2 => Loc.Get("levelinfo.luck.milestone2", ("threefoldpinm3bonus", LuckStat.ThreefoldPinMilestone3DamageBonus));
	public static string LuckMilestone3 => Loc.Get("levelinfo.luck.milestone3", ("threadstormduration", LuckStat.ThreadStormDuration));
	/// <summary>
	/// Repeats the placeholder values of LuckMilestone2 and LuckMilestone3 (8 and 0.5) beside the
	/// milestone 4 values.
	/// </summary>
	public static string LuckMilestone4 => Loc.Get("levelinfo.luck.milestone4", ("threefoldpinm3bonus", LuckStat.ThreefoldPinMilestone3DamageBonus), ("threefoldpinm4bonus", LuckStat.ThreefoldPinMilestone4DamageBonus), ("threadstormduration", LuckStat.ThreadStormDuration), ("threadstormdurationextended", LuckStat.ThreadStormDurationExtended));

	public static string GetGlobalInfoContent(GlobalMilestone m)
	{
		// Read before the switch for every case but used only by MAGGOTREPEL, which passes the
		// live MapCount beside MapCountRequirement, for example 12 against 26.
		PlayerData playerData = PlayerData.instance;
		switch (m)
		{
			case GlobalMilestone.CURRENCYBASE:    return Loc.Get("levelinfo.global.currencybase", ("extrarosarythreshold", GlobalStat.ExtraRosaryThreshold));
			case GlobalMilestone.BENCHTELEPORT:   return Loc.Get("levelinfo.global.benchteleport");
			case GlobalMilestone.QOLTOOLS:        return Loc.Get("levelinfo.global.qoltools", ("qoltoollevelreq", GlobalStat.QoLToolsLevelRequirement));
			case GlobalMilestone.SHARDREFILL:     return Loc.Get("levelinfo.global.shardrefill", ("shardrefilllevelreq", GlobalStat.ShardRefillLevelRequirement));
			case GlobalMilestone.MAGGOTREPEL:     return Loc.Get("levelinfo.global.maggotrepel", ("mapcountreq", GlobalStat.MapCountRequirement), ("mapcount", playerData.MapCount));
			case GlobalMilestone.EXTRADOTDAMAGE:  return Loc.Get("levelinfo.global.extradotdamage", ("dotdamagemultiplier", GlobalStat.DotDamageMultiplier));
			case GlobalMilestone.CURRENCYMULTIPLIER: return Loc.Get("levelinfo.global.currencymultiplier", ("currencybuffincrease", 5f));
			case GlobalMilestone.SILKREGEN:       return Loc.Get("levelinfo.global.silkregen", ("silkregeninterval", GlobalStat.SilkRegenInterval));
			case GlobalMilestone.RESPECFREE:      return Loc.Get("levelinfo.global.respecfree");
			// A milestone without a case yields an empty string rather than an error.
			default: return "";
		}
	}

}
