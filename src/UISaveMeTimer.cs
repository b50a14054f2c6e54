using UnityEngine;

/// <summary>
/// Save-me countdown on the save-me panel: it stands still while the video is offered and ends
/// the race at zero.
/// </summary>
public class UISaveMeTimer : MonoBehaviour
{
    UILabel label;
    float timeLeft;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        timeLeft = UIManager.Instance.DeadDuration;
        UIManager.Instance.PauseSaveMeTimer = false;
    }

    void Update()
    {
        if (GameplayData.GameplayState == Gameplay.State.Dead && !UIManager.Instance.PauseSaveMeTimer && timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            label.text = Mathf.CeilToInt(Mathf.Max(timeLeft, 0)).ToString();

            if (timeLeft <= 0)
            {
                EventManager.OnDeadEnd();
            }
        }
    }
}
