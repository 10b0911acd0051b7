/*
 * Runs gameplay test scripts by name, one at a time, on this GameObject. Start takes the
 * GamePlayManager singleton, applies ignorePhaseAnimation, waits for the resource pool and raises
 * the time scale, then runs either currentTestName alone or testNameList in order. test swaps the
 * previous GamePlayTestScript component for a new one of the named type and drives it through
 * resetAll, beforeTest, startTest and leaveTest. It stores the script's error count in
 * errorNumber, which Start reads after each run.
 */
using UnityEngine;
using System.Collections;

#region TestingChain
public class TestingChain : DCBase
{
	#region Enum
	/// <summary>
	/// Single runs only currentTestName; All runs testNameList in order.
	/// </summary>
	public enum TestMode
	{
		Single,
		All,
	}
	#endregion

	#region Reference
	public	GamePlayManager	gm;
	#endregion

	#region Variable
	public	TestMode		testMode = TestMode.All;
	/// <summary>
	/// In All mode this is overwritten with each list entry, so afterwards it names the last test
	/// started.
	/// </summary>
	public	string			currentTestName;
	/// <summary>
	/// Written to Time.timeScale once resources are ready; 4 makes game time run four times faster
	/// than real time.
	/// </summary>
	public	float			speed = 4f;
	public	bool			ignorePhaseAnimation = true;
	public	bool			autoStop = true;
	/// <summary>
	/// Each entry must name a class deriving from GamePlayTestScript, because test resolves it with
	/// System.Type.GetType. A name without namespace or assembly is looked up only in the executing
	/// assembly and mscorlib. Empty entries are skipped.
	/// </summary>
	public	string[]		testNameList = new string[]
	{
		"TestContend",
		"TestAccumulate",
		"TestPioneer",
		"TestAbsoluteProtection",
		"TestShield",
		"TestAcutePoison",
		"TestAcutePoisonedWeapon",
		"TestSeaBless",
		"TestAlert",
		"TestAssault",
		"TestAbsorb",
		"TestBackfire",
		"TestBless",
		"TestCandyParty",
		"TestSickParty",
		"TestChaos",
		"TestArchenemy",
		"TestChargingStrike",
		"TestFocus",
		"TestBonding",
		"TestSeaShield",
		"TestDazzling",
		"TestHelloWorld",
		"TestChronicPoison",
		"TestCleanUp",
		"TestConsecration",
		"TestCounterAttack",
		"TestDanceFlame",
		"TestBuildCastles",
		"TestNetherSwap",
		"TestCreateObstruction",
		"TestHolyLightProtection",
		"TestHighTide",
		"TestDefense",
		"TestDetoxify",
		"TestDodging",
		"TestDiffusion",
		"TestDualStrike",
		"TestElite",
		"TestEnergyWeapon",
		"TestEnrage",
		"TestBloodCross",
		"TestBloodExplosion",
		"TestPainSummon",
		"TestHone",
		"TestExtraHp",
		"TestExtraPower",
		"TestSkyBreaker",
		"TestPartner",
		"TestCover",
		"TestPowerReduction",
		"TestHibernation",
		"TestFirstLastAttack",
		"TestFirstAttackOnce",
		"TestFrostNova",
		"TestFuneralBless",
		"TestGluttony",
		"TestSoulDevourer",
		"TestJustice",
		"TestJusticeThunder",
		"TestAlter",
		"TestMushroomAlter",
		"TestUnitTransform",
		"TestManaAddiction",
		"TestMassacreAddiction",
		"TestZeal",
		"TestHeal",
		"TestHealingTent",
		"TestHealingWind",
		"TestHpEnhancer",
		"TestHunt",
		"TestImmuneLeaderSkill",
		"TestIntermittent",
		"TestIntimidate",
		"TestLionRoaring",
		"TestLoseMorale",
		"TestMagicHeal",
		"TestMascot",
		"TestMeekBless",
		"TestModulate",
		"TestWaterBless",
		"TestFireBless",
		"TestEarthBless",
		"TestWindBless",
		"TestMeekVitality",
		"TestPuppetParty",
		"TestGoblinSavior",
		"TestSeaSavior",
		"TestNoMorale",
		"TestBattleCommandAura",
		"TestPenetration",
		"TestPincerAttack",
		"TestPlunder",
		"TestProtectingMagic",
		"TestPoisonedWeapon",
		"TestPowerAura",
		"TestFearAura",
		"TestCurseAura",
		"TestPowerEnhancer",
		"TestRemoteAttack",
		"TestResonance",
		"TestScienceInvention",
		"TestWaterCannon",
		"TestWaterFlooding",
		"TestCombatSprint",
		"TestHyakka",
		"TestMoveByDirection",
		"TestSearch",
		"TestFlameHell",
		"TestPurgatory",
		"TestAngry",
		"TestLamiaGameRoom",
		"TestSerene",
		"TestShackle",
		"TestSneakAttack",
		"TestShooter",
		"TestCriticalStrike",
		"TestBlow",
		"TestTrumpKiller",
		"TestSickGame",
		"TestChase",
		"TestSlam",
		"TestDispelStrike",
		"TestSPSupply",
		"TestStunned",
		"TestDefenders",
		"TestSummonRetinue",
		"TestBalance",
		"TestConscription",
		"TestMirrorShield",
		"TestTauntStealth",
		"TestTrample",
		"TestCharm",
		"TestSuperCharm",
		"TestSleepingEarth", 
		"TestHypnosis",
		"TestHolyCross",
		"TestDefendingMechanism",
		"TestRecoverMechanism",
		"TestFortification",
		"TestUnstablePower",
		"TestProductionLine",
		"TestBloodToSoul",
		"TestInsane",
		"TestFuneralSongs",
		"TestChemistryResearch",
		"TestRebirth",
		"TestDetonation",
		"TestDescendant",
		"TestMiasma",
		"TestSuperMiasma",
		"TestHeritage",
		"TestMagicMissile",
		"TestRaspberry",
		"TestPeaches",
		"TestKeelungLovePower",
		"TestKeelungFirestorm",
		"TestKeelungHeal",
		"TestKeelungLove",
		"TestWildRoar",
		"TestUndecided",
		"TestWounded",
		"TestAddPowerEnemyCount",
		"TestAddPowerHurtCount",
		"TestAddHpEnemyCount",
		"TestAddHpHurtCount",
		"TestShadowWalks",
		"TestGivePartyCard",
		"TestHandReinforcement",
		"TestHandReinforcementTag",
		"TestHandGift",
		"TestSacrificeOrAccumulate",
		"TestSacrificeOrAwake",
		"TestSacrificeOrContend",
		"TestSacrificeOrPioneer",
		"TestTagActionDamage",
		"TestTagActionAddon",
		"TestTagActionHeal",
		"TestTagActionSP",
		"TestAmazingStrike",
		"TestArcaneStorm",
		"TestCastDefense",
		"TestDispel",
		"TestEncourage",
		"TestFairyBless",
		"TestHolyBeam",
		"TestMianasHug",
		"TestPowerUp",
		"TestRushToBattlefield",
		"TestTurnedStrike",
		"TestChainLightning",
		"TestThunderstorm",
		"TestUnstableFirestorm",
		"TestNoProblem",
		"TestBigHolyBeam",
		"TestBigFireball",
		"TestBattleArrayMagic",
		"TestLightMagicAuroraBreak",
		"TestLightMagicMirrorWall",
		"TestSacredMagicSevenKeys",
		"TestSacredMagicAllSeal",
		"TestMerryXmas",
		"TestShuffle",
		"TestDualSummon",
		"TestMoveUnit",
		"TestAddonForCamp",
		"TestRemoveAddon",
		"TestDLLibra",
		"TestReinforcements",
		"TestWrathOfDungeon",
		"TestDestroyOnStageStart",
		"TestObstruction",
		"TestCanSummonByTag",
		"TestTagPowerAura",
		"TestEnchantmentDamage",
		"TestEnchantmentSP",
		"TestEnchantmentReinforcement",
		"TestPointMakeLine",
	};
	/// <summary>
	/// Error count of the most recent run; test sets it to 0 on entry.
	/// </summary>
	private	int				errorNumber;
	#endregion

