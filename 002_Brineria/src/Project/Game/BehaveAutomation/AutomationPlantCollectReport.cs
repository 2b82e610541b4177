/*
 * Builds an automation report that checks whether the crop and craft jobs unlocked by the previous
 * player level were started and collected during the run. Initialize ties contract start and
 * collect events into two sets of job entities. Prepare turns the filtered job list into one row
 * per job using those sets, and GetReport, Success and WriteToFile read the rows. Initialize must
 * run before play so that events are recorded, and each Prepare call appends rows.
 */
using System;
using System.Linq;
using Brineria.Game;
using Project.Game.BehaveAutomation.Configs;
using System.Text;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using System.IO;

namespace Project.Game.BehaveAutomation
{
    /// <summary>
    /// Crop and craft jobs
    /// that JobEntity.LevelCondition <= Level-1
    /// 
    /// Started tag: Jobs started from GameData.Jobs squence
    /// 
    /// Finished tag: Jobs finished from GameData.Jobs squence
    /// </summary>
    public class AutomationPlantCollectReport : IAutomationReporter,IInizializable
    {
        public bool Initialized
        {
            get;
            private set;
        }
        

        /// <summary>
        /// Sets, so a job started or collected many times is recorded once.
        /// </summary>
        private HashSet<JobEntity> jobsStarted;
        private HashSet<JobEntity> jobsFinished;

        protected DynamicArray<OutputData> outputDatas;

        public string ReportName
        {
            get
            {
                return "PLANT_AND_COLLECT";
            }
        }

        public AutomationPlantCollectReport()
        {
            jobsStarted = new HashSet<JobEntity>();
            jobsFinished = new HashSet<JobEntity>();
            outputDatas = new DynamicArray<OutputData>();
        }

        public void Initialize()
        {
            if (Initialized)
            {
                return;
            }
            Initialized = true;
            
            Brineria.MVCS.Domain.App.Tie<PlayerContract>(PlayerContractQueue.EVENT_CONTRACT_START, OnContractStart);
            Brineria.MVCS.Domain.App.Tie<PlayerContract>(PlayerContractQueue.EVENT_CONTRACT_COLLECT, OnContractCollect);
        }

        /// <summary>
        /// Uses the level one below the current one. At level 6, prevLevel is 5, so a job with
        /// LevelCondition 5 is included and one with 6 is not. World-based jobs are skipped.
        /// </summary>
        public void Prepare()
        {
            var prevLevel = Brineria.GameService.ActivePlayer.Level - 1;
            IEnumerable<JobEntity> filteredJob = GameData.Jobs.Where(x =>
                x.LevelCondition <= prevLevel
                && !x.WorldBased
                && (x.IsCraftJob || x.IsCropJob)
            );

            foreach (var job in filteredJob)
            {
                bool started = jobsStarted.Contains(job);
                bool finished = jobsFinished.Contains(job);

                var output = new OutputData()
                {
                    hasFinished =  finished,
                    hasStarted =  started,
                    level = prevLevel,
                    jobID = job.ID,
                    jobName = job.Name
                };

                outputDatas.Add(output);
            }
        }

        private void OnContractCollect(PlayerContract playerContract)
        {
            jobsFinished.Add(playerContract.JobEntity);
        }

        private void OnContractStart(PlayerContract playerContract)
        {
            jobsStarted.Add(playerContract.JobEntity);
        }

        public string GetReport()
        {
            StringBuilder sb = new StringBuilder();
            

            for(int i=0; i < outputDatas.size; i++)
            {
                // Reads the backing array directly, bounded by size.
                var output = outputDatas.array[i];

                sb.AppendLine(output.ToString());
            }

            return sb.ToString();
        }

        public bool Success
        {
            get
            {
                // Every row must be both started and finished, and an empty job list counts as
                // failure.
                return outputDatas.Count > 0 && outputDatas.All(x =>
                x.hasFinished &&
                x.hasStarted);
            }
        }
        /// <summary>
        /// Writes all output of this Automation to the given path.
        /// Adds automatically .txt at the end;
        /// </summary>
        /// <returns><c>true</c>, if to file was written, <c>false</c> otherwise.</returns>
        /// <param name="path">Path.</param>
        public bool WriteToFile(string path)
        {
            var fullPath = path + ".txt";
            bool success = true;
            try
            {
                System.IO.File.WriteAllText(string.Format("{0}", fullPath), GetReport());
            }
            catch (System.Exception e)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// One report row per job. The flags are printed as TRUE or FALSE.
        /// </summary>
        protected class OutputData
        {
            public bool hasStarted;
            public bool hasFinished;

            public int level;
            public int jobID;
            public string jobName;

            public override string ToString()
            {
                return string.Format("HasStarted: {0} HasFinished: {1} Level: {2} JobID: {3} JobName: {4} ", 
                    hasStarted ? "TRUE" : "FALSE",hasFinished ? "TRUE" : "FALSE", level, jobID, jobName);
            }
        }
    }
}
