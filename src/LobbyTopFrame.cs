/*
 * Drives the lobby's top frame: player name, coin, gem, rank, experience and stamina readouts.
 * Counter updates set the label text, then start a scale bounce on that label. Bar updates either
 * set values at once or run a 60-frame coroutine that steps the slider and the text together.
 * While animateStaminaBar runs, its flag makes updateStamina skip the bar and the text, though the
 * recovery clock still updates. Show and hide slide the frame and return the tween duration.
 */
using UnityEngine;
using System.Collections;

public class LobbyTopFrame : DCBase {
	public Vector3 inactivePosition;
	public Vector3 activePosition;

	public UILabel playerNameLabel;
	public UILabel coinLabel;
	public UILabel gemLabel;
	public UILabel rankLabel;
	public UILabel expLabel;
	public UILabel staminaLabel;
	public UILabel staminaClockLabel;
	public UISlider expBar;
	public UISlider staminaBar;
	public UISprite staminaBarGlow;
	public LobbyTitleBar titleBar;

	/// <summary>
	/// Created on first use by getExpManager and then reused for every experience percentage
	/// lookup.
	/// </summary>
	ExpManager expManager;
	bool isAnimatingStaminaBar;
	float animateDuration = 0.4f;
	string staminaTextFormat = "{0}/{1}";
	Color normalStaminaColor = new Color(0.30588236f, 0.16862746f, 0.062745094f);
	Color overflowStaminaColor = new Color(0.1640625f, 0.40784314f, 0.003921569f);

	public ExpManager getExpManager() {
		if (expManager == null) {
			expManager = new ExpManager();
		}
		return expManager;
	}

	public void updateCoin(int coinNumber) {
		// The "N0" format adds the current culture's digit grouping and drops decimals.
		coinLabel.text = coinNumber.ToString("N0");
		StartCoroutine(jumpObject(coinLabel.gameObject));
	}

	public void updateGem(int gemNumber) {
		gemLabel.text = gemNumber.ToString("N0");
		StartCoroutine(jumpObject(gemLabel.gameObject));
	}

	public void updateRank(int rank) {
		rankLabel.text = rank.ToString();
		StartCoroutine(jumpObject(rankLabel.gameObject));
	}

	public void updatePlayerInfo(PlayerData playerData) {
		if (playerData == null) return;

		playerNameLabel.text = playerData.playerName;
		coinLabel.text = playerData.coin.ToString("N0");
		gemLabel.text = playerData.gem.ToString("N0");
		rankLabel.text = playerData.rank.ToString();
		float currentExpPercent = getExpManager().getExpPercent(playerData.exp);
		expBar.value = currentExpPercent;
		// The localized template's {num} placeholder gets the percentage floored to a whole
		// number, so 0.876 shows as 87.
		expLabel.text = DCLocalization.instance.Get("lobby_exp_label").Replace("{num}", Mathf.FloorToInt(currentExpPercent * 100).ToString());
	}

	public float show() {
		var t = DCTweenPosition.Begin(gameObject, animateDuration, activePosition);
		t.method = UITweener.Method.EaseOut;
		return animateDuration;
	}

	public float hide() {
		var t = DCTweenPosition.Begin(gameObject, animateDuration, inactivePosition);
		t.method = UITweener.Method.EaseOut;
		return animateDuration;
	}

	public void updateStamina(float current, float max, float recoverSeconds) {
		setStaminaClock(recoverSeconds);

		// While animateStaminaBar runs it owns the bar and the label, so only the clock is
		// refreshed here.
		if (isAnimatingStaminaBar) return;

		setBarAndText(staminaBar, staminaLabel, staminaTextFormat, current, max);

		// Stamina above max, such as 120 of 100, shows the glow and the overflow color.
		// setBarAndText has already capped the bar at full.
		if (current > max) {
			NGUITools.SetActiveSelf(staminaBarGlow.gameObject, true);
			staminaLabel.color = overflowStaminaColor;
		} else {
			NGUITools.SetActiveSelf(staminaBarGlow.gameObject, false);
			staminaLabel.color = normalStaminaColor;
		}
	}