	#region Method : mono
	/// <summary>
	/// Returning IEnumerator makes Unity run Start as a coroutine, so the whole chain of tests
	/// spreads across frames.
	/// </summary>
	IEnumerator Start ()
	{
		// initial
		gm						= GamePlayManager.instance;
		gm.uiController.ignorePhaseAnimation = ignorePhaseAnimation;

		// setTestSpeed returns only once the resource pool is ready, so no test starts before
		// that.
		yield return StartCoroutine(setTestSpeed());

		// do test
		if (testMode == TestMode.Single)
		{
			yield return StartCoroutine(test(currentTestName));
			Debug.Log(string.Format("{0} : {1} error(s)", currentTestName, errorNumber));
		}
		else if (testNameList != null && testNameList.Length > 0)
		{
			for (int i=0; i<testNameList.Length; i++)
			{
				currentTestName			= testNameList[i];

				if (string.IsNullOrEmpty(currentTestName))
				{
					continue;
				}

				Debug.LogWarning("** " + currentTestName + " **");
				yield return StartCoroutine(test(currentTestName));
				// A passing run logs PASS and moves on. The loop stops at the first test that
				// reports any error, so later names in the list are not run.
				if (errorNumber == 0) Debug.Log(string.Format("{0} PASS", currentTestName));
				else
				{
					Debug.LogError(string.Format("{0} : {1} error(s)", currentTestName, errorNumber));
					break;
				}
			}
		}
		else
		{
			Debug.LogError("[TestingChain] Test name list is empty");
		}

		// WaitForSeconds counts scaled time, so with speed 4 this lasts a quarter of a real
		// second.
		yield return new WaitForSeconds(1f);
	}

