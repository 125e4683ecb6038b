/*
 * Loads the vibration and render-quality settings from the "SnowballSetting" key-value store when
 * the object awakens and exposes them as reactive properties. Vibration changes go to the
 * vibration manager and quality changes to QualitySettings, and both are saved at once. The other
 * feature flags and the interstitial time are read-only properties that keep their field values.
 */
using UnityEngine;
using UniRx;
using HyperCasual;
using HyperCasual.Storages;

public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
    KeyValueStore store;

    bool isFetchedRemoteConfigFirst = false;
    public bool enableSnowballBounce = false;
    public bool enableBreakField = false;
    private bool enablePrevLifeSaverReward = true;
    private bool enableCollectName = true;
    private bool enableMatchingUI = true;
    private bool enableKillCameraResult = true;
    private int intersticialSec = 30;

    public ReactiveProperty<bool> RPEnableVibration = new ReactiveProperty<bool>(true);
    public ReactiveProperty<int> RPRenderQuality = new ReactiveProperty<int>();


    private void Awake()
    {
        store = KeyValueStore.Get("SnowballSetting");

        // A missing key counts as enabled; otherwise the saved bool is used.
        RPEnableVibration.Value =
            !store.HasKey(Keys.vibration) || store.GetBool(Keys.vibration);

        // A missing key gives quality 0.
        RPRenderQuality.Value =
            !store.HasKey(Keys.renderQuality) ? 0 : store.GetInt(Keys.renderQuality);

        // A ReactiveProperty sends its current value to a new subscriber, so this runs once right
        // away with the loaded value, then on every change. The values must therefore be loaded
        // before this subscription is made.
        RPEnableVibration.Subscribe(state =>
        {
            HyperCasual.Vibration.VibrationManager.Instance.SetEnable(state);
            store.Set(Keys.vibration, state);
            store.Save();
        });

        RPRenderQuality.Subscribe(quality =>
        {
            store.Set(Keys.renderQuality, quality);
            store.Save();
            QualitySettings.SetQualityLevel(quality);
        });
    }


    /// <summary>
    /// Reachable from the inspector's context menu. It clears every key in the store but leaves the
    /// in-memory reactive values as they are.
    /// </summary>
    [ContextMenu("DeleteSettingData")]
    public void DeleteSetting()
    {
        KeyValueStore.Get("SnowballSetting").RemoveAll();
    }


    public bool EnableSnowballBounce => enableSnowballBounce;
    public bool EnableBreakField => enableBreakField;
    public bool EnablePrevLifeSaverReward => enablePrevLifeSaverReward;
    public bool EnableCollectName => enableCollectName;
    public bool EnableMatchingUI => enableMatchingUI;
    public bool EnableKillCameraResult => enableKillCameraResult;
    public float IntersticialSec => intersticialSec;


    static class Keys
    {
        public static string vibration = "Exp";
        public static string renderQuality = "Rank";
    }


    public static void LogFirebaseInstanceID()
    {
    }
}
