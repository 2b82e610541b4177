/*
 * Debug-only checks on resource infos, resource handles and referables, mostly written as
 * extension methods so call sites read like instance calls. Every method carries
 * Conditional("UNITY_ASSERTIONS"). Calls to them are therefore compiled only where that symbol is
 * defined, and otherwise neither the call nor its argument expressions run. AssertNotUnknwonState
 * is the one method that delegates: it runs the private status check first and then the
 * async-state check. Nothing here changes the state of the objects passed in.
 */
using System;
using System.Diagnostics;
using Object = System.Object;

namespace Brineria.ResourceSystem
{
	public static class ResourceAssert
	{
		/// <summary>
		/// Conditional is applied per call site: when UNITY_ASSERTIONS is undefined in the calling
		/// assembly, the whole call disappears, so callers must not put needed side effects inside
		/// the arguments.
		/// </summary>
		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotNull(this IResourceInfo instance, string info = null)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotDispose(this IResourceInfo instance, string info = null)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotVoid(this IResourceInfo instance, string info = null)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotDisposeObject(Object instance, string info = null)
		{
			// The "as" cast turns both a null instance and an object that is not an IResourceInfo
			// into null, and either case leaves through the early return.
			IResourceInfo resourceInfo = instance as IResourceInfo;
			if (resourceInfo == null)
			{
				return;
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertRetry(this IResourceHandle instance, bool async)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertResolve(this IResourceHandle instance)
		{
			ResourceAsyncState state = instance.AsyncState;
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertExecuteRequest(this IResourceHandle instance)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertRetrieve(this IResourceInfo instance)
		{
			ResourceStatus status = instance.Status;
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertDependency(this IResourceHandle instance, IResourceInfo dependency)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertSubmitDependency(this IResourceHandle instance, IResourceInfo dependency)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertRemoveDependency(this IResourceHandle instance, IResourceInfo dependency)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertSubmitRefernece(this IReferable instance, Object reference)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotifyReference(this IReferable instance, Object reference)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNoReference(this IReferable instance, Object reference)
		{
			// A null referable leaves here before any cast is tried.
			if (instance == null)
			{
				return;
			}
			// Only the concrete Referable type goes past this point; any other IReferable
			// implementation returns early.
			Referable referable = instance as Referable;
			if (referable == null)
			{
				return;
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertReceiveNotify<T>(this IReference<T> reference, Object source, Object expect)
		{
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertNotUnknwonState(this IResourceHandle instance)
		{
			// The order is fixed: the status is checked before the async state. Both callees are
			// Conditional too, so they vanish along with this call.
			ResourceAssert.AssertNotUnknownStatus(instance);
			ResourceAssert.AssertNotUnknownAsyncState(instance);
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void AssertReject(this IResourceHandle instance)
		{
			ResourceStatus status = instance.Status;
			ResourceAsyncState state = instance.AsyncState;
			// Error returns at once, and Void and Success each break out of the switch. Dispose
			// and any other value match no case and fall through to the end.
			switch (status)
			{
				case ResourceStatus.Void:
					break;
				case ResourceStatus.Success:
					break;
				case ResourceStatus.Error:
					return;
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		private static void AssertNotUnknownStatus(this IResourceHandle instance)
		{
			// The four listed values are the known ResourceStatus members. The default branch
			// catches anything else, such as an integer cast into the enum.
			switch (instance.Status)
			{
				case ResourceStatus.Void:
				case ResourceStatus.Success:
				case ResourceStatus.Error:
				case ResourceStatus.Dispose:
					break;
				default:
					break;
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		private static void AssertNotUnknownAsyncState(this IResourceHandle instance)
		{
			// None, Active and Done are the known async states; any other value reaches the
			// default branch.
			switch (instance.AsyncState)
			{
				case ResourceAsyncState.None:
				case ResourceAsyncState.Active:
				case ResourceAsyncState.Done:
					break;
				default:
					break;
			}
		}
	}
}
