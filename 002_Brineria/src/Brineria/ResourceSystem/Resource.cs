/*
 * Root of the resource hierarchy: gives each instance an ID from its identity hash, sends both
 * Dispose() and the finalizer to Dispose(bool), and builds a one-line text description. The
 * description adds status and URI for an IResourceInfo, and async state, progress, error and ID
 * for an IResourceHandle.
 */
using System;
using System.Runtime.CompilerServices;
using BRARIMEX;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public abstract class Resource : IDisposable, IResource
    {
        public readonly int referenceID;


        protected Resource()
        {
            // The identity hash ignores any overridden GetHashCode, but it is not guaranteed to be
            // unique.
            referenceID = RuntimeHelpers.GetHashCode(this);
        }


        public string GetStackTrace()
        {
            return null;
        }


        public void Dispose()
        {
            // Suppressing finalization first means an explicit Dispose runs Dispose(true) once,
            // and the finalizer's Dispose(false) is skipped.
            GC.SuppressFinalize(this);
            Dispose(true);
        }


        ~Resource() { Dispose(false); }
        protected abstract void Dispose(bool dispose);


        public abstract object AsObject();


        public override string ToString()
        {
            using (MemoryWriter buffer = MemoryWriter.Get())
            {
                ToString(buffer);

                return buffer.AsText();
            }
        }


        public virtual void ToString(ITextWriter writer)
        {
            IResourceInfo info = this as IResourceInfo;
            if (info == null)
            {
                writer.Write(base.ToString());
                return;
            }

            ResourceStatus status = info.Status;

            writer.Write($"[{status}] ");
            info.Uri.WriteTo(writer);

            IResourceHandle handle = this as IResourceHandle;
            if (handle != null)
            {
                object error = handle.Error;

                // Progress is scaled to a whole percent, so 0.4 prints as 40%.
                writer.Write($" AsyncState: {handle.AsyncState} {handle.Progress * 100f:N0}%");
                if (error != null)
                    writer.Write($" Error: {error}");

                writer.Write(" ID: ");
                writer.Write(referenceID);
            }

            writer.Write($" ({GetType()})");
        }
    }
}
