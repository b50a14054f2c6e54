/*
 * Sound button. It raises SwitchSound through EventManager.
 */
using UnityEngine;

public class UISound : MonoBehaviour
{
    void OnClick()
    {
        EventManager.OnSwitchSound();
    }
}
