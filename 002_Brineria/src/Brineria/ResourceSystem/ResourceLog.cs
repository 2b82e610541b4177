/*
 * Routes resource-system diagnostics to Unity's logger under fixed tags. Most methods carry
 * Conditional attributes, so their calls are kept only in builds that define one of the listed
 * symbols; Exception is not conditional and always logs. TrackUse also raises TrackUseEvent, so
 * tooling can watch load and unload events. The private WriteInfo overloads format type, error,
 * URI, URL and any stack trace into a text buffer, choosing the proxy or handle layout from the
 * runtime type.
 */
using System;
using System.Diagnostics;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Lets the debugger step over these helpers, so stepping stays in the calling code.
    /// </summary>
    [DebuggerStepThrough]
    public static class ResourceLog
    {
        /// <summary>
        /// Tag prefixes that group log lines; the network and track tags extend the base tag.
        /// </summary>
        public const string DEFAULT_TAG_BASE = "#RS";
        public const string DEFAULT_TAG = "#RS:";
        public const string DEBUG = "DEBUG";
        public const string UNITY_EDITOR = "UNITY_EDITOR";
        
        public const string DEBUG_RESOURCE = "DEBUG_RESOURCE";
        public const string DEBUG_RESOURCE_CACHE = "DEBUG_RESOURCE_CACHE";
        public const string PRINT_NOTIFY_REFERENCE = "PRINT_NOTIFY_REFERENCE";
        

        public const string NETWORK_TAG = "#RS.Network:";
        public const string DEBUG_RESOURCE_NETWORK = "DEBUG_RESOURCE_NETWORK";

        public const string TRACK_TAG = "#RS.Track:";
        public const string DEBUG_RESOURCE_USE = "DEBUG_RESOURCE_USE";
        /// <summary>
        /// Starts with an empty handler, so raising the event never meets a null delegate even when
        /// no one has subscribed.
        /// </summary>
        public static event Action<IResourceHandle, bool> TrackUseEvent = (a, b) => { };


       
        /// <summary>
        /// With several Conditional attributes, a call is kept when any one of the symbols is
        /// defined.
        /// </summary>
        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Log(string text)
        {
            UnityEngine.Debug.logger.Log(LogType.Log, DEFAULT_TAG, text ?? "null");
        }

        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Log(LogType type, string text)
        {
            UnityEngine.Debug.logger.Log(type, DEFAULT_TAG, text ?? "null");
        }

        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Debug(object info)
        {
            UnityEngine.Debug.logger.Log(LogType.Log, DEFAULT_TAG, info ?? "null");
        }

        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Error(object info)
        {
            // Null is ignored. An Exception object is logged at Exception level and anything else
            // at Error level.
            if (info == null) return;
            UnityEngine.Debug.logger.Log(info is Exception ? LogType.Exception : LogType.Error, DEFAULT_TAG, info);
        }

        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Assert(bool condition, string text)
        {
            // Logs only when the condition fails.
            if (condition) return;
            UnityEngine.Debug.logger.Log(LogType.Assert, DEFAULT_TAG, text ?? "null");
        }

        /// <summary>
        /// Has no Conditional attribute, so exceptions are logged in every build; null is ignored.
        /// </summary>
        public static void Exception(Exception exception)
        {
            if (exception == null) return;
            UnityEngine.Debug.logger.Log(LogType.Exception, DEFAULT_TAG, exception);
        }
        
        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void Log(LogType type, IResourceInfo instance)
        {
            if (instance == null) return;
            var buffer = TextArrayWriter.Create();
            WriteInfo(instance, buffer);
        }

        [Conditional(ResourceLog.DEBUG)]
        [Conditional(ResourceLog.UNITY_EDITOR)]
        [Conditional(ResourceLog.DEBUG_RESOURCE)]
        public static void ErrorOnly(IResourceInfo instance)
        {
            if (instance == null) return;
            if (instance.Status != ResourceStatus.Error) return;
        }

        /// <summary>
        /// Kept only when DEBUG_RESOURCE_CACHE is defined, so it is independent of the general
        /// debug symbols.
        /// </summary>
        [Conditional("DEBUG_RESOURCE_CACHE")]
        public static void TrackCache(IResourceInfo instance, bool cache)
        {
            var buffer = TextArrayWriter.Create();
            buffer.Write(cache ? "CACHE.SAVE: " : "CACHE.REMOVE: ");
            WriteInfo(instance, buffer);
        }

        /// <summary>
        /// Kept only when DEBUG_RESOURCE_NETWORK is defined; a null info prints as "(null)".
        /// </summary>
        [Conditional("DEBUG_RESOURCE_NETWORK")]
        public static void Network(object info, LogType type = LogType.Log)
        {
            UnityEngine.Debug.logger.Log(type, NETWORK_TAG, info ?? "(null)");
        }

        [Conditional("DEBUG_RESOURCE_NETWORK")]
        public static void Connection(object info)
        {
            UnityEngine.Debug.logger.Log(LogType.Log, NETWORK_TAG, info ?? "(null)");
        }

        /// <summary>
        /// Kept only when DEBUG_RESOURCE_USE is defined. It raises TrackUseEvent and then logs LOAD
        /// or UNLOAD with the handle's URL.
        /// </summary>
        [Conditional("DEBUG_RESOURCE_USE")]
        public static void TrackUse(this IResourceHandle resource, bool use)
        {
            // An exception from a subscriber is swallowed, so a faulty listener cannot stop the
            // log line from being written.
            try
            {
                TrackUseEvent(resource, use);
            }
            catch (Exception)
            {
                // ignored
            }
            // The pooled writer is disposed by the using block once the text has been read.
            using (var stream = MemoryWriter.Get())
            {
                stream.Write(use ? "LOAD" : "UNLOAD");
                stream.Write(' ');
                if (resource == null)
                    stream.Write("(null)");
                else
                    resource.Url.WriteTo(stream);
                UnityEngine.Debug.logger.Log(LogType.Log, TRACK_TAG, stream.AsText());
            }
        }

        /// <summary>
        /// The proxy layout is checked first, so an object that is both a proxy and a handle is
        /// formatted as a proxy. Other types write nothing.
        /// </summary>
        private static void WriteInfo(IResourceInfo instance, TextArrayWriter buffer)
        {
            if (instance is IProxyResource)
                WriteInfo(instance as IProxyResource, buffer);
            else if (instance is IResourceHandle)
                WriteInfo(instance as IResourceHandle, buffer);
        }

        private static void WriteInfo(IProxyResource instance, TextArrayWriter buffer)
        {
            // A proxy has no URL of its own, so the URL is taken from its handle, with an empty
            // one used when there is no handle.
            var load = instance.GetHandle();
            var url = load != null ? load.Url : new AssetUrl();
            buffer.Write(instance.GetType());
            if (instance.Status == ResourceStatus.Error)
            {
                buffer.Write(".Error: ");
                buffer.Write(instance.GetError());
            }
            buffer.Write("\nURI: ");
            buffer.Write((string)instance.Uri);
            // The URL line is left out when the proxy has no handle or the URL is empty.
            if (!url.IsEmpty)
            {
                buffer.Write("\nURL: ");
                buffer.Write(url);
            }
            WriteStack(instance, buffer);
        }

        /// <summary>
        /// Handles always print a URL line, even when it is empty.
        /// </summary>
        private static void WriteInfo(IResourceHandle instance, TextArrayWriter buffer)
        {
            buffer.Write(instance.GetType());
            if (instance.Status == ResourceStatus.Error)
            {
                buffer.Write(".Error: ");
                buffer.Write(instance.GetError());
            }
            buffer.Write("\nURI: ");
            buffer.Write((string)instance.Uri);
            buffer.Write("\nURL: ");
            buffer.Write(instance.Url);
            WriteStack(instance, buffer);
        }

        /// <summary>
        /// Adds a stack trace only for Resource instances that have one recorded; other objects and
        /// a null trace add nothing.
        /// </summary>
        private static void WriteStack(object instance, TextArrayWriter buffer)
        {
            var request = instance as Resource;
            if (request == null) return;
            var stack = request.GetStackTrace();
            if (stack == null) return;
            buffer.Write("\nStackTrace:");
            buffer.Write(request.GetStackTrace());
        }
    }
}
