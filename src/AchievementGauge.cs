/*
 * Shows an achievement's description, its progress text and a fill bar; Image clamps fillAmount to
 * the 0 to 1 range.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementGauge : MonoBehaviour
{
    [SerializeField] Image gauge;
    [SerializeField] Text descriptionText;
    [SerializeField] Text ratioText;

    public void UpdateStatus(string description, float ratio, string ratioText)
    {
        descriptionText.text = description;
        this.ratioText.text = ratioText;
        gauge.fillAmount = ratio;
    }
}
