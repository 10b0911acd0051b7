/*
 * Implements a two-stage placement: the player first picks one of the implement's selectable
 * points, then a valid point, then confirms. The chosen point is kept in selectedPoint, readable
 * through getSelectedPoint and replaceable through setSelectedPoint. The hand step shows select
 * flags, the select step turns the chosen point into a non-clickable marker and shows enable
 * flags, and the leave and quit methods hide those flags.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// By default it offers no selectable points, which makes SelectThenActionOnPoint end play with the
/// can't-play dialog unless a subclass overrides getSelectablePoints.
/// </summary>
public class SelectActionImplement : ComponentImplement, ISelectActionImplement
{
	public SelectActionImplement()
	{
	}
	
	public virtual List<Vector3> getSelectablePoints()
	{
		return null;
	}
}

public class SelectThenActionOnPoint : ActionOnPoint
{
	/// <summary>
	/// Set in the select step from StepSelectPoint.getPoint.
	/// </summary>
	protected Vector3 selectedPoint;
	/// <summary>
	/// Holds the select flags in the hand step, and is replaced with a single marker flag in the
	/// select step.
	/// </summary>
	protected List<GamePlayFlag> selectionFlagList;
	
	public SelectThenActionOnPoint()
	{
	}
	
	/// <summary>
	/// Steps that match no branch are ignored silently and leave state unchanged.
	/// </summary>
	public override void onEnterStep(Step sender)
	{
		{
			StepHandChessman s = sender as StepHandChessman;
			if (s != null)
			{
				state = ActionState.Hand;
				enterHandStep();
				return;
			}
		}
		{
			StepSkillIcon s = sender as StepSkillIcon;
			if (s != null)
			{
				state = ActionState.SkillIcon;
				enterHandStep();
				return;
			}
		}
		{
			StepSelectPoint s = sender as StepSelectPoint;
			if (s != null)
			{
				state = ActionState.SelectPoint;
				enterSelectStep(s);
				return;
			}
		}
		{
			StepValidPoint s = sender as StepValidPoint;
			if (s != null)
			{
				state = ActionState.ValidPoint;
				enterValidPointStep(s);
				return;
			}
		}
		{
			StepConfirmPoint s = sender as StepConfirmPoint;
			if (s != null)
			{
				state = ActionState.ConfirmPoint;
				enterConfirmPointStep(s);
				return;
			}
		}
	}
	
	public override void onLeaveStep(Step nextStep)
	{
		// The base handles the other states, and the select state is handled here.
		base.onLeaveStep(nextStep);
		
		if (state == ActionState.SelectPoint)
		{
			leaveSelectPointStep();
		}
	}
	
	public override void onQuitStep()
	{
		// The base cleanup runs first, then any select or marker flags are hidden and the list is
		// emptied.
		base.onQuitStep ();
		GamePlayManager gm = GamePlayManager.instance;
		
		if (selectionFlagList != null)
		{
			gm.prefabCenter.hideGamePlayFlags(selectionFlagList);
			selectionFlagList.Clear();
		}
	}
	
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		if (canPlay())
		{
			// The implement must implement ISelectActionImplement; otherwise the as cast yields
			// null and this call throws.
			List<Vector3> selectablePoints = (_implement as ISelectActionImplement).getSelectablePoints();
			List<Vector3> validPoints = _implement.getValidPoints();
			
			// Both lists must be non-empty. Valid points are fetched here only to confirm that a
			// second pick will be possible.
			if (selectablePoints == null || selectablePoints.Count == 0 || validPoints == null || validPoints.Count == 0)
			{
				gm.stepController.breakSteps();
				showCannotPlayDialog(gm);
			}
			else
			{	
				int pointCount = selectablePoints.Count;
				selectionFlagList = gm.prefabCenter.getGamePlayFlags(pointCount, GamePlayFlag.Style.Select);
				for (int i = 0; i < pointCount; ++i)
				{
					GamePlayFlag flag = selectionFlagList[i];
					flag.point = selectablePoints[i];
					flag.transform.localPosition = gm.bf.pointToLocalPosition(selectablePoints[i]); 
					
					UEHSelectFlag handler = new UEHSelectFlag();
					handler.init(this);
					flag.setHandler(handler);
				}
			}
		}
		else
		{
			gm.stepController.breakSteps();
			showCannotPlayDialog(gm);
		}
	}
	
	protected override void leaveHandStep(Step nextStep)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		// The list is not cleared here because enterSelectStep assigns a new one.
		gm.prefabCenter.hideGamePlayFlags(selectionFlagList);
	}
	
	protected void enterSelectStep(StepSelectPoint selectStep)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		selectedPoint = selectStep.getPoint();
		
		// A single flag marks the chosen point with the Special style, and its collider is shrunk
		// to zero size so it no longer catches clicks.
		selectionFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Select);
		selectionFlagList[0].point = selectedPoint;
		selectionFlagList[0].transform.localPosition = gm.bf.pointToLocalPosition(selectedPoint);
		selectionFlagList[0].style = GamePlayFlag.Style.Special;
		BoxCollider boxCollider = selectionFlagList[0].gameObject.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.size = Vector3.zero;
		}
		
		// Valid points are fetched after selectedPoint is stored. There is no empty check, so zero
		// points simply show no enable flags.
		List<Vector3> validPoints = _implement.getValidPoints();
		int pointCount = validPoints.Count;
		enableFlagList = gm.prefabCenter.getGamePlayFlags(pointCount, GamePlayFlag.Style.Enable);
		for (int i = 0; i < pointCount; ++i)
		{
			GamePlayFlag flag = enableFlagList[i];
			flag.point = validPoints[i];
			flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i]); 
			
			UEHEnableFlag handler = new UEHEnableFlag();
			handler.init(this);
			flag.setHandler(handler);
		}
	}

	protected void leaveSelectPointStep()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.prefabCenter.hideGamePlayFlags(enableFlagList);
	}
	
	protected override bool checkSpecialTipOnValidStep()
	{
		// Returns false so that the special tip check is skipped during the valid point step for
		// this action.
		return false;
	}
	
	public Vector3 getSelectedPoint()
	{
		return selectedPoint;
	}
	
	public void setSelectedPoint(Vector3 point)
	{
		selectedPoint = point;
	}
}
