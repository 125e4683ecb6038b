/*
 * Button whose image can be tinted.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectButton : Button
{
    public void SetColor(Color color)
    {
        GetComponent<Image>().color = color;
    }
}
