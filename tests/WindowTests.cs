// The settings window, fast travel and the debug keys, driven through the plug-in's own IMGUI.
using System.Linq;
using BonfireSilksong;
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SettingsWindowTests
{
    [Fact]
    public void Toggles_ChangeTheStatus()
    {
        Game.Start();
        Game.SitAtBench();
        // Settings is clicked from the bench GUI, so the hero sits down first.
        Assert.True(Game.Click("Settings"));
        // Each toggle click turns its setting on from the fresh status.
        Assert.True(Game.Click("Easier Sprintmaster races"));
        Assert.True(Bonfire.Instance.Status.EasierSprintmasterRaces);
        Assert.True(Game.Click("Show damage overlay"));
        Assert.True(Bonfire.Instance.Status.ShowDamageOverlay);
    }

    [Fact]
    public void CrestUnlock_ConfirmUnlocksTheCrest_CloseLeavesTheRest()
    {
        Game.Start();
        var witch = Resources.FindObjectsOfTypeAll<ToolCrest>().First(c => c.name == "Witch");
        Game.SitAtBench();
        Game.Click("Settings");
        Assert.True(Game.Click("Unlock crests"));
        // Clicking Witch in the crest list unlocks that crest at once.
        Assert.True(Game.Click("Witch"));
        Assert.True(witch.IsUnlocked);
        Assert.True(Game.Click("Close"));
        // After Close, no crest unlock is left pending.
        Assert.False(SettingsGUI.PendingCrestUnlock);
    }
}

public class FastTravelTests
{
    [Fact]
    public void PickBench_ConfirmTravels_ToItsMarker()
    {
        Game.Start();
        Game.SitAtBench();
        Game.Frames(400);
        Assert.True(Game.Click("Fast Travel"));
        Game.Frames(3);
        // Picking Ruined Chapel and then Travel lands in Tut_03 after 80 frames, at x 5 with
        // RestBench as the respawn marker.
        Assert.True(Game.Click("Ruined Chapel"));
        Assert.True(Game.Click("Travel"));
        Game.Frames(80);
        Assert.Equal("Tut_03", SceneManager.GetActiveScene().name);
        Assert.Equal(5f, HeroController.instance.transform.position.x);
        Assert.Equal("RestBench", PlayerData.instance.respawnMarkerName);
        // A prefix match takes its scene and marker from the same entry.
        var map = SceneTeleportMap.Map;
        var exact = map["Tut_03"];
        // Tut_03 gets its own one-off entry, and Tut_03_Upper is added as a second key sharing
        // that prefix.
        map["Tut_03"] = new SceneTeleportMap.SceneInfo { TransitionGates = { "right1" }, RespawnPoints = { "Bench Spot" } };
        map["Tut_03_Upper"] = new SceneTeleportMap.SceneInfo { RespawnPoints = { "Upper Bench" } };
        var pin = Resources.FindObjectsOfTypeAll<MapPin>().First(p => p.transform.parent.name == "Tut_03");
        bool prepared = BonfireSilksong.Teleport.BenchTeleport.PrepareTeleportLocation(pin);
        // The map is restored before the asserts, so a failure leaves it as other tests expect.
        map["Tut_03"] = exact;
        map.Remove("Tut_03_Upper");
        Assert.True(prepared);
        // Bench Spot comes from the replaced Tut_03 entry, not Upper Bench from the Upper entry.
        Assert.Equal(("Tut_03", "Bench Spot"), (PlayerData.instance.tempRespawnScene, PlayerData.instance.tempRespawnMarker));
    }

