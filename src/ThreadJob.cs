using System.Collections;
using System.Threading;

/// <summary>
/// Work done on a thread of its own: Start runs ThreadFunction there, and a coroutine yields
/// WaitFor to go on once it is done.
/// </summary>
public class ThreadJob
{
	private bool _isDone = false;
	private object _handle = new object();

	public bool isDone
	{
		get
		{
			lock (_handle)
			{
				return _isDone;
			}
		}
	}

	public virtual void Start()
	{
		Thread thread = new Thread(run);
		thread.Start();
	}

	protected virtual void ThreadFunction() { }

	public IEnumerator WaitFor()
	{
		while (!isDone)
		{
			yield return null;
		}
	}

	private void run()
	{
		ThreadFunction();
		lock (_handle)
		{
			_isDone = true;
		}
	}
}
