using UnityEngine;

/// <summary>
/// Part of the start: the "game play" scene, the battle. GamePlayManager ("Game") with its
/// systems, the interface ("Game/ui"), the board ("Game/bf" with its controllers and folders),
/// the two players and their card stacks, built under an inactive root that is switched on at
/// the end, as a scene loads.
/// </summary>
public static class GamePlayScene
{
	public static void build()
	{
		buildBattle();
	}

	/// <summary>
	/// The battle; returns its root, still to be switched on by the caller.
	/// </summary>
	public static GamePlayManager buildBattle()
	{
		camera();
		GameObject root = SceneKit.child(null, "Game");
		root.SetActive(false);
		Transform t = root.transform;
		GamePlayManager gm = root.AddComponent<GamePlayManager>();
		gm.eventCenter = root.AddComponent<GamePlayEventCenter>();
		gm.deadFlow = root.AddComponent<DeadFlow>();
		gm.summonFlow = root.AddComponent<SummonFlow>();
		gm.summonFlow.gm = gm;
		gm.prefabCenter = root.AddComponent<GamePlayPrefabCenter>();
		gm.prefabCenter.TInactiveFlag = SceneKit.child(t, "inactive").transform;
		gm.resourcePool = root.AddComponent<DCResourcePool>();
		gm.resourcePool.initData = Prefabs.poolData();
		gm.dungeonDataPostman = root.AddComponent<LocalGamePlayPostman>();
		gm.stepController = SceneKit.add<StepController>(t, "stepController");
		gm.bf = board(t);
		gm.hero = SceneKit.add<DCPlayer>(t, "hero");
		gm.dungeon = SceneKit.add<DCPlayer>(t, "dungeon");
		gm.uiController = ui(t);
		SceneKit.wire(gm);
		root.SetActive(true);
		return gm;
	}

	/// <summary>
	/// The UI camera, so a touch finds its camera as NGUI's does.
	/// </summary>
	public static void camera()
	{
		GameObject go = SceneKit.child(null, "camera");
		go.AddComponent<Camera>();
		go.AddComponent<UICamera>();
	}

	/// <summary>
	/// The 5x5 board, its cells 128 units apart; Battlefield comes before the controllers that
	/// size themselves from it.
	/// </summary>
	static Battlefield board(Transform parent)
	{
		GameObject go = SceneKit.child(parent, "bf");
		Battlefield bf = go.AddComponent<Battlefield>();
		bf.rowNum = BattlefieldConst.ROW_SIZE;
		bf.columnNum = BattlefieldConst.COLUMN_SIZE;
		bf.widthOfCheck = 128;
		bf.heightOfCheck = 128;
		bf.unitController = go.AddComponent<UnitController>();
		bf.enchantmentController = go.AddComponent<EnchantmentController>();
		bf.castleController = go.AddComponent<CastleController>();
		bf.chestController = go.AddComponent<ChestController>();
		SceneKit.wire(bf);
		return bf;
	}

	static GamePlayUIController ui(Transform parent)
	{
		GameObject go = SceneKit.child(parent, "ui");
		GamePlayUIController ui = go.AddComponent<GamePlayUIController>();
		ui.passButton = SceneKit.child(go.transform, "passButton");
		ui.passButton.AddComponent<UISprite>();
		SceneKit.put<DCUIEventHandler>(ui.passButton);
		ui.battlefieldFrame = SceneKit.child(go.transform, "battlefieldFrame");
		ui.battlefieldFrame.AddComponent<UIWidget>();
		ui.disableAnchorAfterFrameAnimation = new GameObject[0];
		ui.detailPanel = SceneKit.add<DetailPanel>(go.transform, "detailPanel");
		SceneKit.put<DCUIEventHandler>(ui.detailPanel.backButtonSprite.gameObject);
		ui.detailPanel.gameObject.SetActive(false);
		ui.dialogController = dialogController(go.transform);
		ui.ultimateController = SceneKit.add<UltimateController>(go.transform, "ultimateController");
		ui.winAnimation = SceneKit.add<WinAnimation>(go.transform, "winAnimation");
		ui.loseAnimation = SceneKit.add<LoseAnimation>(go.transform, "loseAnimation");
		ui.winAnimation.stars = ui.winAnimation.stars2 = new UISprite[0];
		ui.winAnimation.lightGroup = lights(ui.winAnimation.transform);
		ui.loseAnimation.lightGroup = lights(ui.loseAnimation.transform);
		SceneKit.wire(ui);
		place(ui.TChessman0, -240, -400);
		place(ui.TChessman1, -80, -400);
		place(ui.TChessman2, 80, -400);
		place(ui.TChessman3, 240, -400);
		place(ui.THero0, -160, -560);
		place(ui.THero1, 160, -560);
		place(ui.THide, 0, -720);
		ui.skillIcons = new SkillIcon[3];
		for (int i = 0; i < ui.skillIcons.Length; i++)
		{
			GameObject icon = SceneKit.child(ui.skillDialog.transform, "skillIcon" + i);
			icon.AddComponent<UIButtonScale>();
			ui.skillIcons[i] = icon.AddComponent<SkillIcon>();
			ui.skillIcons[i].eventHandler = SceneKit.put<DCUIEventHandler>(icon);
			SceneKit.wire(ui.skillIcons[i]);
		}
		foreach (Component hidden in new Component[] { ui.skillDialog, ui.phaseBackground, ui.phaseCombat, ui.phaseCombatGlow,
			ui.phaseCombatWord, ui.phaseCombatWordGlow, ui.phasePhaseWord, ui.phasePhaseWordGlow, ui.phasePlayer, ui.phaseEnemy,
			ui.startButton, ui.winAnimation, ui.loseAnimation })
		{
			hidden.gameObject.SetActive(false);
		}
		foreach (GameObject hidden in new GameObject[] { ui.passTip, ui.floating, ui.castleInfoTip, ui.redrawTutorial })
		{
			hidden.SetActive(false);
		}
		return ui;
	}

	static void place(GameObject go, float x, float y)
	{
		go.transform.localPosition = new Vector3(x, y);
	}

	static LightAnimation lights(Transform parent)
	{
		LightAnimation lights = SceneKit.add<LightAnimation>(parent, "lightGroup");
		lights.lights = new UISprite[0];
		lights.paths = new iTweenPath[0];
		lights.param = new LightAnimation.iTweenParam[0];
		lights.gameObject.SetActive(false);
		return lights;
	}

	/// <summary>
	/// An instance of the dialog controller's prefab under parent.
	/// </summary>
	public static DCDialogController dialogController(Transform parent)
	{
		GameObject go = Object.Instantiate(Prefabs.dialogController());
		go.name = "dialogController";
		go.transform.parent = parent;
		return go.GetComponent<DCDialogController>();
	}
}
