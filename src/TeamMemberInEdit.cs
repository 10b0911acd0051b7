/*
 * Places one team member's chessman in a five-column grid of 88-unit cells. It also plays short
 * select and unselect effects using throwaway copies of the chessman.
 */
using UnityEngine;
using JsonFx.Json;

public class TeamMemberInEdit : DCBase {
	const int column = 5;
	const float size = 88;
	const float half = 44;

	public DisplayChessman chessman;
	public int index;

	void Start() {
		chessman.resize88();
	}

	public void moveTo(int newIndex, float duration, float delay) {
		index = newIndex;
		// The index maps to a cell centre, with rows going down. Index 7 is column 2, row 1, so x
		// = 2*88+44 = 220 and y = -(1*88+44) = -132.
		float newX = index % column * size + half;
		float newY = index / column * size + half;
		newY *= -1;
		Vector3 newPosition = new Vector3(newX, newY);

		// A positive duration tweens after the delay and resets the chessman depth to 4 when done.
		// Otherwise any running position tween is stopped so it cannot override the jump.
		if (duration > 0) {
			var t = DCTweenPosition.Begin(gameObject, duration, newPosition);
			t.delay = delay;
			t.method = UITweener.Method.EaseInOut;
			EventDelegate.Add(t.onFinished, delegate () {
				if (chessman != null) {
					chessman.setBaseDepth(4);
				}
			}, true);
		} else {
			var t = GetComponent<TweenPosition>();
			if (t != null) t.enabled = false;
			transform.localPosition = newPosition;
			chessman.handLayout();
		}
	}

	public void unselectEffect() {
		float duration = 0.3f;

		// The copy has its collider off, sits above the original, fades out while growing to
		// double size, and then destroys itself.
		var effect = Object.Instantiate(chessman.gameObject) as GameObject;
		effect.GetComponent<Collider>().enabled = false;
		effect.transform.parent = chessman.transform.parent;
		effect.transform.localPosition = chessman.transform.localPosition;
		effect.transform.localScale = Vector3.one;
		effect.AddComponent<UIWidget>();
		effect.GetComponent<DisplayChessman>().setBaseDepth(300);
		DCTweenAlpha.Begin(effect, duration, 0);

		var tweenScale = DCTweenScale.Begin(effect, duration, Vector3.one * 2);
		EventDelegate.Add(tweenScale.onFinished, delegate () {
			Object.Destroy(effect);
		}, true);
	}

	public void selectEffect() {
		float duration = 0.3f;

		// The reverse effect: the copy starts at double size and invisible at depth 500, fades in
		// while shrinking to normal size, and is then destroyed.
		var effect = Object.Instantiate(chessman.gameObject) as GameObject;
		effect.GetComponent<Collider>().enabled = false;
		effect.transform.parent = chessman.transform.parent;
		effect.transform.localPosition = chessman.transform.localPosition;
		effect.transform.localScale = Vector3.one * 2;

		var uiWidget = effect.AddComponent<UIWidget>();
		uiWidget.alpha = 0;

		effect.GetComponent<DisplayChessman>().setBaseDepth(500);
		DCTweenAlpha.Begin(effect, duration, 1);

		var tweenScale = DCTweenScale.Begin(effect, duration, Vector3.one);
		EventDelegate.Add(tweenScale.onFinished, delegate () {
			Object.Destroy(effect);
		}, true);
	}
}
