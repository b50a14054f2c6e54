/*
 * Shows the stored highscore on its label. The label is refreshed on enable and on each
 * UpdateUIHighscore event while enabled.
 */
using UnityEngine;

public class UIHighscore : MonoBehaviour
{
    void OnEnable()
    {
        EventManager.UpdateUIHighscore += updateUIHighscoreHandler;
        // The value is read again on enable because no handler ran while the object was disabled.
        updateLabel();
    }

    void OnDisable()
    {
        EventManager.UpdateUIHighscore -= updateUIHighscoreHandler;
    }

    void updateUIHighscoreHandler(object sender, System.EventArgs e)
    {
        updateLabel();
    }

    void updateLabel()
    {
        GetComponent<UILabel>().text = Database.LoadHighscore().ToString();
    }
}
