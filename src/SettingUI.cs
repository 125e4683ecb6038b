/*
 * Shows the settings panel while the settings state runs and hides it otherwise. The back button
 * returns to the title state, and the vibration toggle and quality tabs are bound to
 * SettingManager's reactive properties, which save their values.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SettingUI : MonoBehaviour
{
    [SerializeField] Button BackButton;
    [SerializeField] EffectButtonToggle VibrationButton;
    [SerializeField] ButtonTabController QualityTab;


    void Start()
    {
        // Starts hidden until the settings state's OnStart fires.
        gameObject.SetActive(false);

        StateManager.SettingUI.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });
        StateManager.SettingUI.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        
        BackButton.onClick.AddListener(() =>
            StateManager.Instance.ShiftTo(StateManager.Title)
        );
        var manager = SettingManager.Instance;
        VibrationButton.Init(manager.RPEnableVibration);
        QualityTab.Init(manager.RPRenderQuality);
    }
}
