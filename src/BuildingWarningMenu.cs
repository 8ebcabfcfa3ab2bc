/*
 * Shows a modal message dialog that pops in by scaling from zero to full size, then reports the
 * user's choice through a one-shot callback. The action button passes true and the close button
 * passes false. Open stores the callback and message, and each click handler hides the menu before
 * invoking the callback.
 */
using System;
using UnityEngine;

public class BuildingWarningMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject dialogObject;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel infoLabel;

    System.Action<bool> completeCallback;

    public void Open(string msg, System.Action<bool> onComplete = null)
    {
        completeCallback = onComplete;
        infoLabel.text = msg;
        this.gameObject.SetActive(true);
        // Reset to zero on each open so the 0.1 s linear tween always grows the dialog from
        // nothing.
        dialogObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(dialogObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear
            , "oncomplete", (Action)(() => {
                // Panels are refreshed only after the tween ends, once the dialog is at full
                // scale.
                var panels = dialogObject.GetComponentsInChildren<UIPanel>();
                foreach (var panel in panels)
                {
                    panel.Refresh();
                }
            })));
    }

    public void Close()
    {
        dialogObject.transform.localScale = Vector3.one;
        this.gameObject.SetActive(false);
    }

    private void OnClickAction()
    {
        Close();

        if (completeCallback != null)
        {
            completeCallback(true);
        }
    }

    private void OnClickClose()
    {
        Close();
        if (completeCallback != null)
        {
            completeCallback(false);
        }
    }

}
