// Stand-in for the game's own assembly (Assembly-CSharp): the game types the plug-in reads, writes
// and patches, with only the members src/ calls. Methods the plug-in patches hold plain game-side
// behaviour and are kept out of line (NoInlining) so Harmony's patches really run. Nothing is drawn
// or animated; hits, drops, silk, health, tools, crests, map pins and respawning keep real values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum AttackTypes { Nail, Generic, Spell, Heavy }
public enum HitSilkGeneration { Full, FirstHit, None }
public enum CurrencyType { Money, Shard }
public enum ToolItemType { Red, Blue, Yellow, Skill }
public enum NailElements { None, Fire, Poison }
public class EnemyHitEffectsProfile { public enum EffectsTypes { None, Minimal, Full, Burning } }

public struct HitInstance
{
    public GameObject Source;
    public AttackTypes AttackType;
    public int DamageDealt;
    public float Direction, MagnitudeMultiplier, Multiplier;
    public bool IsFirstHit, IsHeroDamage;
    public EnemyHitEffectsProfile.EffectsTypes HitEffectsType;
    public HitSilkGeneration SilkGeneration;
    public ToolItem RepresentingTool;
    public NailElements NailElement;
    public bool IsNailDamage => AttackType == AttackTypes.Nail;
}

public class HealthManager : MonoBehaviour
{
    public int hp = 10;
    public bool isDead;
    private int smallGeoDrops, mediumGeoDrops, largeGeoDrops, shellShardDrops;
    public void SetGeoSmall(int n) => smallGeoDrops = n;
    public void SetGeoMedium(int n) => mediumGeoDrops = n;
    public void SetGeoLarge(int n) => largeGeoDrops = n;
    public void SetShellShards(int n) => shellShardDrops = n;
    [MethodImpl(MethodImplOptions.NoInlining)] private void Start() { }
    public void Hit(HitInstance hit) { if (!isDead) TakeDamage(hit); }
    /// <summary>Every hit deals its damage scaled by its multiplier.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(HitInstance hit)
    {
        hp -= Mathf.RoundToInt(hit.DamageDealt * hit.Multiplier);
        if (hp <= 0) Die();
    }
    /// <summary>A tick of damage over time (burning, poison) on the enemy.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamageOverTime(HitInstance hit)
    {
        hp -= hit.DamageDealt;
        if (hp <= 0) Die();
    }
    /// <summary>Drops are collected at once: small 1, medium 5, large 15 rosaries each.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Die()
    {
        if (isDead) return;
        isDead = true; hp = 0;
        HeroController.instance?.AddGeo(smallGeoDrops + mediumGeoDrops * 5 + largeGeoDrops * 15);
        if (PlayerData.instance != null) PlayerData.instance.ShellShards += shellShardDrops;
        gameObject.SetActive(false);
    }
}

/// <summary>A hitbox of the hero's attacks; DoDamage hits a target with the attack's damage.</summary>
public class DamageEnemies : MonoBehaviour
{
    public AttackTypes attackType = AttackTypes.Nail;
    public int damageDealt = 1;
    public ToolItem RepresentingTool;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDamage(GameObject target)
    {
        int damage = attackType == AttackTypes.Nail ? PlayerData.instance.nailDamage : damageDealt;
        target.GetComponent<HealthManager>()?.Hit(new HitInstance
        {
            Source = gameObject, AttackType = attackType, DamageDealt = damage, Multiplier = 1f,
            IsHeroDamage = true, IsFirstHit = true, RepresentingTool = RepresentingTool,
        });
    }
}

