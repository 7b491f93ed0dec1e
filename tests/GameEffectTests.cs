// The plug-in's effects that reach the game through its Harmony patches, driven through the
// game's own methods and inputs.
using System.Linq;
using BonfireSilksong;
using BonfireSilksong.Leveling;
using BonfireSilksong.Teleport;
using HarmonyLib;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins with Game.Start, which resets player data, status and scene, because all tests
/// share one static game world.
/// </summary>
public class StatEffectTests
{
    /// <summary>
    /// The hero's input actions; a Press takes effect on the next frame the test runs.
    /// </summary>
    private static HeroActions Actions => GameManager.instance.inputHandler.inputActions;
    /// <summary>
    /// Reads one of the hero's private float fields by name through Harmony's Traverse, so the test
    /// can check values the game keeps private.
    /// </summary>
    private static float HeroField(string name) => Traverse.Create(HeroController.instance).Field<float>(name).Value;

    [Fact]
    public void Dexterity_DividesEachAttacksCooldownAndDuration_ByTheAttackSpeed()
    {
        Game.Start();
        Game.Frames(30);
        Bonfire.Instance.Status.DexterityStat = 10;
        // Two attacks in a row show that the division is applied to each attack and not
        // compounded: the second attack must give the same values as the first.
        for (int attack = 0; attack < 2; attack++)
        {
            Actions.Attack.Press();
            Game.Frames(1);
            // 0.41 and 0.35 are the unmodded cooldown and duration; the fast-travel test sees the
            // plain 0.41.
            Assert.Equal(0.41f / DexterityStat.AttackSpeed(10), HeroField("attack_cooldown"), 4);
            Assert.Equal(0.35f / DexterityStat.AttackSpeed(10), HeroField("attackDuration"), 4);
            // Thirty frames let the first attack finish before the second press.
            Game.Frames(30);
        }
    }

    [Fact]
    public void Taunt_WithWeaversLight_IsRefunded_AndPulsesTheAuraOnEnemiesInRange()
    {
        Game.Start();
        // Placed 20 units away as the out-of-range control, this enemy must keep all 20 of its hp.
        var far = GameWorld.Enemy("Far", new Vector3(20, 0, 0));
        Game.Frames(1);
        Actions.Taunt.Press();
        Game.Frames(2);
        // Without Intelligence the taunt costs one silk, taking it from 5 to 4, and starts no
        // aura.
        Assert.Equal(4, PlayerData.instance.silk);
        Assert.False(IntelligenceStat.WeaverAuraActive);

        // Intelligence 1 with aura mode 1 makes the next taunt a Weaver's Light taunt; silk goes
        // from 4 to 3.
        Bonfire.Instance.Status.IntelligenceStat = 1;
        Bonfire.Instance.Status.WeaverAuraMode = 1;
        Actions.Taunt.Press();
        Game.Frames(2);
        Assert.True(IntelligenceStat.WeaverAuraTaunt);
        Assert.Equal(3, PlayerData.instance.silk);
        // The scene's Mossgrub, which starts at 20 hp, loses exactly the aura's base damage.
        Assert.Equal(20 - IntelligenceStat.WeaverAuraBaseDamage, Game.Enemy("Mossgrub").hp);
        Assert.Equal(20, far.hp);
    }

    [Fact]
    public void NeedleCharge_AutoReleasesAtTheStrengthChargeTime()
    {
        Game.Start();
        var status = Bonfire.Instance.Status;
        status.StrengthStat = 5;
        status.AutoReleaseNeedleStrike = true;
        // This is the hero's PlayMaker FSM named "Nail Arts". Forcing it to Idle makes the charge
        // start from a known state.
        var nailArts = HeroController.instance.GetComponents<PlayMakerFSM>().Single(f => f.FsmName == "Nail Arts");
        nailArts.SetState("Idle");
        Actions.Attack.Press();
        // IsPressed keeps the button held across frames after the Press. The finally block lets it
        // go, so later tests do not start with attack held.
        Actions.Attack.IsPressed = true;
        try
        {
            // At Strength 5 the charge is still running after 60 frames and has released into Nail
            // Art within 70.
            Game.Frames(60);
            Assert.Equal("Charging", nailArts.ActiveStateName);
            Game.Frames(10);
            Assert.Equal("Nail Art", nailArts.ActiveStateName);
        }
        finally { Actions.Attack.IsPressed = false; }
    }

    [Fact]
    public void DamageOverTime_IsDoubled_PastTheDotMilestone()
    {
        Game.Start();
        var grub = Game.Enemy("Mossgrub");
        // An unmodded 3-damage tick takes the grub from 20 to 17.
        grub.TakeDamageOverTime(new HitInstance { DamageDealt = 3, IsHeroDamage = true });
        Assert.Equal(17, grub.hp);
        var pd = PlayerData.instance;
        // Setting these three defeated flags passes the milestone, so the next 3-damage tick takes
        // 6, from 17 to 11.
        pd.defeatedZapCoreEnemy = pd.defeatedDockForemen = pd.defeatedRoachkeeperChef = true;
        grub.TakeDamageOverTime(new HitInstance { DamageDealt = 3, IsHeroDamage = true });
        Assert.Equal(11, grub.hp);
    }

