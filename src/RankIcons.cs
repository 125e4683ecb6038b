/*
 * Maps a rank index to its icon sprite, clamping out-of-range indices to the first or last icon.
 */
using HyperCasual;
using UnityEngine;

public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
    [SerializeField] Sprite[] rankIcons;

    public Sprite GetImageFromIdx(int rank)
    {
        return rankIcons[Mathf.Clamp(rank, 0, rankIcons.Length -1)];
    }
}
