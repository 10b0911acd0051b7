/*
 * Bundles a dialog button's color, label text and click callback.
 */
using UnityEngine;

public class ButtonInfo
{
    public Dialog.ButtonColor buttonColor;
    public EventDelegate.Callback callback;
    public string buttonText;
}
