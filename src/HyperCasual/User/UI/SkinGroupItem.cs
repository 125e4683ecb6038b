/*
 * Button in the group list bound to one SkinGroup and labelled with its Part. It is tinted with
 * the selector's selected or unselected colour and passes clicks to the SkinSelector, which
 * rebuilds the skin tiles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinGroupItem : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Text label = null;

        /// <summary>
        /// Set only through SetSkinGroup and never serialised.
        /// </summary>
        [NonSerialized] SkinGroup group;


        public SkinGroup SkinGroup => group;


        public void SetSkinGroup(SkinGroup group)
        {
            this.group = group;

            label.text = group.Part;
        }


        public void SetSelected(bool selected)
        {
            button.image.color = selected ?
                SkinSelector.Instance.SelectedColor : SkinSelector.Instance.UnselectedColor;
        }


        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkinGroup(group);
        }
    }
}
