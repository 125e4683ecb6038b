/*
 * Effect button that shows its on or off contents. Init binds it to a bool setting: it shows the
 * setting's value and flips the setting on each click.
 */
using UniRx;
using UnityEngine;

public class EffectButtonToggle : EffectButton
{
    [SerializeField] GameObject onContents;
    [SerializeField] GameObject offContents;

    public void ChangeContents(bool isOn)
    {
        onContents.SetActive(isOn);
        offContents.SetActive(!isOn);
    }

    public void Init(ReactiveProperty<bool> setting)
    {
        // The property sends its value at once and then on each change.
        setting.Subscribe(ChangeContents);
        onClick.AddListener(() => setting.Value = !setting.Value);
    }
}
