using UnityEngine;
using System.Collections;

/// <summary>
/// 在攻擊流程執行完畢前，修改傷害， ex:裂甲
/// </summary>
public interface ILateModifyDamage
{
    /// <summary>
    /// 當 target 要受到傷害時
    /// </summary>
    /// <param name="damageData">傷害資料，有 "HpMin", "HpMax", "AtkMin", "AtkMax", 
    ///                                    "FoodHpMin", "FoodHpMax", "FoodAtkMin", "FoodAtkMax",
    ///                                    "SP", "Morale" 等 key</param>
    /// <returns>修改過的 damageData</returns>
    Hashtable lateModifyDamageData(Hashtable damageData);

    /// <summary>
    /// 在傷害計算完以後檢查，可以得到真正傷害資訊
    /// </summary>
    Hashtable preCalculateDamage(Hashtable damageData);
    /// <summary>
    /// Start and End bracket a preCalculateDamage pass so state can be set up and cleared.
    /// </summary>
    void preCalculateStart();
    void preCalculateEnd();
}
