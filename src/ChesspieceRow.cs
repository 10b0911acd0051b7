/*
 * Holds one row's list of displayed chess pieces as a component.
 */
using System.Collections.Generic;

public class ChesspieceRow : DCBase {
	public List<DisplayChessman> chesspieces;
}
