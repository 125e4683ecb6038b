/*
 * Runs the game's screen flow as a state machine. Each State has start, end, update and
 * fixed-update streams, and other components subscribe to the static states to show or hide their
 * screens. Awake builds the table of allowed transitions, and ShiftTo moves only along it. This
 * component passes Unity's frame ticks on to whichever state is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// ゲームの状態を管理するクラス
/// </summary>
public class StateManager : HyperCasual.SingletonMonoBehaviour<StateManager> {
    public class State {
        public State(string name) {
            Name = name;
        }
        public string Name { get; private set; }
        Subject<Unit> StartSubject = new Subject<Unit>();
        Subject<Unit> EndSubject = new Subject<Unit>();
        Subject<Unit> UpdateSubject = new Subject<Unit>();
        Subject<Unit> FixedUpdateSubject = new Subject<Unit>();
        /// <summary>
        /// States that this state may shift to directly.
        /// </summary>
        HashSet<State> nextStates = new HashSet<State>();

        public IObservable<Unit> OnStart => StartSubject;
        public IObservable<Unit> OnEnd => EndSubject;
        public IObservable<Unit> OnUpdate => UpdateSubject;
        public IObservable<Unit> OnFixedUpdate => FixedUpdateSubject;
        /// <summary>
        /// a &gt; b registers a transition from a to b and returns true only if it was already
        /// registered; a &lt; b registers b to a.
        /// </summary>
        public static bool operator >(State current, State next) {
            return !current.nextStates.Add(next);
        }
        public static bool operator <(State next, State prev) {
            return prev > next;
        }

        private bool CanShiftTo(State next) {
            return nextStates.Contains(next);
        }
        /// <summary>
        /// A transition that isn't registered is ignored without notice.
        /// </summary>
        public void ShiftTo(State next) {
            if (!CanShiftTo(next)) return;
            // The end event goes to the enclosing static current, so this must be called on the
            // current state, as StateManager.ShiftTo does. End fires before current changes and
            // Start fires after, so Start handlers see NowStateIs(next) as true and may shift
            // again at once.
            current.EndSubject.OnNext(Unit.Default);
            current = next;
            next.StartSubject.OnNext(Unit.Default);
        }
        public void Update() {
            UpdateSubject.OnNext(Unit.Default);
        }
        public void FixedUdate() {
            FixedUpdateSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Shared by every instance and set to Init in Awake; all events and ticks go through it.
    /// </summary>
    static State current;
    // 使う可能性あるものについてはNameを決めておく

    public static readonly State Init = new State("Init");
    public static readonly State Title = new State("Title");
    public static readonly State SkinUI = new State("Skin");
    public static readonly State SettingUI = new State("Setting");
    public static readonly State Matching = new State("Matching");
    public static readonly State CountDown = new State("CountDown");
    public static readonly State Game = new State("Game");
    public static readonly State LosePlayer = new State("Lose");
    public static readonly State Success = new State("Success");
    public static readonly State Result = new State("Result");
    public static readonly State RouletteUI = new State("Roulette");
    public static readonly State Back = new State("Back");


    private void Awake() {
        Application.targetFrameRate = 60;
        current = Init;
        bool enabled = false;
        // 遷移可能な状態を登録
        enabled |= Init > Title;
        enabled |= Title > SkinUI;
        // Registers SkinUI to Title, so the skin screen can return to the title.
        enabled |= Title < SkinUI;
        enabled |= Title > SettingUI;
        enabled |= Title < SettingUI;
        enabled |= Title > Matching;
        enabled |= Matching > CountDown;
        enabled |= CountDown > Game;
        enabled |= Game > LosePlayer;
        enabled |= Game > Success;
        enabled |= LosePlayer > Result;
        enabled |= Success > Result;
        enabled |= Result > RouletteUI;
        enabled |= Result > Back;
        enabled |= RouletteUI > Back;
        enabled |= Back > Title;
    }

    private void Start() {
        // Leaves Init two frames later, which gives other components' Start methods time to
        // subscribe to Title.OnStart first.
        Observable.TimerFrame(2).Subscribe(_ => ShiftTo(Title));
        // A loss moves on to Result one second later; if the state has changed by then and doesn't
        // allow Result, the shift is ignored.
        LosePlayer.OnStart
            .Delay(TimeSpan.FromSeconds(1))
            .Subscribe(_ => ShiftTo(Result));
        // Back only passes through: entering it shifts straight on to Title, which also fires
        // Back's end.
        Back.OnStart
            .Subscribe(_ => ShiftTo(Title));
    }

    private void Update() {
        current.Update();
    }
    private void FixedUpdate() {
        current.FixedUdate();
    }

    IEnumerator Timer(float sec) {
        yield return new WaitForSeconds(sec);
        ShiftTo(Title);
    }

    public void ShiftTo(State next) {
        current.ShiftTo(next);
    }

    /// <summary>
    /// Compares by reference, since each state is a single static instance.
    /// </summary>
    public bool NowStateIs(State dest) {
        return current == dest;
    }
}
