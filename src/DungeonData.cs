using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Setup for one dungeon level, read from JSON.
/// </summary>
public class DungeonData : JsonData<DungeonData> {

  public class LocalTestData : JsonData<LocalTestData> {
    public int fromTurn;
    public int toTurn;
    public TurnData[] box;
  }
  public class TurnData : JsonData<TurnData> {
    public string id;
    public int number;
  }
	
	//Strategy
	public class StrategyData {
		public string					name			;		//Name of strategy. Reference Resource/Strategy/Prefabs
		public string[]					chesspieces		;		//An array of chesspiece's id
		/// <summary>
		/// Chance that the dungeon skips this strategy.
		/// </summary>
		public float					skipRate;             //Dungeon will skip this strategy in the rate.
		public Dictionary<string, string> param			;		//Param of strategy, if any special cases
	};

	//Data
	public	StrategyData[]				dungeonStrategy		;		//Dungeon Strategies
	public	string						dungeonHeroId		;		//Beginning Hero ID
	public	DungeonBehaviorData[]    dungeonHeroBehavior ;		//Dungeon Hero Behavior
	public	string[]					dungeonChessmanList	;		//Dungeon Chessman IDs
	public	string[]					heroChessmanList	;		//Player Hero Chessman IDs
	public	string[]					heroLeaderList		;		//Player Leaders IDs
	public	int							redrawCount			;		//Redraw count

	/// <summary>
	/// Camp hit points used when the JSON gives no value.
	/// </summary>
	public	float						playerMaxCampHp		=	200.0f;	//Player Camp Default
	public	float						dungeonMaxCampHp	=	200.0f;	//Dungeon Camp Default
	public	DungeonChessmanStartData[]	startPoints			;		//Start Points
	public	EnchantmentStartData[]		enchantments		;		//Start Positions for enchantments
	public	CastleData[]				castles				;		//Castle Data
	public	CastleData					defaultCastle		;		//Castle Data
	
	//item from dungeon's drop box or 200 turn drop
	public class ChestData : JsonData<ChestData>{
		public  string		chestId  ;
		public	string		chessId  ;
		public	bool		got      ;
		/// <summary>
		/// Shown state of a chest: "not_showed", "drop_animation", "showed" or "destroyed".
		/// </summary>
		public	string		state    = "not_showed";	//"drop_animation" or "showed"   
		/// <summary>
		/// (-1, -1) marks a chest that was not dropped from a board box.
		/// </summary>
		public  Vector3		point    = new Vector3(-1f, -1f);     //if drop from dungeon's doping box
		
		//chestId_turns
		public int turnOfDrop(){	
			int dropTurn = -1;
			if (Int32.TryParse(chestId, out dropTurn)){
				return dropTurn ;
			}else{
				return -1 ;
			}
		}
	}
	public ChestData[]			dropChest		;
	public ChestData[]			specialChest	;
	
	public string				bgmName			;		//BGM's name. Resource/Audio/BGM has a file with the name.
	
	public int					finalTurn ;
	public GamePlayManager.Turn[] gameFlow ;	
	public string[]				battleStartInfo;
	public LocalTestData[]      localData;
}
