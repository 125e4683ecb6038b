/*
 * Tile showing one skin's thumbnail, a selected mark and a new mark. Refresh sets these from the
 * skin's state and tints the button by availability using SkinSelector's colours. Clicks and long
 * presses are passed on to the SkinSelector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinItem : MonoBehaviour
    {
        [SerializeField] Button thumbnail = null;
        [SerializeField] GameObject selectedMark = null;
        [SerializeField] GameObject newMark = null;

        [NonSerialized] Skin skin;


        public void SetSkin(Skin skin)
        {
            this.skin = skin;

            Refresh();
        }


        public void Refresh()
        {
            // Locked skins stay clickable so that a click can open the unlock dialog.
            thumbnail.interactable = true;

            var availableColor = SkinSelector.Instance.AvailableColor;
            var unavailableColor = SkinSelector.Instance.UnavailableColor;

            thumbnail.image.sprite = skin.Thumbnail;

            var colors = thumbnail.colors;
            var duration = colors.fadeDuration;
            // With the fade time at zero, the new tint applies at once instead of fading from the
            // previous skin's colour. The stored duration is put back afterwards so later presses
            // still fade.
            colors.fadeDuration = 0f;
            if (skin.IsAvailable())
            {
                colors.normalColor = availableColor;
                // A 90/10 mix of the two colours; with the default white and black this gives grey
                // 0.9 with alpha 1.
                colors.pressedColor = availableColor * 0.9f + unavailableColor * 0.1f;
            }
            else
            {
                colors.normalColor = unavailableColor;
                colors.pressedColor = unavailableColor;
            }
            // Hover shows no separate tint.
            colors.highlightedColor = colors.normalColor;
            thumbnail.colors = colors;
            // ColorBlock is a struct, so it is read again, edited and assigned back.
            colors = thumbnail.colors;
            colors.fadeDuration = duration;
            thumbnail.colors = colors;


            selectedMark.SetActive(skin.IsSelected);

            newMark.SetActive(skin.IsNew());
        }


        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkin(skin);
        }


        public void OnLongPressButton()
        {
            SkinSelector.Instance.OnLongPressSkin(skin);
        }
    }
}
