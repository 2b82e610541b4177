/*
 * Hands out sequential ids: UIDInt counts up from a start value and, at the top of its range,
 * wraps to MinValue or throws when Oveflow is false.
 */
using System;

namespace Brineria
{
	public abstract class UID<T>
	{
		protected T now;
		protected T minValue;
		protected T maxValue;
		protected bool oveflow = true;

		protected UID()
		{

		}

		public abstract T Next();

		public static UID<T> Default
		{
			get;
			protected set;
		}

		public T Last
		{
			get
			{
				return now;
			}
		}

		public T MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public T MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public bool Oveflow
		{
			get
			{
				return oveflow;
			}
			set
			{
				oveflow = value;
			}
		}

		public void Reset()
		{
			Reset(minValue);
		}

		public void Reset(T value)
		{
			now = value;
		}
	}

	public class UIDInt : UID<int>
	{
		/// <summary>
		/// UID&lt;int&gt;.Default is assigned only here, so it stays null until UIDInt itself is
		/// first used.
		/// </summary>
		static UIDInt()
		{
			Default = new UIDInt();
		}

		public UIDInt(int now = 0)
		{
			MinValue = int.MinValue;
			MaxValue = int.MaxValue;
			this.now = now;
		}

		public override int Next()
		{
			now++;
			// MaxValue itself is never returned: with now at MaxValue - 1, the increment reaches
			// MaxValue and the call wraps or throws.
			if(now < MaxValue)
			{
				return now;
			}
			else if(Oveflow == false)
			{
				throw new OverflowException(string.Format("UID overflow! Value = {0}", now));
			}
			else
			{
				return now = MinValue;
			}
		}
	}
}
