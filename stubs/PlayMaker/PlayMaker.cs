// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM components, states with transitions and actions,
// named variables and the game's FSM actions that the plug-in patches or drives, with only the
// members src/ calls. Events move the FSM along its transitions and run the entered state's actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public Fsm Fsm = new();
    public string FsmName { get => Fsm.Name; set => Fsm.Name = value; }
    public FsmVariables FsmVariables => Fsm.Variables;
    public FsmState[] FsmStates => Fsm.States.ToArray();
    public string ActiveStateName => Fsm.ActiveState?.Name;
    public void SetState(string stateName) => Fsm.SetState(stateName);
    public void SendEvent(string eventName) => Fsm.Event(eventName);
    /// <summary>Each frame the active state's actions run their OnUpdate.</summary>
    private void Update()
    {
        // Every action in the active state gets OnUpdate, finished or not, unlike PlayMaker, which
        // stops updating an action once it calls Finish.
        foreach (var action in Fsm.ActiveState?.Actions ?? Array.Empty<FsmStateAction>()) { action.Fsm = Fsm; action.OnUpdate(); }
    }
    public static PlayMakerFSM FindFsmOnGameObject(GameObject go, string fsmName) =>
        go?.GetComponents<PlayMakerFSM>().FirstOrDefault(f => f.FsmName == fsmName);
}

public static class FSMUtility
{
    public static PlayMakerFSM LocateFSM(GameObject go, string fsmName) => PlayMakerFSM.FindFsmOnGameObject(go, fsmName);
    public static PlayMakerFSM LocateFSM(this GameObject go, string fsmName, bool _ = false) => PlayMakerFSM.FindFsmOnGameObject(go, fsmName);
    public static void SendEventSafe(this PlayMakerFSM fsm, string eventName) { if (fsm != null) fsm.SendEvent(eventName); }
    public static void SendEventToGameObject(this GameObject go, string eventName, bool recursive = false)
    {
        foreach (var fsm in go.GetComponents<PlayMakerFSM>()) fsm.SendEvent(eventName);
    }
}

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public string Name = "FSM";
        public List<FsmState> States = new();
        public FsmVariables Variables = new();
        public FsmState ActiveState;
        public List<string> EventLog = new();
        public FsmState GetState(string name) => States.FirstOrDefault(s => s.Name == name);
        /// <summary>
        /// Only picks the first state when none is active and runs no actions, unlike PlayMaker,
        /// whose start enters the start state and runs its OnEnter.
        /// </summary>
        public void Start() { ActiveState ??= States.FirstOrDefault(); }
        public void SetState(string name)
        {
            ActiveState = GetState(name);
            if (ActiveState == null) return;
            var entered = ActiveState;
            foreach (var action in entered.Actions) { action.Fsm = this; action.Finished = false; action.OnEnter(); }
            // A state whose actions have all finished moves on by its FINISHED transition.
            if (ActiveState == entered && entered.Actions.Length > 0 && entered.Actions.All(a => a.Finished)) Event("FINISHED");
        }
        public void Event(string eventName)
        {
            EventLog.Add(eventName);
            // Only the active state's own transitions are checked, unlike PlayMaker, which also
            // follows global transitions.
            var next = ActiveState?.Transitions.FirstOrDefault(t => t.EventName == eventName)?.ToState;
            if (next != null) SetState(next);
        }
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = Array.Empty<FsmStateAction>();
        public FsmTransition[] Transitions = Array.Empty<FsmTransition>();
    }

    public class FsmTransition { public string EventName; public string ToState; }

    public class FsmEvent { public static List<string> globalEvents = new(); }

    public class NamedVariable { public string Name = ""; public bool UseVariable; }
    public class FsmBool : NamedVariable { public bool Value; }
    public class FsmInt : NamedVariable { public int Value; }
    public class FsmFloat : NamedVariable { public float Value; }
    public class FsmVector2 : NamedVariable { public Vector2 Value; }
    public class FsmGameObject : NamedVariable { public GameObject Value; }
    public class FsmOwnerDefault { public int OwnerOption; public FsmGameObject GameObject; }

    public class FsmVariables
    {
        public List<FsmBool> BoolVariables = new();
        public List<FsmInt> IntVariables = new();
        public List<FsmFloat> FloatVariables = new();
        public List<FsmGameObject> GameObjectVariables = new();
        private static T Find<T>(List<T> list, string name) where T : NamedVariable, new()
        {
            var v = list.FirstOrDefault(x => x.Name == name);
            if (v == null) list.Add(v = new T { Name = name });
            return v;
        }
        public FsmBool GetFsmBool(string name) => Find(BoolVariables, name);
        public FsmInt GetFsmInt(string name) => Find(IntVariables, name);
        public FsmFloat GetFsmFloat(string name) => Find(FloatVariables, name);
        /// <summary>
        /// The Find methods here add and return a new variable for an unknown name, unlike
        /// PlayMaker, where they return null.
        /// </summary>
        public FsmBool FindFsmBool(string name) => Find(BoolVariables, name);
        public FsmFloat FindFsmFloat(string name) => Find(FloatVariables, name);
        public FsmGameObject FindFsmGameObject(string name) => Find(GameObjectVariables, name);
    }

    public class FsmStateAction
    {
        public Fsm Fsm;
        public bool Finished;
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public void Finish() => Finished = true;
    }
}

namespace HutongGames.PlayMaker.Actions
{
    // Input listeners: each frame, fire their event when the matching action was pressed.
    public abstract class ListenForAction : FsmStateAction
    {
        public string eventName = "PRESSED";
        public int Fired;
        protected abstract bool Pressed();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnUpdate() { if (Pressed()) { Fired++; Fsm?.Event(eventName); } }
        protected static HeroActions Actions => GameManager.instance.inputHandler.inputActions;
    }
    public class ListenForAttack : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Attack.WasPressed; }
    public class ListenForAttackV2 : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Attack.WasPressed; }
    public class ListenForJump : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Jump.WasPressed; }
    public class ListenForJumpV2 : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Jump.WasPressed; }
    public class ListenForCast : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Cast.WasPressed; }
    public class ListenForTaunt : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Taunt.WasPressed; }
    public class ListenForTauntV2 : ListenForAction
    { [MethodImpl(MethodImplOptions.NoInlining)] public override void OnUpdate() => base.OnUpdate(); protected override bool Pressed() => Actions.Taunt.WasPressed; }

    // Tests a PlayerData bool by field name and sends isTrue or isFalse.
    public class PlayerDataBoolTest : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmString boolName = new();
        public string isTrue = "TRUE", isFalse = "FALSE";
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnter()
        {
            var field = typeof(PlayerData).GetField(boolName.Value ?? "");
            bool value = field != null && (bool)field.GetValue(PlayerData.instance);
            Fsm?.Event(value ? isTrue : isFalse);
            Finish();
        }
    }

    public class SpawnObjectFromGlobalPool : FsmStateAction { public FsmGameObject gameObject = new(); }

    /// <summary>Takes silk from the hero when its state is entered.</summary>
    public class TakeSilk : FsmStateAction
    {
        public FsmInt amount = new();
        public override void OnEnter() { HeroController.instance.TakeSilk(amount.Value); Finish(); }
    }
}

namespace HutongGames.PlayMaker
{
    public class FsmString : NamedVariable { public string Value; }
}
