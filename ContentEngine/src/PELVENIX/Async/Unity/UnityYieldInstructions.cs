/*
 * Adapts Unity's AsyncOperation and WWW to V3YieldInstruction, reporting Done once the wrapped
 * object's isDone is true.
 */
using UnityEngine;

namespace PELVENIX.Async.Unity
{
	public class UnityAsyncYield : V3YieldInstruction
	{
		AsyncOperation op;

		public UnityAsyncYield(AsyncOperation op)
		{
			this.op = op;
		}

		public bool Done()
		{
			return op.isDone;
		}
	}

	public class YieldWWW : V3YieldInstruction
	{
		WWW www;

		public YieldWWW(WWW www)
		{
			this.www = www;
		}

		public bool Done()
		{
			return www.isDone;
		}
	}
}