    [Fact]
    public void SpecialPlace_ListedOnceUnlocked_NamedByStyle_AndTravelledTo()
    {
        Game.Start();
        Game.SitAtBench();
        Game.Frames(400);
        Game.Click("Fast Travel");
        Game.Frames(3);
        // Before the unlock flags are set, no Bellhome entry can be clicked.
        Assert.False(Game.Click("Bellhome"));
        PlayerData.instance.BelltownHouseUnlocked = PlayerData.instance.BelltownHouseVisited = true;
        Game.Frames();
        Assert.True(Game.Click("Bellhome ★"));
        // Style renames the starred entry to its scene name, which is what the next click finds.
        Assert.True(Game.Click("Style"));
        Assert.True(Game.Click("Belltown_Room_Spare ★"));
        Assert.True(Game.Click("Travel"));
        Game.Frames(80);
        Assert.Equal("Belltown_Room_Spare", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Close_LeavesWithoutTravel()
    {
        Game.Start();
        Game.SitAtBench();
        Game.Frames(400);
        Game.Click("Fast Travel");
        Game.Frames(3);
        Assert.True(Game.Click("Close"));
        Game.Frames(30);
        // Closing the screen leaves the hero in Tut_01.
        Assert.Equal("Tut_01", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MissingMarker_FallsBackToABench()
    {
        Game.Start();
        PlayerData.instance.tempRespawnScene = "Tut_03";
        // With DebugTeleport on, aiming at a marker that Tut_03 lacks still leaves RestBench as
        // the respawn marker.
        PlayerData.instance.tempRespawnMarker = "Gone";
        Bonfire.Instance.Status.DebugTeleport = true;
        BonfireSilksong.Teleport.BenchTeleport.TeleportToBench();
        Assert.Equal("RestBench", PlayerData.instance.respawnMarkerName);
    }
}

public class DebugKeyTests
{
    [Fact]
    public void CtrlF2_TeleportsToTut03_OnlyWithDebugTeleport()
    {
        Game.Start();
        Game.Press(KeyCode.LeftControl, KeyCode.F2);
        // Without DebugTeleport, Ctrl+F2 leaves the hero in Tut_01.
        Assert.Equal("Tut_01", SceneManager.GetActiveScene().name);
        Bonfire.Instance.Status.DebugTeleport = true;
        Game.Press(KeyCode.LeftControl, KeyCode.F2);
        Assert.Equal("Tut_03", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CtrlF3_ShowsTheLogOverlay_OnlyWithDebugLogs()
    {
        Game.Start();
        Game.Press(KeyCode.LeftControl, KeyCode.F3);
        // Ctrl+F3 does nothing until DebugLogs is on; after that, each press flips the log
        // overlay.
        Assert.False(BonfireGUI.GUILogger.DisplayLogs);
        Bonfire.Instance.Status.DebugLogs = true;
        Game.Press(KeyCode.LeftControl, KeyCode.F3);
        Assert.True(BonfireGUI.GUILogger.DisplayLogs);
        Game.Press(KeyCode.LeftControl, KeyCode.F3);
        Assert.False(BonfireGUI.GUILogger.DisplayLogs);
    }
}

public class OverlayTests
{
    [Fact]
    public void EnemyHpBar_ShowsNumbers_AfterAHit_AndNothingWhenOff()
    {
        Game.Start();
        var grub = Game.Enemy("Mossgrub");
        Bonfire.Instance.Status.EnemyHealthBarsEnabled = false;
        Game.Strike(grub);
        Game.Frames();
        // With the bars off, a struck enemy gets no texture drawn at all.
        Assert.DoesNotContain(GUI.Drawn, c => c.Kind == "Texture");
        Bonfire.Instance.Status.EnemyHealthBarsEnabled = true;
        Bonfire.Instance.Status.EnemyHpDisplayNumbers = true;
        Game.Frames();
        // The numbers show current over max hp, and the grub's max is 20.
        Assert.Contains(GUI.Drawn, c => c.Text == $"{grub.hp} / 20");
    }

    [Fact]
    public void ReflectHit_DrawsTheRangeCircle_UntilTheNextScene()
    {
        Game.Start();
        Bonfire.Instance.Status.ResilienceStat = 1;
        Bonfire.Instance.Status.BlueMaskState = (int)BonfireSilksong.Leveling.BlueState.REFLECT;
        var hero = HeroController.instance;
        hero.TakeDamage(Game.Enemy("Mossgrub").gameObject, GlobalEnums.HazardType.ENEMY);
        // A hit at Resilience 1 in reflect mode enables exactly one LineRenderer under the hero,
        // drawn with 128 points.
        var circle = hero.GetComponentsInChildren<LineRenderer>().Single(l => l.enabled);
        Assert.Equal(128, circle.positionCount);
        // Redrawing the disc frees the mesh it replaces.
        var disc = circle.GetComponentInChildren<MeshFilter>();
        var mesh = disc.mesh;
        RangeIndicator.Display("reflect", 3f);
        // Redrawing at radius 3 must leave the old mesh comparing equal to null, as Unity does for
        // destroyed objects.
        Assert.True(mesh == null);
        Assert.True(disc.mesh != null);
        SceneManager.LoadScene("Tut_03");
        Game.Frames(1);
        // The next scene load turns the circle off.
        Assert.False(circle.enabled);
    }

    [Fact]
    public void GamepadCursor_MovesWithTheStick_AndPressesTheButtonUnderIt()
    {
        Game.Start();
        var input = GameManager.instance.inputHandler;
        // Marks a gamepad as attached; the finally block detaches it so later tests run without
        // one.
        input.gameController.IsAttached = true;
        try
        {
            Game.SitAtBench();
            // At a bench with a gamepad, the system cursor is hidden and a texture is drawn where
            // CustomCursor points.
            Assert.False(Cursor.visible);
            Assert.Contains(GUI.Drawn, c => c.Kind == "Texture" && c.ScreenRect.Contains(CustomCursor.Position));
            var start = CustomCursor.Position;
            // One frame of full right stick moves the cursor right, and the stick is zeroed again
            // at once.
            input.inputActions.ActiveDevice.RightStickX.Value = 1f;
            Game.Frames(1);
            input.inputActions.ActiveDevice.RightStickX.Value = 0f;
            Assert.True(CustomCursor.Position.x > start.x);
            CustomCursor.Position = GUI.Drawn.First(c => c.Text.Trim().StartsWith("Settings")).ScreenRect.center;
            // Jump acts as the click on the control under the cursor, which here opens the
            // settings.
            input.inputActions.Jump.Press();
            Game.Frames(1);
            Assert.True(SettingsGUI.PendingSettingsWindow);
        }
        finally { input.gameController.IsAttached = false; }
    }

    [Fact]
    public void ClosingTheInventoryAtABench_RefreshesBlueHealth()
    {
        Game.Start();
        Bonfire.Instance.Status.ResilienceStat = 10;
        Game.SitAtBench();
        PlayerData.instance.isInventoryOpen = true;
        Game.Frames();
        // While the inventory is open at a bench, blue health stays 0. Closing it fills blue
        // health to BlueMasks(10) within 60 frames.
        Assert.Equal(0, PlayerData.instance.healthBlue);
        PlayerData.instance.isInventoryOpen = false;
        Game.Frames(60);
        Assert.Equal(BonfireSilksong.Leveling.ResilienceStat.BlueMasks(10), PlayerData.instance.healthBlue);
    }

    [Fact]
    public void DamageOverlay_ShowsTheLastHit()
    {
        Game.Start();
        Bonfire.Instance.Status.ShowDamageOverlay = true;
        int dealt = Game.Strike(Game.Enemy("Mossgrub"));
        Game.Frames();
        // The overlay line shows the damage of the last strike, with two leading spaces.
        Assert.Contains(GUI.Drawn, c => c.Text == $"  Modded: {dealt}");
    }
}
