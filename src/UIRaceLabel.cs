/*
 * Rewrites its label every frame from GameplayData, according to the value chosen in the
 * inspector. No event drives it, so it shows whatever the race code wrote last.
 */
using UnityEngine;

/// <summary>
/// A race label: distance, time left, combo or turbos taken.
/// </summary>
public class UIRaceLabel : MonoBehaviour
{
    public enum Value
    {
        Distance,
        Time,
        Combo,
        Turbos
    }

    public Value value;

    UILabel label;

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    void Update()
    {
        if (value == Value.Distance)
        {
            // Truncated toward zero, so 152.9 m shows as 152.
            label.text = ((int)GameplayData.TotalMeters).ToString();
        }
        else if (value == Value.Time)
        {
            // Rounded up, so 0.2 s left still shows 1, and 0 appears only when no time is left.
            label.text = Mathf.CeilToInt(GameplayData.TimeLeft).ToString();
        }
        else if (value == Value.Combo)
        {
            label.text = "x" + GameplayData.ComboAmount;
        }
        else if (value == Value.Turbos)
        {
            label.text = GameplayData.TurbosTaken.ToString();
        }
    }
}
