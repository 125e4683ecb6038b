/*
 * Attribute carrying replacement text for a serialized field's Inspector label, which the
 * constructor stores in the public field label.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    /// <summary>
    /// Inspector上のラベル表示を変更する属性.
    /// </summary>
    public class Label : PropertyAttribute
    {
        public string label;

        /// <summary>
        /// ラベルのコンストラクタ.
        /// </summary>
        /// <param name="label">Inspector上で表示されるラベル</param>
        public Label(string label)
        {
            this.label = label;
        }
    }
}