    [Fact]
    public void ToolRefunds_SilkshotCostsNoSilkAtArtifice5_StraightPinRefillsWithPinwielder()
    {
        Game.Start();
        var hero = HeroController.instance;
        var silkshot = ToolItemManager.GetToolByName("WebShot Forge");
        var pin = ToolItemManager.GetToolByName("Straight Pin");
        // Both tools start at 5, so a use or a refill shows up in the counts.
        pin.amount = silkshot.amount = 5;
        hero.ThrowTool(silkshot);
        hero.ThrowTool(pin);
        // Unmodded, Silkshot costs one silk (5 to 4) and the pin uses one of its 5.
        Assert.Equal(4, PlayerData.instance.silk);
        Assert.Equal(4, pin.amount);
        var status = Bonfire.Instance.Status;
        // With Artifice 5, Silkshot is free and silk stays at 4. With Luck 5 and Pinwielder on,
        // the pin is back at its maxAmount.
        status.ArtificeStat = 5;
        status.LuckStat = 5;
        status.PinwielderEnabled = true;
        hero.ThrowTool(silkshot);
        hero.ThrowTool(pin);
        Assert.Equal(4, PlayerData.instance.silk);
        Assert.Equal(pin.maxAmount, pin.amount);
        // At 30 a Quick Sling throw counts its projectile as a copy; it queues no endless throws.
        status.ArtificeStat = 30;
        // QuickSlingTool is a shared global, so it is switched off before the assertion; a failing
        // check then cannot leave it on.
        GlobalSettings.Gameplay.QuickSlingTool.equipped = true;
        int throws = hero.toolThrows;
        hero.ThrowTool(pin);
        Game.Frames(20);
        GlobalSettings.Gameplay.QuickSlingTool.equipped = false;
        // Over the twenty frames the hero's throw counter must rise by only one or two.
        Assert.InRange(hero.toolThrows - throws, 1, 2);
    }

    [Fact]
    public void ClawlineSeventhHit_ThrowsTheNeedle_AndStillLandsWithoutIt()
    {
        Game.Start();
        Bonfire.Instance.Status.DexterityStat = 25;
        var grub = Game.Enemy("Mossgrub");
        // The needle is found by its child name under the hero; the second round renames it so
        // that this lookup fails.
        var needle = HeroController.instance.transform.Find("Needle Throw");
        var clawline = GameWorld.Hitbox("Harpoon Damager");
        for (int round = 0; round < 2; round++)
        {
            // Zeroing the velocity each round means a throw shows up as a fresh x velocity of 30.
            needle.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            grub.hp = 500;
            for (int hit = 0; hit < DexterityStat.ClawlineHitLimit; hit++) clawline.DoDamage(grub.gameObject);
            // Round 0 expects the throw. Round 1 expects no movement, because the needle was
            // renamed to Gone.
            Assert.Equal(round == 0 ? 30f : 0f, needle.GetComponent<Rigidbody2D>().velocity.x);
            // In both rounds the grub, raised to 500 hp, must lose more than 6 times 8, so the
            // hits still land when no needle is found.
            Assert.True(grub.hp < 500 - 6 * 8);
            needle.name = "Gone";
        }
        // Restores the name, so later tests that share the hero can find the needle.
        needle.name = "Needle Throw";
    }
}

public class SummonsAndSceneTests
{
    [Fact]
    public void Needolin_TogglesTheSummons_AndASecondOfPlayBlocksThem()
    {
        Game.Start();
        PlayerData.instance.hasNeedolin = true;
        Bonfire.Instance.Status.WisdomStat = 15;
        Bonfire.Instance.Status.CogflyWarriorEnabled = true;
        var needolin = GameManager.instance.inputHandler.inputActions.DreamNail;
        // Holds the Needolin for the given frames, then releases it and runs two more frames.
        void Play(int frames)
        {
            needolin.Press();
            needolin.IsPressed = true;
            Game.Frames(frames);
            needolin.IsPressed = false;
            Game.Frames(2);
        }
        Game.Frames();
        // With Wisdom 15 and the Cogfly setting on, exactly one ClockworkHatchling is present.
        Assert.Single(Object.FindObjectsByType<ClockworkHatchling>(FindObjectsSortMode.None));
        // A one-frame play sets BlockSummons and removes the hatchling. A 30-frame play clears the
        // flag, and a 70-frame play sets it again.
        Play(1);
        Assert.True(WisdomStat.BlockSummons);
        Assert.Empty(Object.FindObjectsByType<ClockworkHatchling>(FindObjectsSortMode.None));
        Play(30);
        Assert.False(WisdomStat.BlockSummons);
        Play(70);
        Assert.True(WisdomStat.BlockSummons);
    }

