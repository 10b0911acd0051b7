using UnityEngine;

/// <summary>
/// Part of the start: the "logo" scene, where the game starts. LogoManager ("Logo") with its
/// music, the logo and white mask that fade, the version and player id labels, the start button
/// and the screen-wide tap that starts ("clickHandler"), the maintenance buttons wired to its
/// handlers and its dialog controller; InitEnvironment beside it, and the store (DCIAPAndroid),
/// kept across scenes, whose billing the logo asks about a purchase left unconsumed.
/// </summary>
public static class LogoScene
{
	public static void build()
	{
		GamePlayScene.camera();
		SceneKit.child(null, "store").AddComponent<DCIAPAndroid>();
		GameObject root = SceneKit.child(null, "Logo");
		root.SetActive(false);
		Transform t = root.transform;
		root.AddComponent<InitEnvironment>();
		LogoManager lm = root.AddComponent<LogoManager>();
		lm.bgm = SceneKit.add<AudioSource>(t, "bgm");
		lm.clickHandler = SceneKit.add<DCUIEventHandler>(t, "clickHandler");
		lm.versionInfo = SceneKit.add<UILabel>(t, "versionInfo");
		lm.displayId = SceneKit.add<UILabel>(t, "displayId");
		lm.startButton = SceneKit.add<UISprite>(t, "startButton");
		lm.startButton.spriteName = "start";
		lm.startButton.gameObject.SetActive(false);
		lm.whiteSprite = SceneKit.add<UISprite>(t, "whiteSprite");
		lm.whiteSprite.spriteName = "white";
		lm.quaritixLogo = SceneKit.add<UISprite>(t, "quaritixLogo");
		lm.quaritixLogo.spriteName = "logo";
		lm.resetButton = SceneKit.add<UIButton>(t, "resetButton");
		lm.clearDataButton = SceneKit.add<UIButton>(t, "clearDataButton");
		lm.removeAssetBundleButton = SceneKit.add<UIButton>(t, "removeAssetBundleButton");
		EventDelegate.Set(lm.resetButton.onClick, lm.onClickResetButton);
		EventDelegate.Set(lm.clearDataButton.onClick, lm.onClickClearDataButton);
		EventDelegate.Set(lm.removeAssetBundleButton.onClick, lm.onClickRemoveAssetBundleButton);
		lm.dialogController = GamePlayScene.dialogController(t);
		root.SetActive(true);
	}
}