public class PlayerData
{
    public static PlayerData instance { get; set; }
    public int health = 5, maxHealthBase = 5, healthBlue, silk, silkMax = 9, geo, ShellShards, nailUpgrades, tempRespawnType, MapCount;
    public string respawnScene = "", respawnMarkerName = "", tempRespawnScene = "", tempRespawnMarker = "", CurrentCrestID = "Hunter";
    public bool atBench, isInventoryOpen, blackThreadWorld, completedAbyssAscent, hasNeedolin, hasPinBench, hasSilkBossNeedle, HasAnyMap,
        IsAnyCursed, IsSilkSpoolBroken, LightningToolToggle, BelltownHouseUnlocked, BelltownHouseVisited, UnlockedFastTravelTeleport,
        HasSeenEvaHeal, DefeatedSwampShaman, CollectedHeartHunter, CollectedHeartFlower, CollectedHeartCoral, CollectedHeartClover,
        defeatedZapCoreEnemy, defeatedRoachkeeperChef, defeatedMossMother, defeatedDockForemen, defeatedCogworkDancers, defeatedBellBeast,
        slab_cloak_battle_completed, silkFarmAbyssCoresCleared;
    public int fleaGames_juggling_highscore, fleaGames_bouncing_highscore, fleaGames_dodging_highscore;
    public GlobalEnums.PermadeathModes permadeathMode;
    public List<string> scenesVisited = new();
    public int nailDamage { [MethodImpl(MethodImplOptions.NoInlining)] get { return 5 + nailUpgrades * 4; } }
    public int CurrentMaxHealth => maxHealthBase;
    public int CurrentSilkMax => CurrentSilkMaxBasic;
    public int CurrentSilkMaxBasic { [MethodImpl(MethodImplOptions.NoInlining)] get { return silkMax; } }
    public int SilkSkillCost { [MethodImpl(MethodImplOptions.NoInlining)] get { return 4; } }
    public bool FleaGamesIsJugglingChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_juggling_highscore > 30; } }
    public bool FleaGamesIsJugglingSethChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_juggling_highscore > 55; } }
    public bool FleaGamesIsBouncingChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_bouncing_highscore > 42; } }
    public bool FleaGamesIsBouncingSethChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_bouncing_highscore > 68; } }
    public bool FleaGamesIsDodgingChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_dodging_highscore > 64; } }
    public bool FleaGamesIsDodgingSethChampion { [MethodImpl(MethodImplOptions.NoInlining)] get { return fleaGames_dodging_highscore > 90; } }
    /// <summary>Blue health is lost first, then masks.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeHealth(int amount, bool hasBlueHealth = false, bool allowFracturedMaskBreak = false)
    {
        int fromBlue = Math.Min(healthBlue, Math.Max(amount, 0));
        healthBlue -= fromBlue;
        health = Math.Max(0, health - (amount - fromBlue));
    }
}

public class HeroControllerState { public bool dead, isBinding, onGround = true, nailCharging, nailCharged, needolinPlaying; }
public class HeroControllerConfig { }
public enum AttackDirection { normal, upward, downward }

