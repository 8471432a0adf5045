/*
 * Logs the name of each href clicked in a TextPic on the same object. It subscribes on enable and
 * unsubscribes on disable, so repeated toggling never stacks listeners.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

using UnityEngine.Events;

public class testHref : MonoBehaviour
{
    public TextPic textPic;

    void Awake()
    {
        textPic = GetComponent<TextPic>();
    }

    void OnEnable()
    {
        textPic.onHrefClick.AddListener(OnHrefClick);
    }

    void OnDisable()
    {
        textPic.onHrefClick.RemoveListener(OnHrefClick);
    }

    void OnHrefClick(string hrefName)
    {
        Debug.Log("Click on the " + hrefName);
    }
}
