/// <summary>
/// Dungeon behavior entry: a skill index, a rate that defaults to 1, conditions with an AND/OR
/// method, and targeting and order strategies.
/// </summary>
public class DungeonBehaviorData : JsonData<DungeonBehaviorData> {

  public enum ConditionMethod {
    AND,
    OR,
  }

  public int skillIndex;
  public float rate;
  public ConditionMethod conditionMethod;
  public ConditionData[] conditions;
  public ConditionData targetingStrategy;
  public ConditionData orderStrategy;

  public DungeonBehaviorData() {
    rate = 1f;
  }
}