public class HeroController : MonoBehaviour
{
    public static HeroController instance;
    public HeroControllerState cState = new();
    public HeroControllerConfig Config = new();
    public PlayerData playerData => PlayerData.instance;
    public PlayMakerFSM proxyFSM;
    public GameObject luckyDiceShieldEffectPrefab, takeHitBlackHealthNullifyPrefab, takeHitDoubleBlackThreadEffectPrefab;
    public bool IsGravityApplied = true, IsInLifebloodState, IsUsingQuickening, paused;
    public int toolThrows;
    private float attack_cooldown, attackDuration, quickeningTimeLeft, nailChargeTimer;
    private ToolItem willThrowTool;
    private bool queuedAutoThrowTool;
    private void Awake() { instance = this; proxyFSM = gameObject.AddComponent<PlayMakerFSM>(); proxyFSM.FsmName = "ProxyFSM"; }
    /// <summary>
    /// Each frame the attack cooldown and the flea brew run down, a held attack charges the needle
    /// (charging from NailChargeBeginTime, charged at NailChargeTime), a queued tool is thrown
    /// again, and then the hero's input is read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        float dt = Time.deltaTime;
        attack_cooldown = Math.Max(0f, attack_cooldown - dt);
        if (IsUsingQuickening && (quickeningTimeLeft -= dt) <= 0f) IsUsingQuickening = false;
        nailChargeTimer = GameManager.instance.inputHandler.inputActions.Attack.IsPressed ? nailChargeTimer + dt : 0f;
        cState.nailCharging = nailChargeTimer >= NailChargeBeginTime;
        cState.nailCharged = nailChargeTimer >= NailChargeTime;
        if (queuedAutoThrowTool) { queuedAutoThrowTool = false; ThrowTool(willThrowTool); }
        LookForInput();
    }
    /// <summary>Attack starts a slash once the cooldown is over; the Needolin plays while its button is held.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LookForInput()
    {
        var actions = GameManager.instance.inputHandler.inputActions;
        if (actions.Attack.WasPressed && attack_cooldown <= 0f) Attack(AttackDirection.normal);
        if (actions.DreamNail.WasPressed && playerData.hasNeedolin) StartNeedolin();
        else if (cState.needolinPlaying && !actions.DreamNail.IsPressed) StopNeedolin();
    }
    /// <summary>A slash lasts attackDuration; the next one waits for attack_cooldown.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Attack(AttackDirection attackDir) { attack_cooldown = 0.41f; attackDuration = 0.35f; }
    public float NailChargeTime { [MethodImpl(MethodImplOptions.NoInlining)] get { return 1.35f; } }
    public float NailChargeBeginTime { [MethodImpl(MethodImplOptions.NoInlining)] get { return 0.5f; } }
    [MethodImpl(MethodImplOptions.NoInlining)] public void StartNeedolin() => cState.needolinPlaying = true;
    [MethodImpl(MethodImplOptions.NoInlining)] public void StopNeedolin() => cState.needolinPlaying = false;
    public bool IsPaused() => paused;
    public bool CanBind() => playerData.silk >= 9 && !cState.isBinding;
    public bool CanTakeDamage() => !cState.dead;
    public void AddGeo(int amount) => playerData.geo += amount;
    public void TakeGeo(int amount) => playerData.geo = Math.Max(0, playerData.geo - amount);
    public void AddHealth(int amount) => playerData.health = Math.Min(playerData.CurrentMaxHealth, playerData.health + amount);
    public void AddSilk(int amount, bool heroEffect = true) => playerData.silk = Math.Min(playerData.CurrentSilkMax, playerData.silk + amount);
    public void TakeSilk(int amount) => TakeSilk(amount, SilkSpool.SilkTakeSource.Normal);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeSilk(int amount, SilkSpool.SilkTakeSource source) => playerData.silk = Math.Max(0, playerData.silk - amount);
    /// <summary>A finished bind heals three masks.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void BindCompleted() => AddHealth(3);
    /// <summary>The Clawline's harpoon dash costs one silk.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void HarpoonDash() => TakeSilk(1);
    /// <summary>Equipped tools are read again; blue health follows them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void CharmUpdate() => UpdateBlueHealth();
    /// <summary>Blue health comes from equipped tools, and none of the stand-in's give any.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void UpdateBlueHealth() => playerData.healthBlue = 0;
    /// <summary>A tool can be thrown while it has charges and the hero has the silk it costs.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanThrowTool(ToolItem tool) => tool.amount > 0 && playerData.silk >= tool.SilkCost;
    /// <summary>Throws a tool that can be thrown: it uses one charge and its silk cost.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ThrowTool(ToolItem tool)
    {
        willThrowTool = tool != null && CanThrowTool(tool) ? tool : null;
        if (willThrowTool == null) return;
        toolThrows++;
        tool.amount = Math.Max(0, tool.amount - 1);
        if (tool.SilkCost > 0) TakeSilk(tool.SilkCost);
    }
    [MethodImpl(MethodImplOptions.NoInlining)] public void TakeDamage(GameObject go, GlobalEnums.HazardType hazardType, int damageAmount = 1)
    {
        if (CanTakeDamage()) playerData.TakeHealth(damageAmount);
    }
    /// <summary>Runs once the hero stands in a newly loaded scene.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void FinishedEnteringScene() { }
}

public class SpriteFlash : MonoBehaviour
{
    public string lastFlash;
    public void FlashGrimmflame() => lastFlash = nameof(FlashGrimmflame);
    public void FlashShadowRecharge() => lastFlash = nameof(FlashShadowRecharge);
    public void flashFocusHeal() => lastFlash = nameof(flashFocusHeal);
}

public class ClockworkHatchling : MonoBehaviour
{
    private int hpCurrent = 3;
    private float cooldownTimer;
    [MethodImpl(MethodImplOptions.NoInlining)] public void HitLanded() { hpCurrent--; }
    [MethodImpl(MethodImplOptions.NoInlining)] public void StartAttackCooldown() { cooldownTimer = 2f; }
    public void ClearEffects() => gameObject.SetActive(false);
}

