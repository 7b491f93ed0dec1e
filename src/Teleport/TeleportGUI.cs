/*
 * Draws an IMGUI fast-travel menu over the inventory map and turns a chosen bench or special place
 * into a teleport. The rest-point button finds the bench's PlayMaker control, switches it to its
 * map-open state and blocks inventory tab and right-stick inputs. It then raises the static
 * FastTravelDisplay flag that gates DrawBenchFastTravelUI. While the menu is shown, the map's
 * active bench pins are scanned into two caches: a pin-to-scene-and-marker table and an
 * area-to-named-pins table. They are rebuilt whenever the first is empty or the naming style
 * changes. Picking an entry sets at most one of the selected pin or selected scene and shows a
 * confirm panel; confirming fills the temporary respawn data, closes the menu and inventory,
 * teleports and can stop the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Leveling;
using UnityEngine;
using UnityEngine.SceneManagement;
using static BonfireSilksong.Teleport.BenchTeleport;

namespace BonfireSilksong.Teleport;

/// <summary>
/// Holds the menu state for one inventory-map session; the selections and both caches are reset
/// together by CloseFastTravelMenuRoutine.
/// </summary>
public class TeleportGUI
{
    public const float StyleButtonHeight = 30f;
    public const float CloseButtonHeight = 40f;
    public const float ListSpacer = 15f;
    /// <summary>
    /// Maps each kept bench pin to the scene and respawn marker read for it during the scan; when
    /// this is empty, DrawBenchListPanel runs a rescan.
    /// </summary>
    private readonly Dictionary<MapPin, (string, string)> _benchPinScenes = new();
    /// <summary>
    /// Maps an area name to (display name, pin) pairs derived from _benchPinScenes by
    /// UpdateActiveLocationData; within an area, the order is the order in which pins were
    /// processed.
    /// </summary>
    private readonly Dictionary<string, List<(string, MapPin)>> _benchActiveLocationData = new();
    /// <summary>
    /// Reflection handle to InventoryPaneList's private static _instance, read with a null target
    /// because the field is static; a failed read ends up inside CloseInventoryMap's try block.
    /// </summary>
    private readonly FieldInfo InventoryPaneListInstanceField =
        typeof(InventoryPaneList).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)!;
    /// <summary>
    /// Mirrors styles 1 and 3; UpdateActiveLocationData and DrawSpecialLocationsForArea read it to
    /// choose custom names or scene names.
    /// </summary>
    private bool _isCustomNameStyle;
    /// <summary>
    /// Assigned only when UpdateCurrentBenchFSM succeeds; SendOpenMapFSM drives this FSM.
    /// </summary>
    private PlayMakerFSM _currentBenchFSM;
    /// <summary>
    /// Clicking a bench clears _selectedScene and clicking a special place clears this, so
    /// DoTeleport sees at most one of the two set.
    /// </summary>
    private MapPin _selectedPin;
    private string _selectedScene;
    /// <summary>
    /// Refreshed while the highlighted entry is drawn, so the confirm panel drawn later in the same
    /// pass shows the current name.
    /// </summary>
    private string _selectedFullName;
    private Vector2 _scrollPos;
    private readonly Localization _loc = Localization.Loc;

    public static float ListW => 350f;
    public static float ListH => BonfireGUI.Height * 0.7f;
    public static float ListX => 20f;
    /// <summary>
    /// Centres the list vertically: at a height of 1080, ListH is 756 and ListY is 540 − 378 = 162.
    /// </summary>
    public static float ListY => BonfireGUI.Height / 2 - ListH / 2;
    /// <summary>
    /// Static gate read by DrawBenchFastTravelUI; SendOpenMapFSM raises it and the close routine
    /// lowers it.
    /// </summary>
    public static bool FastTravelDisplay { get; private set; }

    /// <summary>
    /// Runs on Bonfire's instance because StartCoroutine needs a MonoBehaviour to host it.
    /// </summary>
    public void CloseFastTravelMenu() => Bonfire.Instance.StartCoroutine(CloseFastTravelMenuRoutine());

    // --- FAST TRAVEL BUTTON ON UI ---
    public void DrawBenchFastTravelButton()
    {
        // Orange tint for the button box; it is reset to white on click and at the end.
        GUI.backgroundColor = new(0.8f, 0.5f, 0.2f);
        GUILayout.BeginVertical("box");
        var hasMap = PlayerData.instance.HasAnyMap;
        var hasPinBench = PlayerData.instance.hasPinBench;
        var buttonText = "Fast Travel";
        var init = Bonfire.Instance.SessionInitialized;
        var data = PlayerData.instance;
        // Blocks travel in the black-thread world until fast-travel teleport is unlocked.
        var blockAct3BellBeast = data.blackThreadWorld && !data.UnlockedFastTravelTeleport;
        // Three cases decide the button. During session start-up, with the fast-travel condition
        // met, it is disabled and shows a countdown. In the blocked world it is disabled with a
        // notice. Otherwise it is enabled only when the session is ready, no windows are pending
        // and the condition holds.
        if (!init && GlobalStat.CheckFastTravelCondition)
        {
            GUI.enabled = false;
            // Rounds to whole seconds upward, e.g. 2.3 s left shows 3, so the count reaches 0 only
            // when the timer does.
            var time = (int)Mathf.Ceil(Bonfire.Instance.SessionInitTimer);
            buttonText += _loc.Get("teleport.button.inittitle", ("inittimer", time));
        }
        else if (blockAct3BellBeast)
        {
            GUI.enabled = false;
            buttonText += _loc.Get("teleport.button.act3bellbeastlocked");
        }
        else
            GUI.enabled = Bonfire.Instance.SessionInitialized && BonfireGUI.NoWindowsPending && GlobalStat.CheckFastTravelCondition;

        if (CustomCursor.Button(buttonText, GUIStyles.ButtonStyle, GUILayout.Height(CloseButtonHeight)))
        {
            CustomCursor.ResetCursorPosition();
            GUI.backgroundColor = Color.white;
            Bonfire.Log.LogDebug("[TeleportGUI] Fast travel menu open button was clicked");

            // Without any map or the bench pin the click does nothing; the vertical group is
            // closed before returning so GUILayout begin and end calls stay paired.
            if (!hasMap || !hasPinBench)
            {
                GUILayout.EndVertical();
                return;
            }

            // Fails when no active marker matches the player's respawn marker name or when that
            // marker has no Bench Control FSM.
            if (!UpdateCurrentBenchFSM())
            {
                GUILayout.EndVertical();
                return;
            }

            // Inputs are blocked in this frame, while the display flag is raised only after the
            // coroutine's short wait.
            Bonfire.Instance.StartCoroutine(SendOpenMapFSM());
            BlockInventoryInputs();
        }

        GUI.enabled = true;
        GUI.backgroundColor = Color.white;
        GUILayout.EndVertical();
    }
    /// <summary>
    /// Puts the bench FSM into its map-open state, then waits a hundredth of a real-time second
    /// before showing the menu; WaitForSecondsRealtime keeps counting even when Time.timeScale is
    /// zero.
    /// </summary>
    private IEnumerator SendOpenMapFSM()
    {
        _currentBenchFSM.SetState("Inv Map Open");
        yield return new WaitForSecondsRealtime(0.01f);
        FastTravelDisplay = true;
    }
    /// <summary>
    /// Clears the selections and both caches before closing the inventory map, so the next opening
    /// rescans pins; _selectedFullName is kept but only shown while a selection exists.
    /// </summary>
    private IEnumerator CloseFastTravelMenuRoutine()
    {
        CustomCursor.ResetCursorPosition();
        _selectedPin = null;
        _selectedScene = null;
        FastTravelDisplay = false;
        _benchPinScenes.Clear();
        _benchActiveLocationData.Clear();
        yield return CloseInventoryMap();
    }

    /// <summary>
    /// A bench selection is checked first and turned into temporary respawn data by
    /// PrepareTeleportLocation; a special place is filled by FillTeleportData. StartTeleport then
    /// runs on Bonfire's host, and this coroutine waits one real second; with nothing selected it
    /// ends at once.
    /// </summary>
    public IEnumerator DoTeleport()
    {
        if (_selectedPin != null)
        {
            CustomCursor.ResetCursorPosition();
            DeliveryQuestItem.TakeHit(100);
            PrepareTeleportLocation(_selectedPin);
            Bonfire.Instance.StartCoroutine(StartTeleport());
            yield return new WaitForSecondsRealtime(1f);
        }
        else if (_selectedScene != null)
        {
            CustomCursor.ResetCursorPosition();
            DeliveryQuestItem.TakeHit(100);
            FillTeleportData(_selectedScene);
            Bonfire.Instance.StartCoroutine(StartTeleport());
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    /// <summary>
    /// Stops music and atmosphere through the AudioManager, then looks for two music FSMs under its
    /// Music child and sends each a fast-stop event; either FSM may be absent and is then skipped.
    /// </summary>
    private static void StopAllSceneMusic()
    {
        Bonfire.Log.LogDebug($"[TeleportGUI] Stop scene music");
        var gm = GameManager.instance;
        gm.AudioManager.StopAndClearMusic();
        gm.AudioManager.StopAndClearAtmos();
        var musicObject = gm.AudioManager?.transform?
            .Find("Music");
        if (musicObject == null)
        {
            Bonfire.Log.LogDebug("Music object not found");
            return;
        }

        var restAreaFSM = musicObject
            .Find("RestArea")?
            .GetComponent<PlayMakerFSM>();
        if (restAreaFSM != null)
        {
            // The FSM is started before the event is sent, so it is running when the stop event
            // arrives.
            restAreaFSM.Fsm.Start();
            restAreaFSM.SendEventSafe("REST AREA MUSIC STOP FAST");
            Bonfire.Log.LogDebug("Rest area audio source stopped");
        }

        var caravanFSM = musicObject
            .Find("FleaCaravan")?
            .GetComponent<PlayMakerFSM>();
        if (caravanFSM != null)
        {
            caravanFSM.Fsm.Start();
            caravanFSM.SendEventSafe("FLEA MUSIC STOP FAST");
            Bonfire.Log.LogDebug("Flea caravan audio source stopped");
        }
    }
    /// <summary>
    /// Cycles the saved style 0 → 1 → 2 → 3 → 0: from 3 the increment gives 4, which is reset to 0,
    /// and any result outside 0–3 also becomes 0.
    /// </summary>
    private void ChangeBenchMenuStyle()
    {
        var style = Bonfire.Instance.Status.BenchMenuStyle;
        style = ++style;
        if (style >= 4 || style < 0)
            style = 0;
        Bonfire.Instance.Status.BenchMenuStyle = style;
    }
    // The BenchListPanel view shows:
    // - A style button (custom or scene names, plain or colored list)
    // - Title of UI
    // - Buttons that show the Town/Area of all the active bonfires (benches)
    // - Also shows all the unlocked special locations from:  TeleportData.SpecialLocations
    // - A close buttons to close the menu
    private void DrawBenchListPanel()
    {
        // Styles
        var style = Bonfire.Instance.Status.BenchMenuStyle;
        // Indexes the style label table with the saved style; the two flags below split it, with
        // styles 2 and 3 colouring the list and styles 1 and 3 using custom names.
        var styleText = TeleportData.BenchMenuStyle[style];
        var isListStyle = style == 2 || style == 3;
        var isCustomStyle = style == 1 || style == 3;
        _isCustomNameStyle = isCustomStyle;

        // Draw Top UI
        GUI.backgroundColor = Color.white;
        GUILayout.BeginHorizontal("box");
        if (CustomCursor.Button(_loc.Get("teleport.benchlist.style.text", ("styletext", styleText)), GUIStyles.ButtonStyle, GUILayout.Height(StyleButtonHeight)))
        {
            ChangeBenchMenuStyle();
            style = Bonfire.Instance.Status.BenchMenuStyle;
            _isCustomNameStyle = style == 1 || style == 3;
            // Names are baked into _benchActiveLocationData when it is built, so switching style
            // rebuilds it from a fresh scan.
            UpdateBenchPins();
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(ListSpacer);
        GUILayout.Label(_loc.Get("teleport.benchlist.title"), GUIStyles.LabelStyle,
                    GUILayout.Height(StyleButtonHeight));
        GUILayout.Space(ListSpacer);

        // List of Towns/Areas
        if (_benchPinScenes.Count == 0)
        {
            // While the scan finds nothing, this branch runs on every draw and no list is shown,
            // so the panel keeps retrying until pins appear.
            Bonfire.Log.LogDebug("Loading bench locations...");
            UpdateBenchPins();
        }
        else
        {
            _scrollPos = CustomCursor.BeginScrollViewTeleportMenu(_scrollPos);
            // Areas appear in the fixed order of OrderedBenchAreaNames, each with its own colour;
            // benches grouped under an area name missing from this table never appear.
            foreach (var (mapArea, color) in TeleportData.OrderedBenchAreaNames)
            {
                // Only show area header if this Town has at least one bench
                var anyBenchesInArea = _benchActiveLocationData.ContainsKey(mapArea);
                // Special places count only when they are unlocked and pass AbyssChecks for their
                // scene.
                var anySpecialLocationUnlocked = TeleportData.SpecialLocations
                    .Any(l => l.AreaName == mapArea
                              && l.IsUnlocked() && AbyssChecks(l.Scene));
                if (!anyBenchesInArea && !anySpecialLocationUnlocked) continue;

                // Store background for reset
                var oldColor = GUI.backgroundColor;
                var oldContentColor = GUI.color;

                // Customize background/text colors if list style is used
                Color listBackgroundColor, listTextColor, listListAreaButtonColor;
                if (isListStyle)
                {
                    // In colour style the background is brightened by 1.5 (a channel of 0.4
                    // becomes 0.6) and the text is pushed 90% toward white (0.2 becomes 0.2 + 0.9
                    // × 0.8 = 0.92).
                    listBackgroundColor = (Color)color * 1.5f;
                    listListAreaButtonColor = color;
                    listTextColor = Color.Lerp(color, Color.white, 0.9f);
                }
                else
                {
                    listBackgroundColor = oldColor;
                    listListAreaButtonColor = TeleportData.DefaultMenuColor;
                    listTextColor = oldContentColor;
                }

                // Determine Town/Area display name
                GUI.backgroundColor = listBackgroundColor;
                // GUI.color tints the area header, so it takes the area colour in list style and
                // the default menu colour otherwise.
                GUI.color = listListAreaButtonColor;
                GUILayout.Label(mapArea,
                    GUIStyles.BenchListAreaLabelStyle);
                GUILayout.Space(4);

                // Only add green bench buttons if an active bench is present in area
                // - Show active benches
                if (anyBenchesInArea)
                {
                    foreach (var (customName, pin) in _benchActiveLocationData[mapArea])
                    {
                        // Compared with the selection made in an earlier pass, so a click shows
                        // its highlight on the next draw.
                        var selected = _selectedPin == pin;
                        if (selected)
                        {
                            GUI.color = Color.white;
                            GUI.backgroundColor = new(0.8f, 0.4f, 0f);
                            _selectedFullName = mapArea + ": " + customName;
                        }
                        else
                            GUI.color = listTextColor;

                        var buttonStyle = selected ? GUIStyles.BenchListButtonSelectedStyle : GUIStyles.BenchListButtonStyle;
                        if (CustomCursor.Button(customName, buttonStyle, GUILayout.Height(StyleButtonHeight)))
                        {
                            // Picking a bench drops any special-place selection.
                            _selectedPin = pin;
                            _selectedScene = null;

                            // Center map on the selected pin
                            var gameMap = GameManager.instance.gameMap;

                            var localPinPosInMapSpace = GetBenchPinPositionInMapSpace(pin);
                            // Multiply by scale, cause the parent object has a scale of 2,2,2
                            var mapCenteredPos = localPinPosInMapSpace * gameMap.transform.localScale.x;
                            // The pin's map-space position times the map's x scale gives its
                            // offset from the map origin; negating it moves the map so the pin
                            // lands in the centre. For example, pin (3, −1) at scale 2 gives (6,
                            // −2), and the map moves to (−6, 2).
                            gameMap.UpdateMapPosition(-mapCenteredPos);
                        }
                        GUILayout.Space(2);
                        // Restores the area colours after each button, so a highlighted entry
                        // doesn't tint the next one.
                        GUI.backgroundColor = listBackgroundColor;
                        GUI.color = listTextColor;
                    }
                }

                // Add special locations (which are also added to the same Towns/Areas as benches)
                DrawSpecialLocationsForArea(mapArea, listBackgroundColor, listTextColor);

                // Reset colors after each Town/Area
                GUI.backgroundColor = oldColor;
                GUI.color = oldContentColor;
            }
            CustomCursor.EndScrollView();
            // Reset colors at the end
            GUI.backgroundColor = Color.white;
        }
        GUILayout.Space(ListSpacer);

        // Close button
        GUI.backgroundColor = Color.red;
        GUILayout.BeginHorizontal("box");
        if (CustomCursor.Button(_loc.Get("teleport.benchlist.closemenu"), GUIStyles.ButtonStyle, GUILayout.Height(CloseButtonHeight)))
        {
            CloseFastTravelMenu();
        }
        GUILayout.EndHorizontal();
    }
    // Gets all active (non-Abyssed) respawn markers -> collects custom name -> scene name -> pin data
    private void UpdateActiveLocationData()
    {
        // A scene listed in BenchStaticLocations uses the tuple's first item as display name,
        // falling back to the scene when it is empty, and its second item as the area. Other
        // scenes are grouped under "Other" with the scene as name.
        Bonfire.Log.LogDebug("[TeleportGUI] Update bench location data for active benches");
        foreach (var keyValue in _benchPinScenes)
        {
            try
            {
                var (scene, marker) = keyValue.Value;
                // Pins whose scan left no scene or marker are skipped.
                if (scene == null || marker == null) continue;
                var mapPin = keyValue.Key;
                var mappedName = scene;
                string mapArea;
                if (TeleportData.BenchStaticLocations.ContainsKey(scene))
                {
                    var (areaName, customStaticName) = TeleportData.BenchStaticLocations[scene];
                    mappedName = areaName != "" ? areaName : scene;
                    mapArea = customStaticName;
                }
                else
                {
                    mappedName = scene;
                    mapArea = "Other";
                }
                // Exceptions with duplicated bench scenenames
                // - Join Coral_25 and Slab_16 => be careful because the both RestBenches are called *** RestBench ***
                if (scene == "Slab_16" && keyValue.Value.Item2 == "RestBench (1)")
                {
                    // This scene's second bench has its own static entry under this key; without
                    // that entry the name stays Slab_16_bench, while the area stays that of
                    // Slab_16.
                    mappedName = "Slab_16_bench";
                    if (TeleportData.BenchStaticLocations.ContainsKey(mappedName))
                        mappedName = TeleportData.BenchStaticLocations[mappedName].Item1;
                }
                // - Hard-Mode additional Bone_10 bench needs more special attention because both have the same setup => Remove Tube_Hub bench instead of Bone_10 for UI
                if ((scene == "Tube_Hub" || scene == "Bone_10")
                    && keyValue.Value.Item2 == "RestBench"
                    && _benchActiveLocationData.ContainsKey(mapArea))
                {
                    Bonfire.Log.LogDebug($"# Scene '{scene}' duplicate check =>");
                    // Whichever of the two scenes is processed first under the area is kept, and a
                    // later one with the same display name is dropped; the comparison uses the
                    // mapped name, so this also applies when scene names will be shown.
                    var hasDuplicate = false;
                    foreach (var (prevName, _) in _benchActiveLocationData[mapArea])
                    {
                        if (string.Equals(prevName, mappedName))
                        {
                            Bonfire.Log.LogDebug($"Found duplicate!");
                            hasDuplicate = true;
                            break;
                        }
                        Bonfire.Log.LogDebug($"  - No duplicates found.");
                    }
                    if (hasDuplicate)
                        continue;
                }

                // Scene-name style replaces the display name only after the area lookup and the
                // duplicate check.
                if (_isCustomNameStyle == false)
                    mappedName = scene;
                // Add customizedname
                if (!_benchActiveLocationData.ContainsKey(mapArea))
                    _benchActiveLocationData.Add(mapArea, new());
                _benchActiveLocationData[mapArea].Add((mappedName, mapPin));

            }
            catch (Exception e)
            {
                // An error on one pin is logged and only that pin is left out.
                Bonfire.Log.LogError($"[UpdateActiveLocationData]: {e}");
            }
        }
    }

    // Finds the active bench and assigns its FSM to currentBenchFSM
    private bool UpdateCurrentBenchFSM()
    {
        // Find bench data
        var startBench = RespawnMarker.Markers
            .FirstOrDefault(r =>
                r.gameObject != null &&
                r.gameObject.activeInHierarchy &&
                r.name == PlayerData.instance.respawnMarkerName
            );
        Bonfire.Log.LogDebug($"[TeleportGUI] Updating Bench FSM Start scene name: " +
            $"{PlayerData.instance.respawnScene} Start marker name: {PlayerData.instance.respawnMarkerName}");

        // The marker must exist, be active in the hierarchy and carry the player's saved respawn
        // marker name; the first such marker is used.
        if (startBench == null)
            return false;

        // Get the FSM directly from the bench object
        var fsm = startBench.gameObject.LocateFSM("Bench Control");
        if (fsm == null)
            return false;
        // On either failure the previous FSM stays assigned and false aborts the button click.
        _currentBenchFSM = fsm;
        Bonfire.Log.LogDebug($"Updated Bench FSM");
        return true;
    }

    // Leaves the UI view and opens the default bench list
    private IEnumerator CloseInventoryMap()
    {
        // Nothing is done when the game manager or its inventory FSM is gone or the inventory is
        // already in its Closed state.
        if (GameManager.instance == null ||
            GameManager.instance.inventoryFSM == null ||
            // Already closed
            GameManager.instance.inventoryFSM.ActiveStateName == "Closed"
            )
            yield break;

        InventoryPaneList paneListInstance;
        InventoryPaneInput inputInstance;
        // The lookup sits in its own try block because C# forbids yield return inside a try that
        // has a catch, so the waits below stay outside it.
        try
        {
            paneListInstance = (InventoryPaneList)InventoryPaneListInstanceField.GetValue(null);
            if (paneListInstance == null)
                yield break;
            inputInstance = paneListInstance.GetComponentInChildren<InventoryPaneInput>();
            if (inputInstance == null)
                yield break;
        }
        catch (Exception e)
        {
            Bonfire.Log.LogError($"CloseInventoryMap init error: {e}");
            yield break;
        }

        // Cancels the pane input first, waits a quarter of a real-time second, clears
        // CloseBlocked, and only then sends BACK to the inventory FSM.
        inputInstance.gameObject.SendEventToGameObject("UI CANCEL");
        yield return new WaitForSecondsRealtime(0.25f);
        paneListInstance.CloseBlocked = false;

        GameManager.instance.inventoryFSM.SendEventSafe("BACK");
        // WaitUntil same check that exists in Inventory.Update() else close is called again which causes issues
        yield return new WaitUntil(() => GameManager.instance == null || GameManager.instance.inventoryFSM == null ||
            // Already closed
            GameManager.instance.inventoryFSM.ActiveStateName == "Closed");
        RestoreInventoryInputs();
    }

    /// <summary>
    /// Disables pane switching, the direct journal, tools and quest shortcuts, and the four
    /// right-stick directions while the menu is open; RestoreInventoryInputs re-enables the same
    /// nine actions, so the two lists must stay in step.
    /// </summary>
    private void BlockInventoryInputs()
    {
        HeroActions inputActions = GameManager.instance.inputHandler.inputActions;
        // Tab left/right
        inputActions.PaneLeft.Enabled = false;
        inputActions.PaneRight.Enabled = false;
        // All Inventory relevant keys
        inputActions.OpenInventoryJournal.Enabled = false;
        inputActions.OpenInventoryTools.Enabled = false; // Crests
        inputActions.OpenInventoryQuests.Enabled = false; // Quest
        // Change crest inputs
        inputActions.RsUp.Enabled = false;
        inputActions.RsDown.Enabled = false;
        inputActions.RsLeft.Enabled = false;
        inputActions.RsRight.Enabled = false;
    }
    private void RestoreInventoryInputs()
    {
        HeroActions inputActions = GameManager.instance.inputHandler.inputActions;
        inputActions.PaneLeft.Enabled = true;
        inputActions.PaneRight.Enabled = true;
        inputActions.OpenInventoryJournal.Enabled = true;
        inputActions.OpenInventoryTools.Enabled = true;
        inputActions.OpenInventoryQuests.Enabled = true;
        inputActions.RsUp.Enabled = true;
        inputActions.RsDown.Enabled = true;
        inputActions.RsLeft.Enabled = true;
        inputActions.RsRight.Enabled = true;
    }

    // Find all active benches in the map and collect data
    private void UpdateBenchPins()
    {
        // Rebuilds both caches: pins go into _benchPinScenes first, then the area lists are
        // derived from it.
        Bonfire.Log.LogDebug($"[TeleportGUI] Updating bench pins");
        _benchPinScenes.Clear();

        // Access the game map
        var gameMap = GameManager.instance?.gameMap;
        // With no map or pin list the cache stays empty, so the list panel calls this again on its
        // next draw.
        if (gameMap == null) return;

        // ActivePinsField is a static field handle, so it is read with a null target.
        var activePins = (List<MapPin>)ActivePinsField.GetValue(null);
        if (activePins == null) return;

        // Iterate through pins
        foreach (var mapPin in activePins)
        {
            // A pin counts only if it reports itself active and its GameObject is active both on
            // its own and in the hierarchy.
            if (mapPin == null || !mapPin.IsActive
                || !mapPin.gameObject.activeSelf
                || !mapPin.gameObject.activeInHierarchy) continue;

            // Get the SpriteRenderer component
            var sr = mapPin.GetComponent<SpriteRenderer>();
            // Check if the sprite is "pin_bench"
            if (sr?.sprite?.name != "pin_bench") continue;

            // Check for inactive bench material which is set by the host on non-Abyssed bonfires
            if (sr.sharedMaterial != null)
            {
                Bonfire.Log.LogDebug($"[TeleportGUI] Bench pin sprite -> Material: {sr.sharedMaterial.name}, " +
                    $"Shader: {sr.sharedMaterial.shader?.name}");
                // Material names beginning with Inactive mark benches to leave out.
                if (sr.sharedMaterial.name.StartsWith("Inactive"))
                    continue;
            }

            // Check for abyss condition of this bench
            if (!PrepareTeleportLocation(mapPin))
                continue;

            // The scene and marker are read from PlayerData's temporary respawn fields right after
            // PrepareTeleportLocation accepted this pin, so each pin overwrites them; DoTeleport
            // prepares the chosen pin again before teleporting.
            var sceneName = PlayerData.instance.tempRespawnScene;
            var respawnMarkerName = PlayerData.instance.tempRespawnMarker;

            // Add active bench to UI list
            _benchPinScenes.Add(mapPin, (sceneName, respawnMarkerName));
        }
        // First get scene names and marker names from map pins, then update area lists
        _benchActiveLocationData.Clear();
        UpdateActiveLocationData();

        // Logs each listed pin's scene next to its shown name; pins dropped as duplicates count in
        // the total but are not listed.
        Bonfire.Log.LogDebug($"=> Found {_benchPinScenes.Count} bench pins in total. Scene names:");
        foreach (var mapAreaList in _benchActiveLocationData.Values)
        {
            foreach (var (customName, map) in mapAreaList)
            {
                var scene = _benchPinScenes[map].Item1;
                Bonfire.Log.LogDebug($" - Original: {scene} - Custom: {customName}");
            }
        }
    }

    // Normal teleport
    private IEnumerator StartTeleport()
    {
        // Close menu
        yield return Bonfire.Instance.StartCoroutine(CloseFastTravelMenuRoutine());
        // Teleport to location
        TeleportToBench();
        // The close routine is awaited first, so TeleportToBench runs only after the inventory
        // reaches Closed; music is then stopped if the status setting asks for it.
        if (Bonfire.Instance.Status.ResetMusicAfterTeleport)
            StopAllSceneMusic();
    }

    /// <summary>
    /// Draws one area's unlocked special places that pass AbyssChecks after its benches, named by
    /// the current style and marked with a star. Selecting one clears the bench pin and, unlike a
    /// bench, doesn't move the map; the passed colours restore the area styling after each button.
    /// </summary>
    private void DrawSpecialLocationsForArea(string areaName, Color background, Color text)
    {
        foreach (var loc in TeleportData.SpecialLocations)
        {
            if (loc.AreaName != areaName || !loc.IsUnlocked() || !AbyssChecks(loc.Scene))
                continue;

            var displayName = _isCustomNameStyle ? loc.CustomName : loc.DefaultName;

            var selected = _selectedScene == loc.Scene;

            if (selected)
            {
                GUI.color = Color.white;
                GUI.backgroundColor = new(0.8f, 0.4f, 0f);
                _selectedFullName = areaName + ": " + displayName;
            }
            else
                GUI.color = text;

            var buttonStyle = selected ? GUIStyles.BenchListButtonSelectedStyle : GUIStyles.BenchListButtonStyle;
            if (CustomCursor.Button(displayName + " ★", buttonStyle,
                GUILayout.Height(StyleButtonHeight)))
            {
                _selectedPin = null;
                _selectedScene = loc.Scene;
            }

            GUILayout.Space(2);
            GUI.backgroundColor = background;
            GUI.color = text;
        }
    }

    /// <summary>
    /// Shows the destination name and a 200-pixel confirm button centred by flexible space on both
    /// sides; the click starts DoTeleport, which chooses the bench or special place from the
    /// selection fields.
    /// </summary>
    private void DrawTeleportConfirmPanel()
    {
        GUILayout.Space(8);
        GUILayout.Label(_loc.Get("teleport.benchlist.confirmpanel.title"),
            GUIStyles.FastTravelConfirmHeaderStyle);
        GUILayout.Label(_selectedFullName, GUIStyles.FastTravelConfirmDestinationStyle);
        GUILayout.Space(5);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUI.backgroundColor = new Color(0.9f, 0.8f, 0.5f);
        GUI.contentColor = Color.white;
        if (CustomCursor.Button(_loc.Get("teleport.benchlist.confirmpanel.button"), GUIStyles.ButtonStyle,
            GUILayout.Width(200), GUILayout.Height(StyleButtonHeight)))
        {
            // Start teleport with fixed scene data
            Bonfire.Instance.StartCoroutine(DoTeleport());
        }

        GUI.backgroundColor = Color.white;
        GUI.contentColor = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws the same header, destination and button layout as DrawTeleportConfirmPanel and also
    /// starts DoTeleport, which decides from the selection fields.
    /// </summary>
    private void DrawTeleportConfirmPanelExtraLocations()
    {
        GUILayout.Space(8);
        GUILayout.Label(_loc.Get("teleport.benchlist.confirmpanel.title"),
            GUIStyles.FastTravelConfirmHeaderStyle);
        GUILayout.Label(_selectedFullName, GUIStyles.FastTravelConfirmDestinationStyle);
        GUILayout.Space(5);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUI.backgroundColor = new Color(0.9f, 0.8f, 0.5f);
        GUI.contentColor = Color.white;
        if (CustomCursor.Button(_loc.Get("teleport.benchlist.confirmpanel.button"), GUIStyles.ButtonStyle,
            GUILayout.Width(200), GUILayout.Height(StyleButtonHeight)))
        {
            // Start teleport with fixed scene data
            Bonfire.Instance.StartCoroutine(DoTeleport());
        }

        GUI.backgroundColor = Color.white;
        GUI.contentColor = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Copies the first special place with this scene into the temporary respawn fields; with no
    /// match they keep their earlier values.
    /// </summary>
    private void FillTeleportData(string sceneName)
    {
        var loc = TeleportData.SpecialLocations.FirstOrDefault(l => l.Scene == sceneName);
        if (loc == null)
            return;
        PlayerData.instance.tempRespawnScene = loc.Scene;
        PlayerData.instance.tempRespawnMarker = loc.Marker;
        PlayerData.instance.tempRespawnType = loc.RespawnType;
    }

    // UI is drawn whenever the map inventory is open and a bench teleport has been triggered
    public void DrawBenchFastTravelUI()
    {
        // Draws nothing until SendOpenMapFSM raises the flag.
        if (!FastTravelDisplay) return;
        // Solid background
        var listAreaRect = new Rect(ListX, ListY, ListW, ListH);
        var oldColor = GUI.color;
        // Opaque black under the list, drawn by tinting Unity's white texture; the previous tint
        // is restored right after.
        GUI.color = new(0f, 0f, 0f, 1f);
        GUI.DrawTexture(listAreaRect, Texture2D.whiteTexture);
        GUI.color = oldColor;

        // Read before the list is drawn, so a click in this pass opens the confirm panel on the
        // next one.
        var hasSelectedBench = _selectedPin != null;
        var hasSelectedSpecialLocation = _selectedScene != null;
        CustomCursor.BeginArea(listAreaRect);
        DrawBenchListPanel();
        CustomCursor.EndArea();

        if (hasSelectedBench || hasSelectedSpecialLocation)
        {
            // --- Teleport Confirmation Window ---
            var panelWidth = 400f;
            var panelHeight = 110f;
            // Centred horizontally, 20 pixels above the bottom: at 1920×1080 it spans x 760–1160
            // and y 950–1060.
            var panelX = BonfireGUI.Width / 2 - panelWidth / 2;
            var panelY = BonfireGUI.Height - panelHeight - 20;

            // Gold border (slightly larger rect behind)
            var borderThickness = 2f;
            // The border grows the panel by 2 pixels on each side (404×114), and the panel drawn
            // over it leaves a 2-pixel gold frame.
            var borderRect = new Rect(panelX - borderThickness, panelY - borderThickness,
                panelWidth + (borderThickness * 2),
                panelHeight + (borderThickness * 2));
            oldColor = GUI.color;
            GUI.color = new(0.8f, 0.7f, 0.3f, 0.9f);
            GUI.DrawTexture(borderRect, Texture2D.whiteTexture);
            // Solid background
            var destinationInfoPanel = new Rect(panelX, panelY, panelWidth, panelHeight);
            GUI.color = new(0.1f, 0.1f, 0.1f, 0.95f);
            GUI.DrawTexture(destinationInfoPanel, Texture2D.whiteTexture);
            GUI.color = oldColor;
            CustomCursor.BeginArea(destinationInfoPanel);
            // Destination info panel
            if (hasSelectedBench)
            {
                DrawTeleportConfirmPanel();
            }
            else
            {
                DrawTeleportConfirmPanelExtraLocations();
            }
            CustomCursor.EndArea();
        }
    }
}
