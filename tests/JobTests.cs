// One test per job of the plug-in, through Bonfire started the way the loader starts it, plus the
// rules and branches those jobs rest on.
using System.IO;
using System.Linq;
using BonfireSilksong;
using BonfireSilksong.Leveling;
using BonfireSilksong.Settings;
using HarmonyLib;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void Awake_LoadsTextsPatchesTheGameAndHandlesSceneLoads()
    {
        // Game.Start loads the plug-in only on its first call, so this is the instance that every
        // later test shares.
        var plugin = Game.Start();
        Assert.Same(plugin, Bonfire.Instance);
        Assert.NotNull(LevelingSystem.Instance);
        Assert.NotNull(BonfireGUI.Instance);
        Assert.Equal("Settings", Localization.Loc.Get("settings.title"));
        // A Harmony patch on PlayerData.TakeHealth shows that the patching has run.
        Assert.NotNull(Harmony.GetPatchInfo(AccessTools.Method(typeof(PlayerData), nameof(PlayerData.TakeHealth))));
        Assert.True(EnemyHealth.EnemyMaxHp.ContainsKey(Game.Enemy("Mossgrub")));
        // Without input actions a frame passes; a scene load before player data exists adds nothing.
        var input = GameManager.instance.inputHandler;
        var actions = input.inputActions;
        // The static _instance field is kept through Traverse so that the finally block can put it
        // back.
        var leveling = Traverse.Create(typeof(LevelingSystem)).Field("_instance");
        var system = leveling.GetValue();
        try
        {
            // Update must get through a frame with null input actions without throwing.
            input.inputActions = null;
            Traverse.Create(BonfireGUI.Instance).Method("Update").GetValue();
            input.inputActions = actions;
            // With no leveling system and no player data, a scene load must leave
            // LevelingSystem.Instance null.
            leveling.SetValue(null);
            PlayerData.instance = null;
            SceneManager.LoadScene("Tut_03");
            Assert.Null(LevelingSystem.Instance);
        }
        finally
        {
            // Input actions and the leveling system are restored even when an assert fails.
            // PlayerData is left null, and the next Game.Start makes a new one.
            input.inputActions = actions;
            leveling.SetValue(system);
        }
    }

    [Fact]
    public void CtrlH_AndCtrlL_FlipTheOverlaySettings()
    {
        Game.Start();
        bool bars = Bonfire.Instance.Status.EnemyHealthBarsEnabled, overlay = Bonfire.Instance.Status.ShowDamageOverlay;
        // Control with H flips the health bars; Control with L flips the damage overlay.
        Game.Press(KeyCode.LeftControl, KeyCode.H);
        Assert.NotEqual(bars, Bonfire.Instance.Status.EnemyHealthBarsEnabled);
        Game.Press(KeyCode.LeftControl, KeyCode.L);
        Assert.NotEqual(overlay, Bonfire.Instance.Status.ShowDamageOverlay);
        bars = Bonfire.Instance.Status.EnemyHealthBarsEnabled;
        // H alone, without Control, changes nothing.
        Game.Press(KeyCode.H);
        Assert.Equal(bars, Bonfire.Instance.Status.EnemyHealthBarsEnabled);
        // A change made in the settings window is what the next press flips.
        Bonfire.Instance.Status.EnemyHealthBarsEnabled = !bars;
        Game.Press(KeyCode.LeftControl, KeyCode.H);
        Assert.Equal(bars, Bonfire.Instance.Status.EnemyHealthBarsEnabled);
    }
}

public class LevelingTests
{
    [Fact]
    public void AtBench_RaisingAStatAndApplying_SpendsRosaries()
    {
        Game.Start();
        Game.SitAtBench();
        // The expected price is GetLevelUpRosaryRequirement(1), taken from the starting 2000
        // rosaries.
        int cost = LevelingSystem.GetLevelUpRosaryRequirement(1);
        // Click matches by text prefix. The level counts only once Apply is clicked.
        Assert.True(Game.Click("Strength"));
        Assert.True(Game.Click("Apply"));
        Assert.Equal(1, Bonfire.Instance.Status.StrengthStat);
        Assert.Equal(2000 - cost, PlayerData.instance.geo);
    }

    [Fact]
    public void Cancel_DropsThePendingLevel()
    {
        Game.Start();
        Game.SitAtBench();
        // Cancel before Apply leaves Luck at 0 and the 2000 rosaries untouched.
        Game.Click("Luck");
        Game.Click("Cancel");
        Game.Click("Apply");
        Assert.Equal(0, Bonfire.Instance.Status.LuckStat);
        Assert.Equal(2000, PlayerData.instance.geo);
    }