	public IEnumerator animateStaminaBar(float from, float to, float max) {
		isAnimatingStaminaBar = true;
		yield return StartCoroutine(animateBarAndText(staminaBar, staminaLabel, staminaTextFormat, from, to, max));
		isAnimatingStaminaBar = false;
	}
	public IEnumerator animateExpBar(float from, float to) {
		string format = DCLocalization.instance.Get("lobby_exp_label");
	    // The {num} placeholder becomes format slot 0, so animateBarAndText can fill it on each
	    // frame.
	    format = format.Replace("{num}", "{0}");

		// Fractions become whole percents against a max of 100, so 0.456 to 0.72 animates from 45
		// to 72.
		from = Mathf.FloorToInt(from * 100);
		to = Mathf.FloorToInt(to * 100);
	    yield return StartCoroutine(animateBarAndText(expBar, expLabel, format, from, to, 100));
	}

	private void setStaminaClock(float recoverSeconds) {
		if (recoverSeconds <= 0) {
			staminaClockLabel.text = null;
		} else {
			// Shows minutes and seconds, each with at least two digits: 125.7 seconds gives 2
			// minutes and 125 % 60 = 5, shown as 02:05.
			staminaClockLabel.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(recoverSeconds / 60), (int)recoverSeconds % 60);
		}
	}

	private void setBarAndText(UISlider bar, UILabel label, string format, float current, float max) {
		// A negative max drops the second format argument, so the label shows only the current
		// value.
		if (max >= 0) {
			label.text = string.Format(format, current, max);
		} else {
			label.text = string.Format(format, current);
		}

		// A zero max shows an empty bar, and a value at or above max shows a full one.
		if (max == 0) {
			bar.value = 0;
		} else if (current >= max) {
			bar.value = 1;
		} else {
			bar.value = current / max;
		}
	}

	IEnumerator animateBarAndText(UISlider bar, UILabel label, string format, float from, float to, float max) {
		WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
		// The transition always takes 60 frame steps, so its length in time depends on frame rate.
		// Each step adds an equal slice of the slider change: going from 30 to 90 of 100 adds 0.01
		// per frame.
		int frames = 60;
		float oldSliderValue = from / max;
		float newSliderValue = to / max;
		float deltaV = (newSliderValue - oldSliderValue) / frames;
		float currentV = oldSliderValue;

		for (int i = 0; i < frames; ++i) {
			currentV += deltaV;
			// Only the stamina bar handles overflow: past 1 it stays full, with the glow and the
			// overflow color.
			if (bar == staminaBar) {
				if (currentV > 1) {
					NGUITools.SetActiveSelf(staminaBarGlow.gameObject, true);
					bar.value = 1;
					label.color = overflowStaminaColor;
				} else {
					NGUITools.SetActiveSelf(staminaBarGlow.gameObject, false);
					bar.value = currentV;
					label.color = normalStaminaColor;
				}
			} else {
				bar.value = currentV;
			}
			// The shown number is the stepped fraction times max, floored.
			label.text = string.Format(format, Mathf.FloorToInt(currentV * max), max);
			yield return waitFrame;
		}
		// After the loop the exact target is set, which removes drift from the summed steps and
		// shows the unfloored target value.
		bar.value = newSliderValue;
		label.text = string.Format(format, to, max);
	}

	private IEnumerator jumpObject(GameObject o) {
		float duration = 0.5f;
		float scaleFactor = 1.5f;

		// Scales from normal size toward 1.5 times, shaped by buttonScaleCurve. The coroutine then
		// waits out the 0.5-second tween.
		var tweenSca = DCTweenScale.Begin(o, duration, Vector3.one * scaleFactor);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = buttonScaleCurve;

		yield return new WaitForSeconds(duration);
	}
}
