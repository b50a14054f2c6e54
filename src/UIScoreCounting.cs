using UnityEngine;

/// <summary>
/// Score panel: the distance counts up to the race's total meters, then EndScoreCounting.
/// </summary>
public class UIScoreCounting : MonoBehaviour
{
    public float duration = 1.5f;

    UILabel label;
    float meters;
    bool counting;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        meters = 0;
        counting = !GameplayData.Offgame;
    }

    void Update()
    {
        if (counting)
        {
            meters = Mathf.Min(meters + GameplayData.TotalMeters * Time.deltaTime / duration, GameplayData.TotalMeters);
            label.text = ((int)meters).ToString();

            if (meters >= GameplayData.TotalMeters)
            {
                counting = false;
                EventManager.OnEndScoreCounting();
            }
        }
    }
}
