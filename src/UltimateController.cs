/*
 * Plays a full-screen ultimate-skill cut-in as a coroutine. It loads the skill's texture into both
 * avatar widgets and lays them out, mirrored for the dungeon camp. It then sequences a white mask
 * tween, the camp-specific slide animation and the teardown with timed waits. The camp coroutines
 * are started but not awaited, so the total length of 2 seconds comes only from the waits in
 * playUltimateAnimation. The texture is unloaded at the end, so each playback loads it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UltimateController : DCBase
{

	public UITexture playerBackground;
	public UITexture dungeonBackground;
	public UISprite topMask;
	public UISprite bottomMask;
	public UISprite lightSprite;

	public UITexture avatar;
	public UITexture largeAvatar;


	/// <summary>
	/// Length of the background slide and the gap between the two white mask tweens.
	/// playUltimateAnimation waits this minus half the mask duration after showing the cut-in.
	/// </summary>
	private float ultimateDuration = 1.5f;

	public IEnumerator playUltimateAnimation(string ultimateName, DCPlayer.Camp camp)
	{
		GamePlayManager gm = GamePlayManager.instance;
		this.loadAvatar(ultimateName);

		if (camp == DCPlayer.Camp.Hero)
		{
			this.initUltimatePositionHero();
		}
		else
		{
			this.initUltimatePositionDungeon();
		}
		float whiteMaskDuration = 0.5f;
		float halfMaskDuration = whiteMaskDuration * 0.5f;

		TweenAlpha whiteMaskAlpha = TweenAlpha.Begin(gm.uiController.whiteMask.gameObject, whiteMaskDuration, 1f);
		whiteMaskAlpha.from = 0f;
		whiteMaskAlpha.animationCurve = buttonScaleCurve;
		// Scaled time keeps the tween in step with the WaitForSeconds calls below, which also
		// follow Time.timeScale.
		whiteMaskAlpha.ignoreTimeScale = false;

		NGUITools.SetActiveSelf(gm.uiController.whiteMask.gameObject, true);

		// The cut-in is switched on halfway through the first mask tween, at 0.25 s.
		yield return new WaitForSeconds(halfMaskDuration);

		NGUITools.SetActiveSelf(this.gameObject, true);
		if (camp == DCPlayer.Camp.Hero)
		{
			base.StartCoroutine(this.ultimateAnimationHero());
		}
		else
		{
			base.StartCoroutine(this.ultimateAnimationDungeon());
		}
		// 1.5 - 0.25 = 1.25 s, so the second mask tween starts 1.5 s after the first, when the
		// background slide ends.
		yield return new WaitForSeconds(this.ultimateDuration - halfMaskDuration);

		// TweenAlpha.Begin restarts the tween on the same mask, and from is reset to 0 so it runs
		// the 0 to 1 range again.
		whiteMaskAlpha = TweenAlpha.Begin(gm.uiController.whiteMask.gameObject, whiteMaskDuration, 1f);
		whiteMaskAlpha.from = 0f;
		whiteMaskAlpha.animationCurve = buttonScaleCurve;
		whiteMaskAlpha.ignoreTimeScale = false;

		yield return new WaitForSeconds(halfMaskDuration);

		// The cut-in hides 0.25 s into the second tween, and the mask hides 0.25 s later, 2 s
		// after the start.
		NGUITools.SetActiveSelf(this.gameObject, false);

		yield return new WaitForSeconds(halfMaskDuration);
		NGUITools.SetActiveSelf(gm.uiController.whiteMask.gameObject, false);
		this.unloadAvatar();
	}
	
	
	
	
	private void loadAvatar(string ultimateName)
	{
		ResourceLoader resLoader = ResourceLoader.instance;
		// For example, "fire" becomes "skill animation fire", the name passed to
		// getUltimateTexture.
		ultimateName = string.Format("skill animation {0}", ultimateName);
		Texture texture = resLoader.getUltimateTexture(ultimateName);
		this.avatar.mainTexture = texture;
		this.largeAvatar.mainTexture = texture;
	}
	
	private void unloadAvatar()
	{
		// Both avatars share the one texture set by loadAvatar, so unloading it through avatar
		// covers largeAvatar too.
		if (this.avatar.mainTexture != null)
			Resources.UnloadAsset(this.avatar.mainTexture);
	}
	
	private void initUltimatePositionHero()
	{
		// Each avatar starts half its width beyond x = ±320. With a width of 256, the small avatar
		// starts at -448 and slides to -103.
		this.avatar.transform.localPosition = new Vector3(-320f - avatar.width * 0.5f, -480f);
		this.largeAvatar.transform.localPosition = new Vector3(320f + largeAvatar.width * 0.5f, -544f);
		this.avatar.transform.localScale = Vector3.one;
		this.largeAvatar.transform.localScale = Vector3.one;

		NGUITools.SetActiveSelf(this.playerBackground.gameObject, true);
		NGUITools.SetActiveSelf(this.dungeonBackground.gameObject, false);
		this.playerBackground.transform.localPosition = new Vector3(-320f, 0f);
		this.topMask.transform.localPosition = new Vector3(0f, 600f);
		this.bottomMask.transform.localPosition = new Vector3(0f, -680f);
	}
	
	private void initUltimatePositionDungeon()
	{
		this.avatar.transform.localPosition = new Vector3(320f + avatar.width * 0.5f, -480f);
		this.largeAvatar.transform.localPosition = new Vector3(-320f - largeAvatar.width * 0.5f, -544f);
		// Negative x scale mirrors both avatars, and the positions are the hero layout reflected
		// about x = 0.
		this.avatar.transform.localScale = new Vector3(-1f, 1f, 1f);
		this.largeAvatar.transform.localScale = new Vector3(-1f, 1f, 1f);

		NGUITools.SetActiveSelf(this.playerBackground.gameObject, false);
		NGUITools.SetActiveSelf(this.dungeonBackground.gameObject, true);
		// The dungeon background starts where the hero one ends and slides to -320, the reverse of
		// the hero direction.
		this.dungeonBackground.transform.localPosition = new Vector3(-2240f, 0f);
		this.topMask.transform.localPosition = new Vector3(0f, 600f);
		this.bottomMask.transform.localPosition = new Vector3(0f, -680f);
	}
	
	private IEnumerator ultimateAnimationHero()
	{
		float blackMaskDuration = 0.5f;

		TweenSet backgroundSet = TweenSet.create();
		// The masks close from y 600 and -680 to ±480 in 0.5 s, while the background moves for the
		// full ultimateDuration.
		backgroundSet.addTween(TweenPosition.Begin(this.topMask.gameObject, blackMaskDuration, new Vector3(0f, 480f)));
		backgroundSet.addTween(TweenPosition.Begin(this.bottomMask.gameObject, blackMaskDuration, new Vector3(0f, -480f)));
		backgroundSet.addTween(TweenPosition.Begin(this.playerBackground.gameObject, this.ultimateDuration, new Vector3(-2240f, 0f)));

		yield return new WaitForSeconds(0.1f);


		float avatarDuration = 0.4f;
		float avatarX = -103f;
		float largeAvatarX = 125f;

		TweenSet avatarSet = TweenSet.create();
		// The avatars start sliding 0.1 s after the masks and background and reach their places in
		// 0.4 s.
		avatarSet.addTween(TweenPosition.Begin(this.avatar.gameObject, avatarDuration, new Vector3(avatarX, -480f)));
		avatarSet.addTween(TweenPosition.Begin(this.largeAvatar.gameObject, avatarDuration, new Vector3(largeAvatarX, -544f)));

		yield return null;
	}

	private IEnumerator ultimateAnimationDungeon()
	{		
		float blackMaskDuration = 0.5f;

		TweenSet backgroundSet = TweenSet.create();
		backgroundSet.addTween(TweenPosition.Begin(this.topMask.gameObject, blackMaskDuration, new Vector3(0f, 480f)));
		backgroundSet.addTween(TweenPosition.Begin(this.bottomMask.gameObject, blackMaskDuration, new Vector3(0f, -480f)));
		backgroundSet.addTween(TweenPosition.Begin(this.dungeonBackground.gameObject, this.ultimateDuration, new Vector3(-320f, 0f)));

		yield return new WaitForSeconds(0.1f);


		float avatarDuration = 0.4f;
		float avatarX = 103f;
		float largeAvatarX = -125f;

		TweenSet avatarSet = TweenSet.create();
		avatarSet.addTween(TweenPosition.Begin(this.avatar.gameObject, avatarDuration, new Vector3(avatarX, -480f)));
		avatarSet.addTween(TweenPosition.Begin(this.largeAvatar.gameObject, avatarDuration, new Vector3(largeAvatarX, -544f)));

		yield return null;
	}
}
