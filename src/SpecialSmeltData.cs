/*
 * One special smelt recipe: its target id, material strings and cost.
 */
using UnityEngine;

public class SpecialSmeltData
{
    public string targetId;
    public string[] material;
    public int cost;
}
