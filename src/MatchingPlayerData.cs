/*
 * Holds one player's slot on the matching screen. SetModel parents a model to the slot with a
 * fixed placement, and Open pops the slot in by tweening its height up from zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MatchingPlayerData : MonoBehaviour
{
    [SerializeField] private Image rankIcon;

    public void SetModel(Model modelInstance)
    {
        modelInstance.transform.SetParent(transform);

        //Col, Pos, Rot, Scale; is magic number.
        modelInstance.transform.localPosition = new Vector3(0, 80, -50);
        modelInstance.transform.rotation = Quaternion.Euler(4, 145, -4);
        modelInstance.transform.localScale = new Vector3(60, 60, 60);
    }

    public void Open()
    {
        transform.localScale = new Vector3(1, 0, 1);
        // Ease.OutBack makes the height overshoot 1 slightly before settling, over 0.2 seconds.
        transform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
    }
}
