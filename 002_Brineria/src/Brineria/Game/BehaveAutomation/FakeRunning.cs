using Behave.Runtime;
using System.Collections;
using UnityEngine;

/**
 * FakeRunning
 * 
 * Utility structure for emulating running state without an update() function.
 */
namespace Brineria.Game.BehaveAutomation
{
	/// <summary>
	/// Lets a behaviour-tree action report Running for a set number of frames and then a chosen
	/// result.
	/// </summary>
	public class FakeRunning
	{
		public BehaveResult GetResult()
		{
			return result;
		}


		/**
         * Will yield a number of frames until it is finished. Then, after a few frames it will set the result to thenResult.
         */
		public void YieldFrames(int frames, BehaveResult resultAfter)
		{
			framesLeft = frames;
			thenResult = resultAfter;
			result = BehaveResult.Running;

			if (asProxy == null)
			{
				asProxy = FrameYielder().AsProxy();
			}

			alive = true;

			asProxy.Replay(true);
			
		}

		public bool IsAlive
		{
			get { return alive; }
		}

		/**
         * result
         */
		protected BehaveResult result;

		/**
         * asProxy
         */
		protected Routine asProxy;

		/**
         * framesLeft
         */
		protected int framesLeft;

		/**
         * alive
         */
		protected bool alive;

		/**
         * thenResult
         */
		protected BehaveResult thenResult;

		IEnumerator FrameYielder()
		{
			do
			{
				yield return null;
				framesLeft--;
			} while (framesLeft > 0);

			result = thenResult;
			alive = false;
		}
	}

	public static class FakeRunningExtensionMethods
	{
		/**
         * FrameYield, extended method for FakeRunning
         */
		public static FakeRunning YieldFramesSafe(this FakeRunning fakeRunning, int frames, BehaveResult thenResult)
		{
			if(fakeRunning == null)
			{
				fakeRunning = new FakeRunning();
			}

			fakeRunning.YieldFrames(frames, thenResult);
			return fakeRunning;
		}
		

		/**
         * is the fakeRunning still running?
         */
		public static bool IsAlive(this FakeRunning fakeRunning)
		{
			if (fakeRunning == null)
				return false;
			return fakeRunning.IsAlive;
		}
	}
	
}
/**
 * End of File
 */
