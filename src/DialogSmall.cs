/// <summary>
/// A short message with at most a few buttons; with none it is a notice that its caller hides.
/// </summary>
public class DialogSmall : Dialog {
}
