using UnityEngine;

/// <summary>
/// The dialog for talking to the server: "connecting", progress and error messages. It has its
/// own panel above every other dialog and the mask.
/// </summary>
public class DialogConnection : Dialog {
	/// <summary>
	/// The dialog's background and contents, shown while it is.
	/// </summary>
	public GameObject connectionDialog;
}
