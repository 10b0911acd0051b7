using UnityEngine;

public class DCButton : UIButton {
	public UILabel buttonLabel;
	public Color labelNormalColor = Color.white;
	public Color labelDisabledColor = Color.gray;

	bool mStarted;
    UIPlaySound mPlaySound;
	UIButtonScale mButtonScale;
	bool _isEnabled = true;

	// ================================

	void Start () {
		// Guarded so components are fetched only once, whether Start runs first or the setter
		// calls it.
		if (!mStarted) {
			mStarted = true;
			mPlaySound	= GetComponent<UIPlaySound>();
			mButtonScale = GetComponent<UIButtonScale>();
		}
	}

	public override bool isEnabled {
		get {
			return _isEnabled;
		}
		set {
			// Start is a virtual method in UIButton Component
			// it will call here
			if (!mStarted) {
				// The setter can run before Unity calls Start, so the cached components are
				// fetched here first.
				Start();
			}
			// isEnabled is also a virtual method
			// it will call here
			base.isEnabled = value;
			_isEnabled = value;
			Collider col = GetComponent<Collider>();
			// The collider is re-enabled after the base setter runs, so a disabled button still
			// takes taps and plays the "alert" sound.
			col.enabled = true;

			if (buttonLabel != null) {
				buttonLabel.color = isEnabled ? labelNormalColor : labelDisabledColor;
			}
			if (mPlaySound != null) {
				string clipName = this.isEnabled ? "confirm" : "alert";
				mPlaySound.audioClip = ResourceLoader.instance.getAudioClip(clipName);
			}
			if (mButtonScale != null) {
				mButtonScale.enabled = this.isEnabled;
			}
		}
	}

}