    [Fact]
    public void SceneTransition_ForgetsTheTrackedEnemies()
    {
        Game.Start();
        // The scene load in Game.Start registered the grub's max hp; BeginSceneTransition alone,
        // with no frame run, must empty the map.
        Assert.True(EnemyHealth.EnemyMaxHp.ContainsKey(Game.Enemy("Mossgrub")));
        GameManager.instance.BeginSceneTransition("Tut_03");
        Assert.Empty(EnemyHealth.EnemyMaxHp);
    }

    [Fact]
    public void FastTravelScreen_BlocksTheHerosInput()
    {
        Game.Start();
        var attack = GameManager.instance.inputHandler.inputActions.Attack;
        Game.SitAtBench();
        Game.Frames(400);
        Game.Click("Fast Travel");
        Game.Frames(3);
        Assert.True(TeleportGUI.FastTravelDisplay);
        attack.Press();
        Game.Frames(1);
        // While the travel screen is open, the attack press leaves the cooldown at 0, so the hero
        // never attacked.
        Assert.Equal(0f, Traverse.Create(HeroController.instance).Field<float>("attack_cooldown").Value);
        Game.Click("Close");
        Game.Frames(30);
        attack.Press();
        Game.Frames(1);
        // After Close and 30 frames, the same press gives the plain 0.41 cooldown.
        Assert.Equal(0.41f, Traverse.Create(HeroController.instance).Field<float>("attack_cooldown").Value);
    }

    [Fact]
    public void ShardsRefillAtABench_FromLevel15()
    {
        Game.Start();
        var pd = PlayerData.instance;
        pd.defeatedCogworkDancers = true;
        pd.ShellShards = 10;
        // Strength 13 leaves the shards at 10 on sitting down. Raising it to 14 while still seated
        // fills them to the cap on the next frame, so the check is not made only when sitting
        // down.
        Bonfire.Instance.Status.StrengthStat = 13;
        Game.SitAtBench();
        Assert.Equal(10, pd.ShellShards);
        Bonfire.Instance.Status.StrengthStat = 14;
        Game.Frames(1);
        Assert.Equal(GlobalSettings.Gameplay.GetCurrencyCap(CurrencyType.Shard), pd.ShellShards);
        // Off the bench, shards set back to 10 stay at 10.
        Game.SitAtBench(false);
        pd.ShellShards = 10;
        Game.Frames();
        Assert.Equal(10, pd.ShellShards);
    }

    [Fact]
    public void DeliveryOptions_StopTheItemsHitsAndTheTimer()
    {
        Game.Start();
        // HitsTaken and TimeLeft are static, so the test sets both itself.
        DeliveryQuestItem.HitsTaken = 0;
        DeliveryQuestItem.TimeLeft = 10f;
        // Unmodded, all 100 hits count, and 60 frames take the timer from 10 to 9.
        DeliveryQuestItem.TakeHit(100);
        Game.Frames(60);
        Assert.Equal(100, DeliveryQuestItem.HitsTaken);
        Assert.Equal(9f, DeliveryQuestItem.TimeLeft, 2);
        // With both options on, the same hit and frames leave both values at 100 and 9.
        Bonfire.Instance.Status.DeliveryQuestsRemoveDamage = Bonfire.Instance.Status.DeliveryQuestsRemoveTimer = true;
        DeliveryQuestItem.TakeHit(100);
        Game.Frames(60);
        Assert.Equal(100, DeliveryQuestItem.HitsTaken);
        Assert.Equal(9f, DeliveryQuestItem.TimeLeft, 2);
    }

    [Fact]
    public void ReflectBind_HealsBlueMasksUpToTheCap_RespawnRefillsThem()
    {
        Game.Start();
        var pd = PlayerData.instance;
        Bonfire.Instance.Status.ResilienceStat = 10;
        Bonfire.Instance.Status.BlueMaskState = (int)BlueState.REFLECT;
        // The bind leaves normal health at 2 and sets blue masks from 3 to BlueMasks(10).
        pd.health = 2;
        pd.healthBlue = 3;
        HeroController.instance.BindCompleted();
        Assert.Equal(2, pd.health);
        Assert.Equal(ResilienceStat.BlueMasks(10), pd.healthBlue);
        // With blue masks emptied, a respawn at the Tut_01 bench must refill them to the same
        // count within 200 frames.
        pd.healthBlue = 0;
        pd.tempRespawnScene = "Tut_01";
        pd.tempRespawnMarker = "RestBench";
        GameManager.instance.ReadyForRespawn(false);
        Game.Frames(200);
        Assert.Equal(ResilienceStat.BlueMasks(10), pd.healthBlue);
    }
}
