/*
 * Exercises the dialog controller's connection dialog and its panel stacking in the live UI. Each
 * scenario first swaps in a fresh controller from a prefab through resetDialog, then calls show
 * and hide methods, waits two seconds, and checks NGUI active flags or UIPanel depths. Scenarios
 * therefore share no dialog state, but all of them rely on gm.uiController.dialogController being
 * reassigned to the new instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDialog : GamePlayTestScript {


    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test Connection dialog");
        yield return StartCoroutine(testHideAndShowConnection());
        yield return StartCoroutine(testShowAndHideConnection());
        yield return StartCoroutine(testConnectionMessage());
        endTestCaseGroup();

        startTestCaseGroup("Test panel depth");
        yield return StartCoroutine(testShowDialogThenConnection());
        endTestCaseGroup();
    }

    /// <summary>
    /// Showing and hiding in the same frame must leave the mask, the connection panel and its
    /// background all inactive after the wait.
    /// </summary>
    IEnumerator testShowAndHideConnection() {
        yield return StartCoroutine(resetDialog());
        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        gm.uiController.dialogController.showConnecting();
        gm.uiController.dialogController.hideConnectionDialog();

        yield return waitAwhile;

        test(NGUITools.GetActive(gm.uiController.dialogController.gameObject), false, "Mask should be inactive");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.gameObject), false, "Connection panel should be inactive");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), false, "Dialog background should be inactive");
    }

    /// <summary>
    /// Hiding and showing again at once must leave everything active, so the last call decides the
    /// state. One WaitForSeconds instance is yielded twice, and each yield waits the full 2
    /// seconds.
    /// </summary>
    IEnumerator testHideAndShowConnection() {
        yield return StartCoroutine(resetDialog());
        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        gm.uiController.dialogController.showConnecting();

        yield return waitAwhile;

        gm.uiController.dialogController.hideConnectionDialog();
        gm.uiController.dialogController.showConnecting();

        yield return waitAwhile;

        test(NGUITools.GetActive(gm.uiController.dialogController.gameObject), true, "Mask should be active");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.gameObject), true, "Connection panel should be active");
        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), true, "Dialog background should be active");
    }

    IEnumerator testConnectionMessage() {
        yield return StartCoroutine(resetDialog());

        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(gm.uiController.dialogController.connectionOKThenCloseButton());

        gm.uiController.dialogController.showConnectionMessage("Connection message", buttonInfoList);

        yield return waitAwhile;

        test(NGUITools.GetActive(gm.uiController.dialogController.connectionDialog.connectionDialog), true, "Connection dialog should be active");
    }

    /// <summary>
    /// A large dialog is opened first so that its proxy sits in dialogs[0]. The connecting dialog
    /// must then stack above it: the proxy starts at depth 10, the mask sits one above the proxy's
    /// final depth, and the connection panel sits above the mask. The same checks are repeated
    /// after a second connection call, showConnectionMessage.
    /// </summary>
    IEnumerator testShowDialogThenConnection() {
        yield return StartCoroutine(resetDialog());
        WaitForSeconds waitAwhile = new WaitForSeconds(2);

        gm.uiController.dialogController.showLargeDialog(null, "Title", "Description", null, true);

        yield return waitAwhile;

        gm.uiController.dialogController.showConnecting();

        yield return waitAwhile;

        UIPanel maskPanel = gm.uiController.dialogController.panel;
        UIPanel connectionPanel = gm.uiController.dialogController.connectionDialog.GetComponent<UIPanel>();

        DialogProxy dialogProxy = gm.uiController.dialogController.dialogs[0];

        test(dialogProxy.startDepth(), 10, "Depth of dialog proxy should swapped to bottom");
        test(maskPanel.depth, dialogProxy.finalDepth() + 1, "Mask depth should larger then dialog proxy");
        test(connectionPanel.depth > maskPanel.depth, true, "Connection panel should be top");

        gm.uiController.dialogController.showConnectionMessage("message");

        yield return waitAwhile;

        test(dialogProxy.startDepth(), 10, "SecondTime : Depth of dialog proxy should swapped to bottom");
        test(maskPanel.depth, dialogProxy.finalDepth() + 1, "SecondTime : Mask depth should larger then dialog proxy");
        test(connectionPanel.depth > maskPanel.depth, true, "SecondTime : Connection panel should be top");
    }

    /// <summary>
    /// Destroy takes effect only at the end of the frame, so the old and new controllers exist
    /// together for a moment. The three end-of-frame waits let the old one disappear and the new
    /// one initialise before the caller continues.
    /// </summary>
    IEnumerator resetDialog() {
        Transform p = gm.uiController.dialogController.transform.parent;
        Destroy(gm.uiController.dialogController.gameObject);

        TestingPrefabs prefabs = gameObject.GetComponent<TestingPrefabs>();
        GameObject dialogControllerPrefab = prefabs.dialogControllerPrefab;
        GameObject d = (GameObject)Instantiate(dialogControllerPrefab);
        // The parent is set before local position and scale, so the new controller takes the old
        // one's place under the same parent, at zero offset and unit scale.
        d.transform.parent = p;
        d.transform.localPosition = Vector3.zero;
        d.transform.localScale = Vector3.one;
        // The scenarios reach the controller only through this field, so it must point at the new
        // instance.
        gm.uiController.dialogController = d.GetComponent<DCDialogController>();
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
        yield return waitFrame;
        yield return waitFrame;
        yield return waitFrame;
    }
}
