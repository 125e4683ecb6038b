/*
 * An empty component that also runs in edit mode and holds no behavior.
 */
using UnityEngine;

namespace HyperCasual.UI
{
    [ExecuteInEditMode]
    public class SafeAreaViewer : MonoBehaviour
    {
    }
}
