/*
 * Screen marker for one opponent. UpdatePosition moves it to where the camera sees the opponent,
 * kept inside the screen, and hides it while the opponent is dead or gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionGuide : MonoBehaviour
{
    public Camera camera;

    BallHolderController target;

    public void Init(BallHolderController target, Color color)
    {
        this.target = target;
        GetComponent<Image>().color = color;
    }

    public void UpdatePosition()
    {
        var visible = target != null && !target.isDead;
        gameObject.SetActive(visible);
        if (!visible)
        {
            return;
        }
        Vector3 pos = RectTransformUtility.WorldToScreenPoint(camera, target.transform.position);
        pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
        pos.y = Mathf.Clamp(pos.y, 0, Screen.height);
        transform.position = pos;
    }
}
