/*
 * Sets up every stage and hides it at start. When a match starts, it activates one stage chosen by
 * play count and resets it. While the state is Game, Result or LosePlayer, it drives that stage
 * each frame, shrinking or breaking it depending on a setting.
 */
using System;
using UniRx;
using UnityEngine;

public class FieldManager : HyperCasual.SingletonMonoBehaviour<FieldManager>
{
    [SerializeField] private Field[] stages;
    [SerializeField] private float timeOfOnePlay = 60;

    public Field currentField { get; private set; }
    public float TimeofOnePlay { get { return timeOfOnePlay; } }

    void Start()
    {
        foreach(var stage in stages) {
            stage.Init();
            stage.gameObject.SetActive(false);
        }
        StateManager.Matching.OnStart.Subscribe(_ => {
            if (currentField != null)
                currentField.gameObject.SetActive(false);

            // Stages rotate with the number of plays: for example, 5 plays with 3 stages selects
            // stage 2.
            var index = ScoreManager.Instance.PlayCount % stages.Length;
            currentField = stages[index];
            currentField.gameObject.SetActive(true);
            currentField.Reset();
        });
        StateManager.Game.OnUpdate.Subscribe(_ => {
            UpdateStatus();
        });
        StateManager.Result.OnUpdate.Subscribe(_ => {
            UpdateStatus();
        });
        StateManager.LosePlayer.OnUpdate.Subscribe(_ => {
            UpdateStatus();
        });
    }

    void UpdateStatus()
    {
        // currentField is set only when Matching starts, so these per-frame updates rely on a
        // match having begun.
        if (SettingManager.Instance.EnableBreakField) {
            currentField.UpdateStatusForBreak();
        }
        else {
            currentField.UpdateStatus();
        }
    }
}
