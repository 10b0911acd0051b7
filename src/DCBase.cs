/*
 * A MonoBehaviour base that gives subclasses coroutine helpers and NGUI tween helpers. The
 * coroutine helpers wait while the game is paused or while an Animation plays. The tween helpers
 * disable UITweeners and play a short button "pop". The pop builds a TweenScale with a hump-shaped
 * curve and wraps it in a TweenSet. It turns the button's collider off while the tween runs, then
 * restores it in the set's onFinished handler before calling the optional done callback.
 */
using UnityEngine;
using System.Collections;
public class DCBase : MonoBehaviour {

	#region --- Public Function -------
	// force all scripts pause till Time.timeScale become non-zero
	public Coroutine _sync() {
		// A caller can yield the returned Coroutine to resume only after PauseRoutine has
		// finished.
		return StartCoroutine(PauseRoutine());

	}

	public IEnumerator PauseRoutine() {

		// Only a timeScale of exactly 0 blocks; any other value, even a tiny one, lets the routine
		// fall through.
		while(Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate();
		}
		// wait until late update (pause caused by DC)
		yield return new WaitForEndOfFrame();

	}

	public void removeTweener() {
		this.removeTweener(gameObject, false);
	}

	public void removeTweener(GameObject o, bool recursively = false) {
		UITweener[] tweeners;

		// The true argument makes the recursive search include inactive children too.
		if (recursively) {
			tweeners = o.GetComponentsInChildren<UITweener>(true);
		} else {
			tweeners = o.GetComponents<UITweener>();
		}

		if (tweeners != null) {
			for (int i = tweeners.Length - 1; i >= 0; i--) {
				// Tweeners are disabled, not removed, so they stay attached and can be enabled
				// again.
				tweeners[i].enabled = false;
			}
		}
	}


	public IEnumerator waitForAnimation(Animation anim) {
		// The do-while always yields one frame before the first check, then waits one more frame
		// after playback stops.
		do {
			yield return null;
		} while (anim.isPlaying);

		yield return null;
	}

	public IEnumerator waitForAnimation(Animation anim, string animationName) {
		do {
			yield return null;
		} while (anim.IsPlaying(animationName));

		yield return null;
	}

	public AnimationCurve buttonScaleCurve {
		get {
			// The curve is 0 at t=0, peaks at 1 at t=0.5 and returns to 0 at t=1. With from=1 and
			// to=1.2, the scale goes 1 → 1.2 → 1 over the tween's duration. A new curve is built
			// on each read.
			return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));
		}
	}

	public void buttonAnimation(GameObject o) {
		this.buttonAnimation(o, null, true);
	}

	public void buttonAnimation(GameObject o, System.Action done) {
		this.buttonAnimation(o, done, true);
	}

	public void buttonAnimation(GameObject o, System.Action done, bool disableCollider) {
		float duration = 0.2f;
		float scale = 1.2f;

		TweenScale tweenSca = TweenScale.Begin(o, duration, Vector3.one * scale);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = this.buttonScaleCurve;

		// The collider's state is captured first so it is later restored to what it was, not
		// forced on. The object must carry a Collider.
		bool colliderStatus = o.GetComponent<Collider>().enabled;
		if (disableCollider) {
			o.GetComponent<Collider>().enabled = false;
		}

		TweenSet set = TweenSet.create();
		set.addTween(tweenSca);
		set.onFinished += () => {
			if (disableCollider) {
				o.GetComponent<Collider>().enabled = colliderStatus;	
			}
			if (done != null) {
				done();
			}
		};
	}
	#endregion
}
