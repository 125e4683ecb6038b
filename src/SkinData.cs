/*
 * Asset that pairs a skin's model prefab with whether its colour may be changed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Snowballio/Create SkinData", fileName = "SkinData")]
public class SkinData : ScriptableObject
{
	public Model SkinPrefab;
	public bool CanChangeColor;
}
