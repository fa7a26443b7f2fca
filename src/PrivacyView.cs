/*
 * Builds a popup whose confirm button destroys the popup's own GameObject, and in portrait
 * orientation it also looks up the scrolling text's RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PrivacyView : MonoBehaviour
{
    private CanvasScaler canvasScaler;
    private RectTransform content;
    private Button confirmbtn;

    private void Awake()
    {
        if (Screen.width < Screen.height)
        {
            GetComponent<RectTransform>();
            content = transform.Find("popup/scrollview/viewport/text").GetComponent<RectTransform>();
        }

        confirmbtn = transform.Find("popup/confirmbtn").GetComponent<Button>();
        confirmbtn.onClick.AddListener(() => { Destroy(gameObject); });
    }

}