/// <summary>
/// The Wispfire Lantern, active while its tool is equipped: after a start delay, and then after
/// each cooldown, it spawns a wisp that takes one silk.
/// </summary>
public class HeroWispLantern : MonoBehaviour
{
    private TeamCherry.SharedUtils.MinMaxFloat wispSpawnStartDelay = new() { Start = 1f, End = 2f }, wispSpawnCooldown = new() { Start = 3f, End = 5f };
    private float spawnTimer;
    public int wispsSpawned;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() => spawnTimer = UnityEngine.Random.Range(wispSpawnStartDelay.Start, wispSpawnStartDelay.End);
    private void Update()
    {
        if ((spawnTimer -= Time.deltaTime) > 0f) return;
        SpawnWisp();
        spawnTimer = UnityEngine.Random.Range(wispSpawnCooldown.Start, wispSpawnCooldown.End);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SpawnWisp()
    {
        wispsSpawned++;
        HeroController.instance.TakeSilk(1, SilkSpool.SilkTakeSource.WISP_LANTERN);
    }
}
namespace TeamCherry.SharedUtils { public struct MinMaxFloat { public float Start, End; } }
/// <summary>The needle's element (Flintslate makes it Fire) wears off when its time runs out.</summary>
public class HeroNailImbuement : MonoBehaviour
{
    public NailElements CurrentElement;
    private float imbuementTimeLeft;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (CurrentElement != NailElements.None && (imbuementTimeLeft -= Time.deltaTime) <= 0f) CurrentElement = NailElements.None;
    }
}

public class NailAttackBase : MonoBehaviour
{
    public bool slashing;
    [MethodImpl(MethodImplOptions.NoInlining)] public virtual void OnSlashStarting() { slashing = true; }
}

public class SilkSpool : MonoBehaviour
{
    public enum SilkTakeSource { Normal, WISP_LANTERN }
    public float bindCost = 9f;
    public int drawn;
    public float BindCost { [MethodImpl(MethodImplOptions.NoInlining)] get { return bindCost; } }
    public void DrawSpool() => drawn++;
}

public class ScriptableObjectLike : UnityEngine.Object { }

public class ToolItem : ScriptableObjectLike
{
    [Serializable] public class UsageOptions { public GameObject ThrowPrefab; }
    public class Data { public bool IsUnlocked; }
    public ToolItemType Type;
    public Data SavedData = new();
    public bool equipped, equippedHud, autoReplenished, reloadable = true;
    public int amount, maxAmount = 10, SilkCost;
    public bool IsEquipped { [MethodImpl(MethodImplOptions.NoInlining)] get { return equipped; } }
    public bool IsEquippedHud => equippedHud;
    public bool IsAutoReplenished() => autoReplenished;
    public bool CanReload() => reloadable && amount < maxAmount;
    public void CollectFree(int n) => amount = Math.Min(maxAmount, amount + n);
}
public class ToolItemBasic : ToolItem { private UsageOptions usageOptions = new(); }
public class ToolItemToggleState : ToolItem
{
    public class State { public UsageOptions Usage = new(); }
    private State onState = new();
}

public static class ToolItemManager
{
    public static Dictionary<ToolItem, int> storage = new();
    public static ToolItem GetToolByName(string name) => Resources.FindObjectsOfTypeAll<ToolItem>().FirstOrDefault(t => t.name == name);
    public static bool IsToolEquipped(string name) => GetToolByName(name)?.IsEquipped ?? false;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetToolStorageAmount(ToolItem tool) => tool != null && storage.TryGetValue(tool, out int n) ? n : 0;
}

public class ToolCrest : ScriptableObjectLike
{
    public struct SlotInfo { public bool IsLocked; }
    public bool IsUnlocked;
    public SlotInfo[] Slots = new SlotInfo[0];
    public void Unlock() => IsUnlocked = true;
}

public class CollectableItem : ScriptableObjectLike
{
    public int CollectedAmount;
    public void Take(int amount, bool showCounter) => CollectedAmount = Math.Max(0, CollectedAmount - amount);
}
public class CollectableRelic : ScriptableObjectLike { public class Data { public bool IsDeposited; } public Data SavedData = new(); }
public class CollectableItemRelicType : ScriptableObjectLike { public List<CollectableRelic> Relics = new(); }
/// <summary>The item carried on a delivery quest: hits wear it down and its timer runs down each frame.</summary>
public static class DeliveryQuestItem
{
    public static int HitsTaken;
    public static float TimeLeft;
    [MethodImpl(MethodImplOptions.NoInlining)] public static void TakeHit(int amount) => HitsTaken += amount;
    [MethodImpl(MethodImplOptions.NoInlining)] public static void UpdateTimer(float dt) => TimeLeft = Math.Max(0f, TimeLeft - dt);
}

