/*
 * Keeps the conditions attached to one container, either a Chessman or another IComponentContainer
 * such as an Enchantment, grouped by category, and answers game-rule queries by consulting the
 * conditions in the matching category. Conditions are created by type name through
 * ScriptableObject.CreateInstance and stored in per-category lists. After every add or remove, the
 * affected list is re-sorted by weight and then addonId, and runs of equal weight are merged by
 * the conditions themselves. Because the lists stay sorted, single-winner queries read the last
 * entry (highest weight), while folding queries apply every entry in ascending weight order.
 * Conditions added outside battle stay inactive until activateConditions runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConditionManager : DCScriptBase
{
    /// <summary>
    /// Owner set by init. Every add reads its nextAddonId and inBattle, so init must run before any
    /// condition is added. The two private properties below view this same field as a Chessman or
    /// an Enchantment.
    /// </summary>
    private IComponentContainer _componentContainer;
    /// <summary>
    /// Maps each category to its conditions, presized to the number of Category names. A list is
    /// created on the first add for its category and is afterwards only emptied, never removed, so
    /// a present key can hold an empty list.
    /// </summary>
    private Dictionary<Condition.Category, List<Condition>> _dictionary = new Dictionary<Condition.Category, List<Condition>>(Enum.GetNames(typeof(Condition.Category)).Length);

    #region Local Static Variables
    // Constants

    // Static Readonly

    // Static Variables
    #endregion

    #region Properties
    private Chessman _chessman
    {
        // Null when the container is not a Chessman; most queries below use that null to return
        // their neutral default.
        get { return _componentContainer as Chessman; }
        set { _componentContainer = value; }
    }
    private Enchantment _enchantment
    {
        get { return _componentContainer as Enchantment; }
        set { _componentContainer = value; }
    }
    #endregion

    #region Local Static Methods
    /// <summary>
    /// True for exactly the eight summon-related names listed here; any other name,
    /// MoveToBattlefield included, gives false.
    /// </summary>
    public static bool isSummonCondition(string conditionName)
    {
        if (conditionName == "SacrificeAndMoveToBattlefield" ||
            conditionName == "SacrificeOrContend" ||
            conditionName == "SacrificeOrAccumulate" ||
            conditionName == "SacrificeOrPioneer" ||
            conditionName == "SacrificeOrAwake" ||
            conditionName == "Contend" ||
            conditionName == "Accumulate" ||
            conditionName == "Pioneer")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ranks summon conditions by powers of ten, scales the rank by the optional amount param, and
    /// negates it so an ascending sort puts the highest rank first. Example: Contend with amount
    /// "3" gives -(1000*3) = -3000, and Accumulate with no param gives -10, so Contend sorts ahead.
    /// </summary>
    public static int getSummonConditionScoreForSorting(string addonName, Dictionary<string, string> param)
    {
        int score = 0;
        switch (addonName)
        {
            case "SacrificeOrAwake":
                score = 1;
                break;
            case "Accumulate":
                score = 10;
                break;
            case "SacrificeOrAccumulate":
                score = 100;
                break;
            case "Contend":
                score = 1000;
                break;
            case "SacrificeOrContend":
                score = 10000;
                break;
            case "Pioneer":
                score = 100000;
                break;
            case "SacrificeOrPioneer":
                score = 1000000;
                break;
            case "SacrificeAndMoveToBattlefield":
                score = 10000000;
                break;

            // 有些conditon放在chessmanA身上，條件用來指定chessmanB，如MoveToBattlefield，但在這條件上排除不用算分，否則會變成有兩個conditon在排序
            case "MoveToBattlefield":
            // Unlisted names score 0 and return before the amount scaling.
            default:
                return 0;
        }

        // The amount must be an integer string; int.Parse throws FormatException otherwise.
        if (param != null && param.ContainsKey("amount"))
        {
            int amount = int.Parse(param["amount"]);
            score = score * amount;
        }

        return -1 * score;
    }

    #endregion

    #region Static Methods
    #endregion

    #region Methods
    /// <summary>
    /// Must run before addCondition or any removal, since those dereference the container.
    /// </summary>
    public void init(IComponentContainer componentContainer)
    {
        _componentContainer = componentContainer;
    }

	/// <summary>
	/// Routes to the interface overload so a Chessman owner is stored in the same field, which is
	/// what lets _chessman see it.
	/// </summary>
	public void init(Chessman chessman)
	{
        init(chessman as IComponentContainer);
	}

	/// <summary>
	/// Activates every stored condition in all categories. This is how conditions that addCondition
	/// left inactive outside battle come into effect.
	/// </summary>
	public void activateConditions()
    {
        foreach (var keyValue in _dictionary)
        {
            var dataList = keyValue.Value;
            for (var i = 0; i < dataList.Count; ++i)
            {
                dataList[i].activateCondition();
            }
        }
    }

    /// <summary>
    /// Counterpart of activateConditions; the conditions stay stored and can be activated again.
    /// </summary>
    public void deactivateCondition()
    {
        foreach (var keyValue in _dictionary)
        {
            var dataList = keyValue.Value;
            for (var i = 0; i < dataList.Count; ++i)
            {
                dataList[i].deactiveCondition();
            }
        }
    }

    /// <summary>
    /// Returns the stored condition whose data name equals data.name, or null. A throwaway instance
    /// of the named type is created only to learn which category list to search.
    /// </summary>
    public Condition findCondition(ConditionData data)
    {
        Condition cond = ScriptableObject.CreateInstance(data.name) as Condition;
        Condition.Category cat = cond.getCategory();
        if (_dictionary.ContainsKey(cat) && _dictionary[cat] != null && _dictionary[cat].Count > 0)
        {
            for (var i = 0; i < _dictionary[cat].Count; ++i)
            {
                if (_dictionary[cat][i].getConditionData().name == data.name)
                {
                    return _dictionary[cat][i];
                }
            }
        }
        GameObject.Destroy(cond);

        return null;
    }

    /// <summary>
    /// Same name match as findCondition, but the caller supplies the category, so no probe instance
    /// is needed.
    /// </summary>
    public bool containsCondition(string conditionName, Condition.Category category)
    {
        if (_dictionary.ContainsKey(category) && _dictionary[category] != null && _dictionary[category].Count > 0)
        {
            for (var i = 0; i < _dictionary[category].Count; ++i)
            {
                if (_dictionary[category][i].getConditionData().name == conditionName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Creates a condition of the type named by data.name, files it under its category, and
    /// re-sorts that list. It then hands the condition its data and, when the container is in
    /// battle, activates it at once. If the name does not yield a Condition, it logs an error and
    /// returns null.
    /// </summary>
    public Condition addCondition(ConditionData data, IAddonSender sender = null)
    {
        Condition cond = (ScriptableObject.CreateInstance(data.name) as Condition);
        if (cond == null)
        {
            Debug.LogError(("[ConditionManager][addCondition] Cannot add condition with name: " + data.name));
            return null;
        }

        Condition.Category cat = cond.getCategory();
        dictionarySafeAdd(_dictionary, cat, cond);

        // The id is assigned before mergeConditions because the sort breaks weight ties by
        // addonId.
        cond.addonId = _componentContainer.nextAddonId;
        // Sorting and merging happen before the condition receives its data through
        // onAddToChessman or onAddToContainer.
        mergeConditions(cat);

        if (cond != null)
        {
            // A Chessman owner gets the chessman-specific hook; any other container gets the
            // generic one.
            if (_chessman != null)
            {
                cond.onAddToChessman(_chessman, data, sender);
            }
            else
            {
                cond.onAddToContainer(_componentContainer, data, sender);
            }
            // Outside battle the condition stays inactive until activateConditions is called.
            if (_componentContainer.inBattle)
            {
                cond.activateCondition();
                if (_chessman != null)
                {
                    _chessman.updateAddonIcon();
                }
            }
        }

        return cond;
    }

	/// <summary>
	/// The removal overloads all funnel into the four-argument form. Without force, a condition
	/// whose canBeDispelled returns false is kept.
	/// </summary>
	public bool removeCondition(Condition condition)
	{
        if (condition == null)
        {
            return false;
        }
        return removeCondition(condition.getCategory(), condition, false);
	}

	public bool removeCondition(Condition condition, bool force)
	{
        if (condition == null)
        {
            return false;
        }
        return removeCondition(condition.getCategory(), condition, force);
	}

    public bool removeCondition(Condition.Category category, Condition condition)
    {
        if (condition == null)
        {
            return false;
        }
        return removeCondition(category, condition, false);
    }

    /// <summary>
    /// Returns true only when the condition sits in the given category list and is removed.
    /// Deactivation comes first so the condition stops reacting. Then it is dropped from the list
    /// and destroyed, the rest of the list is re-sorted and merged, and during battle the chessman
    /// icon is refreshed. Returns false for null, an unknown category, a condition not in that
    /// list, or a non-dispellable one without force.
    /// </summary>
    public bool removeCondition(Condition.Category category, Condition condition, bool force)
    {
        if (condition == null)
        {
            return false;
        }

        if (!_dictionary.ContainsKey(category))
        {
            return false;
        }

        int index = _dictionary[category].IndexOf(condition);
        if (index < 0)
        {
            return false;
        }

        if (!force && !condition.canBeDispelled())
        {
            return false;
        }

        condition.deactiveCondition();
        _dictionary[category].RemoveAt(index);
        GameObject.Destroy(condition);

        mergeConditions(category);

        if (_componentContainer.inBattle && _chessman != null)
        {
            _chessman.updateAddonIcon();
        }

        return true;
    }

    /// <summary>
    /// Returns -1 when the category has no list or an empty one.
    /// </summary>
    public int removeConditions(Condition.Category category)
	{
        return removeConditions(category, false);
	}

    /// <summary>
    /// Removes every dispellable condition in the category, or every condition with force, and
    /// returns how many went. A result of -1 means the category had no list or an empty one. A
    /// result of 0 means conditions exist but none could be removed.
    /// </summary>
    public int removeConditions(Condition.Category category, bool force)
    {
        if (!_dictionary.ContainsKey(category))
        {
            return -1;
        }

        if (_dictionary[category].Count <= 0)
        {
            return -1;
        }

        int cnt = 0;

        var conds = _dictionary[category];
        // Walks backwards so RemoveAt never shifts an entry that is still to be visited.
        for (int i = (conds.Count - 1); i >= 0; --i)
        {
            if (!force && !conds[i].canBeDispelled())
            {
                continue;
            }
            conds[i].deactiveCondition();
            GameObject.Destroy(conds[i]);
            _dictionary[category].RemoveAt(i);
            cnt++;
        }

        // Merges once after the loop rather than after each removal.
        mergeConditions(category);

        if (_componentContainer.inBattle && _chessman != null)
        {
            _chessman.updateAddonIcon();
        }

        return cnt;
    }

	public void clearConditions()
    {
        clearConditions(false);
    }

	/// <summary>
	/// Forced clearing deactivates and destroys every condition and empties each list directly,
	/// with no merge and no icon refresh. Unforced clearing goes through removeCondition one
	/// condition at a time, so non-dispellable conditions stay, and each removal re-merges and
	/// refreshes the icon. Either way, the battlefield's unit controller re-sorts afterwards when a
	/// GamePlayManager exists.
	/// </summary>
	public void clearConditions(bool force)
	{
        if (force)
        {
            foreach (var keyValuePair in _dictionary)
            {
                for (int i = 0; i < keyValuePair.Value.Count; ++i)
                {
                    keyValuePair.Value[i].deactiveCondition();
                    GameObject.Destroy(keyValuePair.Value[i]);
                }
                keyValuePair.Value.Clear();
            }
        }
        else
        {
            foreach (var keyValuePair in _dictionary)
            {
                // Backwards for the same reason as in removeConditions: removals must not shift
                // unvisited entries.
                for (int i = (keyValuePair.Value.Count - 1); i >= 0; --i)
                {
                    removeCondition(keyValuePair.Value[i], false);
                }
            }
        }

        if (GamePlayManager.instance != null)
        {
            GamePlayManager.instance.bf.unitController.sortByOrder();
        }
	}

    /// <summary>
    /// Maps T to a category through Condition.CategoryMapping and casts each stored entry to T.
    /// Returns null with an error log for an unmapped type. Also returns null when that category
    /// never had a condition, and an empty list when it had some that were all removed. An entry
    /// that is not a T throws InvalidCastException.
    /// </summary>
    public List<T> getConditions<T>()
    {
        Type t = typeof(T);
        if (!Condition.CategoryMapping.ContainsKey(t))
        {
            Debug.LogError(("[ConditionManager][getConditions] Get condition with undefined type: " + t));
            return null;
        }

        Condition.Category cat = Condition.CategoryMapping[t];
        List<Condition> source = null;
        List<T> list = null;
        if (_dictionary.ContainsKey(cat))
        {
            source = _dictionary[cat];
            list = new List<T>(source.Count);
            for (int i = 0, length = source.Count; i < length; ++i)
            {
                object o = source[i];
                list.Add((T)o);
            }
        }
        return list;
    }

    /// <summary>
    /// Flattens all categories into a new list in dictionary enumeration order. Returns null when
    /// no category list was ever created; the result can still be empty if every list was emptied.
    /// </summary>
    public List<Condition> getConditions()
    {
        List<Condition> list = null;
        if (_dictionary == null || _dictionary.Count == 0)
        {
            return null;
        }

        list = new List<Condition>();
        foreach (var keyValuePair in _dictionary)
        {
            list.AddRange(keyValuePair.Value);
        }

        return list;
    }

    /// <summary>
    /// Sorts the category list ascending by getWeight, breaking ties by addonId, then lets
    /// equal-weight runs merge themselves. Both steps change the stored list in place, which is
    /// what keeps the dictionary current.
    /// </summary>
    private void mergeConditions(Condition.Category category)
    {
        if (_dictionary.ContainsKey(category) && _dictionary[category] != null)
        {
            var list = _dictionary[category];
            list.Sort(delegate(Condition x, Condition y) {
                int xWeight = x.getWeight();
                int yWeight = y.getWeight();
                int result = xWeight.CompareTo(yWeight);
                if (result == 0)
                {
                    return x.addonId.CompareTo(y.addonId);
                }
                return result;
            });
            list = _mergeSameWeight(list);
        }
    }

    /// <summary>
    /// Scans the sorted list for runs of equal weight and replaces each run of two or more with
    /// whatever the run's first element returns from mergeSameWeight. The extra pass at i ==
    /// list.Count flushes the final run. Example with weights [100,100,100,103]: at i=3 the run at
    /// indices 0..2 is merged. If the merge returns one condition, i becomes 3-3+1 = 1 and
    /// lastIndex becomes 1, and at i=2 (the new Count) a run of length 1 is left alone.
    /// </summary>
    private List<Condition> _mergeSameWeight(List<Condition> list)
    {
        // A sentinel below any expected weight, so the first element always starts a new run.
        int lastWeight = -9999;
        int lastIndex = 0;
        for (int i = 0, weight = 0; i <= list.Count; ++i)
        {
            // After sorting, <= lastWeight can only mean equal weight, so the run continues. At i
            // == Count the short-circuit skips reading list[i], and weight keeps its last value.
            if ((i != list.Count) && (weight = list[i].getWeight()) <= lastWeight)
            {
                continue;
            }
            lastWeight = weight;

            int diff = i - lastIndex;
            if (diff > 1)
            {
                // The merged run is put back in place, and i is moved by the change in size.
                var range = list.GetRange(lastIndex, diff);
                i -= range.Count;
                list.RemoveRange(lastIndex, diff);
                range = range[0].mergeSameWeight(range);
                list.InsertRange(lastIndex, range);
                i += range.Count;
            }
            // The element at i starts the next run.
            lastIndex = i;
        }
        return list;
    }

    /// <summary>
    /// Creates the category list on first use so later lookups can index it directly.
    /// </summary>
    private void dictionarySafeAdd(Dictionary<Condition.Category, List<Condition>> dic, Condition.Category category, Condition con)
    {
        if (!dic.ContainsKey(category))
        {
            dic.Add(category, new List<Condition>());
        }
        dic[category].Add(con);
    }
    #endregion

    #region General
	/// <summary>
	/// Returns false for a non-Chessman owner. Otherwise it passes unless some CanDoAction entry
	/// implementing ICanDoAction refuses. Entries are checked whether or not they are active, and
	/// entries without the interface are skipped. With no CanDoAction conditions the result is
	/// true.
	/// </summary>
	public bool checkActionConditions()
	{
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.CanDoAction) && _dictionary[Condition.Category.CanDoAction].Count > 0)
        {
            ICanDoAction condition = null;
            for (int i = 0; i < _dictionary[Condition.Category.CanDoAction].Count; ++i)
            {
                condition = _dictionary[Condition.Category.CanDoAction][i] as ICanDoAction;
                if (condition != null && !condition.canDoAction())
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            return true;
        }
	}

    /// <summary>
    /// Same scan as checkActionConditions, but returns the dialog text of the first refusing
    /// condition. Returns null when none refuses or the owner is not a Chessman.
    /// </summary>
    public string getCannotDoActionDesc()
    {
        if (_chessman == null)
        {
            return null;
        }
        if (_dictionary.ContainsKey(Condition.Category.CanDoAction) && _dictionary[Condition.Category.CanDoAction].Count > 0)
        {
            ICanDoAction condition = null;
            for (int i = 0; i < _dictionary[Condition.Category.CanDoAction].Count; ++i)
            {
                condition = _dictionary[Condition.Category.CanDoAction][i] as ICanDoAction;
                if (condition != null && !condition.canDoAction())
                {
                    return condition.descriptionForCannotPlayDialog();
                }
            }

            return null;
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Folds the chessman's originalPower through every active ModifyPower condition in ascending
	/// weight order, each receiving the previous result, then clamps at zero. Example: if the fold
	/// ends at -2, the method returns 0. Without such conditions originalPower is returned
	/// unclamped, and a non-Chessman owner gets 0.
	/// </summary>
	public float getPower()
	{
        if (_chessman == null)
        {
            return 0f;
        }
        if (_dictionary.ContainsKey(Condition.Category.ModifyPower) && _dictionary[Condition.Category.ModifyPower].Count > 0)
        {
            float power = _chessman.originalPower;

            var conditionList = _dictionary[Condition.Category.ModifyPower];
            IModifyPower condition = null;
            for (int i = 0; i < conditionList.Count; ++i)
            {
                if (!conditionList[i].isActive())
                {
                    continue;
                }

                condition = conditionList[i] as IModifyPower;
                power = condition.updatePower(power);
            }

            if (power < 0f)
            {
                return 0f;
            }
            return power;
        }
        else
        {
            return _chessman.originalPower;
        }
	}

    /// <summary>
    /// Same fold and clamp as getPower, starting from originalHp and using the ModifyMaxHp
    /// conditions.
    /// </summary>
    public float getMaxHp()
    {
        if (_chessman == null)
        {
            return 0f;
        }
        if (_dictionary.ContainsKey(Condition.Category.ModifyMaxHp) && _dictionary[Condition.Category.ModifyMaxHp].Count > 0)
        {
            float maxHp = _chessman.originalHp;

            var conditionList = _dictionary[Condition.Category.ModifyMaxHp];
            IModifyMaxHp condition = null;
            for (int i = 0; i < conditionList.Count; ++i)
            {
                if (!conditionList[i].isActive())
                {
                    continue;
                }

                condition = conditionList[i] as IModifyMaxHp;
                maxHp = condition.updateMaxHp(maxHp);
            }

            if (maxHp < 0f)
            {
                return 0f;
            }
            return maxHp;
        }
        else
        {
            return _chessman.originalHp;
        }
    }

	/// <summary>
	/// Builds a base score from the sign of originalScore, then passes it through every
	/// ModifyMorale condition, active or not. Each condition sees originalScore and the running
	/// score. Example with power 4: originalScore 2 gives a base of 6, -1 gives 4, and 0 gives 0.
	/// </summary>
	public float getKeepScore(float originalScore)
	{
        if (_chessman == null)
        {
            return 0f;
        }

        float newScore;
        if (originalScore < 0f)
        {
            newScore = _chessman.power;
        }
        else  if (originalScore > 0)
        {
            newScore = _chessman.power + originalScore;
        }
        else
        {
            newScore = 0f;
        }

        if (_dictionary.ContainsKey(Condition.Category.ModifyMorale) && _dictionary[Condition.Category.ModifyMorale].Count > 0)
        {
            for (int i = 0; i < _dictionary[Condition.Category.ModifyMorale].Count; ++i)
            {
                newScore = (_dictionary[Condition.Category.ModifyMorale][i] as IModifyMorale).modifyKeepScore(originalScore, newScore);
            }
        }

        return newScore;
	}

    /// <summary>
    /// True if any EnemyFilter condition accepts the target. Otherwise, whether or not filters
    /// exist, it is true only when the target's camp differs from this chessman's camp. A
    /// non-Chessman owner gets false.
    /// </summary>
    public bool canBeCombatTarget(Chessman target)
    {
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.EnemyFilter) && _dictionary[Condition.Category.EnemyFilter].Count > 0)
        {
            for (int i = 0; i < _dictionary[Condition.Category.EnemyFilter].Count; ++i)
            {
                if ((_dictionary[Condition.Category.EnemyFilter][i] as IEnemyFilter).canBeCombatTarget(target))
                {
                    return true;
                }
            }
            return !_chessman.camp.Equals(target.camp);
        }
        else
        {
            return !_chessman.camp.Equals(target.camp);
        }
    }

    /// <summary>
    /// Only the last entry, the highest weight after sorting, decides; false when there is none.
    /// </summary>
    public bool isElite()
    {
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.IsElite) && _dictionary[Condition.Category.IsElite].Count > 0)
        {
            int i = _dictionary[Condition.Category.IsElite].Count - 1;
            return (_dictionary[Condition.Category.IsElite][i] as IIsElite).isElite();
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the last entry's filter level as an int, or 0 when there is none or the owner is not
    /// a Chessman.
    /// </summary>
    public int getCapabilityFilterLevel()
    {
        if (_chessman == null)
        {
            return 0;
        }
        if (_dictionary.ContainsKey(Condition.Category.CapabilityFilter) && _dictionary[Condition.Category.CapabilityFilter].Count > 0)
        {
            int i = _dictionary[Condition.Category.CapabilityFilter].Count - 1;
            UnitController.CapabilityFilterLevel level = (_dictionary[Condition.Category.CapabilityFilter][i] as ICapabilityFilter).getCapabilityFilter();
            return (int)level;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// A negative result from any condition is returned at once and overrides the rest. Otherwise
    /// the last positive result in list order wins, and 0 means no condition gave one. Example:
    /// results [2, 0, 5] give 5, while [2, -1, 5] give -1.
    /// </summary>
    public int wouldBeTarget()
    {
        if (_chessman == null)
        {
            return 0;
        }
        if (_dictionary.ContainsKey(Condition.Category.ModifyCombatTarget) && _dictionary[Condition.Category.ModifyCombatTarget].Count > 0)
        {
            int result = 0;

            for (int i = 0, isTarget; i < _dictionary[Condition.Category.ModifyCombatTarget].Count; ++i)
            {
                isTarget = (_dictionary[Condition.Category.ModifyCombatTarget][i] as IModifyCombatTarget).wouldBeTarget();
                if (isTarget < 0)
                {
                    return isTarget;
                }
                if (isTarget > 0)
                {
                    result = isTarget;
                }
            }

            return result;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The last (highest-weight) entry decides; false when there are no CanCounterAttack
    /// conditions.
    /// </summary>
    public bool canCounterAttack()
    {
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.CanCounterAttack) && _dictionary[Condition.Category.CanCounterAttack].Count > 0)
        {
            var count = _dictionary[Condition.Category.CanCounterAttack].Count;
            var condition = (_dictionary[Condition.Category.CanCounterAttack][count - 1] as ICanCounterAttack);
            return condition.canCounterAttack();
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reads the last Diffusion entry, so a DragonFlame (weight 101) takes precedence over a plain
    /// Diffusion (weight 100) on the same chessman. Returns 0 when there is none.
    /// </summary>
    public float getDiffusionPower()
    {
        if (_chessman == null)
        {
            return 0f;
        }
        if (_dictionary.ContainsKey(Condition.Category.Diffusion) && _dictionary[Condition.Category.Diffusion].Count > 0)
        {
            var count = _dictionary[Condition.Category.Diffusion].Count;
            var condition = _dictionary[Condition.Category.Diffusion][count - 1] as IDiffusion;
            return condition.getDiffusionPower();
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Uses the same last-entry choice. With no Diffusion condition, oldPower passes through
    /// unchanged, while a non-Chessman owner gets 0.
    /// </summary>
    public float updateDiffusionPower(Chessman target, float oldPower)
    {
        if (_chessman == null)
        {
            return 0f;
        }
        if (_dictionary.ContainsKey(Condition.Category.Diffusion) && _dictionary[Condition.Category.Diffusion].Count > 0)
        {
            var count = _dictionary[Condition.Category.Diffusion].Count;
            var condition = (_dictionary[Condition.Category.Diffusion][count - 1] as IDiffusion);
            return condition.updateDiffusionPower(target, oldPower);
        }
        else
        {
            return oldPower;
        }
    }

    /// <summary>
    /// Unlike the other single-winner queries, this reads the first entry, which is the lowest
    /// weight.
    /// </summary>
    public bool canCombatAgain()
    {
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.CanCombatAgain) && _dictionary[Condition.Category.CanCombatAgain].Count > 0)
        {
            return (_dictionary[Condition.Category.CanCombatAgain][0] as ICanCombatAgain).canCombatAgain();
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Combat is disabled if any DisableCombat condition says so, for example a resting
    /// Intermittent or a Defenders outside a castle or enchantment.
    /// </summary>
    public bool combatDisabled()
    {
        if (_chessman == null)
        {
            return false;
        }
        if (_dictionary.ContainsKey(Condition.Category.DisableCombat) && _dictionary[Condition.Category.DisableCombat].Count > 0)
        {
            for (int i = 0; i < _dictionary[Condition.Category.DisableCombat].Count; ++i)
            {
                if ((_dictionary[Condition.Category.DisableCombat][i] as IDisableCombat).combatDisabled())
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Threads the damage table through every ModifyDamage condition in ascending weight order,
    /// each returning the table the next one receives. Returns null rather than the input for a
    /// non-Chessman owner.
    /// </summary>
    public Hashtable modifyDamage(Hashtable willTakeDamageData)
    {
        if (_chessman == null)
        {
            return null;
        }

        if (_dictionary.ContainsKey(Condition.Category.ModifyDamage) && _dictionary[Condition.Category.ModifyDamage].Count > 0)
        {
            IModifyDamage condition = null;
            for (int i = 0, length = _dictionary[Condition.Category.ModifyDamage].Count; i < length; ++i)
            {
                condition = (_dictionary[Condition.Category.ModifyDamage][i] as IModifyDamage);
                willTakeDamageData = condition.modifyDamageData(willTakeDamageData);
            }
            return willTakeDamageData;
        }
        return willTakeDamageData;
    }

    /// <summary>
    /// Same chaining over the LateModifyDamage conditions.
    /// </summary>
    public Hashtable lateModifyDamage(Hashtable damageData)
    {
        if (_chessman == null)
        {
            return null;
        }
        if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0)
        {
            ILateModifyDamage condition = null;
            for (int i = 0, length = _dictionary[Condition.Category.LateModifyDamage].Count; i < length; ++i)
            {
                condition = (_dictionary[Condition.Category.LateModifyDamage][i] as ILateModifyDamage);
                damageData = condition.lateModifyDamageData(damageData);
            }
            return damageData;
        }
        return damageData;
    }

    /// <summary>
    /// This method, preCalculateEnd and preCalculateDamage all address the LateModifyDamage list,
    /// calling each condition in ascending weight order.
    /// </summary>
    public void preCalculateStart()
    {
        if (_chessman == null)
        {
            return;
        }
        if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0)
        {
            ILateModifyDamage condition = null;
            for (int i = 0, length = _dictionary[Condition.Category.LateModifyDamage].Count; i < length; ++i)
            {
                condition = (_dictionary[Condition.Category.LateModifyDamage][i] as ILateModifyDamage);
                condition.preCalculateStart();
            }
        }
    }

    public void preCalculateEnd()
    {
        if (_chessman == null)
        {
            return;
        }
        if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0)
        {
            ILateModifyDamage condition = null;
            for (int i = 0, length = _dictionary[Condition.Category.LateModifyDamage].Count; i < length; ++i)
            {
                condition = (_dictionary[Condition.Category.LateModifyDamage][i] as ILateModifyDamage);
                condition.preCalculateEnd();
            }
        }
    }

    /// <summary>
    /// Chains the table like lateModifyDamage, but through preCalculateDamage; returns null for a
    /// non-Chessman owner.
    /// </summary>
    public Hashtable preCalculateDamage(Hashtable damageData)
    {
        if (_chessman == null)
        {
            return null;
        }
        if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0)
        {
            ILateModifyDamage condition;
            for (int i = 0, length = _dictionary[Condition.Category.LateModifyDamage].Count; i < length; ++i)
            {
                condition = (_dictionary[Condition.Category.LateModifyDamage][i] as ILateModifyDamage);
                damageData = condition.preCalculateDamage(damageData);
            }
            return damageData;
        }
        return damageData;
    }

    /// <summary>
    /// Scans from the highest weight downwards and returns the offset of the first active
    /// condition; returns 0 if none is active.
    /// </summary>
    public int getBattleOrderOffset()
    {
        if (_chessman == null)
        {
            return 0;
        }
        if (_dictionary.ContainsKey(Condition.Category.ModifyBattleOrder) && _dictionary[Condition.Category.ModifyBattleOrder].Count > 0)
        {
            for (int i = (_dictionary[Condition.Category.ModifyBattleOrder].Count - 1); i >= 0; --i)
            {
                if (_dictionary[Condition.Category.ModifyBattleOrder][i].isActive())
                {
                    return (_dictionary[Condition.Category.ModifyBattleOrder][i] as IModifyBattleOrder).getOrderOffset();
                }
            }
            return 0;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Has no _chessman check, so it also works for Enchantment owners. Any refusing CanSummon
    /// condition blocks the summon; with no conditions it is allowed.
    /// </summary>
    public bool canSummonOnTerrain(Chessman target)
    {
        if (_dictionary.ContainsKey(Condition.Category.CanSummon) && _dictionary[Condition.Category.CanSummon] != null)
        {
            var conditions = _dictionary[Condition.Category.CanSummon];
            for (int i = 0; i < conditions.Count; ++i)
            {
                if (!(conditions[i] as ICanSummon).canSummonOnTerrain(target))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same veto rule, with the candidate given as ChessmanData plus a target camp instead of a
    /// Chessman.
    /// </summary>
    public bool canSummonOnTerrain(ChessmanData data, DCPlayer.Camp targetCamp)
    {
        if (_dictionary.ContainsKey(Condition.Category.CanSummon) && _dictionary[Condition.Category.CanSummon] != null)
        {
            var conditions = _dictionary[Condition.Category.CanSummon];
            for (int i = 0; i < conditions.Count; ++i)
            {
                if (!(conditions[i] as ICanSummon).canSummonOnTerrain(data, targetCamp))
                {
                    return false;
                }
            }
        }
        return true;
    }
    #endregion

    #region Neet Change
    #endregion
}
