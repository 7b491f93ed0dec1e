/*
 * Writes debug-level listings of game state to the plugin log, for inspecting the game while
 * building the mod. Each public method is a standalone call that keeps no state between calls.
 * Several read game singletons such as the camera, the hero and player data, so they only work
 * once a game session is loaded. EnemyDrops and GetGameObjectData use reflection to read fields
 * that have no public accessors, and DumpHierarchy walks an object tree by calling itself.
 */
using BepInEx;
using HarmonyLib;
using Logger = BepInEx.Logging.Logger;

using System;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;

using HutongGames.PlayMaker;

using GlobalEnums;

namespace BonfireSilksong
{
    public static class Debug
    {
        /// <summary>
        /// Finds the FSM named "Bench Control" on the spawn point's object and prints each state
        /// with its transitions as "event =&gt; target state". A null spawn point or a missing FSM
        /// ends the call after the header line.
        /// </summary>
        public static void BenchFSM(Transform spawnPoint)
        {
            Bonfire.Log.LogDebug("[Debug] Bench Control");
            if (spawnPoint == null) return;

            PlayMakerFSM benchFSM = FSMUtility.LocateFSM(spawnPoint.gameObject, "Bench Control");
            if (benchFSM == null)
            {
                Bonfire.Log.LogDebug("No Bench Control FSM found on spawnPoint");
                return;
            }

            Bonfire.Log.LogDebug("'Bench Control' FSM States");
            foreach (var state in benchFSM.FsmStates)
            {
                Bonfire.Log.LogDebug($"- State: {state.Name}");
                foreach (var transition in state.Transitions)
                    Bonfire.Log.LogDebug($"  - Event: {transition.EventName} => {transition.ToState}");
            }
        }

        /// <summary>
        /// Searches the camera object and its children, inactive ones included because of the true
        /// argument, and prints the int, float and bool variables of every FSM named "Blue Health
        /// Control". If none match, only the header is written.
        /// </summary>
        public static void BlueHpVariableFSM()
        {
            Bonfire.Log.LogDebug("[Debug] Blue Health variables");
            GameObject gm = GameCameras.instance.gameObject;
            PlayMakerFSM[] fsms = gm.GetComponentsInChildren<PlayMakerFSM>(true);
            foreach (PlayMakerFSM fsm in fsms)
            {
                if (fsm.FsmName != "Blue Health Control")
                    continue;

                Bonfire.Log.LogDebug("Variables:");
                foreach (var intVar in fsm.FsmVariables.IntVariables)
                    Bonfire.Log.LogDebug($"  int: {intVar.Name} = {intVar.Value}");
                foreach (var floatVar in fsm.FsmVariables.FloatVariables)
                    Bonfire.Log.LogDebug($"  float: {floatVar.Name} = {floatVar.Value}");
                foreach (var boolVar in fsm.FsmVariables.BoolVariables)
                    Bonfire.Log.LogDebug($"  bool: {boolVar.Name} = {boolVar.Value}");
            }
        }

        /// <summary>
        /// FsmEvent.globalEvents holds the names of PlayMaker's global events, and each name is
        /// logged as it is.
        /// </summary>
        public static void AllGlobalFSMEvents()
        {
            Bonfire.Log.LogDebug("[Debug ] FSM global events");
            foreach (var e in FsmEvent.globalEvents)
                Bonfire.Log.LogDebug(e);
        }

        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets that are
        /// not in any scene, so items appear even when nothing in the current scene uses them.
        /// </summary>
        public static void CollectablesAndTools()
        {
            Bonfire.Log.LogDebug("[Debug] Collectables and tools");
            Bonfire.Log.LogDebug("-- CollectableItem --");
            var collectables = Resources.FindObjectsOfTypeAll<CollectableItem>();
            foreach (var c in collectables)
                Bonfire.Log.LogDebug(c.name);

            Bonfire.Log.LogDebug("-- Tools --");
            var tools = Resources.FindObjectsOfTypeAll<ToolItem>();
            // The full type name is printed so tools that share a name but belong to different
            // subclasses can be told apart.
            foreach (var t in tools)
                Bonfire.Log.LogDebug(t.name + " (" + t.GetType().FullName + ")");
        }

