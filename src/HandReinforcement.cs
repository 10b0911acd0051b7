/*
 * On entering the battlefield, a living hero-camp unit asks the hero to redraw a full hand. It
 * passes its own shuffle to order the draw pile and didDrawChessman as the completion callback.
 * onReceiveEvent then yields each frame until that callback has fired. The base shuffle moves up
 * to two units of higher rarity than this unit to the front of the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HandReinforcement : ChessmanComponent, IDidEnterBattlefield {

	/// <summary>
	/// Set to false before the redraw starts and to true by didDrawChessman. onReceiveEvent waits
	/// on this flag.
	/// </summary>
	bool redrawOK;

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_hand_reinforcement_title");
	}

	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_hand_reinforcement_desc");
	}

	protected override void _activate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	
	public override bool shouldExecuteEvent(GPEvent e){
		Chessman target = e.sender as Chessman;
		GamePlayManager gm = GamePlayManager.instance;
		// The event is acted on only for the hero camp, and only when the hand and stack together
		// hold at least one non-null entry.
		if(target == _chessman && _chessman.hp > 0f && _chessman.camp == DCPlayer.Camp.Hero){
			int draw = 0;
			if(gm.hero.hand != null && gm.hero.hand.Count > 0){
				for(int i = 0; i < gm.hero.hand.Count; ++i){
					if(gm.hero.hand[i] != null){
						++draw;
					}
				}
			}
			
			if(gm.hero.stack != null && gm.hero.stack.Count > 0){
				for(int i = 0; i < gm.hero.stack.Count; ++i){
					if(gm.hero.stack[i] != null){
						++draw;
					}
				}
			}
			
			if(draw > 0){
				return true;
			}
			
			return false;
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent (GPEvent e){
		GamePlayManager gm = GamePlayManager.instance;
		redrawOK = false;
		// The loop below ends only after redrawFullChessman calls didDrawChessman. Until then it
		// yields once per frame.
		gm.hero.redrawFullChessman(gm, shuffle, didDrawChessman, false);
		do{
			yield return null;
		}while(!redrawOK);
	}

	protected virtual List<Chessman> shuffle(List<Chessman> stack){
		stack.shuffle();
		int maxRarity = _chessman.rarity;
		int count = 0;
		List<Chessman> rareFirst = new List<Chessman>();
		// Scanning backwards through an already shuffled list picks random candidates. At most two
		// units are pulled out.
		for(int i = stack.Count - 1; i >= 0; --i){
			if(stack[i].rarity > maxRarity){
				rareFirst.Add(stack[i]);
				stack.RemoveAt(i);
				++count;
				if(count == 2){
					break;
				}
			}
		}
		
		// The remaining units are shuffled again, and the picked units are inserted at indices 0
		// and 1 in the order they were found. For example, with this unit at rarity 2, two
		// rarity-3 units end up first.
		if(rareFirst.Count > 0){
			stack.shuffle();
			stack.InsertRange(0, rareFirst);
			return stack;
		}
		return stack;
	}

	void didDrawChessman(){
		redrawOK = true;
	}
}
