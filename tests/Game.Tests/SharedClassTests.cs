/*
 * Tests two shared classes. `FSMProxy` must call exit before enter, skip a change to the current
 * state, and stop updating after a change to nil. `NotificationCenter` must pick handlers by
 * sender and remove them by an equal delegate.
 */
using System.Collections.Generic;
using Quaritix;
using Xunit;

public class SharedClassTests
{
	/// <summary>
	/// Logs every state call, tagged with the state's name, into the shared list.
	/// </summary>
	class Recorder : FSMState<List<string>>
	{
		readonly string name;
		public Recorder(string name) { this.name = name; }
		public void enter(List<string> log) { log.Add("enter " + name); }
		public void update(List<string> log) { log.Add("update " + name); }
		public void exit(List<string> log) { log.Add("exit " + name); }
	}

	[Fact]
	public void StateMachineExitsBeforeEnteringAndNilExitsWithoutEntering()
	{
		List<string> log = new List<string>();
		FSMProxy<List<string>> fsm = new FSMProxy<List<string>>(log);
		fsm.addState("idle", new Recorder("idle"));
		fsm.addState("busy", new Recorder("busy"));

		// With no current state, an update logs nothing; a second change to idle also logs
		// nothing.
		fsm.update();
		fsm.changeState("idle");
		fsm.changeState("idle");
		fsm.changeState("busy");
		fsm.update();
		// Changing to nil exits busy without entering any state, so the update after it logs
		// nothing.
		fsm.changeStateToNil();
		fsm.update();
		fsm.changeState("busy");

		Assert.Equal(new[] { "enter idle", "exit idle", "enter busy", "update busy", "exit busy", "enter busy" }, log);
		Assert.Equal("busy", fsm.currentStateName);
	}

	/// <summary>
	/// Counts handler calls; xUnit creates a new instance for each test, so the count starts at
	/// zero.
	/// </summary>
	int heard;
	bool onPost(string name, object sender, Dictionary<string, object> info) { heard++; return true; }

	[Fact]
	public void NotificationIsRemovedByAnEqualDelegateAndFiltersBySender()
	{
		NotificationCenter center = new NotificationCenter();
		object me = new object();
		center.onNotification("on unit position change", null, onPost);
		center.onNotification("on unit position change", me, onPost);
		// A null sender reaches only the handler registered with a null sender, which gives 1.
		// Posting from `me` reaches both handlers, which gives 3.
		center.postNotification("on unit position change", null, null);
		Assert.Equal(1, heard);
		center.postNotification("on unit position change", me, null);
		Assert.Equal(3, heard);

		// A new delegate for the same method equals both registered handlers and removes both of
		// them, so the count drops to 0.
		center.offNotification("on unit position change", new NotificationCenter.NotificationHandler(onPost));
		center.postNotification("on unit position change", me, null);
		Assert.Equal(3, heard);
		Assert.Equal(0, center.getRegisterCount("on unit position change"));
	}
}
