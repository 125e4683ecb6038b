/*
 * Runs the title screen. It loads the saved player name and shows or hides its parts as Title,
 * Matching and CountDown begin. Buttons lead to the settings, skin and matching states. When no
 * lives remain, it can offer a rewarded-ad button that grants one life.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using UniRx;
using DG.Tweening;

public class TitleUI : SingletonMonoBehaviour<TitleUI> {
    [SerializeField]
    private BallHolderController Player;
    [SerializeField]
    private InputField PlayerNameField;
    [SerializeField]
    private Image Blind;
    [SerializeField]
    private GameObject TitleScene;

    [SerializeField]
    private GameObject hasNewSkinIcon;

    [SerializeField]
    private Button OpenSettingButton;

    [SerializeField]
    private Button PreviousRewardButton;

    [SerializeField]
    private GameObject ExtendLifeViewer;

    private HyperCasual.Storages.KeyValueStore dataStore;

    // Start is called before the first frame update
    void Start() {
        Blind.gameObject.SetActive(true);
        TitleScene.SetActive(true);
        // The name is read once from "DefaultKVS" under "PlayerName", and OnChangedName writes it
        // back on every edit.
        dataStore = HyperCasual.Storages.KeyValueStore.Get("DefaultKVS");
        Player.PlayerName = dataStore.Get<string>("PlayerName");
        PlayerNameField.text = Player.PlayerName;

        StateManager.Title.OnStart.Subscribe(_ => {
            TitleScene.SetActive(true);
            Blind.gameObject.SetActive(false);
            gameObject.SetActive(true);
            // The new-skin badge is updated each time the title appears.
            hasNewSkinIcon.SetActive(SkinUI.Instance.HasUnusedSkin);
            var lifeRemain = Player.LifeCount > 0;
            // The reward button shows only when the player has no lives and the setting allows it.
            PreviousRewardButton.gameObject.SetActive(!lifeRemain && SettingManager.Instance.EnablePrevLifeSaverReward);
            if (lifeRemain) {
                ExtendLifeViewer.SetActive(true);
                // The viewer's resting position is captured first, then the viewer is raised one
                // unit and drops back to it with an elastic ease over 1.2 s.
                var pos = ExtendLifeViewer.transform.position;
                ExtendLifeViewer.transform.position = pos + Vector3.up * 1.0F;
                ExtendLifeViewer.transform.DOMoveY(pos.y, 1.2F).SetEase(Ease.OutElastic);
            } else {
                ExtendLifeViewer.SetActive(false);
            }
        });
        StateManager.Matching.OnStart.Subscribe(_ => {
            // Only this UI hides here; TitleScene stays visible until CountDown starts.
            gameObject.SetActive(false);
        });
        StateManager.CountDown.OnStart.Subscribe(_ => {
            TitleScene.SetActive(false);
        });
        OpenSettingButton.onClick.AddListener(() => {
            // SettingUI is reachable only from Title, so this is ignored in any other state.
            StateManager.Instance.ShiftTo(StateManager.SettingUI);
        });
        PreviousRewardButton.onClick.AddListener(() => {
            Debug.Log($"Abc");
            // A life is added only when an ad is available and the count is still zero, then the
            // button hides, so repeated taps add at most one life.
            if (ShowAdsManager.instance.CheckShowVideoReward()) {
                ShowAdsManager.instance.ShowVideoReward();
                if (Player.LifeCount == 0) {
                    var pos = ExtendLifeViewer.transform.position;
                    ExtendLifeViewer.transform.position = pos + Vector3.up * 1.0F;
                    ExtendLifeViewer.SetActive(true);
                    ExtendLifeViewer.transform.DOMoveY(pos.y, 1.2F).SetEase(Ease.OutElastic);
                    Player.LifeCount++;
                    PreviousRewardButton.gameObject.SetActive(false);
                }
            }
        });
    }

    /// <summary>
    /// Has an effect only from Title, the one state allowed to go to Matching.
    /// </summary>
    public void OnClickStartButton() {
        StateManager.Instance.ShiftTo(StateManager.Matching);
    }

    public void OnChangedName() {
        Player.PlayerName = PlayerNameField.text;
        dataStore.Set<string>("PlayerName", Player.PlayerName);
    }
    public void OnClickSkinButton() {
        StateManager.Instance.ShiftTo(StateManager.SkinUI);
    }
}
