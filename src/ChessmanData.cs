/*
 * Holds one chess piece's card data as read from JSON, and merges a partial record onto a full
 * one. The constructor sets each of its own fields to null, -1 or Undefined, and overwrite and
 * extend read those values as "not given", so those fields fall back to the base record. overwrite
 * replaces the fields that are given and swaps arrays whole. extend also takes id, and appends
 * components and conditions after the base ones. The static helpers pull a base id out of compound
 * or JSON id strings and the leading number out of a display id; the instance methods filter
 * components by type and build a localized dialog title.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using JsonFx.Json;

public class ChessmanData : JsonData<ChessmanData> {

	//metadata
	public string	id					;	
	public string	displayId			;	//Display on card e.g. S1. W2
	public int		sell				;	//Sell price

	//static data
	public Chessman.ChessmanType		type	;	//Leader / Member  / Artifact
	public string	atlas				;	//Sprite Atlas
	public string	atlasName			;	//It's unuseful, mostly use as unique atlas name
	public string	sprite				;	//Sprite name
	public string	spriteOverlay		;	//Upper Sprite Overlay
	public string	artist				;	//Artist name
	public string	description			;	//Description
	public string	avatarName			;	//Sprite name for avatar
	public string	ultimateName		;	//Sprite name for ultimate iamge
	public string	name				;	//Character Name
	public string[]	tag					;	//Tag - Undead, Swordsman...
	public int		rarity				;	//5-Star rarity
	public int		rankLimit			;	//Rank to deploy this chessman
	public float 	hp					;	//Hp : 15
	public float 	maxHp				;	//Hp : 15
	public float 	power				;	//Attack power : 10
	//previous power, power may be reinforced by enchantment.
	public float 	originalPower		;	
	public float 	sp					;	//Sp : 400
	public float 	maxSp				;	//Sp : 400
	public int		limit				;	//Amount of the same chessman in one deck
	public int		quality				;	//Attack count of ranged chess
  public string summonEffect;
  // Overwrite combat icon to specail type, Undefined type will use default icon.
  public Chessman.CombatIconType combatIconType;

	//other
	public ChessmanComponentData[] components;
	/// <summary>
	/// Like components, overwrite takes this array whole from whichever side gives it, while extend
	/// concatenates the base entries and then the extension's entries.
	/// </summary>
	public ConditionData[] conditions;


	/// <summary>
	/// These sentinels are what let a sparse JSON record, such as a dungeon customization, act as a
	/// patch: any field left at its sentinel is filled from the base record during a merge.
	/// </summary>
	public ChessmanData () {
		this.id				=	null	;
		this.displayId		=	null	;
		// Numbers use -1 and not 0 because the merges treat only negative values as unset, so 0 is
		// a real value that gets copied.
		this.sell			=	-1		;
		this.name			=	null	;
		
		// Enum fields use Undefined as their sentinel, so an explicit value in a patch always wins
		// over the base.
		this.type				=	Chessman.ChessmanType.Undefined	;
		this.atlas				=	null	;
		this.atlasName			=	null	;
		this.sprite				=	null	;
		this.spriteOverlay		=	null	;
		this.artist				=	null	;
		this.avatarName			=	null	;
		this.ultimateName		=	null	;
		this.tag				=	null	;
		this.rarity				=	-1		;
		this.rankLimit			=	-1	;
		this.hp					=	-1.0f	;
		this.maxHp				=	-1.0f	;
		this.power				=	-1.0f	;
		this.originalPower		=	-1.0f	;
		this.sp					=	-1.0f	;
		this.maxSp				=	-1.0f	;
		this.limit				=	-1		;
		this.quality			=	-1		;
    this.summonEffect = null	;
		this.combatIconType		=	Chessman.CombatIconType.Undefined	;
		this.components			=	null	;
		this.conditions			=	null	;
	}

	/// <summary>
	/// Returns originalData itself (not a copy) when there is nothing to apply; otherwise
	/// originalData must be non-null, since every fallback reads from it.
	/// </summary>
	public static ChessmanData overwrite( ChessmanData originalData, ChessmanData overwriteData ){
		if( overwriteData == null ){
			return originalData;
		}
		
		ChessmanData	newData;
		
		// displayId and name fall back only on null, so an empty string replaces the base value;
		// the other strings use IsNullOrEmpty, so an empty string keeps the base value. For
		// numbers, a base hp of 15 with a patch hp of 0 gives 0, and a patch hp of -1 gives 15.
		newData	=	new ChessmanData(){
			displayId				=	(	overwriteData.displayId				==	null			)	?	originalData.displayId				:	overwriteData.displayId				,
			sell					=	(	overwriteData.sell					<	0				)	?	originalData.sell					:	overwriteData.sell					,
			name					=	(	overwriteData.name					==	null			)	?	originalData.name					:	overwriteData.name					,
			type					=	(	overwriteData.type					== Chessman.ChessmanType.Undefined)	?	originalData.type					:	overwriteData.type					,
			atlas					=	(	string.IsNullOrEmpty(overwriteData.atlas)				)	?	originalData.atlas					:	overwriteData.atlas					,
			atlasName				=	(	string.IsNullOrEmpty(overwriteData.atlasName)			)	?	originalData.atlasName				:	overwriteData.atlasName				,
			sprite					=	(	string.IsNullOrEmpty(overwriteData.sprite)				)	?	originalData.sprite					:	overwriteData.sprite				,
			spriteOverlay			=	(	string.IsNullOrEmpty(overwriteData.spriteOverlay)		)	?	originalData.spriteOverlay			:	overwriteData.spriteOverlay			,
			artist					=	(	string.IsNullOrEmpty(overwriteData.artist)				)	?	originalData.artist					:	overwriteData.artist				,
			avatarName				=	(	string.IsNullOrEmpty(overwriteData.avatarName)			)	?	originalData.avatarName			:	overwriteData.avatarName			,
			ultimateName			=	(	string.IsNullOrEmpty(overwriteData.ultimateName)		)	?	originalData.ultimateName			:	overwriteData.ultimateName			,
			tag						=	(	overwriteData.tag					== null			)	?	originalData.tag					:	overwriteData.tag					,
			rarity					=	(	overwriteData.rarity				<  0			)	?	originalData.rarity					:	overwriteData.rarity				,
			rankLimit				=	(	overwriteData.rankLimit				<  0			)	?	originalData.rankLimit				:	overwriteData.rankLimit				,
			hp						=	(	overwriteData.hp					< 0f			)	?	originalData.hp						:	overwriteData.hp					,
			maxHp					=	(	overwriteData.maxHp					<  0f			)	?	originalData.maxHp					:	overwriteData.maxHp					,
			power					=	(	overwriteData.power					<  0f			)	?	originalData.power					:	overwriteData.power					,
			originalPower			=	(	overwriteData.originalPower			<  0f			)	?	originalData.originalPower			:	overwriteData.originalPower			,
			sp						=	(	overwriteData.sp					<  0f			)	?	originalData.sp						:	overwriteData.sp					,
			maxSp					=	(	overwriteData.maxSp					<  0f			)	?	originalData.maxSp					:	overwriteData.maxSp					,
			limit					=	(	overwriteData.limit					<  0			)	?	originalData.limit			:	overwriteData.limit					,
			quality					=	(	overwriteData.quality				<  0			)	?	originalData.quality				:	overwriteData.quality				,
      summonEffect = (string.IsNullOrEmpty(overwriteData.summonEffect)) ? originalData.summonEffect      : overwriteData.summonEffect,
			combatIconType			= (overwriteData.combatIconType				== Chessman.CombatIconType.Undefined ) ? originalData.combatIconType	: overwriteData.combatIconType	,
			components				=	(	overwriteData.components			== null			)	?	originalData.components				:	overwriteData.components			,
			conditions				=	(	overwriteData.conditions			== null			)	?	originalData.conditions				:	overwriteData.conditions			,
	
		};
		
		// Neither input is modified, but the result can share its tag, components and conditions
		// arrays with them.
		return newData;
	}

	/// <summary>
	/// Applies the same per-field fallback rules as overwrite, but also takes id and adds to the
	/// component and condition lists instead of replacing them.
	/// </summary>
	public static ChessmanData extend( ChessmanData originalData, ChessmanData extendData ){
		if( extendData == null ){
			return originalData;
		}

    ChessmanData newData = new ChessmanData();
    // The extension's id wins when it is set, so an extended record can carry a new identity.
    newData.id = (extendData.id == null) ? originalData.id : extendData.id;
    newData.displayId = (extendData.displayId == null) ? originalData.displayId : extendData.displayId;
    newData.sell = (extendData.sell < 0) ? originalData.sell : extendData.sell;
    newData.name = (extendData.name == null) ? originalData.name : extendData.name;
    newData.type = (extendData.type == Chessman.ChessmanType.Undefined) ? originalData.type : extendData.type;
    newData.atlas = (string.IsNullOrEmpty(extendData.atlas)) ? originalData.atlas : extendData.atlas;
    newData.atlasName = (string.IsNullOrEmpty(extendData.atlasName)) ? originalData.atlasName : extendData.atlasName;
    newData.sprite = (string.IsNullOrEmpty(extendData.sprite)) ? originalData.sprite : extendData.sprite;
    newData.spriteOverlay = (string.IsNullOrEmpty(extendData.spriteOverlay)) ? originalData.spriteOverlay : extendData.spriteOverlay;
    newData.artist = (string.IsNullOrEmpty(extendData.artist)) ? originalData.artist : extendData.artist;
    newData.avatarName = (string.IsNullOrEmpty(extendData.avatarName)) ? originalData.avatarName : extendData.avatarName;
    newData.ultimateName = (string.IsNullOrEmpty(extendData.ultimateName)) ? originalData.ultimateName : extendData.ultimateName;
    newData.tag = (extendData.tag == null) ? originalData.tag : extendData.tag;
    newData.rarity = (extendData.rarity < 0) ? originalData.rarity : extendData.rarity;
    newData.rankLimit = (extendData.rankLimit < 0) ? originalData.rankLimit : extendData.rankLimit;
    newData.hp = (extendData.hp < 0f) ? originalData.hp : extendData.hp;
    newData.maxHp = (extendData.maxHp < 0f) ? originalData.maxHp : extendData.maxHp;
    newData.power = (extendData.power < 0f) ? originalData.power : extendData.power;
    newData.originalPower = (extendData.originalPower < 0f) ? originalData.originalPower : extendData.originalPower;
    newData.sp = (extendData.sp < 0f) ? originalData.sp : extendData.sp;
    newData.maxSp = (extendData.maxSp < 0f) ? originalData.maxSp : extendData.maxSp;
    newData.limit = (extendData.limit < 0) ? originalData.limit : extendData.limit;
    newData.quality = (extendData.quality < 0) ? originalData.quality : extendData.quality;
    newData.summonEffect = (string.IsNullOrEmpty(extendData.summonEffect)) ? originalData.summonEffect : extendData.summonEffect;
    newData.combatIconType = (extendData.combatIconType == Chessman.CombatIconType.Undefined) ? originalData.combatIconType : extendData.combatIconType;
		
		// A null extension array leaves the base array in place by reference.
		if (extendData.components == null) {
			newData.components = originalData.components;
		} else {
			List<ChessmanComponentData> newList = null;
			if (originalData.components == null) {
				newList = new List<ChessmanComponentData>();
			} else {
				// The base entries are copied into a new list first, so the base array is
				// unchanged and keeps its place at the front. For example, 2 base components plus
				// 1 extension component give 3, with the extension's component last. A null base
				// counts as empty.
				newList = new List<ChessmanComponentData>(originalData.components);
			}
			newList.AddRange(extendData.components);
			newData.components = newList.ToArray();
		}

		// Same merge as components: null keeps the base array, otherwise the result is the base
		// entries followed by the extension's entries.
		if (extendData.conditions == null) {
			newData.conditions = originalData.conditions;
		} else {
			List<ConditionData> newList = null;
			if (originalData.conditions == null) {
				newList = new List<ConditionData>();
			} else {
				newList = new List<ConditionData>(originalData.conditions);
			}
			newList.AddRange(extendData.conditions);
			newData.conditions = newList.ToArray();
		}

		return newData;
	}
	
	/// <summary>
	/// Accepts either a JSON-encoded ChessmanData or a "prefix:rest" string, and reduces it to the
	/// plain chess id.
	/// </summary>
	static public string getChessId( string id ){
		// id must be non-null and non-empty, because its first character is read before any other
		// check.
		if( id[0] == '{' ){
			//Careful with tileMap.cs
			try{
				// The result is whatever id the JSON carries, which is null if the JSON has no id
				// field.
				ChessmanData	data	=	JsonReader.Deserialize<ChessmanData>(id);
				return data.id;
			}catch( Exception e ){
				// On a parse failure the whole input string is returned as the id.
				Debug.LogError(e.Message);
				return id;
			}
		}else{
			// \w+ must run straight up to the colon. For example, "knight:lv2" gives "knight",
			// while "a-b:c" or a string without a colon is returned unchanged.
			Match	idMatch	=	Regex.Match(id, @"^(\w+):(.+)");
			// On a successful match this pattern always yields three groups: the whole match plus
			// two captures.
			if( idMatch.Success && idMatch.Groups.Count == 3 ){
				return idMatch.Groups[1].Value;
			}else{
				return id;
			}
		}
	}

	/// <summary>
	/// Returns a string, and returns "0" for null or empty input, so callers always get text back.
	/// </summary>
	static public string getDisplayIdNum( string displayId ){
		//Split num from real id before parenthesis i.e. S10(13) -> 10
		if( string.IsNullOrEmpty(displayId) ){
			return "0";
		}

		// Only leading digits are captured: "10(13)" gives "10", while a value that starts with a
		// letter, such as "S10(13)", fails the match and comes back whole.
		Match	idMatch	=	Regex.Match(displayId, @"^(\d+)(.*)" );
		if( idMatch.Success && idMatch.Groups.Count >= 2 ){
			return idMatch.Groups[1].Value;
		}else{
			return displayId;
		}
	}

	//Return a list of component
	public List<ChessmanComponentData>	getComponents<T>(){
		// Returns null in two cases: when there are no components, and when T has no entry in the
		// type mapping. A mapped T with no matching components returns an empty list instead.
		if( components == null || components.Length == 0 ){
			return null;
		}

		Type	type	=	typeof(T);

		//Get component type
		if( ChessmanComponent.TypeMapping.ContainsKey(type) ){
			// T is turned into the component type enum through TypeMapping, and matching is done
			// on that enum value, not on the CLR type.
			ChessmanComponent.Type	componentType	=	ChessmanComponent.TypeMapping[type];
			List<ChessmanComponentData>	result	=	new List<ChessmanComponentData>();
			for( int i=0, count=components.Length ; i<count ; i++ ){
				// Matches are added in their array order, so entries appended by extend come after
				// the base entries.
				if( components[i].type == componentType ){
					result.Add(components[i]);
				}
			}
			return result;
		}else{
			return null;
		}
	}

	public string getChessId(){
		// Same precondition as the static overload: id must be non-empty.
		return getChessId(this.id);
  }
  
  //Operator chess 弹窗ID和卡片信息修正
  public string dialogTitleText() {
    // Builds a title of three lines separated by "\n", with no trailing newline: the display id
    // line, the rarity and name line, and a limit line that depends on type.
    var dclocalization = DCLocalization.instance;

    //编号
    string displayIdStr      = dclocalization.Get("chesspiece_display_id");// "编号   {num}";
    // A null displayId removes the {num} placeholder, because string.Replace treats a null
    // replacement as empty.
    string displayIdStrRes   = displayIdStr.Replace("{num}", this.displayId);
    string dialogTitle = displayIdStrRes;
    //稀有度名称
    string chessRarityAndName= dclocalization.Get("chessman_rarity_and_name");// "{rarity}星 {name}";
    // The rarity is inserted as a plain number, so a rarity of 3 turns {rarity} into "3".
    string chessRarityAndNameRes = chessRarityAndName.Replace("{rarity}",this.rarity.ToString());
    // name is used as a localization key, and its translation is inserted, not the raw name.
    chessRarityAndNameRes   = chessRarityAndNameRes.Replace("{name}", dclocalization.Get(this.name));
    dialogTitle = dialogTitle + "\n" +chessRarityAndNameRes;

    //限制
    if( this.type == Chessman.ChessmanType.Leader){
      // Leaders show rankLimit in the limit line.
      string leaderLimit   =  dclocalization.Get("label_leader_rank_limit");
      string leaderLimitRes= leaderLimit.Replace("{num}",this.rankLimit.ToString());
      dialogTitle = dialogTitle +"\n"+ leaderLimitRes;
    }else{
      // Every type other than Leader, including Artifact and Undefined, shows the per-deck limit
      // field here.
      string memberLimit   =  dclocalization.Get("label_member_number_limit");
      string memberLimitRes= memberLimit.Replace("{num}",this.limit.ToString());
      dialogTitle = dialogTitle +"\n"+ memberLimitRes;
    }
    
    // No localization strings are cached, so each call looks up all of them again.
    return dialogTitle;

  }
}
