/*
 * Picks one of three lighting presets from the number of rounds played and moves to the next
 * preset every second round. Start works out where the saved play count sits in the six-round
 * cycle and applies that preset. After that, each end of the Back state adds a round and, on every
 * second round, advances the preset. ChangeLighting applies a preset to the sun, the ambient light
 * and the water material, and shows only that preset's extra scene objects.
 */
using System;
using UniRx;
using UnityEngine;

public class LightingController : HyperCasual.SingletonMonoBehaviour<LightingController>
{
    public enum LightTime
    {
        Day,
        Evening,
        Night
    }

    [SerializeField] private Light Light;
    [SerializeField] private Material LPWater;
    [SerializeField] private Material WheelTrail;
    [SerializeField] private LightSetting Day;
    [SerializeField] private LightSetting Evening;
    [SerializeField] private LightSetting Night;

    private int playcount = 0;
    private int timeIndex = 0;

    [Serializable]
    private class LightSetting
    {
        public GameObject MiscObjecs;
        public Color SunColor;
        public Color SeaColor;
        public Color Ambient;
        public Color WheelTrailColor;
    }

    private void Start()
    {
        // playcount is the position within the current pair of rounds, and timeIndex is the
        // preset. For example, PlayCount 7 gives playcount 1 and timeIndex 7 % 6 / 2 = 0 (Day), so
        // the next Back end raises playcount to 2, resets it and switches to Evening.
        playcount = ScoreManager.Instance.PlayCount % 2;
        timeIndex = ScoreManager.Instance.PlayCount % 6 / 2;
        ChangeLighting((LightTime)timeIndex);
        StateManager.Back.OnEnd.Subscribe(_ =>
        {
            playcount++;
            if (playcount >= 2)
            {
                playcount = 0;
                // Wraps from Night back to Day.
                timeIndex = (timeIndex + 1) % 3;

                ChangeLighting((LightTime)timeIndex);
            }
        });
    }

    public void ChangeLighting(LightTime time)
    {
        LightSetting setting = null;
        switch (time)
        {
            case LightTime.Day:
                setting = Day;
                break;
            case LightTime.Evening:
                setting = Evening;
                break;
            case LightTime.Night:
                setting = Night;
                break;
            // Any value outside the three presets falls back to Day.
            default:
                setting = Day;
                break;
        }

        Light.color = setting.SunColor;

        RenderSettings.ambientLight = setting.Ambient;

        LPWater.SetColor("_SunColor", setting.SunColor);
        LPWater.SetColor("_Color", setting.SeaColor);

        // Compared by reference, so exactly one preset's MiscObjecs stays active.
        Day.MiscObjecs.SetActive(setting == Day);
        Evening.MiscObjecs.SetActive(setting == Evening);
        Night.MiscObjecs.SetActive(setting == Night);
    }


}