        /// <summary>
        /// Reads the fields of the first HealthManager found and prints the ones that look
        /// drop-related. When no HealthManager is loaded, nothing is logged, not even the header.
        /// </summary>
        public static void EnemyDrops()
        {
            var healthManagers = Resources.FindObjectsOfTypeAll<HealthManager>();

            if (healthManagers.Length > 0)
            {
                Bonfire.Log.LogDebug("[Debug] Enemy drops");

                // Public and non-public instance fields are both requested, so private fields on
                // the component are listed as well.
                var fields = healthManagers[0].GetType().GetFields(System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);

                foreach (var field in fields)
                {
                    // The name is lowercased before matching. For example, a field named
                    // "GeoSmall" becomes "geosmall", contains "geo" and is printed with its value.
                    bool isDropField = field.Name.ToLower().Contains("geo") ||
                                    field.Name.ToLower().Contains("rosary") ||
                                    field.Name.ToLower().Contains("drop");
                    if (isDropField)
                        Bonfire.Log.LogDebug($"{field.Name}: {field.GetValue(healthManagers[0])}");
                }
            }
        }

        /// <summary>
        /// Covers only the FSM components on the hero object itself, because GetComponents does not
        /// look at children. Each FSM's float, int and bool variables are printed under its name.
        /// </summary>
        public static void HornetFSMVariables()
        {
            Bonfire.Log.LogDebug("[Debug] HeroController FSM variables");
            var fsms = HeroController.instance.GetComponents<PlayMakerFSM>();
            foreach (var fsm in fsms)
            {
                Bonfire.Log.LogDebug("FSM: " + fsm.FsmName);
                foreach (var floatVar in fsm.FsmVariables.FloatVariables)
                    Bonfire.Log.LogDebug($"  float: {floatVar.Name} = {floatVar.Value}");
                foreach (var intVar in fsm.FsmVariables.IntVariables)
                    Bonfire.Log.LogDebug($"  int: {intVar.Name} = {intVar.Value}");
                foreach (var boolVar in fsm.FsmVariables.BoolVariables)
                    Bonfire.Log.LogDebug($"  bool: {boolVar.Name} = {boolVar.Value}");
            }
        }

        /// <summary>
        /// Prints each entry of the player's visited-scenes collection in the order it is stored.
        /// </summary>
        public static void VisitedScenes()
        {
            Bonfire.Log.LogDebug("[Debug] Visited scenes");
            var scenes = PlayerData.instance.scenesVisited;
            foreach (var scene in scenes)
            {
                Bonfire.Log.LogDebug($"Scene: {scene}");
            }
        }
        /// <summary>
        /// Prints one line per object, depth first, with the child indent growing by two spaces per
        /// level. Scale and position are local, so they are relative to the parent.
        /// </summary>
        public static void DumpHierarchy(Transform root, string indent = "")
        {
            if (root == null) return;

            var components = root.GetComponents<Component>();
            // Null entries are filtered out because GetComponents returns null for a component
            // whose script cannot be loaded, and calling GetType on it would throw.
            string compList = string.Join(", ", components
                .Where(c => c != null)
                .Select(c => c.GetType().Name));

            Bonfire.Log.LogDebug($"{indent}{root.name} | " +
                                $"scale={root.localScale} | " +
                                $"pos={root.localPosition} | " +
                                $"components=[{compList}]");

            for (int i = 0; i < root.childCount; i++)
            {
                DumpHierarchy(root.GetChild(i), indent + "  ");
            }
        }

        /// <summary>
        /// Lists each FSM on the hero object, each of its states and the type name of every action
        /// in those states. Action parameters are not shown.
        /// </summary>
        public static void GetHornetAllFsmStateAction()
        {
            HeroController instance = HeroController.instance;
            foreach (PlayMakerFSM fsm in instance.GetComponents<PlayMakerFSM>())
            {
                Bonfire.Log.LogDebug("### " + fsm.FsmName);

                if (fsm == null)
                {
                    continue;
                }
                
                foreach (FsmState state in fsm.FsmStates)
                {
                    Bonfire.Log.LogDebug(" == " + state.Name + " ==");

                    if(state == null) { continue; }
                    foreach (var action in state.Actions)
                    {
                        Bonfire.Log.LogDebug("  - " + action.GetType().Name);  
                    }
                }
            }
        }

