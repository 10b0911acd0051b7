/*
 * A lazily created singleton that sends poke requests and caches the latest PokeGameData per poke
 * name. requestPoke and requestPokeStatus both store the server's result under a normalized key,
 * in which null and empty names share one entry. getPokeGameData reads that cache without any
 * request, and clearPokeData empties it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class PokePostman {

	public enum ErrorCode {
		PokeNotEnoughGem = 90001,
		PokeNoIndiePokeOngoing = 90002,
		PokeOverlap = 90006,

	}

	static PokePostman mInstance;

	Dictionary<string, PokeGameData> _pokeData = new Dictionary<string, PokeGameData>();

	public PokePostman() {

	}

	public static PokePostman instance {
		get {
			if (mInstance == null) {
				mInstance = new PokePostman();
			}
			return mInstance;
		}
	}


	public void requestPoke(string pokeName, int x, int y, Action<PokeResultData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		// A name only switches this flag between "1" and "0"; the name itself is not sent, but it
		// still decides the cache key.
		param.Add("string isIndiePoke", string.IsNullOrEmpty(pokeName) ? "0" : "1");
		param.Add("int x", x);
		param.Add("int y", y);

		APIPostman.instance.send<PokeResultData>("poke/poke", param, (ConnectionData<PokeResultData> response) => {
			// Player data is updated before the cache and the callback, so onSuccess sees current
			// player state.
			PlayerPostman.instance.updatePlayerData(response.result.player);

			this._pokeData[this.correctPokeName(pokeName)] = response.result.pokeGame;

			onSuccess(response.result);
		}, onFail);
	}

	public void requestPokeStatus(string pokeName, Action<PokeGameData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string pokeName", this.correctPokeName(pokeName));

		APIPostman.instance.send<PokeGameData>("poke/getPokeStatus", param, (ConnectionData<PokeGameData> response) => {
			this._pokeData[this.correctPokeName(pokeName)] = response.result;
			onSuccess(response.result);
		}, onFail);
	}


	public PokeGameData getPokeGameData(string pokeName) {
		string key = this.correctPokeName(pokeName);

		if (this._pokeData.ContainsKey(key)) {
			// Returns null when no request for this name has succeeded since the last clear.
			return this._pokeData[key];
		} else {
			return null;
		}
	}

	public void clearPokeData() {
		this._pokeData.Clear();
	}

	/// <summary>
	/// Examples: null → "", "" → "", "abc" → "abc". Null and empty names therefore hit the same
	/// cache slot.
	/// </summary>
	string correctPokeName(string pokeName) {
		return string.IsNullOrEmpty(pokeName) ? string.Empty : pokeName;
	}

	~PokePostman() {
		this._pokeData.Clear();
	}

}
