// Stand-in for the Unity engine's coroutines and yield instructions: a coroutine runs at once until
// its first yield, then resumes on the frame its yield asks for (null: next frame; WaitForSeconds:
// scaled time; WaitForEndOfFrame: this frame's end; a nested IEnumerator or Coroutine: when it ends).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>Waits while keepWaiting holds; as an IEnumerator it nests in the coroutine that yields it.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>Loading is done at once here, so an operation is over when it is returned.</summary>
	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine }

		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		Wait wait;
		int frameYielded;
		float resumeAt;
		bool executing, stopped;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool waitsForEndOfFrame { get { return wait == Wait.EndOfFrame; } }

		internal bool ready()
		{
			if (done || Time.frameCount <= frameYielded) return false;
			if (wait == Wait.NextFrame) return true;
			return wait == Wait.Seconds && Time.time >= resumeAt;
		}

		internal void stop()
		{
			stopped = true;
			if (!executing) end(false);
		}

		internal void advance()
		{
			if (done) return;
			executing = true;
			wait = Wait.None;
			while (stack.Count > 0)
			{
				if (stopped || owner.destroyed) { executing = false; end(false); return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					executing = false;
					end(false);
					return;
				}
				// Stopped by its own last step (its object made inactive), it has still ended.
				if (stopped) { executing = false; end(!moved && stack.Count == 1); return; }
				if (!moved) { stack.Pop(); continue; }
				object y = top.Current;
				frameYielded = Time.frameCount;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.done) continue;
					wait = Wait.Coroutine;
					other.waiters.Add(this);
					break;
				}
				WaitForSeconds seconds = y as WaitForSeconds;
				if (seconds != null)
				{
					wait = Wait.Seconds;
					resumeAt = Time.time + seconds.seconds;
					break;
				}
				wait = y is WaitForEndOfFrame && !Engine.endOfFrameNow ? Wait.EndOfFrame : Wait.NextFrame;
				break;
			}
			executing = false;
			if (stack.Count == 0) end(true);
		}

		void end(bool completed)
		{
			if (done) return;
			done = true;
			Engine.finished(this);
			if (!completed) return;
			foreach (Coroutine w in waiters.ToArray()) if (!w.done) w.advance();
		}
	}
}
