using UnityEngine;

/// <summary>
/// Shows the floating dialog while its object is pressed, and hides it on release. A subclass
/// sets the dialog's style, text and place.
/// </summary>
public class DCFloatingDialogCollider : DCBase
{
	public DCFloatingDialog floatingDialog;

	public virtual void setupStyle() { }

	public virtual void updateInfo() { }

	public virtual void setupPosition(Vector3 lastWorldPosition) { }

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			NGUITools.SetActiveSelf(floatingDialog.gameObject, true);
			setupStyle();
			updateInfo();
			setupPosition(transform.position);
		}
		else
		{
			NGUITools.SetActiveSelf(floatingDialog.gameObject, false);
		}
	}
}
