/*
 * Draws the leveling menu with Unity IMGUI on each pass: a top bar with style and help buttons,
 * then one of two stat layouts, and for styles 1 and 3 a scrolling info panel on the right. The
 * chosen style lives in Bonfire.Instance.Status.LevelingInfoStyle. DrawLevelingUI shows that
 * style, ChangeLevelingMenuStyle cycles it and DrawUIPanels switches on it. Both layouts first ask
 * LevelingSystem.Instance to check stat levels and refresh the shared GameData, then read its
 * formatted fields. The apply, cancel and respec buttons call into LevelingSystem only while
 * PlayerData reports the player at a bench.
 */
using System.Collections.Generic;
using UnityEngine;
using BonfireSilksong.GUIComponents;
using static BonfireSilksong.Leveling.UI.Constants;


namespace BonfireSilksong.Leveling.UI;

public class LevelingGUI
{
	private readonly GameData _data;
	private readonly LevelInfo _levelInfo;
	/// <summary>
	/// Scroll offset of the info panel, kept in a field because the scroll call returns the updated
	/// position each pass and needs it passed back on the next.
	/// </summary>
	private Vector2 _infoScrollPos;

	/// <summary>
	/// Creates one GameData and hands that same instance to LevelInfo, so both use the object that
	/// UpdateGUIFields refreshes.
	/// </summary>
	public LevelingGUI()
	{
		_data = new GameData();
		_levelInfo = new LevelInfo(_data);
	}

	/// <summary>
	/// Display names keyed by style number 0 to 3. The keys must match the cases in DrawUIPanels
	/// and the wrap at 4 in ChangeLevelingMenuStyle, because DrawLevelingUI indexes this dictionary
	/// directly with the stored style.
	/// </summary>
	private readonly Dictionary<int, string> _levelingMenuStyle = new()
	{
		{0, "Default"},
		{1, "Default + Info"},
		{2, "Simple"},
		{3, "Simple + Info"}
	};

