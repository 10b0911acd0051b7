using System.Collections;

/// <summary>
/// Poison that deals its damage once, at the next battle end, and is then gone.
/// </summary>
public class AcutePoison : ChronicPoison {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_acute_poison_title").Replace("{num}", damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_acute_poison_desc").Replace("{num}", damage.ToString());
    }

    public override int getWeight() {
        return WAcutePoison;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        yield return base.onReceiveEvent(e);
        _chessman.cm.removeCondition(this, true);
    }
}
