/*
 * Attribute that shows a serialized field in the Inspector without letting it be edited.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Disable : PropertyAttribute
    {
    }
}
