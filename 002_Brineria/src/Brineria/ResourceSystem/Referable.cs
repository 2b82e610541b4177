/*
 * Holds the subscriber list shared by the resource classes. Subscribers are stored as plain
 * objects, and each subclass decides in NotifyReference how to call an object, interface or
 * delegate. Notification walks the list and logs any exception instead of passing it on. The same
 * list feeds priority comparison and dynamic priority recalculation, and disposal empties it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using Debug = UnityEngine.Debug;

namespace Brineria.ResourceSystem
{
    public abstract class Referable:
        Resource,
        IReferable
    {
        protected ObjectOrArray<object> referers;

        protected abstract bool NotifyReference(object instance);


        /// <summary>
        /// Other code reads a count of one as a sign that a resource has a single user.
        /// </summary>
        public int Refs { get { return referers.Count; } }


        public bool Unsubscribe(object reference)
        {
            return referers.Remove(reference);
        }


        public ObjectOrArray<object> GetReferences() { return referers; }


        protected bool SubmitReference(object reference)
        {
            return referers.SubmitUnique(reference);
        }


        /// <summary>
        /// The loop sits inside the try block, so an exception from one subscriber is logged and
        /// ends the walk. Subscribers later in the list miss that notification.
        /// </summary>
        protected void NotifyReferences()
        {
            try
            {
                referers.Reset();
                while (referers.MoveNext())
                {
                    if (NotifyReference(referers.now)) continue;
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }


        protected void NotifyReferences(DynamicArray<object> objects)
        {
            try
            {
                for (int i = 0; i < objects.size; ++i)
                {
                    if (NotifyReference(objects.array[i])) continue;
                }
            }
            catch(Exception ex) { Debug.LogException(ex); }
        }


        /// <summary>
        /// The subscriber buffer is treated either as a single subscriber that is itself an
        /// IResourcePriority or as an array searched for its top priority. With equal priority, the
        /// resource with more subscribers compares greater.
        /// </summary>
        public int ComparePriority(Referable x)
        {
            IResourcePriority thisPriority = referers.buffer as IResourcePriority ?? ResourceUtility.GetTopPriority(referers.buffer as DynamicArray<object>);
            IResourcePriority xPriority = x.referers.buffer as IResourcePriority ?? ResourceUtility.GetTopPriority(x.referers.buffer as DynamicArray<object>);

            int priorityResult = ResourcePriorityComparer.Default.Compare(thisPriority, xPriority);
            if (priorityResult != 0) return priorityResult;

            return referers.Count.CompareTo(x.referers.Count);
        }


        public void RecalculateDynamicPriority()
        {
            referers.Reset();
            while( referers.MoveNext() )
            {
                IDynamicPriority subscriber = referers.now as IDynamicPriority;
                if (subscriber != null) subscriber.RecalculatePriority();
            }
        }


        protected override void Dispose(bool dispose)
        {
            referers.Clear();
        }


        /// <summary>
        /// Returns false when the field is already null. Otherwise it unsubscribes this object and
        /// clears the caller's field through the ref.
        /// </summary>
        protected bool UnsubscribeFrom<T>(ref T referable) where T : class, IReferable
        {
            if (referable == null) return false;

            referable.Unsubscribe(this);
            referable = null;

            return true;
        }


        /// <summary>
        /// Calls to this method are compiled only when PRINT_NOTIFY_REFERENCE is defined. Otherwise
        /// they are removed together with the evaluation of their arguments.
        /// </summary>
        [Conditional("PRINT_NOTIFY_REFERENCE")]
        protected void PrintNotifyInfo(object reference)
        {
            IResourceInfo resource = this as IResourceInfo;
            IResourceLocationInfo locResource = this as IResourceLocationInfo;

            TextArrayWriter buffer = TextArrayWriter.Create();
            buffer.Write("Notify reference: ");
            buffer.Write(reference);
            buffer.WriteLine();
            buffer.Write(GetType());

            if (resource != null)
            {
                ResourceStatus status = resource.Status;

                buffer.Write('.');
                buffer.WriteValue(status);
                if (status == ResourceStatus.Error)
                {
                    buffer.Write(": ");
                    buffer.Write(resource.Error);
                }

                buffer.Write("\nURI: ");
                buffer.Write(resource.Uri);
            }

            if (locResource != null)
            {
                buffer.Write("\nURL: ");
                buffer.Write(locResource.Url);
            }

            string stackTrace = GetStackTrace();
            if (stackTrace != null)
            {

                buffer.Write("\nStackTrace:");
                buffer.Write(GetStackTrace());
            }

            Debug.Log(buffer.AsText());
        }
    }
}
