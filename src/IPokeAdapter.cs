using UnityEngine;
// page adapter is implete by lobby page
public interface IPokeAdapter {
	/// <summary>
	/// Called when the poke page is ready.
	/// </summary>
	void pageReady();
	
	void onClickBackButton();
	
	/// <summary>
	/// Sends the poke request; exactly one of onSuccess or onFail is expected.
	/// </summary>
	void requestPoke( System.Action<PokeResultData> onSuccess, APIPostman.OnFail onFail );
	
	/// <summary>
    /// Define how pager deal with poke error.
    /// </summary>
	void handlePokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage);
	
	/// <summary>
	/// Data for the chessman from the latest poke.
	/// </summary>
	ChessmanData getLastPokedChessmanData();
	
	/// <summary>
	/// This method be called when pager comleted a poking.
	/// Deduct required gem from cash at this method.
	/// </summary>
	void didPoke();
}
