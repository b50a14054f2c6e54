/*
 * Grows a panel's right anchor with UIManager's loading progress: Awake stores the full span and
 * Update sets right to left plus span times progress, so 400 × 0.5 gives 200.
 */
using UnityEngine;

public class UILoadingBarPanel : MonoBehaviour
{
    UIPanel panel;
    int leftAnchor;
    int rightAnchor;
    int diffAnchor;
	
    void Awake()
    {
        panel = GetComponent<UIPanel>();

        leftAnchor = panel.leftAnchor.absolute;
        rightAnchor = panel.rightAnchor.absolute;
        diffAnchor = rightAnchor - leftAnchor;

        panel.rightAnchor.absolute = rightAnchor;
    }

    void Update()
    {
        panel.rightAnchor.absolute = panel.leftAnchor.absolute + Mathf.RoundToInt(UIManager.Instance.Loading * diffAnchor);
    }
}
