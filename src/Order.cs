/*
 * One row of the result screen's placing list: the placing in its colour, and the name, rank icon
 * and experience of the player who took it, with a mark on the player's own row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Order : MonoBehaviour
{
    [SerializeField] Text orderText;
    [SerializeField] Text nameText;
    [SerializeField] Image icon;
    [SerializeField] Text expText;
    [SerializeField] GameObject playerMark;

    /// <summary>
    /// Where the experience stars start: the experience text, in the list's local space.
    /// </summary>
    public Vector3 StarPos => transform.localPosition + expText.transform.localPosition;

    public void SetOrder(int order, Color color)
    {
        orderText.text = ResultUI.NumToOrderText(order);
        orderText.color = color;
    }

    public void Reset()
    {
        nameText.text = string.Empty;
        icon.sprite = null;
        expText.text = string.Empty;
        playerMark.SetActive(false);
    }

    public void SetName(string playerName) => nameText.text = playerName;

    public void SetIcon(int rank) => icon.sprite = RankIcons.Instance.GetImageFromIdx(rank);

    public void SetExp(int exp) => expText.text = $"+{exp}";

    public void SetIsPlayer() => playerMark.SetActive(true);
}
