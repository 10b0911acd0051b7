/*
 * Builds every prefab and asset that the game loads by path. register gives Resources one builder
 * per path, or one builder per folder that takes the requested name. poolData lists the battle
 * pool's entries, whose paths must be among those register provides, such as "Prefab/Effect/" plus
 * each name in effects. Builders create objects through SceneKit, set the fields this code needs,
 * and then pass each main component to SceneKit.wire. Nested prefabs, such as the firestorm's
 * fireball and the dialogs, are built through Engine.BuildAsset.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Part of the start: the prefabs and assets the game loads by path (Resources.Load and the
/// resource pool), built in code from the game's classes. Art is a blank placeholder: an atlas,
/// a font, an animation clip or a sound is an empty asset of its kind.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// The pool's effect names: those the game's code asks for and those its data and test
	/// scripts give as effect parameters.
	/// </summary>
	public static readonly string[] effects = {
		"alert", "arrow", "bats cloud", "beam", "beam purple", "beam yellow", "big beam", "big fireball", "broken heart",
		"charge end", "circular light", "crystal01", "dark ball", "darkball01", "dead", "disruptive force", "donut teleporter",
		"double fire ball purple", "drop", "dungeon utl keelung", "fire circle 01", "fire puff sharp 01", "fireball",
		"fireball ps", "firestorm", "firework blue", "flash", "flash fx", "ground aura", "ground burst01", "ground impact",
		"heal01", "hemi sphere", "hemi sphere 3", "hit", "hit ice", "hit light", "hit misc c", "ice ball", "iceball", "knife",
		"lamia fire", "landing03", "light ball", "light ball big", "lightning", "lightning circle", "lightning ground",
		"lightning loop", "magic aura a big", "magic aura b runic", "magic aura c blue", "magic aura c red",
		"magic aura runic blue", "magical ring", "meteor02", "morale", "particle sword", "pick up diamond", "pickup heart",
		"pickup smiley", "pink", "pl eletric 02", "pl eletric explosion 02", "pl rainbow blaze 03", "plasma ball",
		"poison ball", "poison splash red", "power aura", "ripple", "rock", "sacrifice aura", "shell", "shield leaves",
		"shuriken", "skull resonance", "skull rotate", "skull rotate no skull", "sky rays", "small explosion", "smoke bulk",
		"smoke gift", "soft star", "sonic", "splash big", "sprite ball", "sprite ball long", "storm aura", "toon bonk",
		"vortex tornado"
	};

	/// <summary>
	/// Registers every prefab and asset path with Resources.
	/// </summary>
	public static void register()
	{
		// Chessman, Display Chessman and Enchantment are registered under bare names rather than
		// under Prefab/, and poolData asks for "Enchantment" by that bare path.
		Resources.Provide("Chessman", chessman);
		Resources.Provide("Display Chessman", displayChessman);
		Resources.Provide("Enchantment", enchantment);
		// A folder builder receives the name asked for inside the folder and makes an object of
		// that name, so any name under these folders resolves.
		Resources.ProvideFolder("Atlas/Common", name => asset<UIAtlas>(name));
		Resources.ProvideFolder("Atlas/ComponentIcon", name => asset<UIAtlas>(name));
		Resources.ProvideFolder("Atlas/Detail", name => asset<UIAtlas>(name));
		Resources.ProvideFolder("Atlas/Lobby", name => asset<UIAtlas>(name));
		Resources.ProvideFolder("L10n/Common", name => asset<UIFont>(name));
		// Animation and audio clips are new, empty objects named after the request.
		Resources.ProvideFolder("Animations", name => new AnimationClip { name = name });
		Resources.ProvideFolder("Audio", name => new AudioClip { name = name });
		Resources.ProvideFolder("Audio/Sound", name => new AudioClip { name = name });
		Resources.ProvideFolder("Audio/BGM", name => new AudioClip { name = name });
		Resources.Provide("Prefab/castle", castle);
		Resources.Provide("Prefab/flag", flag);
		Resources.Provide("Prefab/number", () => SceneKit.add<GamePlayNumber>(null, "number").gameObject);
		// The chest also carries a UISprite whose spriteName is "chest".
		Resources.Provide("Prefab/chest", () => { GameObject go = SceneKit.add<Chest>(null, "chest").gameObject; go.AddComponent<UISprite>().spriteName = "chest"; return go; });
		Resources.Provide("Prefab/chest light", () => SceneKit.add<ChestLight>(null, "chest light").gameObject);
		Resources.Provide("Prefab/chest explosion", () => SceneKit.add<ChestExplosion>(null, "chest explosion").gameObject);
		// The effect builder gets the name after "Prefab/Effect/", which is how poolData's effect
		// paths resolve. Three of those names get extra parts in effect.
		Resources.ProvideFolder("Prefab/Effect", effect);
		Resources.Provide("Prefab/select leader panel", selectLeaderPanel);
		Resources.Provide("Prefab/tutorial 3", () => SceneKit.add<DCTutorial3>(null, "tutorial 3").gameObject);
		Resources.Provide("Prefab/tutorial 4", () => SceneKit.add<DCTutorial4>(null, "tutorial 4").gameObject);
		Resources.Provide("Prefab/tutorial 5", () => SceneKit.add<DCTutorial5>(null, "tutorial 5").gameObject);
	}

	/// <summary>
	/// The resource pool of the battle: boards pieces and every effect, none made ahead.
	/// </summary>
	public static DCResourcePool.PrefabData[] poolData()
	{
		// Entries are added in this order: board pieces and chests, then five flags, then one
		// entry per effect name.
		List<DCResourcePool.PrefabData> data = new List<DCResourcePool.PrefabData>();
		data.Add(poolEntry("castle", "Prefab/castle"));
		data.Add(poolEntry("enchantment", "Enchantment"));
		data.Add(poolEntry("number", "Prefab/number"));
		data.Add(poolEntry("chest", "Prefab/chest"));
		data.Add(poolEntry("chest light", "Prefab/chest light"));
		data.Add(poolEntry("chest explosion", "Prefab/chest explosion"));
		// The five flag entries share the single "Prefab/flag" path, so each pool name is built
		// from the same flag prefab.
		foreach (string name in new[] { "flag confirm", "flag sacrifice", "flag action", "flag special", "flag default" })
		{
			data.Add(poolEntry(name, "Prefab/flag"));
		}
		foreach (string name in effects)
		{
			// Example: "fireball" gives the path "Prefab/Effect/fireball", which the folder
			// builder from register turns into effect("fireball").
			data.Add(poolEntry(name, "Prefab/Effect/" + name));
		}
		return data.ToArray();
	}

	/// <summary>
	/// Only the name and path are set; every other PrefabData field keeps its default.
	/// </summary>
	static DCResourcePool.PrefabData poolEntry(string name, string path)
	{
		DCResourcePool.PrefabData entry = new DCResourcePool.PrefabData();
		entry.prefabName = name;
		entry.pathName = path;
		return entry;
	}

	/// <summary>
	/// Returns the GameObject, not the component. The atlas and font folders use this to get an
	/// object carrying a UIAtlas or UIFont.
	/// </summary>
	static GameObject asset<T>(string name) where T : Component
	{
		return SceneKit.add<T>(null, name).gameObject;
	}

	static GameObject chessman()
	{
		// The chessman root is made touchable. Its child "spriteFolder" gets an Animation and a
		// UIWidget and is assigned to Chessman.spriteFolder directly, before the component goes
		// through SceneKit.wire.
		GameObject go = SceneKit.child(null, "Chessman");
		SceneKit.touchable(go);
		GameObject spriteFolder = SceneKit.child(go.transform, "spriteFolder");
		spriteFolder.AddComponent<Animation>();
		spriteFolder.AddComponent<UIWidget>();
		Chessman c = go.AddComponent<Chessman>();
		c.spriteFolder = spriteFolder;
		SceneKit.wire(c);
		return go;
	}

	static GameObject displayChessman()
	{
		GameObject go = SceneKit.child(null, "Display Chessman");
		DisplayChessman c = go.AddComponent<DisplayChessman>();
		// The event handler component sits on the same object as the DisplayChessman.
		c.uiEventHandler = SceneKit.put<DCUIEventHandler>(go);
		SceneKit.wire(c);
		return go;
	}

	/// <summary>
	/// The first leaders a new player picks from, one candidate each: "candidate0", "candidate1".
	/// </summary>
	static GameObject selectLeaderPanel()
	{
		SelectFirstLeaderPanel panel = SceneKit.add<SelectFirstLeaderPanel>(null, "select leader panel");
		// The length of leaderIds sets the number of candidates, so adding an id adds one more
		// candidate.
		panel.leaderIds = new[] { "hero_1_cyanogen", "hero_12" };
		panel.candidates = new DisplayChessman[panel.leaderIds.Length];
		for (int i = 0; i < panel.candidates.Length; i++)
		{
			// Each candidate is a complete display chessman from displayChessman, renamed and
			// moved under the panel.
			panel.candidates[i] = displayChessman().GetComponent<DisplayChessman>();
			panel.candidates[i].name = "candidate" + i;
			panel.candidates[i].transform.parent = panel.transform;
		}
		return panel.gameObject;
	}

	static GameObject enchantment()
	{
		GameObject go = SceneKit.child(null, "Enchantment");
		go.AddComponent<UIWidget>();
		Enchantment e = go.AddComponent<Enchantment>();
		e.eventHandler = SceneKit.put<DCUIEventHandler>(go);
		SceneKit.wire(e);
		return go;
	}

	static GameObject castle()
	{
		GameObject go = SceneKit.child(null, "castle");
		// The BoxCollider sits on the castle's root object.
		go.AddComponent<BoxCollider>();
		GamePlayCastle castle = go.AddComponent<GamePlayCastle>();
		castle.eventHandler = SceneKit.put<DCUIEventHandler>(go);
		SceneKit.wire(castle);
		// castle.sprite is read only after SceneKit.wire. Its object gets an Animation holding one
		// empty clip named "take castle".
		castle.sprite.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "take castle");
		return go;
	}

	static GameObject flag()
	{
		GameObject go = SceneKit.child(null, "flag");
		GamePlayFlag flag = go.AddComponent<GamePlayFlag>();
		flag.eventProxy = SceneKit.put<DCUIEventHandler>(go);
		SceneKit.wire(flag);
		return go;
	}

	/// <summary>
	/// An effect: a sprite, particles and an animation, all blank.
	/// </summary>
	static GameObject effect(string name)
	{
		// Every effect gets a UISprite, a ParticleSystem and an Animation. Only the exact names
		// "firestorm", "dungeon utl keelung" and "particle sword" get more.
		GameObject go = SceneKit.child(null, name);
		go.AddComponent<UISprite>();
		go.AddComponent<ParticleSystem>();
		go.AddComponent<Animation>();
		if (name == "firestorm") firestorm(go);
		if (name == "dungeon utl keelung") keelungWords(go);
		if (name == "particle sword")
		{
			Sword sword = go.AddComponent<Sword>();
			// The Sword aims at its own object and uses the ParticleSystem added above, so that
			// component must be added first.
			sword.target = go;
			sword.particle = go.GetComponent<ParticleSystem>();
		}
		return go;
	}

	/// <summary>
	/// Three fireballs, each on a path of its own, three loops each.
	/// </summary>
	static void firestorm(GameObject go)
	{
		Firestorm firestorm = go.AddComponent<Firestorm>();
		// The fireball is a plain effect built by the same method; "fireball" is not one of the
		// special names, so this does not recurse further.
		firestorm.fireballPrefab = Engine.BuildAsset(() => effect("fireball"));
		firestorm.fireballNum = 3;
		firestorm.repeatTimes = 3;
		for (int i = 0; i < firestorm.fireballNum; i++)
		{
			// The number of paths follows fireballNum. Path i runs from (-200 + 200i, 400) to
			// (-100 + 100i, 0): i=0 goes (-200,400)→(-100,0), i=1 goes (0,400)→(0,0), and i=2 goes
			// (200,400)→(100,0). Each pathName equals the object's name, pathPrefix + i.
			iTweenPath path = SceneKit.add<iTweenPath>(go.transform, firestorm.pathPrefix + i);
			path.pathName = path.name;
			path.nodes.Add(new Vector3(-200 + 200 * i, 400));
			path.nodes.Add(new Vector3(-100 + 100 * i, 0));
		}
	}

	/// <summary>
	/// The four words of the dungeon's ultimate, with where each shows and where it leaves to.
	/// </summary>
	static void keelungWords(GameObject go)
	{
		DungeonUltKeelung ult = go.AddComponent<DungeonUltKeelung>();
		ult.words = new GameObject[4];
		ult.activePosition = new GameObject[4];
		ult.inactivePosition = new GameObject[4];
		// For i = 0..3, x is -150, -50, 50 and 150. Each active position is at y 0 and each
		// inactive position is straight above it at y 600.
		for (int i = 0; i < 4; i++)
		{
			ult.words[i] = SceneKit.add<UISprite>(go.transform, "word" + i).gameObject;
			ult.activePosition[i] = SceneKit.child(go.transform, "active" + i);
			ult.activePosition[i].transform.localPosition = new Vector3(-150 + 100 * i, 0);
			ult.inactivePosition[i] = SceneKit.child(go.transform, "inactive" + i);
			ult.inactivePosition[i].transform.localPosition = new Vector3(-150 + 100 * i, 600);
		}
	}

	#region dialogs

	/// <summary>
	/// The dialog controller's prefab, with its mask and connection dialog, inactive until a
	/// dialog shows.
	/// </summary>
	public static GameObject dialogController()
	{
		return Engine.BuildAsset(buildDialogController);
	}

	static GameObject buildDialogController()
	{
		GameObject go = SceneKit.child(null, "dialogController");
		go.AddComponent<UIPanel>();
		DCDialogController controller = go.AddComponent<DCDialogController>();
		controller.panel = go.GetComponent<UIPanel>();
		// The small and medium dialogs come from dialog<T>, and the large one from largeDialog,
		// each built as its own asset.
		controller.smallDialogPrefab = dialog<DialogSmall>("smallDialog");
		controller.mediumDialogPrefab = mediumDialog();
		controller.largeDialogPrefab = largeDialog();
		// The connection dialog is a child of the controller rather than a separate asset. It gets
		// the same three buttons and is wired before the controller.
		GameObject connection = SceneKit.child(go.transform, "connectionDialog");
		connection.AddComponent<UIPanel>();
		controller.connectionDialog = connection.AddComponent<DialogConnection>();
		buttons(controller.connectionDialog);
		SceneKit.wire(controller.connectionDialog);
		SceneKit.wire(controller);
		// The connection dialog and then the root are deactivated before the prefab is returned.
		connection.SetActive(false);
		go.SetActive(false);
		return go;
	}

	static GameObject dialog<T>(string name) where T : Dialog
	{
		return Engine.BuildAsset(() => {
			GameObject go = SceneKit.child(null, name);
			go.AddComponent<UIPanel>();
			T dialog = go.AddComponent<T>();
			buttons(dialog);
			SceneKit.wire(dialog);
			return go;
		});
	}

	static void buttons(Dialog dialog)
	{
		// Every dialog gets three medium buttons named button0 to button2, each a child of the
		// dialog with a UISprite.
		dialog.mediumButtons = new DCButton[3];
		for (int i = 0; i < dialog.mediumButtons.Length; i++)
		{
			dialog.mediumButtons[i] = SceneKit.add<DCButton>(dialog.transform, "button" + i);
			dialog.mediumButtons[i].gameObject.AddComponent<UISprite>();
		}
	}

	static GameObject mediumDialog()
	{
		return dialog<DialogMedium>("mediumDialog");
	}

	/// <summary>
	/// Each menu's controls sit under the menu, so only the shown menu's take touches.
	/// </summary>
	static GameObject largeDialog()
	{
		return Engine.BuildAsset(() => {
			GameObject go = SceneKit.child(null, "largeDialog");
			go.AddComponent<UIPanel>();
			DialogLarge dialog = go.AddComponent<DialogLarge>();
			buttons(dialog);
			// The portrait is a full display chessman, renamed "portraitChessman" and moved under
			// the dialog.
			dialog.portraitChessman = displayChessman().GetComponent<DisplayChessman>();
			dialog.portraitChessman.name = "portraitChessman";
			dialog.portraitChessman.transform.parent = go.transform;
			dialog.eulaMenu = SceneKit.child(go.transform, "eulaMenu");
			dialog.readEULAButton = SceneKit.add<DCButton>(dialog.eulaMenu.transform, "readEULAButton");
			dialog.agreeEULAButton = SceneKit.add<DCButton>(dialog.eulaMenu.transform, "agreeEULAButton");
			dialog.disagreeEULAButton = SceneKit.add<DCButton>(dialog.eulaMenu.transform, "disagreeEULAButton");
			dialog.transferMenu = SceneKit.child(go.transform, "transferMenu");
			dialog.displayIdInput = SceneKit.add<UIInput>(dialog.transferMenu.transform, "displayIdInput");
			dialog.transferCodeInput = SceneKit.add<UIInput>(dialog.transferMenu.transform, "transferCodeInput");
			dialog.battleMenu = SceneKit.child(go.transform, "battleMenu");
			dialog.speedUpToggle = SceneKit.add<UIToggle>(dialog.battleMenu.transform, "speedUpToggle");
			dialog.passWarningToggle = SceneKit.add<UIToggle>(dialog.battleMenu.transform, "passWarningToggle");
			dialog.continueBattleButton = SceneKit.add<DCButton>(dialog.battleMenu.transform, "continueBattleButton");
			dialog.retreatButton = SceneKit.add<DCButton>(dialog.battleMenu.transform, "retreatButton");
			dialog.cardRow = SceneKit.child(go.transform, "cardRow");
			dialog.viewBattlefieldButton = SceneKit.add<DCButton>(dialog.cardRow.transform, "viewBattlefieldButton");
			dialog.radioGroup = SceneKit.child(go.transform, "radioGroup");
			// Eight radio toggles named "0" to "7" sit under radioGroup, each with a UILabel.
			dialog.radioToggles = new UIToggle[8];
			for (int i = 0; i < dialog.radioToggles.Length; i++)
			{
				dialog.radioToggles[i] = SceneKit.add<UIToggle>(dialog.radioGroup.transform, i.ToString());
				dialog.radioToggles[i].gameObject.AddComponent<UILabel>();
			}
			SceneKit.wire(dialog);
			return go;
		});
	}

	#endregion
}
