/*
 * Holds the game-wide instance and the local settings, which are loaded on first read and shared
 * by every caller.
 */
using Hope.Common.Data;
using UnityEngine;

/// <summary>The game's settings, and what the whole game shares.</summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    private static LocalGameSettings _settings;
    public static LocalGameSettings Settings
    {
        // Loads only while the cached value is null, so later reads return the same object.
        get { return _settings ??= LocalGameSettings.Load(); }
    }

    public static bool CanPay
    {
        get { return Settings.CanPay; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void 打开淘宝(string url)
    {
        Application.OpenURL(url);
    }
}
