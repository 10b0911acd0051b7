using UnityEngine;

/**
 * 状态图标
 */
public class StatusIcon : DCScriptBase
{
}
