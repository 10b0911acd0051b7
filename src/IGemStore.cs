/*
 * Gem store page hooks: init with the page, then coroutine enter and leave.
 */
using UnityEngine;
using System.Collections;

public interface IGemStore {
	void init(PageGemStore page);
	IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param);
	IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param);
}
