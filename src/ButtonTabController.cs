/*
 * A tab group in which clicking a button writes that button's list index into the shared setting
 * and shows only that button as selected; Init also shows the setting's current value.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// リセットボタンは手動でつけて
/// </summary>
public class ButtonTabController : MonoBehaviour
{
    [SerializeField] List<EffectButtonToggle> buttons;

    public void Init(ReactiveProperty<int> setting)
    {
        var index = 0;
        foreach (var button in buttons)
        {
            // A copy made for each loop pass, so each listener keeps its own index rather than the
            // final value of the counter.
            var buttonIndex = index;
            button.onClick.AddListener(() =>
            {
                setting.Value = buttonIndex;
                ChangeState(button);
            });
            index++;
        }
        // setting.Value must already be a valid index into buttons, or this throws.
        ChangeState(buttons[setting.Value]);
    }

    void ChangeState(EffectButtonToggle clicked)
    {
        foreach(var button in buttons)
        {
            button.ChangeContents(false);
        }
        clicked.ChangeContents(true);
    }
}