        /// <summary>
        /// Looks up an FSM by name on the given object and a state by name in that FSM. It then
        /// dumps every field of the state's ActivateGameObject, SpawnObjectFromGlobalPool,
        /// SetBoolValue and SetFloatValue actions and skips all other action types.
        /// </summary>
        public static void GetGameObjectData(GameObject obj, string fsmName, string stateName)
        {
            PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(obj, fsmName);
            if (fsm == null)
            {
                Bonfire.Log.LogDebug($"Could not find {fsmName} FSM on {obj.name} GameObject.");
                return;
            }
            FsmState state = fsm.Fsm.GetState(stateName);
            if(state == null)
            {
                Bonfire.Log.LogDebug($"Could not find '{stateName}' State on '{fsmName}' FSM.");
                return;
            }
            foreach (var action in state.Actions)
            {
                string typeName = action.GetType().Name;
                bool isRelevant =
                    typeName == "ActivateGameObject" ||
                    typeName == "SpawnObjectFromGlobalPool" ||
                    typeName == "SetBoolValue" ||
                    typeName == "SetFloatValue";
                if (!isRelevant) continue;

                Bonfire.Log.LogDebug($"=== {typeName} ===");
                
                var fields = action.GetType().GetFields(System.Reflection.BindingFlags.Public
                                                    | System.Reflection.BindingFlags.Instance
                                                    | System.Reflection.BindingFlags.NonPublic);
                // Every field is first formatted with ToString, or "null" when empty. PlayMaker
                // wrapper types are then replaced with their variable name and current value,
                // which ToString would not show. For example, an FsmFloat with an empty name and
                // value 2 prints as "Name='', Value=2, UseVariable=False".
                foreach (var field in fields)
                {
                    object value = field.GetValue(action);
                    string valueStr = value?.ToString() ?? "null";

                    if (value is FsmOwnerDefault ownerDefault)
                    {
                        // The null-conditional covers both a missing FsmGameObject wrapper and a
                        // wrapper with no object assigned, and either case prints "null".
                        valueStr = $"OwnerOption={ownerDefault.OwnerOption}, GameObject=" +
                                (ownerDefault.GameObject?.Value != null ? ownerDefault.GameObject.Value.name : "null");
                    }
                    else if (value is FsmGameObject fsmGO)
                    {
                        valueStr = $"Name='{fsmGO.Name}', Value=" +
                                (fsmGO.Value != null ? fsmGO.Value.name : "null");
                    }
                    else if (value is FsmFloat fsmFloat)
                    {
                        valueStr = $"Name='{fsmFloat.Name}', Value={fsmFloat.Value}, UseVariable={fsmFloat.UseVariable}";
                    }
                    else if (value is FsmBool fsmBool)
                    {
                        valueStr = $"Name='{fsmBool.Name}', Value={fsmBool.Value}";
                    }
                    else if (value is FsmVector2 fsmVector)
                    {
                        valueStr = $"Name='{fsmVector.Name}', Value={fsmVector.Value}, UseVariable={fsmVector.UseVariable}";
                    }

                    Bonfire.Log.LogDebug($"  {field.Name} ({value?.GetType().Name}) => {valueStr}");
                }
            }
        }

        /// <summary>
        /// Prints the name of each GameMapScene object that is currently loaded, including ones in
        /// no active scene.
        /// </summary>
        public static void GetAllScenes()
        {
            Bonfire.Log.LogDebug("== All Scenes ==");
            var scenes = Resources.FindObjectsOfTypeAll<GameMapScene>();
            foreach (var scene in scenes)
            {
                Bonfire.Log.LogDebug(scene.Name);
            }
        }

        /// <summary>
        /// For each scene in the teleport map, prints "scene key | respawn point" for respawn
        /// points whose name contains "Bench" (case-sensitive). A point is printed only if the
        /// scene has at least one transition gate whose name starts with left, right, top or bot.
        /// </summary>
        public static void GetAllBenchScenes()
        {
            var map = SceneTeleportMap.GetTeleportMap();
            if (map == null)
            {
                Bonfire.Log.LogError("SceneTeleportMap is null!");
                return;
            }
            Bonfire.Log.LogDebug("== Bench Scenes ==");
            foreach (var kvp in map)
            {
                var sceneInfo = kvp.Value;
                if (sceneInfo == null) continue;

                var benches = sceneInfo.RespawnPoints.FindAll(
                    p => p.Contains("Bench")
                );

                foreach (var bench in benches)
                {
                    if (string.IsNullOrEmpty(bench)) continue;
                    bool hasExtGate = sceneInfo.TransitionGates.Any(t =>
                                            t.StartsWith("left") ||
                                            t.StartsWith("right") ||
                                            t.StartsWith("top") ||
                                            t.StartsWith("bot")
                                        );
                    if (hasExtGate)
                        Bonfire.Log.LogDebug($"{kvp.Key} | {bench}");
                }
            }
        }
    }
}
