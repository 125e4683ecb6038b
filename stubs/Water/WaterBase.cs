// Stands in for Unity Standard Assets' WaterBase: the water component that Displace requires; empty.
namespace UnityStandardAssets.Water
{
    public class WaterBase : UnityEngine.MonoBehaviour { }
}