/// <summary>A HUD counter showing the rosaries or the shell shards.</summary>
public class CurrencyCounter : MonoBehaviour
{
    public CurrencyType currencyType;
    public int shown;
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() => shown = currencyType == CurrencyType.Money ? PlayerData.instance.geo : PlayerData.instance.ShellShards;
}

/// <summary>Dropped rosaries and shards; while the magnet is on they fly to the hero.</summary>
public static class CurrencyObjectBase
{
    public static bool IsMagnetActive { [MethodImpl(MethodImplOptions.NoInlining)] get { return ToolItemManager.IsToolEquipped("Rosary Magnet"); } }
}

public static class ObjectPool
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool stealActiveSpawned)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        if (parent != null) go.transform.SetParent(parent);
        go.SetActive(true);
        return go;
    }
    public static GameObject Spawn(this GameObject prefab, Vector3 position) => Spawn(prefab, null, position, Quaternion.identity, false);
    public static void Recycle(this GameObject go) => go.SetActive(false);
}
public static class PersonalObjectPool
{
    public static readonly Dictionary<GameObject, int> Pooled = new();
    public static void EnsurePooledInScene(GameObject owner, GameObject prefab, int amount = 1, bool createParents = true, bool trimExcess = false, bool shared = false)
        => Pooled[prefab] = Math.Max(amount, Pooled.TryGetValue(prefab, out int n) ? n : 0);
}
public static class TransformExtensions
{
    public static void SetScaleX(this Transform t, float x) => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z);
    public static void SetScaleY(this Transform t, float y) => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z);
}

public static class EventRegisterEvents { public const string AddQueuedBlueHealth = "ADD QUEUED BLUE HEALTH"; }
/// <summary>Game-wide events; the queued blue health is added when its event is sent.</summary>
public static class EventRegister
{
    public static readonly List<string> Sent = new();
    public static void SendEvent(string eventName, GameObject sender = null)
    {
        Sent.Add(eventName);
        var gm = GameManager.instance;
        if (eventName == EventRegisterEvents.AddQueuedBlueHealth && gm != null)
        {
            PlayerData.instance.healthBlue += gm.QueuedBlueHealth;
            gm.QueuedBlueHealth = 0;
        }
    }
}

public class HeroActions
{
    public InControl.PlayerAction Jump = new(), Attack = new(), Taunt = new(), Cast = new(), QuickCast = new(), DreamNail = new(),
        OpenInventory = new(), OpenInventoryMap = new(), OpenInventoryJournal = new(), OpenInventoryTools = new(),
        OpenInventoryQuests = new(), QuickMap = new(), MenuCancel = new(), PaneLeft = new(), PaneRight = new(),
        RsUp = new(), RsDown = new(), RsLeft = new(), RsRight = new();
    public InControl.InputDevice ActiveDevice = new();
}
public class GameController { public bool IsAttached; }
public class InputHandler : MonoBehaviour { public HeroActions inputActions = new(); public GameController gameController = new(); }

public class AudioManager : MonoBehaviour
{
    public bool musicPlaying = true, atmosPlaying = true;
    public void StopAndClearMusic() => musicPlaying = false;
    public void StopAndClearAtmos() => atmosPlaying = false;
}
public class GameCameras : MonoBehaviour { public static GameCameras instance; public SilkSpool silkSpool; }

public class GameMapScene : MonoBehaviour { public string Name => name; }
public class MapPin : MonoBehaviour
{
    private static List<MapPin> _activePins = new();
    private GameMapScene parentScene;
    public bool IsActive = true;
    private void Awake() { _activePins.Add(this); parentScene = GetComponentInParentScene(); }
    private GameMapScene GetComponentInParentScene()
    {
        for (var t = transform.parent; t != null; t = t.parent)
            if (t.GetComponent<GameMapScene>() is GameMapScene s) return s;
        return null;
    }
}
public class GameMap : MonoBehaviour
{
    public void UpdateMapPosition(Vector2 pos) => transform.localPosition = new Vector3(pos.x, pos.y, 0);
}
public class InventoryPaneInput : MonoBehaviour { }
public class InventoryPaneList : MonoBehaviour
{
    private static InventoryPaneList _instance;
    public bool CloseBlocked;
    private void Awake() => _instance = this;
}

