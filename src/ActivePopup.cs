/*
 * Slides a popup down from above, showing a 3D model of the skin tied to an unlocked achievement.
 * It holds the popup on screen, then slides it back up and destroys the model.
 */
using DG.Tweening;
using HyperCasual;
using HyperCasual.Storages;
using HyperCasual.User.AchievementSystem;
using UnityEngine;

public class ActivePopup : SingletonMonoBehaviour<ActivePopup>
{
    [SerializeField] Transform skinAnchor;
    Vector3 defPos;

    void Start()
    {
        defPos = transform.localPosition;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ポップアップが表示されていない場合に、実績に対応するスキンのポップアップを表示する
    /// </summary>
    public void OpenAchievePopup(Achievement achievement)
    {
        if (!enabled) return;

        // Only one popup shows at a time; an achievement that arrives while one is visible gets no
        // popup.
        if (gameObject.activeInHierarchy) return;

        var skin = SkinUI.Instance.GetSkinFromAchievement(achievement);
        if (skin == null || skin.skinUiInstance == null) return;

        gameObject.SetActive(true);
        Model model = GameObject.Instantiate(skin.skinUiInstance, skinAnchor, false);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.Euler(10, -150, 5);
        model.transform.localScale = Vector3.one * 80;
        model.gameObject.SetActive(true);

        var ofsetY = 200;
        transform.localPosition = defPos + Vector3.up * ofsetY;

        transform.DOLocalMoveY(defPos.y, 0.6f).SetEase(Ease.OutBack);
        // Starts after a 3.5 second delay, once the 0.6 second entrance has finished, so the two
        // tweens never move the popup at the same time. The exit leaves the popup 200 units above
        // its resting height.
        transform.DOLocalMoveY(defPos.y + ofsetY, 0.6f).SetEase(Ease.InBack).SetDelay(3.5f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            GameObject.Destroy(model.gameObject);
        });
    }
}
