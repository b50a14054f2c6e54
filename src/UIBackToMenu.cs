/*
 * Menu button on the score panel. It opens the selection panel, then raises EndRace.
 */
using UnityEngine;

public class UIBackToMenu : MonoBehaviour
{
    void OnClick()
    {
        UIManager.Instance.OpenPanelSelect();

        EventManager.OnEndRace();
    }
}
