/*
 * Builds a carousel of skin previews and a row of color buttons from the character skin group,
 * then lets the player browse, recolor and pick a skin. Start creates every preview and button
 * once and wires the scroll-snap callbacks. Title and skin-screen state events drive the rest: a
 * title start refreshes lock positions and new-skin badges, and the skin state's start and end
 * open and close the panel with a vertical scale tween. currentIndex and selectedColor are shared
 * by the snap callback, the color buttons and the select button, so they always describe the page
 * on screen.
 */
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using Achievement = HyperCasual.User.AchievementSystem.Achievement;
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UniRx;


public class SkinUI : HyperCasual.SingletonMonoBehaviour<SkinUI>
{
    [SerializeField]
    private ScrollSnap scrollSnap;
    [SerializeField]
    private Transform wrap;
    [SerializeField]
    private Transform SkinSelectorBase;
    [SerializeField]
    private Transform SkinSelectButtonPrefab;
    [SerializeField]
    private Transform ColorSelectorBase;
    [SerializeField]
    private EffectButton ColorSelectButtonPrefab;
    [SerializeField]
    private AchievementGauge achievementGauge;
    [SerializeField]
    private Button SelectSkinButton;

    /// <summary>
    /// True when at least one listed skin reports IsNew; recomputed on each UpdateSkinUIFromStatus
    /// call.
    /// </summary>
    public bool HasUnusedSkin
    {
        get; private set;
    }

    /// <summary>
    /// One carousel page: the live preview model, its source skin entries, the unlock achievement
    /// (null when the skin is free) and the badge object on its button.
    /// </summary>
    public class SkinUIData
    {
        public Achievement achievement;
        public Model   skinUiInstance;
        public Skin     skin;
        public SkinData skinData;
        public GameObject newSkinIcon;
    }

    /// <summary>
    /// Holds only skins that have a prefab, in group order; ScrollSnap page indices map straight
    /// onto this list.
    /// </summary>
    List<SkinUIData> skinDataList = new List<SkinUIData>();
    SkinGroup CharacterSkinGroup;

    Color selectedColor;
    int currentIndex;

