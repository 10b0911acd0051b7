using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 處理 GPEvent 的事件
/// </summary>
public interface IGPEventHandler
{
    /// <summary>
    /// 用於判斷可不可以執行
    /// </summary>
    bool shouldExecuteEvent(GPEvent e);
    /// <summary>
    /// Runs as a coroutine, after shouldExecuteEvent allows it.
    /// </summary>
    IEnumerator onReceiveEvent(GPEvent e);
}