    [Fact]
    public void TooFewRosaries_NoLevel()
    {
        Game.Start();
        // Ten rosaries cannot pay for a level, so Apply changes neither the stat nor the rosaries.
        PlayerData.instance.geo = 10;
        Game.SitAtBench();
        Game.Click("Dexterity");
        Game.Click("Apply");
        Assert.Equal(0, Bonfire.Instance.Status.DexterityStat);
        Assert.Equal(10, PlayerData.instance.geo);
        // At 60 rosaries the first argument decides the result: false gives false and true gives
        // true.
        Assert.False(LevelingSystem.CanLevelUp(false, 60));
        Assert.True(LevelingSystem.CanLevelUp(true, 60));
    }

    [Fact]
    public void Respec_RefundsAndZeroes_ThenCostsASilkGrub()
    {
        Game.Start();
        var grub = Resources.FindObjectsOfTypeAll<CollectableItem>().First(i => i.name == "Silk Grub");
        // No Silk Grub is held. The first respec still works and refunds all 2000; the second,
        // which now costs one grub, leaves Strength at 1.
        grub.CollectedAmount = 0;
        Game.SitAtBench();
        Game.Click("Strength");
        Game.Click("Apply");
        Assert.True(Game.Click("Respec"));
        Assert.Equal(0, Bonfire.Instance.Status.StrengthStat);
        Assert.Equal(2000, PlayerData.instance.geo);
        Assert.Equal(1, Bonfire.Instance.Status.RespecCost);
        Game.Click("Strength");
        Game.Click("Apply");
        Game.Click("Respec");
        Assert.Equal(1, Bonfire.Instance.Status.StrengthStat);
    }

    [Fact]
    public void LevelCost_GrowsWithEachLevel()
    {
        // The cost is 50, then 61, and it still grows between 9 and 10.
        Assert.Equal(50, LevelingSystem.GetLevelUpRosaryRequirement(0));
        Assert.Equal(61, LevelingSystem.GetLevelUpRosaryRequirement(1));
        Assert.True(LevelingSystem.GetLevelUpRosaryRequirement(10) > LevelingSystem.GetLevelUpRosaryRequirement(9));
    }

    [Fact]
    public void Status_IsSavedPerSlot_AndLoadedBack()
    {
        Game.Start();
        Bonfire.Instance.Status.WisdomStat = 7;
        Bonfire.Instance.SaveSettings();
        // Each save slot has its own file in the test config folder, named after the profile ID.
        Assert.True(File.Exists(Path.Combine(Game.ConfigDir, $"Bonfire-Silksong_Save{GameManager.instance.profileID}.json")));
        // Swapping in a fresh status and loading must bring back the saved 7.
        Bonfire.Instance.Status = new PlayerStatus();
        Bonfire.Instance.LoadSettings();
        Assert.Equal(7, Bonfire.Instance.Status.WisdomStat);
    }
}

public class CombatTests
{
    [Fact]
    public void Strength_RaisesNeedleDamage()
    {
        Game.Start();
        // A plain needle strike deals 5; at Strength 30 it must deal more.
        int plain = Game.Strike(Game.Enemy("Mossgrub"));
        Bonfire.Instance.Status.StrengthStat = 30;
        int strong = Game.Strike(Game.Enemy("Mossgrub"));
        Assert.Equal(5, plain);
        Assert.True(strong > plain);
    }

    [Fact]
    public void Luck_ScalesRosaryDrops()
    {
        Game.Start();
        var enemy = Game.Enemy("Mossgrub");
        while (!enemy.isDead) Game.Strike(enemy);
        int plainDrop = PlayerData.instance.geo - 2000;
        // A second Game.Start resets rosaries to 2000 and gives a fresh status.
        Game.Start();
        Bonfire.Instance.Status.LuckStat = 40;
        // With Luck 40 and the Moss Mother flag set, the new enemy's drop must beat the plain 8.
        PlayerData.instance.defeatedMossMother = true;
        var lucky = GameWorld.Enemy("Lucky", Vector3.zero);
        Game.Frames(1);
        int before = PlayerData.instance.geo;
        while (!lucky.isDead) Game.Strike(lucky);
        Assert.Equal(8, plainDrop);
        Assert.True(PlayerData.instance.geo - before > plainDrop);
    }