	IEnumerator setTestSpeed()
	{
		// Polls once per frame until the pool is ready, then waits one more frame before changing
		// timeScale.
		while (!gm.resourcePool.isReady)
		{
			yield return null;
		}
		yield return null;
		Time.timeScale = speed;
	}

	IEnumerator test(string testName)
	{
		// initial
		errorNumber				= 0;

		if (string.IsNullOrEmpty(testName))
		{
			Debug.LogError("[TestingChain] Test name cannot be empty");
			yield break;
		}

		// delete previous test component
		GamePlayTestScript 		previousScript = gameObject.GetComponent<GamePlayTestScript>();
		// Unity completes Destroy at the end of the current frame. The yield below lets that
		// happen before the next script is added, so the object never carries two test scripts at
		// once.
		Destroy(previousScript);
		yield return null;

		// initial new test component
		GamePlayTestScript		testScript;
		try
		{
			// An exception while creating the component is logged with the name that caused it and
			// ends this run early.
			testScript 				= gameObject.AddComponent(System.Type.GetType(testName)) as GamePlayTestScript;
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e.Message);
			Debug.LogError("[TestingChain] Incorrect test name : " + testName);
			yield break;
		}

		// gm is handed over before resetAll and beforeTest, which run in that order ahead of
		// startTest.
		testScript.gm			= gm;
		testScript.resetAll();
		testScript.beforeTest();

		// do test
		yield return StartCoroutine(testScript.startTest());

		// count errers
		testScript.leaveTest();
		// The count is read after leaveTest, so whatever leaveTest records is included.
		errorNumber				= testScript.getErrorNumber();
	}
	#endregion
}
#endregion
