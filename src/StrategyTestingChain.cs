/*
 * Runs gameplay test scripts one after another on this GameObject and logs a pass or an error
 * count for each. Start first waits through setTestSpeed until the resource pool is ready. It then
 * runs either the single currentTestName or every name in testNameList in order. For each name,
 * test swaps in a fresh GamePlayTestScript component looked up by type name and drives its
 * resetAll, beforeTest, startTest and leaveTest steps. It then stores that script's error count in
 * errorNumber, which Start reads after each test.
 */
using System;
using System.Collections;
using UnityEngine;
public class StrategyTestingChain : DCBase
{
	public enum TestMode
	{
		Single,
		All
	}

	public GamePlayManager gm;
	/// <summary>
	/// Each entry is resolved with Type.GetType, so it must match a GamePlayTestScript subclass
	/// name exactly; null or empty entries are skipped in All mode.
	/// </summary>
	public string[] testNameList = new string[]{
			"TestAwayButCombatStrategy",
			"TestAwayEnemyByTurnStrategy",
			"TestAwayEnemyStrategy",
			"TestGoodPositionToCombatStrategy",
			"TestGoodPositionToCombatWithCapabilityStrategy",
			"TestNearAllyStrategy",
			"TestNearAllyWithMoreHurtStrategy",
			"TestNearAllyWithoutEnemiesStrategy",
			"TestRandomByTurnStrategy",
			"TestRandomStrategy",
			"TestPositionNearMostUnitStrategy",
			"TestFindCastleStrategy",
			"TestFindEnchantmentStrategy",
			"TestPointsStrategy",
			"TestNearAddonStrategy",
			"TestNearRarityStrategy",
			"TestPassTurnCondition"
		};
	public string currentTestName;
	public StrategyTestingChain.TestMode testMode = StrategyTestingChain.TestMode.All;
	public float speed = 4;
	public bool ignorePhaseAnimation = true;
	public bool autoStop = true;
	private int errorNumber;

	private IEnumerator Start()
	{
		this.gm = GamePlayManager.instance;
		this.gm.uiController.ignorePhaseAnimation = this.ignorePhaseAnimation;

		yield return this.StartCoroutine(this.setTestSpeed());

		if (this.testMode == StrategyTestingChain.TestMode.Single)
		{
			yield return this.StartCoroutine(this.test(this.currentTestName));
			UnityEngine.Debug.Log(string.Format("{0} : {1} error(s)", this.currentTestName, this.errorNumber));
		}
		else if (this.testNameList != null && this.testNameList.Length > 0)
		{
			for (int i = 0; i < this.testNameList.Length; i++)
			{
				this.currentTestName = this.testNameList[i];
				if (string.IsNullOrEmpty(this.currentTestName))
				{
					continue;
				}
				UnityEngine.Debug.LogWarning("** " + this.currentTestName + " **");
				yield return this.StartCoroutine(this.test(this.currentTestName));
				if (this.errorNumber == 0)
				{
					UnityEngine.Debug.Log(string.Format("{0} PASS", this.currentTestName));
				}
				else
				{
					UnityEngine.Debug.LogError(string.Format("{0} : {1} error(s)", this.currentTestName, this.errorNumber));
					// In All mode the chain stops at the first test that reports errors, so later
					// names in the list are not run.
					break;
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError("[StrategyTestingChain] Test name list is empty");
		}
		// Time.timeScale was set to speed, and WaitForSeconds counts scaled time, so with speed 4
		// this pause lasts about a quarter of a real second.
		yield return new WaitForSeconds(1f);

		yield break;
	}

	private IEnumerator setTestSpeed()
	{
		while (!this.gm.resourcePool.isReady)
		{
			yield return null;
		}
		yield return null;
		UnityEngine.Time.timeScale = this.speed;
		yield break;
	}

	private IEnumerator test(string testName)
	{
		this.errorNumber = 0;
		if (string.IsNullOrEmpty(testName))
		{
			UnityEngine.Debug.LogError("[StrategyTestingChain] Test name cannot be empty");
		}
		else
		{
			GamePlayTestScript previousScript = base.gameObject.GetComponent<GamePlayTestScript>();
			// Destroy only takes effect at the end of the frame, so the following yield lets the
			// previous script go before the next one is added to the same object.
			UnityEngine.Object.Destroy(previousScript);
			yield return null;
			GamePlayTestScript testScript = null;
			try
			{
				testScript = (base.gameObject.AddComponent(Type.GetType(testName)) as GamePlayTestScript);
			}
			catch (Exception exception)
			{
				UnityEngine.Debug.LogWarning(exception.Message);
				UnityEngine.Debug.LogError("[StrategyTestingChain] Incorrect test name : " + testName);
				yield break;
			}
			testScript.gm = this.gm;
			testScript.resetAll();
			testScript.beforeTest();
			yield return this.StartCoroutine(testScript.startTest());
			testScript.leaveTest();
			this.errorNumber = testScript.getErrorNumber();
		}

		yield break;
	}
}
