using UnityEngine;

/// <summary>
/// Stands for one dialog on the controller's stack and moves its panels' depths together, so
/// the dialog keeps its inner order wherever the stack puts it.
/// </summary>
public class DialogProxy {

	public Dialog dialog;

	UIPanel[] _panels;

	public DialogProxy(Dialog dialog) {
		this.dialog = dialog;
		_panels = dialog.GetComponentsInChildren<UIPanel>(true);
	}

	public int startDepth() {
		int depth = int.MaxValue;
		for (int i = 0; i < _panels.Length; ++i) {
			depth = Mathf.Min(depth, _panels[i].depth);
		}
		return depth;
	}

	public int finalDepth() {
		int depth = int.MinValue;
		for (int i = 0; i < _panels.Length; ++i) {
			depth = Mathf.Max(depth, _panels[i].depth);
		}
		return depth;
	}

	/// <summary>
	/// Shifts every panel so the lowest sits at depth; returns the depth above the highest.
	/// </summary>
	public int moveTo(int depth) {
		int shift = depth - startDepth();
		for (int i = 0; i < _panels.Length; ++i) {
			_panels[i].depth += shift;
		}
		return finalDepth() + 1;
	}
}