    void Start()
    {
        StateManager.Title.OnStart.Subscribe(_=>
        {
            UpdateSkinUIFromStatus();
        });

        StateManager.SkinUI.OnStart.Subscribe(_=>
        {
            OpenUI();
        });
        StateManager.SkinUI.OnEnd.Subscribe(_=>
        {
            CloseUI();
        });

        // Collapses the panel vertically so OpenUI's tween can grow it from nearly zero height.
        wrap.localScale = new Vector3(1, 0.001f, 1);
        gameObject.SetActive(false);
        achievementGauge.gameObject.SetActive(false);

        var skinManager = HyperCasual.SettingsObject<HyperCasual.User.SkinManager>.Instance;
        var selectedSkin = skinManager.GetSelectedSkin("Character");
        CharacterSkinGroup = skinManager.GetSkinGroup("Character");

        int count = 0;
        foreach (var skin in CharacterSkinGroup.Skins)
        {
            // Skins without a prefab get no page, so indices here can differ from positions in
            // CharacterSkinGroup.Skins.
            if (((SkinData)skin.Obj).SkinPrefab == null)
            {
                continue;
            }

            Transform selectButton = Instantiate(SkinSelectButtonPrefab, SkinSelectorBase);
            selectButton.gameObject.SetActive(true);

            Model instance = Instantiate(((SkinData)skin.Obj).SkinPrefab, selectButton);
            instance.transform.localPosition = Vector3.back * 50f;
            instance.transform.rotation = Quaternion.Euler(0f, 145f, 0f);
            instance.transform.localScale = Vector3.one * 180f;
            instance.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            foreach(var mesh in instance.GetComponentsInChildren<MeshRenderer>())
            {
                mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            // count only advances for skins that got a page, so the first three shown previews
            // take colors 0, 1 and 2 even if a skipped skin sat between them.
            instance.SetColor(SkinManager.Instance.GetColorByIndex(count++));

            skinDataList.Add(
                new SkinUIData(){
                    achievement = skin.Achievement ? ((AchievementWrapper)skin.Achievement).NewAchievement : null,
                    skinUiInstance = instance,
                    skin = skin,
                    skinData = (SkinData)skin.Obj,
                    newSkinIcon = selectButton.transform.GetChild(0).gameObject,
                }
            );
        }

        // FindIndex yields -1 when the saved skin has no page, which falls back to the first page.
        currentIndex = skinDataList.FindIndex(d=> d.skin == selectedSkin);
        if(currentIndex<0 || currentIndex>=skinDataList.Count)
        {
            currentIndex = 0;
        }

        var colors = SkinManager.Instance.Colors;
        for(int i=0; i<colors.Length; i++)
        {
            // Declared inside the loop so each button's listener captures its own color rather
            // than the last one.
            var color = colors[i];

            var button = Instantiate(ColorSelectButtonPrefab, ColorSelectorBase);
            button.gameObject.SetActive(true);
            button.SetColor(color);

            button.onClick.AddListener(()=>
            {
                ChangeColor(color);
            });
        }

        scrollSnap.InitPages(skinDataList.Count, 0);
        scrollSnap.OnStartDrag += () =>
        {
            ColorSelectorBase.gameObject.SetActive(false);
            achievementGauge.gameObject.SetActive(false);
        };
        // Runs after each snap: locked skins show the achievement gauge and hide the color row and
        // select button, while unlocked ones show colors only if the skin allows recoloring.
        scrollSnap.OnFinishSnap += (int index) =>
        {
            var data = skinDataList[index];

            bool isLocked = (data.achievement != null && !data.achievement.IsAchieved);
            achievementGauge.gameObject.SetActive(isLocked);
            if(isLocked)
            {
                achievementGauge.UpdateStatus(
                    data.achievement.Description,
                    data.achievement.Ratio,
                    data.achievement.RatioText
                );
            }
            ColorSelectorBase.gameObject.SetActive(!isLocked && data.skinData.CanChangeColor);
            SelectSkinButton.gameObject.SetActive(!isLocked);

            currentIndex = index;
            // Reads the color back from the preview, so returning to a page restores whatever
            // color was last applied to it.
            selectedColor = data.skinUiInstance.GetColor();
        };

        var next = skinDataList[currentIndex];
        var currentColor = next.skinUiInstance.GetColor();

        // Asks SkinManager for the saved color, passing the preview's current color, and paints
        // the starting preview with the result.
        selectedColor = SkinManager.Instance.GetSelectedColor(currentColor);
        skinDataList[currentIndex].skinUiInstance.SetColor(selectedColor);
    }

    void UpdateSkinUIFromStatus()
    {
        HasUnusedSkin = false;
        foreach(var d in skinDataList)
        {
            bool isLocked = (d.achievement!=null && d.achievement.IsAchieved==false);

            // Locked previews are pushed to z = 200 and unlocked ones pulled to z = -100,
            // replacing the -50 set in Start.
            d.skinUiInstance.transform.localPosition 
                = isLocked ? 
                Vector3.forward*200f : 
                Vector3.back*100f
            ;

            d.newSkinIcon.SetActive( d.skin.IsNew() );
            HasUnusedSkin |= d.skin.IsNew();
        }
    }

    /// <summary>
    /// Recolors only the preview on the current page; nothing is stored in SkinManager until the
    /// select button is pressed.
    /// </summary>
    void ChangeColor(Color color)
    {
        selectedColor = color;
        skinDataList[currentIndex].skinUiInstance.SetColor(color);

        UpdateSkinUIFromStatus();
    }

    void OpenUI()
    {
        gameObject.SetActive(true);
        // Jumps the carousel to the remembered page before the open tween starts.
        scrollSnap.SetPagePosition(currentIndex, 0);
        wrap.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
    }

    void CloseUI()
    {
        wrap.DOScaleY(0.001f, 0.3f).SetEase(Ease.InBack).OnComplete(()=>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnClickCancelButton()
    {
        HyperCasual.SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Title);
    }


    /// <summary>
    /// Hands SkinManager a fresh copy of the page's prefab with the chosen color, records the
    /// choice, then returns to the title state.
    /// </summary>
    public void OnClickSelectSekinButton()
    {
        Model prefab = skinDataList[currentIndex].skinData.SkinPrefab;
        Model temp = Instantiate(prefab);
        HyperCasual.SingletonMonoBehaviour<SkinManager>.Instance.ChangeSkin(temp, selectedColor);
        UpdateSkinUIFromStatus();

        HyperCasual.SingletonMonoBehaviour<SkinManager>.Instance.SelectSkin(skinDataList[currentIndex].skin, selectedColor);

        HyperCasual.SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Title);
    }

    public SkinUIData GetSkinFromAchievement(Achievement achievement)
    {
        // Returns null when no page matches; a null argument matches the first page that has no
        // achievement.
        return skinDataList.FirstOrDefault(data=>data.achievement==achievement);
    }
}