	public void DrawLevelingUI()
	{
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, 220, LevelingAreaDefaultRectWidth, 50));
		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
		string currentSetting = _levelingMenuStyle[Bonfire.Instance.Status.LevelingInfoStyle];
		GUI.backgroundColor = Color.white;
		if (CustomCursor.Button("Style: " + currentSetting, GUIStyles.ButtonStyle, GUILayout.Width(240), GUILayout.Height(40)))
		{
			// DrawUIPanels reads the style again later in this same call, so a click on Simple (2)
			// draws Simple + Info (3) at once. The button caption was built before the click, so
			// it only changes on the next pass.
			ChangeLevelingMenuStyle();
		}
		GUILayout.Space(20);
		if (CustomCursor.Button("Help", GUIStyles.ButtonStyle, GUILayout.Width(240), GUILayout.Height(40)))
		{
			// Only raises a flag; this method does not draw the help window itself.
			HelpWindow.PendingHelpWindow = true;
		}
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();
		CustomCursor.EndArea();

		DrawUIPanels();
	}

	/// <summary>
	/// Opens an area for the strip below the panels (y 780, height 200) and leaves it open, so
	/// content the caller draws next lands inside it.
	/// </summary>
	public void DrawOtherUIBeginArea()
	{
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, 780, LevelingAreaDefaultRectWidth, 200));
	}

	private void DrawDefaultUI()
	{
		PlayerStatus status = Bonfire.Instance.Status;
		LevelingSystem system = LevelingSystem.Instance;

		// Runs on every pass: stat levels are checked first and GameData is refreshed after, so
		// each label below shows values from this pass rather than the previous one.
		system.CheckStatLevels();
		_data.UpdateGUIFields();

		// Level up top
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, LevelingAreaRectTopY, LevelingAreaDefaultRectWidth, LevelingAreaDefaultRectHeight));
		GUILayout.Label("Leveling", GUIStyles.LevelHeaderStyle);
		GUILayout.BeginHorizontal("box");

		GUILayout.BeginVertical("box");
		// Every stat button gets the same free-level flag, status and rosary cost; only the stat
		// name and its total differ.
		Components.StatButton("Strength", _data.TotalStr, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Dexterity", _data.TotalDex, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Intelligence", _data.TotalInt, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Artifice", _data.TotalArt, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Resilience", _data.TotalRes, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Wisdom", _data.TotalWsdm, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButton("Luck", _data.TotalLuck, _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		Components.StatLabel("Needle Damage: " + _data.NeedleBaseDamage);
		Components.StatLabel("Slash Speed Multiplier: " + _data.AttackSpeed);
		Components.StatLabel("Silk Skill Damage Bonus: " + _data.SpellDamageBonus);
		Components.StatLabel("Tool Damage Bonus: " + _data.ToolDamageBonus);
		Components.StatLabel("Lifeblood Masks: " + _data.ExtraMasks);
		Components.StatLabel("Gain Silk After " + _data.ExtraSilkOnHit + " Hits");
		Components.StatLabel("Crit Chance: " + _data.CritChance);
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		// The blank rows pad this column to seven entries, so its rows line up with the seven
		// buttons and seven labels beside it.
		Components.StatLabel("");
		Components.StatLabel("Crit Damage Bonus: " + _data.CritDamageBonus);
		Components.StatLabel("Bind Cost: " + _data.BindCost);
		Components.StatLabel("Tool Regen Interval: " + _data.ToolRegenInterval);
		Components.StatLabel("Block Chance: " + _data.BlockChance);
		Components.StatLabel("Extra Silk in Spool: " + _data.ExtraSilkTotal);
		Components.StatLabel("");
		GUILayout.EndVertical();

		GUILayout.EndHorizontal();
		CustomCursor.EndArea();

		// Super Level / Respec
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, 625, LevelingAreaDefaultRectWidth, LevelingAreaTextAndButtonsHeight));

		GUILayout.Label("Current Level: " + _data.CurrentLvl, GUIStyles.LabelStyle);
		GUILayout.Label("Rosaries to Level Up: " + _data.RosariesToLvlUp, GUIStyles.LabelStyle);
		GUILayout.BeginHorizontal("box");
		GUI.backgroundColor = Color.green;
		// The button call comes first in the &&, so the button is still drawn and laid out away
		// from a bench; only the action is skipped.
		if (CustomCursor.Button(_data.ApplyText, GUIStyles.ButtonStyle, GUILayout.Width(ApplyCancelButtonsWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.ApplyLevel();
		}
		GUILayout.FlexibleSpace();
		GUI.backgroundColor = Color.white;
		if (CustomCursor.Button("Cancel", GUIStyles.ButtonStyle, GUILayout.Width(ApplyCancelButtonsWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.ResetPendingLevelUp();
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal("box");
		GUILayout.FlexibleSpace();
		GUI.backgroundColor = Color.red;
		if (CustomCursor.Button(_data.RespecText, GUIStyles.ButtonStyle, GUILayout.Width(LevelingAreaDefaultRectWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.Respec(false);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		CustomCursor.EndArea();
	}

	/// <summary>
	/// Uses the same refresh, bottom area and buttons as DrawDefaultUI, but the top area shows five
	/// aligned columns for each stat: name button, current value, arrow, value after pending
	/// increases, and derived bonuses.
	/// </summary>
	private void DrawSimpleUI()
	{
		PlayerStatus status = Bonfire.Instance.Status;
		LevelingSystem system = LevelingSystem.Instance;

		system.CheckStatLevels();
		_data.UpdateGUIFields();

		// Level up top
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, LevelingAreaRectTopY, LevelingAreaDefaultRectWidth, LevelingAreaDefaultRectHeight));
		GUILayout.Label("Leveling", GUIStyles.LevelHeaderStyle);
		GUILayout.BeginHorizontal("box");

		GUILayout.BeginVertical("box");
		// Unlike StatButton, this takes no total, because the current and resulting values get
		// their own columns here.
		Components.StatButtonExtended("Strength", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Dexterity", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Intelligence", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Artifice", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Resilience", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Wisdom", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		Components.StatButtonExtended("Luck", _data.GotFreeLevel, status, _data.RosariesToLvlUp);
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		Components.StatLabelExtended($"{status.StrengthStat}");
		Components.StatLabelExtended($"{status.DexterityStat}");
		Components.StatLabelExtended($"{status.IntelligenceStat}");
		Components.StatLabelExtended($"{status.ArtificeStat}");
		Components.StatLabelExtended($"{status.ResilienceStat}");
		Components.StatLabelExtended($"{status.WisdomStat}");
		Components.StatLabelExtended($"{status.LuckStat}");
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		Components.StatLabelExtended("→");
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		// Shows the value after the pending level-up: a StrengthStat of 10 with a StrengthIncrease
		// of 2 prints 12.
		Components.StatLabelExtended($"{status.StrengthStat + system.StrengthIncrease}");
		Components.StatLabelExtended($"{status.DexterityStat + system.DexterityIncrease}");
		Components.StatLabelExtended($"{status.IntelligenceStat + system.IntelligenceIncrease}");
		Components.StatLabelExtended($"{status.ArtificeStat + system.ArtificeIncrease}");
		Components.StatLabelExtended($"{status.ResilienceStat + system.ResilienceIncrease}");
		Components.StatLabelExtended($"{status.WisdomStat + system.WisdomIncrease}");
		Components.StatLabelExtended($"{status.LuckStat + system.LuckIncrease}");
		GUILayout.EndVertical();

		GUILayout.BeginVertical("box");
		Components.StatLabelExtended(_data.NeedleBaseDamage);
		// Two bonuses share a row, joined by a newline, pairing the second and third columns of
		// the Default layout row by row. Needle damage and crit chance stand alone.
		Components.StatLabelExtended(_data.AttackSpeed + "\n" + _data.CritDamageBonus);
		Components.StatLabelExtended(_data.SpellDamageBonus + "\n" + _data.BindCost);
		Components.StatLabelExtended(_data.ToolDamageBonus + "\n" + _data.ToolRegenInterval);
		Components.StatLabelExtended(_data.ExtraMasks + "\n" + _data.BlockChance);
		Components.StatLabelExtended(_data.ExtraSilkOnHit + "\n" + _data.ExtraSilkTotal);
		Components.StatLabelExtended($"{_data.CritChance}");
		GUILayout.EndVertical();

		GUILayout.EndHorizontal();
		CustomCursor.EndArea();

		// Super Level / Respec
		CustomCursor.BeginArea(new Rect(LevelingAreaRectTopX, 625, LevelingAreaDefaultRectWidth, 150));

		GUILayout.Label("Current Level: " + _data.CurrentLvl, GUIStyles.LabelStyle);
		GUILayout.Label("Rosaries to Level Up: " + _data.RosariesToLvlUp, GUIStyles.LabelStyle);
		GUILayout.BeginHorizontal("box");
		GUI.backgroundColor = Color.green;
		if (CustomCursor.Button(_data.ApplyText, GUIStyles.ButtonStyle, GUILayout.Width(ApplyCancelButtonsWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.ApplyLevel();
		}
		GUILayout.FlexibleSpace();
		GUI.backgroundColor = Color.white;
		if (CustomCursor.Button("Cancel", GUIStyles.ButtonStyle, GUILayout.Width(ApplyCancelButtonsWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.ResetPendingLevelUp();
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal("box");
		GUILayout.FlexibleSpace();
		GUI.backgroundColor = Color.red;
		if (CustomCursor.Button(_data.RespecText, GUIStyles.ButtonStyle, GUILayout.Width(LevelingAreaDefaultRectWidth), GUILayout.Height(LevelingAreaButtonHeight)) && PlayerData.instance.atBench)
		{
			system.Respec(false);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		CustomCursor.EndArea();
	}

	/// <summary>
	/// Draws the info panel on a framed backdrop to the right of the menu, with LevelInfo content
	/// inside a scroll view.
	/// </summary>
	private void DrawExtendedStatPanel()
	{
		// The gold rect is 4 pixels larger on every side than the dark one drawn over it (646
		// against 650, 1208 against 1200), which leaves a 4-pixel frame. GUI.color tints
		// whiteTexture, so it is set back to white afterwards.
		GUI.color = new Color(0.8f, 0.7f, 0.3f, 0.9f);
		GUI.DrawTexture(new Rect(646, 126, 1208, 893), Texture2D.whiteTexture);
		GUI.color = new Color(0.2f, 0.2f, 0.2f, 0.9f);
		GUI.DrawTexture(new Rect(InfoAreaRectTopX, InfoAreaRectTopY, InfoAreaRectWidth, InfoAreaRectHeight), Texture2D.whiteTexture);
		GUI.color = Color.white;

		CustomCursor.BeginArea(new Rect(InfoAreaRectTopX, InfoAreaRectTopY, InfoAreaRectWidth, InfoAreaRectHeight));
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;

		// While another window is pending, only the empty backdrop is drawn and the scroll
		// position stays as it was.
		if (BonfireGUI.NoWindowsPending)
		{
			_infoScrollPos = CustomCursor.BeginScrollView(_infoScrollPos);
			_levelInfo.Draw(_infoScrollPos.y);
			CustomCursor.EndScrollView();
		}
			
		CustomCursor.EndArea();
		// Restores colour, background and the enabled state, so whatever draws after this panel
		// starts from defaults even if LevelInfo changed them.
		GUI.backgroundColor = Color.white;
		GUI.color = Color.white;
		GUI.enabled = true;
	}

	private void DrawUIPanels()
	{
		int selectedSetting = Bonfire.Instance.Status.LevelingInfoStyle;

		// Styles 1 and 3 add the info panel after their layout. A value outside 0 to 3 matches no
		// case and draws no panels.
		switch (selectedSetting)
		{
			case 0:
				DrawDefaultUI();
				break;

			case 1:
				DrawDefaultUI();
				DrawExtendedStatPanel();
				break;

			case 2:
				DrawSimpleUI();
				break;

				case 3:
				DrawSimpleUI();
				DrawExtendedStatPanel();
				break;
		}
	}

	private void ChangeLevelingMenuStyle()
	{
		// Cycles 0, 1, 2, 3 and back: from 3 the sum is 4, which wraps to 0, and a negative stored
		// value also restarts at 0.
		var nextSetting = Bonfire.Instance.Status.LevelingInfoStyle + 1;
		if (nextSetting >= 4 || nextSetting < 0)
			nextSetting = 0;

		Bonfire.Instance.Status.LevelingInfoStyle = nextSetting;
	}

	// Unused
	private string GetWeaverAuraString(WeaverAura state)
	{
		return state switch
		{
			WeaverAura.AURA     => "ENABLED",
			WeaverAura.BURST    => "VOID BURST",
			_                   => "DISABLED"
		};
	}

	// Unused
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

				default:
					return WeaverAura.DISABLED;
			}
		}

		switch (state)
		{
			case WeaverAura.AURA:
				return WeaverAura.DISABLED;
	
			case WeaverAura.DISABLED:
				return WeaverAura.AURA;

			default:
				return WeaverAura.DISABLED;
		}
	}

	// Unused
	private string GetBlueStateString(BlueState state)
	{
		return state switch
		{
			BlueState.REFLECT       => "VENGEFUL",
			BlueState.GLASSCANNON   => "HOLLOW",
			_                       => "DISABLED"
		};
	}

	// Unused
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

			default:
				return BlueState.DISABLED;
		}
	}
}
