using UnityEngine;
using System.Collections;

/// <summary>
/// 修改傷害
/// </summary>
public interface IModifyDamage
{
    /// <summary>
    /// 當 target 要受到傷害時
    /// </summary>
    /// <param name="willTakeDamageData">傷害資料，有 "HpMin", "HpMax", "AtkMin", "AtkMax", 
    ///                                    "FoodHpMin", "FoodHpMax", "FoodAtkMin", "FoodAtkMax",
    ///                                    "SP", "Morale" 等 key</param>
    /// <returns>修改過的 damageData</returns>
    Hashtable modifyDamageData(Hashtable willTakeDamageData);
}
