/*
 * Drives the skin browsing panel. Show fetches the groups from the SkinManager settings asset,
 * creates one SkinGroupItem per group, and fills the tiles for the first group. Choosing a group
 * highlights its button, rebuilds its SkinItems, scrolls to the selected skin and updates the
 * progress gauge. Clicking an available skin selects it and refreshes every tile; a locked skin
 * opens the dialog instead. Items reach back through Instance, so one live selector is assumed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual.UI;

namespace HyperCasual.User.UI
{
    public class SkinSelector : SingletonMonoBehaviour<SkinSelector>
    {
        [Header("Skin Groups")]
        [SerializeField] RectTransform skinGroupsContent = null;
        [SerializeField] GameObject skinGroupItemprefab = null;

        [Header("Skins")]
        [SerializeField] RectTransform skinsContent = null;
        [SerializeField] GameObject skinItemPrefab = null;
        [SerializeField] ScrollRect scroll = null;
        [SerializeField] Gauge skinsGauge = null;

        [Header("Dialog")]
        [SerializeField] SkinSelectorDialog dialog = null;
        [SerializeField] Text achievementText = null;

        [Header("Event System")]
        [SerializeField] int dragThreshold = 15;

        List<SkinGroup> skinGroups;
        SkinGroup currentSkinGroup;
        List<SkinGroupItem> skinGroupItems;
        List<SkinItem> skinItems;
        [SerializeField] Color selectedColor = Color.green;
        [SerializeField] Color unselectedColor = Color.white;
        [SerializeField] Color availableColor = Color.white;
        [SerializeField] Color unavailableColor = Color.black;


        public Color SelectedColor => selectedColor;
        public Color UnselectedColor => unselectedColor;
        public Color AvailableColor => availableColor;
        public Color UnavailableColor => unavailableColor;


        protected override void AwakeValidly()
        {
            InputUtility.CreateEventSystem(dragThreshold);
        }


        public virtual void Show()
        {
            gameObject.SetActive(true);

            Init();
        }


        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }


        public void Init()
        {
            // The dialog is optional here and in the click handlers.
            if (dialog)
            {
                dialog.Hide();
            }

            skinGroups = SettingsObject<SkinManager>.Instance.GetSkinGroups();

            // With no groups it returns before clearing anything, so items already built stay on
            // screen.
            if (skinGroups.Count == 0)
            {
                return;
            }

            // Clearing this forces CreateSkinItems to rebuild, even if the first group was the one
            // shown last.
            currentSkinGroup = null;

            CreateSkinGroupItems();

            CreateSkinItems(skinGroups[0]);
        }


        public void DestroyItems()
        {
            // Reset so the next CreateSkinItems call is not skipped as a repeat.
            currentSkinGroup = null;

            DestroyAllChildren(skinGroupsContent);
            DestroyAllChildren(skinsContent);
        }


        void CreateSkinGroupItems()
        {
            DestroyAllChildren(skinGroupsContent);

            skinGroupItems = new List<SkinGroupItem>();
            foreach (var skinGroup in skinGroups)
            {
                var go = Instantiate(skinGroupItemprefab);
                var item = go.GetComponent<SkinGroupItem>();
                item.SetSkinGroup(skinGroup);
                item.transform.SetParent(skinGroupsContent, false);
                skinGroupItems.Add(item);
            }
        }


        void CreateSkinItems(SkinGroup group)
        {
            // Clicking the group already shown does nothing.
            if (currentSkinGroup == group)
            {
                return;
            }

            currentSkinGroup = group;

            // Relies on skinGroupItems already built by CreateSkinGroupItems.
            foreach (var item in skinGroupItems)
            {
                item.SetSelected(item.SkinGroup == currentSkinGroup);
            }

            DestroyAllChildren(skinsContent);

            skinItems = new List<SkinItem>();
            Skin selectedSkin = null;
            foreach (var skin in group.Skins)
            {
                var go = Instantiate(skinItemPrefab);
                var item = go.GetComponent<SkinItem>();
                item.SetSkin(skin);
                item.transform.SetParent(skinsContent, false);
                skinItems.Add(item);

                // If several skins report being selected, the last one wins.
                if (skin.IsSelected)
                {
                    selectedSkin = skin;
                }
            }

            // Needing more than one skin avoids dividing by zero in the ratio below.
            if (scroll != null && selectedSkin != null && group.Skins.Count > 1)
            {
                var index = group.Skins.IndexOf(selectedSkin);
                // For 5 skins with the selected one at index 2, ratio is 2/4 = 0.5, so a
                // horizontal scroll goes to (0.5, 0).
                var ratio = (float)index / (group.Skins.Count - 1);
                Vector2 pos;
                if (scroll.horizontal)
                {
                    pos = new Vector2(ratio, 0f);
                }
                else
                {
                    pos = new Vector2(0f, 1f - ratio);
                }
                scroll.normalizedPosition = pos; 
            }

            if (skinsGauge != null)
            {
                skinsGauge.SetRatio(group.GetAvailableRatio());
                skinsGauge.SetLabel(group.GetAvailableRatioText());
            }
        }


        void DestroyAllChildren(Transform parent)
        {
            var count = parent.childCount;

            // Destroy takes effect at the end of the frame, so childCount does not change during
            // the loop. New items added in the same frame sit beside the old ones until then.
            for (var i = count - 1; i >= 0; i--)
            {
                var child = parent.GetChild(i);
                Destroy(child.gameObject);
            }
        }


        public void OnClickReturnButton()
        {
            Hide();
        }


        public void OnClickSkinGroup(SkinGroup group)
        {
            CreateSkinItems(group);
        }


        public void OnClickSkin(Skin skin)
        {
            if (skin.IsAvailable())
            {
                // Selection goes through the SkinManager asset. Then every tile is refreshed so
                // the previous selected mark clears.
                SettingsObject<SkinManager>.Instance.SelectSkin(skin);

                foreach (var item in skinItems)
                {
                    item.Refresh();
                }
            }
            else
            {
                if (dialog)
                {
                    dialog.Show(skin);
                }
            }

            // Updated for both available and locked skins.
            if (achievementText)
            {
                achievementText.text = skin.GetAchievementText();
            }
        }


        public void OnLongPressSkin(Skin skin)
        {
            // A long press opens the dialog whether or not the skin is unlocked.
            if (dialog)
            {
                dialog.Show(skin);
            }
        }
    }
}
