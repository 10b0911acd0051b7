/*
 * A ScriptableObject version of the button pop. It plays the same 0.2 s, 1.2x scale tween, always
 * disables the collider, and restores it through the tween's own onFinished list.
 */
using UnityEngine;
using System;

public class DCScriptBase : ScriptableObject {

	public AnimationCurve buttonScaleCurve {
		get {
			return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));
		}
	}

	public void buttonAnimation(GameObject o) {
		this.buttonAnimation(o, null);
	}

	public void buttonAnimation(GameObject o, System.Action done) {
		float duration = 0.2f;
		float scale = 1.2f;
		TweenScale tweenSca = TweenScale.Begin(o, duration, Vector3.one * scale);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = this.buttonScaleCurve;
		bool colliderStatus = o.GetComponent<Collider>().enabled;
		o.GetComponent<Collider>().enabled = false;
		
		EventDelegate.Add(tweenSca.onFinished, () => {
			// Clearing the list first makes this handler run once, even if the same tween
			// component is started again later.
			tweenSca.onFinished.Clear();
			o.GetComponent<Collider>().enabled = colliderStatus;
			if (done != null) {
				done();
			}
		});
	}
}
