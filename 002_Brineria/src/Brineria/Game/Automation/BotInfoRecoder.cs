/*
 * Measures the time between updates of an automated run and writes it as JSON when the app quits.
 * When enabled, it also measures the runtime memory held by textures, meshes, animation clips and
 * sprites. Each OnUpdate, called directly or through Update from the automation actor, appends one
 * timing sample and one sample of the time spent measuring memory. Process stamps selected
 * analytic events with the elapsed time. The quit hook writes the file and then disposes the
 * recorder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Brineria.Analytics;
using Brineria.Automation;
using Brineria.Game.Analytics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

namespace Brineria.Game.Automation
{
    public class BotInfoRecoder: DefaultAnalyticProcessor , IDisposable, IActorUpdateComponent
    {
        
        /// <summary>
        /// Each type here gets its own list in memory, keyed by the type's Name, and is measured on
        /// every update while memory recording is on.
        /// </summary>
        readonly Type[] typesForCheckMemorySize = new Type[] { typeof(Texture), typeof(Mesh), typeof(AnimationClip), typeof(Sprite) };
        private readonly Stopwatch stopwatch;
        private readonly Stopwatch stopwatchTmp;
        private readonly List<float> msBetweenTicksList;
        private readonly List<float> msForDebugBetweenTicksList;
        private readonly Dictionary<string, float> labels;
        private bool _enableMemoryRecording;
        /// <summary>
        /// Stays null when memory recording is off, and FlushSync then leaves it out of the JSON.
        /// </summary>
        private readonly Dictionary<string, List<long>> memory;
        
        private float prevTicks; //checking time deltas
        private readonly string outputFullPath;

        public BotInfoRecoder(string output_fp, bool enableMemoryRecording)
        {
            _enableMemoryRecording = enableMemoryRecording;
            // The relative name is resolved under persistentDataPath, so "fps-records.json"
            // becomes a file directly inside the app's persistent data folder.
            outputFullPath = Path.Combine(Application.persistentDataPath, output_fp);
            Debug.Log("BotFPSRecoder::BotFPSRecoder enable, at quit will save json to " + outputFullPath);
            // for proper serializing
            msBetweenTicksList = new List<float>();
            msForDebugBetweenTicksList = new List<float>();
            labels = new Dictionary<string, float>();
            if (_enableMemoryRecording)
            {
                memory = new Dictionary<string, List<long>>();
                foreach (var type in typesForCheckMemorySize)
                    memory.Add(type.Name, new List<long>());
            }

            stopwatchTmp = new Stopwatch();
            stopwatch = new Stopwatch();
            stopwatch.Start();
            prevTicks = 0f;

            Brineria.Runtime.Aux.OnQuit += OnQuit;
             // Only the intro start and finish events are routed to Process, so labels records
             // when the intro began and ended.
             AnalyticSystem.AddProcessor(this, new List<AnalyticEvent> {
                 GameAnalyticEvent.GAMEFLOW_INTRO_START, GameAnalyticEvent.GAMEFLOW_INTRO_FINISH
             });
        }

        public static BotInfoRecoder CreateDefault()
        {
            return new BotInfoRecoder("fps-records.json", true);
        }
        
        public static BotInfoRecoder CreateDefaultWithoutMemoryRecording()
        {
            return new BotInfoRecoder("fps-records.json", false);
        }

        public void Update(IAutomationActor actor)
        {
            OnUpdate();
        }

        protected void OnQuit()
        {
            FlushSync();
            Dispose();
        }

        private void FlushSync()
        {
            string json;
            if (_enableMemoryRecording)
            {
                json = JsonConvert.SerializeObject(new { msBetweenTicks = msBetweenTicksList, msForDebugBetweenTicks = msForDebugBetweenTicksList, labels, memory });
            }
            else
            {
                json = JsonConvert.SerializeObject(new { msBetweenTicks = msBetweenTicksList, msForDebugBetweenTicks = msForDebugBetweenTicksList, labels });
            }

            // A previous output file is kept as a ".prev" copy before being overwritten;
            // File.Delete does not throw when that copy is absent.
            if (File.Exists(outputFullPath))
            {
                var prevBackuPPath = outputFullPath + ".prev";
                File.Delete(prevBackuPPath);
                File.Copy(outputFullPath, prevBackuPPath);
            }
            File.WriteAllText(outputFullPath, json);
        }
        
        public override void Process(AnalyticEvent analyticEvent, object parameters) {
            // Maps the event name to milliseconds since construction; Dictionary.Add throws if the
            // same name arrives a second time.
            labels.Add(analyticEvent.name, stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Sums the runtime memory size of every loaded object of the type, appends the total, and
        /// returns how many milliseconds the scan took.
        /// </summary>
        private long RecordMemoryByType(Type type)
        {
            stopwatchTmp.Reset();
            stopwatchTmp.Start();
            var allTypedObjects = Resources.FindObjectsOfTypeAll(type);
            var sum = 0;
            for (var i = 0; i < allTypedObjects.Length; i++)
            {
                var runtimeMemorySize = UnityEngine.Profiler.GetRuntimeMemorySize(allTypedObjects[i]);
                sum += runtimeMemorySize;
            }

            memory[type.Name].Add(sum);
            stopwatchTmp.Stop();
            return stopwatchTmp.ElapsedMilliseconds;
        }

        public void OnUpdate()
        {
            // get deltaTime (in ms)
            var ticks = stopwatch.ElapsedMilliseconds;
            var deltaTicks = ticks - prevTicks;
            prevTicks = ticks;
            // prevTicks starts at 0, so the first sample is the time since construction; later
            // samples are differences, e.g. 1016 - 1000 = 16 ms.
            msBetweenTicksList.Add(deltaTicks);

            long deltaTicksSumDebug = 0L;

            if(_enableMemoryRecording)
            {
                for(int i = 0; i < typesForCheckMemorySize.Length; i++)
                    deltaTicksSumDebug += RecordMemoryByType(typesForCheckMemorySize[i]);
            }
            // Appended even when memory recording is off (as 0), so both lists keep one entry per
            // update.
            msForDebugBetweenTicksList.Add((float) deltaTicksSumDebug);
        }
    }
}