public class RespawnMarker : MonoBehaviour
{
    public static readonly List<RespawnMarker> Markers = new();
    private void Awake() => Markers.Add(this);
    private void OnDestroy() => Markers.Remove(this);
}
public class SceneTeleportMap
{
    public class SceneInfo { public List<string> TransitionGates = new(), RespawnPoints = new(); }
    public static Dictionary<string, SceneInfo> Map = new();
    public static Dictionary<string, SceneInfo> GetTeleportMap() => Map;
}

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public GlobalEnums.GameState GameState = GlobalEnums.GameState.PLAYING;
    public PlayerData playerData => PlayerData.instance;
    public HeroController hero_ctrl;
    public InputHandler inputHandler;
    public PlayMakerFSM inventoryFSM;
    public GameCameras gameCams;
    public GameMap gameMap;
    public AudioManager AudioManager;
    public bool isPaused, RespawningHero;
    public int profileID = 1, QueuedBlueHealth, saves;
    public GlobalEnums.MapZone mapZone;
    private bool needFirstFadeIn;
    private void Awake() => instance = this;
    private void Update() => DeliveryQuestItem.UpdateTimer(Time.deltaTime);
    public string GetSceneNameString() => SceneManager.GetActiveScene().name;
    public GlobalEnums.MapZone GetCurrentMapZoneEnum() => mapZone;
    public bool IsGameplayScene() => GetSceneNameString() is string s && s != "Menu_Title" && s != "Quit_To_Menu";
    public bool IsMemoryScene() => GetSceneNameString()?.StartsWith("Memory") ?? false;
    public void SaveGame(Action<bool> callback) { saves++; callback?.Invoke(true); }
    /// <summary>Respawns the hero at the temporary respawn scene and marker.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReadyForRespawn(bool isFirstLevelForPlayer)
    {
        RespawningHero = true;
        SceneManager.LoadScene(playerData.tempRespawnScene);
        playerData.respawnScene = playerData.tempRespawnScene;
        EnterHero();
        hero_ctrl.cState.dead = false;
        RespawningHero = false;
        hero_ctrl.FinishedEnteringScene();
    }
    /// <summary>Leaves the scene through a gate: the next scene loads and the hero enters it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginSceneTransition(string sceneName)
    {
        GameState = GlobalEnums.GameState.EXITING_LEVEL;
        SceneManager.LoadScene(sceneName);
        GameState = GlobalEnums.GameState.PLAYING;
        hero_ctrl.FinishedEnteringScene();
    }
    /// <summary>Quits to the title screen: the game is left while its save slot is still open, then the slot closes.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReturnToMainMenu()
    {
        GameState = GlobalEnums.GameState.MAIN_MENU;
        SceneManager.LoadScene("Quit_To_Menu");
        profileID = 0;
        SceneManager.LoadScene("Menu_Title");
    }
    /// <summary>Opens a save slot from the title screen; the hero wakes at the slot's bench.</summary>
    public void LoadGame(int slot)
    {
        profileID = slot;
        GameState = GlobalEnums.GameState.PLAYING;
        playerData.tempRespawnScene = playerData.respawnScene;
        playerData.tempRespawnMarker = playerData.respawnMarkerName;
        ReadyForRespawn(true);
    }
    /// <summary>Puts the hero at the marker named by tempRespawnMarker.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterHero()
    {
        var marker = RespawnMarker.Markers.FirstOrDefault(m => m.name == playerData.tempRespawnMarker && m.gameObject.activeInHierarchy);
        if (marker != null) hero_ctrl.transform.position = marker.transform.position;
    }
}

public class SprintRaceController : MonoBehaviour
{
    public float baseSpeed = 10f;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetRaceInfo(out int raceLevel, ref float currentBaseSpeed) { raceLevel = 1; currentBaseSpeed = baseSpeed; }
}

public static class BossSceneController { public static bool IsBossScene; }

namespace GlobalEnums
{
    public enum GameState { INACTIVE, MAIN_MENU, LOADING, ENTERING_LEVEL, PLAYING, PAUSED, EXITING_LEVEL, CUTSCENE }
    public enum PermadeathModes { None, Off, On, Dead }
    public enum HazardType { NON_HAZARD, ENEMY, SPIKES, ACID, LAVA, PIT }
    public enum MapZone { NONE, MOSS_CAVE, BONETOWN, DOCKS, CITADEL, ABYSS }
}

namespace GlobalSettings
{
    public static class Gameplay
    {
        public static ToolItem CompassTool, MaggotCharm, FleaCharmTool, QuickSlingTool;
        public static int GetCurrencyCap(CurrencyType type) => type == CurrencyType.Money ? 9999 : 800;
    }
}
