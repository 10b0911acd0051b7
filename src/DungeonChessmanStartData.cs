/*
 * Start record that places one chessman by id, board point and camp, with an optional customize
 * JSON string.
 */
using UnityEngine;

public class DungeonChessmanStartData : JsonData<DungeonChessmanStartData> {
	public string							id		;		//id
	public Vector3							point	;		//location
	public DCPlayer.Camp					camp	;		//camp
	public string							customize;		//JSON ChessmanData, appended data to original data.

	/// <summary>
	/// Both constructors default camp to Dungeon, and neither sets customize, so it stays null.
	/// </summary>
	public DungeonChessmanStartData(){
		id	=	null;
		point	=	Vector3.zero;
		camp	=	DCPlayer.Camp.Dungeon;
	}
	
	public DungeonChessmanStartData( string chessmanId, Vector3 startPoint, DCPlayer.Camp chessmanCamp = DCPlayer.Camp.Dungeon ){
		id		=	chessmanId;
		point	=	startPoint;
		camp	=	chessmanCamp;
	}
}
