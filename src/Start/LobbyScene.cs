using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Part of the start: the "lobby" scene. LobbyManager ("Lobby") with its top frame (the player's
/// header and the title bar), its bottom frame (one tab a page group), the pages it switches
/// between ("Lobby/pages/NAME"), the detail panel and the dialog controller, built under an
/// inactive root that is switched on at the end, as a scene loads. A page's list is
/// "PAGE/list/rows/rowN" (row N of the list while it is not scrolled) with "PAGE/list/dragArea" to
/// drag it. The store's billing (DCIAPAndroid) stays from one lobby to the next.
/// </summary>
public static class LobbyScene
{
	public static void build()
	{
		GamePlayScene.camera();
		if (UnityEngine.Object.FindObjectOfType<DCIAPAndroid>() == null)
		{
			SceneKit.child(null, "store").AddComponent<DCIAPAndroid>();
		}
		GameObject root = SceneKit.child(null, "Lobby");
		root.SetActive(false);
		Transform t = root.transform;
		LobbyManager lm = root.AddComponent<LobbyManager>();
		lm.topFrame = topFrame(t);
		lm.bottomFrame = bottomFrame(t);
		lm.pages = pages(SceneKit.child(t, "pages").transform);
		lm.detailPanel = SceneKit.add<DetailPanel>(t, "detailPanel");
		SceneKit.put<DCUIEventHandler>(lm.detailPanel.backButtonSprite.gameObject);
		lm.detailPanel.gameObject.SetActive(false);
		lm.dialogController = GamePlayScene.dialogController(t);
		SceneKit.wire(lm);
		lm.blockingPanel.gameObject.SetActive(false);
		lm.whiteMask.gameObject.SetActive(false);
		root.SetActive(true);
	}

	static LobbyTopFrame topFrame(Transform parent)
	{
		LobbyTopFrame frame = SceneKit.add<LobbyTopFrame>(parent, "topFrame");
		frame.titleBar = SceneKit.add<LobbyTitleBar>(frame.transform, "titleBar");
		frame.staminaBarGlow.gameObject.SetActive(false);
		return frame;
	}

	/// <summary>
	/// One tab a value of LobbyBottomFrame.TabNames, in its order, up to the last with a page.
	/// </summary>
	static LobbyBottomFrame bottomFrame(Transform parent)
	{
		LobbyBottomFrame frame = SceneKit.add<LobbyBottomFrame>(parent, "bottomFrame");
		string[] names = { "dungeon", "team", "chesspieces", "friends", "gem" };
		string[] toPages = { "missions", "team edit", "mid chesspiece", "mid social", "mid gem" };
		frame.tabs = new LobbyBottomTab[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			LobbyBottomTab tab = SceneKit.add<LobbyBottomTab>(frame.transform, names[i]);
			SceneKit.touchable(tab.gameObject);
			tab.tabName = names[i];
			tab.toPage = toPages[i];
			tab.noteIcon.gameObject.SetActive(false);
			frame.tabs[i] = tab;
		}
		return frame;
	}

	static List<LobbyPage> pages(Transform parent)
	{
		List<LobbyPage> pages = new List<LobbyPage>();

		PageMissions missions = page<PageMissions>(pages, parent, "missions");
		missions.wrapContent = list<LobbyMissionButton>(missions.transform, menuRow);
		EventDelegate.Set(missions.nextMissionButton.onClick, missions.changeToNextMissionType);

		PageSubMissions subMissions = page<PageSubMissions>(pages, parent, "sub missions");
		subMissions.missionWrap = list<MidMissionButton>(subMissions.transform, menuRow);
		subMissions.companionWrap = list<CompanionButton>(subMissions.transform, avatarRow, "companions");

		page<PageVerifyBattleResult>(pages, parent, "verify battle result");
		page<PageNews>(pages, parent, "news");
		page<PageAskFriend>(pages, parent, "ask friend");

		PageTutorial tutorial = page<PageTutorial>(pages, parent, "tutorial menu");
		tutorial.wrapContent = list<MidTutorialButton>(tutorial.transform, menuRow);

		PageTeamEdit teamEdit = page<PageTeamEdit>(pages, parent, "team edit");
		teamEdit.wrapContent = list<ChesspieceRow>(teamEdit.transform, chesspieceRow);
		Transform slots = SceneKit.child(teamEdit.transform, "slots").transform;
		teamEdit.slots = new List<TeamMemberInEdit>();
		for (int i = 0; i <= Constants.MaxTeamNumber; i++)
		{
			TeamMemberInEdit slot = SceneKit.add<TeamMemberInEdit>(slots, "slot" + i);
			slot.chessman = displayChessman(slot.transform, "chessman");
			slot.chessman.gameObject.SetActive(false);
			teamEdit.slots.Add(slot);
		}
		button(teamEdit.transform, "saveButton", teamEdit.onClickSave);
		button(teamEdit.transform, "clearButton", teamEdit.onClickClear);
		button(teamEdit.transform, "nextTeamButton", teamEdit.onClickNextTeam);
		button(teamEdit.transform, "selectTeamButton", teamEdit.onClickSelectTeam);

		PageMidChesspiece midChesspiece = page<PageMidChesspiece>(pages, parent, "mid chesspiece");
		midChesspiece.wrapContent = list<LobbyMenuButton>(midChesspiece.transform, menuRow);

		PageBox box = page<PageBox>(pages, parent, "box");
		box.wrapContent = list<ChesspieceRow>(box.transform, chesspieceRow);
		button(box.transform, "sortButton", box.onClickSort);

		PageSmelt smelt = page<PageSmelt>(pages, parent, "smelt");
		smelt.wrapContent = list<ChesspieceRow>(smelt.transform, chesspieceRow);
		smelt.iconList = new List<TeamMemberInEdit>();
		for (int i = 0; i < Constants.SmeltNumber; i++)
		{
			TeamMemberInEdit icon = SceneKit.add<TeamMemberInEdit>(smelt.transform, "icon" + i);
			icon.chessman = displayChessman(icon.transform, "chessman");
			smelt.iconList.Add(icon);
		}
		GameObject bar = SceneKit.child(smelt.transform, "qualityBar");
		UISlider slider = bar.AddComponent<UISlider>();
		slider.foregroundWidget = SceneKit.add<UISprite>(bar.transform, "foreground");
		slider.backgroundWidget = SceneKit.add<UISprite>(bar.transform, "background");
		smelt.qualityBar = bar.AddComponent<SmeltQualityBar>();
		smelt.qualityBar.qualityBar = slider;
		EventDelegate.Set(smelt.smeltButton.onClick, smelt.onClickSmelt);
		button(smelt.transform, "clearButton", smelt.onClickClear);
		button(smelt.transform, "sortButton", smelt.onClickSort);

		PageSpecialSmelt specialSmelt = page<PageSpecialSmelt>(pages, parent, "special smelt");
		specialSmelt.wrapContent = list<ChesspieceRow>(specialSmelt.transform, chesspieceRow);
		button(specialSmelt.transform, "sortButton", specialSmelt.onClickSort);

		PageMidSocial midSocial = page<PageMidSocial>(pages, parent, "mid social");
		midSocial.wrapContent = list<LobbyMenuButton>(midSocial.transform, menuRow);

		PageMessages messages = page<PageMessages>(pages, parent, "messages");
		messages.wrapContent = list<LobbyAvatarButton>(messages.transform, avatarRow);

		PageFriends friends = page<PageFriends>(pages, parent, "friends");
		friends.wrapContent = list<CompanionButton>(friends.transform, avatarRow);

		PagePoke poke = page<PagePoke>(pages, parent, "poke");
		button(poke.transform, "pokeButton", poke.onClickPoke);

		PageMidGem midGem = page<PageMidGem>(pages, parent, "mid gem");
		midGem.wrapContent = list<LobbyMenuButton>(midGem.transform, menuRow);

		PageGemStore gemStore = page<PageGemStore>(pages, parent, "gem store");
		gemStore.wrapContent = list<LobbyMenuButton>(gemStore.transform, menuRow);

		return pages;
	}

	/// <summary>
	/// A page, inactive until the lobby changes to it.
	/// </summary>
	static T page<T>(List<LobbyPage> pages, Transform parent, string name) where T : LobbyPage
	{
		T page = SceneKit.add<T>(parent, name);
		page.gameObject.SetActive(false);
		pages.Add(page);
		return page;
	}

	static UIButton button(Transform parent, string name, EventDelegate.Callback onClick)
	{
		UIButton button = SceneKit.add<UIButton>(parent, name);
		EventDelegate.Set(button.onClick, onClick);
		return button;
	}

	const int listHeight = 800;
	const int rowSize = 100;

	/// <summary>
	/// A scrolled list: a clipped panel with its scroll view, the wrap content with as many rows as
	/// the panel shows, the first at its top, and the drag area that scrolls it.
	/// </summary>
	static DCWrapContent list<T>(Transform page, Func<Transform, string, Type, Component> row, string name = "list") where T : Component
	{
		GameObject panel = SceneKit.child(page, name);
		panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 640, listHeight);
		UIScrollView scrollView = panel.AddComponent<UIScrollView>();
		scrollView.verticalScrollBar = SceneKit.add<UIScrollBar>(panel.transform, "scrollBar");
		GameObject rows = SceneKit.child(panel.transform, "rows");
		rows.transform.localPosition = new Vector3(0, (listHeight - rowSize) / 2);
		DCWrapContent wrap = rows.AddComponent<DCWrapContent>();
		wrap.itemSize = rowSize;
		wrap.dragScrollView = SceneKit.add<UIDragScrollView>(panel.transform, "dragArea");
		wrap.dragScrollView.scrollView = scrollView;
		wrap.dragScrollView.gameObject.AddComponent<UIWidget>();
		SceneKit.touchable(wrap.dragScrollView.gameObject);
		for (int i = 0; i < listHeight / rowSize; i++)
		{
			row(rows.transform, "row" + i, typeof(T)).transform.localPosition = new Vector3(0, -i * rowSize);
		}
		return wrap;
	}

	/// <summary>
	/// A button row of a menu, tapped as a whole.
	/// </summary>
	static Component menuRow(Transform parent, string name, Type type)
	{
		Component row = SceneKit.add(type, parent, name);
		SceneKit.touchable(row.gameObject);
		return row;
	}

	/// <summary>
	/// A row showing a player: a button row with a chess piece as avatar.
	/// </summary>
	static Component avatarRow(Transform parent, string name, Type type)
	{
		LobbyAvatarButton row = (LobbyAvatarButton)menuRow(parent, name, type);
		row.displayChessman = displayChessman(row.transform, "displayChessman");
		return row;
	}

	/// <summary>
	/// Five chess pieces, "piece0" to "piece4".
	/// </summary>
	static Component chesspieceRow(Transform parent, string name, Type type)
	{
		ChesspieceRow row = SceneKit.add<ChesspieceRow>(parent, name);
		row.chesspieces = new List<DisplayChessman>();
		for (int i = 0; i < 5; i++)
		{
			row.chesspieces.Add(displayChessman(row.transform, "piece" + i));
		}
		return row;
	}

	static DisplayChessman displayChessman(Transform parent, string name)
	{
		GameObject go = UnityEngine.Object.Instantiate(ResourceLoader.instance.getPrefab("Display Chessman"));
		go.name = name;
		go.transform.parent = parent;
		return go.GetComponent<DisplayChessman>();
	}
}
