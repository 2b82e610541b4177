/*
 * Buffers analytic events in memory and writes them to a text file under
 * Application.persistentDataPath, one line per event. The constructor first copies any file
 * already at that path to a ".prev" sibling. It then deletes the file and opens a fresh write
 * stream. Process only queues events. A caller must invoke OnUpdate regularly, and it writes the
 * queue once the stopwatch comparison passes flushEverySeconds. The runtime's quit event triggers
 * a last flush and then disposes the writer.
 */
using Brineria.Analytics;
using Brineria.Game.Analytics;
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.Analytics
{
    public class AnalyticFileWriter : DefaultAnalyticProcessor
    {
        private int flushEverySeconds;
        private StreamWriter streamWriter;
        /// <summary>
        /// Pending events in arrival order. The list is emptied only after a successful write, so
        /// while streamWriter is null the events keep accumulating here.
        /// </summary>
        private List<KeyValuePair<AnalyticEvent, object>> events = new List<KeyValuePair<AnalyticEvent, object>>();
        private NativeStopwatch stopwatch;
        private string fullPath;

        public AnalyticFileWriter(string fileName, int flushEverySeconds = 5)
        {
            fullPath = Path.Combine(Application.persistentDataPath, fileName);
            Debug.Log($"AnalyticFileWriter:AnalyticFileWriter => path {fullPath}");
            this.flushEverySeconds = flushEverySeconds;
            // This must run before DeleteFile, because the copy is the only place the previous
            // run's log survives.
            BackupLog();
            FileUtility.DeleteFile(fullPath);
            Stream out_stream;
            // If the stream cannot be created, streamWriter stays null and every later flush only
            // logs a message.
            if (FileUtility.CreateWriteStream(fullPath, true, out out_stream))
            {
                streamWriter = new StreamWriter(out_stream);
            }

            Brineria.Runtime.Aux.OnQuit += OnQuit;
        }

        private void BackupLog()
        {
            Debug.Log("AnalyticFileWriter:AnalyticFileWriter => backup");
            if (File.Exists(fullPath))
            {
                var previousFullPath = fullPath + ".prev";
                Fact result = FileUtility.CopyFileSafely(fullPath, previousFullPath, true);
                // A failed copy is logged but does not stop the constructor, which still deletes
                // the old file.
                if (!result.Truth)
                {
                    Debug.LogError("AnalyticFileWriter:AnalyticFileWriter => backup error");
                    Debug.LogError(result.Info);
                }
            }
        }

        public void OnUpdate()
        {
            stopwatch.Continue();
            if (stopwatch.CompareBySeconds(flushEverySeconds) > 0)
            {
                stopwatch.Restart();
                FlushSync();
            }
        }

        protected void OnQuit()
        {
            // Flush must come before Dispose: Dispose sets streamWriter to null, and anything
            // still queued would then never be written.
            FlushSync();
            Dispose();
        }

        public override void Process(AnalyticEvent analyticEvent, object parameters)
        {
            events.Add(new KeyValuePair<AnalyticEvent, object>(analyticEvent, parameters));
        }

        private void FlushSync()
        {
            if (streamWriter != null)
            {
                if (events.Count > 0)
                {
                    foreach(KeyValuePair<AnalyticEvent, object> pair in events)
                    {
                        streamWriter.WriteLine(EventFormat(pair.Key, pair.Value));
                    }
                    streamWriter.Flush();
                    events.Clear();
                }
            }
            else
            {
                Debug.Log("AnalyticFileWriter:AnalyticFileWriter => streemWriter is null");
            }
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            streamWriter.TryDispose();
            streamWriter = null;
        }
    }
}