    [Fact]
    public void TakeHealth_BlockedHitCostsNothing()
    {
        Game.Start();
        // The flag blocks one hit at both Resilience 0 and 1, keeping health at 3. It is used up,
        // so the next hit of 1 takes health from 3 to 2.
        ResilienceStat.BlockNextHit = true;
        PlayerData.instance.TakeHealth(2);
        Assert.Equal(3, PlayerData.instance.health);
        Bonfire.Instance.Status.ResilienceStat = 1;
        ResilienceStat.BlockNextHit = true;
        PlayerData.instance.TakeHealth(2);
        Assert.Equal(3, PlayerData.instance.health);
        PlayerData.instance.TakeHealth(1);
        Assert.Equal(2, PlayerData.instance.health);
    }

    [Fact]
    public void CogflyWarriors_SpawnWithWisdom15_AndGoWhenTurnedOff()
    {
        Game.Start();
        Bonfire.Instance.Status.CogflyWarriorEnabled = true;
        // The setting alone spawns nothing; Wisdom 15 is needed as well, and turning the setting
        // off removes the one warrior.
        Game.Frames();
        Assert.Empty(Object.FindObjectsByType<ClockworkHatchling>(FindObjectsSortMode.None));
        Bonfire.Instance.Status.WisdomStat = 15;
        Game.Frames();
        Assert.Single(Object.FindObjectsByType<ClockworkHatchling>(FindObjectsSortMode.None));
        Bonfire.Instance.Status.CogflyWarriorEnabled = false;
        Game.Frames();
        Assert.Empty(Object.FindObjectsByType<ClockworkHatchling>(FindObjectsSortMode.None));
    }

    [Fact]
    public void FleaChampions_UseLowerLimitsOnlyWithTheSetting()
    {
        Game.Start();
        // A juggling high score of 16 passes only with the reduced limit, and 15 fails even with
        // it.
        PlayerData.instance.fleaGames_juggling_highscore = 16;
        Assert.False(PlayerData.instance.FleaGamesIsJugglingChampion);
        Bonfire.Instance.Status.ReduceFleaGamesScoreLimit = true;
        Assert.True(PlayerData.instance.FleaGamesIsJugglingChampion);
        PlayerData.instance.fleaGames_juggling_highscore = 15;
        Assert.False(PlayerData.instance.FleaGamesIsJugglingChampion);
    }
}

public class SettingsTests
{
    [Fact]
    public void EasierSprintmasterRaces_SlowsTheRaceOnlyWhenOn()
    {
        Game.Start();
        // A race on a fresh GameObject reports speed 10 unmodded, and 10 times
        // EasierRaceSpeedFactor with the setting on.
        var race = new GameObject("Race").AddComponent<SprintRaceController>();
        float speed = 0;
        race.GetRaceInfo(out _, ref speed);
        Assert.Equal(10f, speed);
        Bonfire.Instance.Status.EasierSprintmasterRaces = true;
        race.GetRaceInfo(out _, ref speed);
        Assert.Equal(10f * SettingsPatch.EasierRaceSpeedFactor, speed, 3);
    }

    [Fact]
    public void CrestChapel_VisitAndUnlockedCrest_KeepTheDoorOpen()
    {
        Game.Start();
        var crest = Resources.FindObjectsOfTypeAll<ToolCrest>().First(c => c.name == "Reaper");
        crest.IsUnlocked = false;
        var door = new PlayerDataBoolTest { boolName = new FsmString { Value = "hasNeedolin" } };
        // A hand-built FSM: state Test has one FALSE transition to Shut.
        door.Fsm = new Fsm { States = { new FsmState { Name = "Test", Transitions = new[] { new FsmTransition { EventName = "FALSE", ToState = "Shut" } } }, new FsmState { Name = "Shut" } } };
        // Loading the chapel scene marks it as visited.
        SceneManager.LoadScene("Chapel_Reaper");
        Assert.True(Bonfire.Instance.Status.VisitedReaperChapel);
        door.Fsm.SetState("Test");
        door.OnEnter();
        // With the crest locked, the test takes the FALSE transition to Shut.
        Assert.Equal("Shut", door.Fsm.ActiveState.Name);
        crest.Unlock();
        door.Fsm.SetState("Test");
        door.OnEnter();
        // Once the crest is unlocked, the door stays in Test.
        Assert.Equal("Test", door.Fsm.ActiveState.Name);
        SceneManager.LoadScene("Tut_01");
        // In another scene the check reports the door as not open, even with the crest unlocked
        // and the chapel visited.
        Assert.False(SettingsPatch.CheckIfCrestChapelDoorOpen(door));
    }
}
