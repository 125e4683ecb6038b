/*
 * Marks a field that is not kept in PlayerPrefs.
 */
using System;

namespace IOUtility
{
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreForPrefs : Attribute
    {
    }
}
