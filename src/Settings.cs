/*
 * Holds game-wide settings as static fields. init must run to fill tooEarlyPenalty, first from the
 * value saved in PlayerPrefs and then from the remote configuration once it loads.
 */
using System;
using UnityEngine;
using LORVARELConfig = com.beltelor.LORVARELGame.LORVARELConfig;
using LORVARELGame = com.beltelor.LORVARELGame.LORVARELGame;

public class Settings
{
    public static float tooEarlyPenalty = 0;

    public static string[] Cars = new string[] { "Cars/Car_1", "Cars/Car_2", "Cars/Car_3", "Cars/Car_4", "Cars/Car_5" };

    public static void init() {
        LoadFloat("game.too-early-penalty", f => {
            tooEarlyPenalty = f;
        }, 0);
    }

    static void LoadFloat(string property, Action<float> setFloat, float defaultValue = 0) {
        var saved = PlayerPrefs.GetFloat(property, defaultValue);
        setFloat(saved);
        // The callback passes each value that optFloat yields to the setter and saves it to
        // PlayerPrefs, so the next launch starts from it.
        LORVARELGame.instance.configuration.onSuccess(c => c.underlying.optFloat(property).each(a => {
            setFloat(a);
            PlayerPrefs.SetFloat(property, a);
        }));
    }

    public static void RenderSettingsNormal() {
    }

    public static void RenderSettingsBarn() {
    }
}
