/*
 * A loaded game resource that can be iterated as a wait: MoveNext stays true until the primary
 * resource is ready and the dependency track is done. RetryType uses the asset's own value when
 * set, otherwise Main.LoadingType.
 */
using System.Collections;
using BRARIMEX;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class GameAsset : RuntimeResource, IEnumerator
	{
		public JobRetryType retryType;

		object IEnumerator.Current
		{
			get
			{
				return null;
			}
		}

		public GameAsset(AssetUri uri)
			: base(uri)
		{
		}

		bool IEnumerator.MoveNext()
		{
			return !IsReadyToUse();
		}

		void IEnumerator.Reset()
		{
		}

		public override JobRetryType RetryType()
		{
			return retryType != default(JobRetryType) ? retryType : Main.LoadingType;
		}

		protected override bool IsReadyToUse()
		{
			if (!IsReady(primary))
			{
				return false;
			}
			if (!dependencyTrack.IsDone())
			{
				return false;
			}
			return true;
		}
	}
}
