/*
 * Floats a number label over the board: changeStyle sets its scale, color and depth for the kind
 * of value, and jump animates it upward and then returns it to the prefab center through
 * hideObject. jumpWithDelay keeps it invisible until the delay ends, then jumps it diagonally.
 */
using UnityEngine;
using System.Collections;

public class GamePlayNumber : DCBase {
	public enum Style {
		Normal,
		Damage,
		Heal,
		SP,
		Critical,
	}
	public UILabel label;
	
	public void changeStyle(Style style) {
		switch(style) {
		case Style.Normal :
			normalStyle();
			break;
		case Style.Damage :
			damageStyle();
			break;
		case Style.Heal :
			healStyle();
			break;
		case Style.SP :
			spStyle();
			break;
		case Style.Critical :
			criticalStyle();
			break;
		default :
			damageStyle();
			break;
		}
	}

	public void jump() {
		jump(transform.localPosition, new Vector3(0, 64));
	}
	
	public void jump(Vector3 fromPosition, Vector3 destinationOffset) {
		float duration = 1;
		
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 destination = fromPosition + destinationOffset;
		TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, duration, destination);
		// Starting 16 units below the origin makes the default jump rise 80 units in total.
		tweenPos.from = fromPosition + new Vector3(0, -16);
		tweenPos.method = UITweener.Method.EaseOut;
		EventDelegate.Add(tweenPos.onFinished, delegate() {
			// Clearing onFinished means a reused object starts its next jump with no leftover
			// callbacks.
			tweenPos.onFinished.Clear();
			gm.prefabCenter.hideObject(this);
		}, true);

		TweenScale tweenScale = DCTweenScale.Begin(gameObject, duration * 0.8f, Vector3.one * 2.5f);
		tweenScale.animationCurve = gm.uiController.buttonScaleCurve;
	}
	
	public void jumpWithDelay(float delay) {
		StartCoroutine(_jumpWithDelay(delay));
	}
	
	IEnumerator _jumpWithDelay(float delay) {
		label.alpha = 0;
		yield return new WaitForSeconds(delay);
		label.alpha = 1;
		jump(transform.localPosition, getRandomJumpOffset());
	}
	
	Vector3[] randomOffset = new Vector3[] { 
		new Vector3(40, 50),
		new Vector3(-40, 50),
	};
	
	private Vector3 getRandomJumpOffset() {
		// Random.Range with ints leaves out the maximum, so the index is 0 or 1: up-right or
		// up-left.
		return randomOffset[UnityEngine.Random.Range(0, randomOffset.Length)];
	}

	private void normalStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.NormalColor;
		label.depth = 55;
	}
	
	private void damageStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.DamageColor;
		label.depth = 55;
	}
	
	private void healStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.PositiveColor;
		label.depth = 55;
	}

	private void spStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.FullSPColor;
		label.depth = 55;
	}

	private void criticalStyle() {
		// Critical numbers draw at full scale; every other style uses 0.75.
		label.transform.localScale = Vector3.one;
		label.color = Constants.CriticalColor;
		label.depth = 55;
	}
}
