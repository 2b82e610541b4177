/*
 * Reporter whose Initialize only marks itself initialized and reads the discovery flow. Prepare
 * does nothing, GetReport returns an empty string and WriteToFile returns false. Success and
 * ReportName keep their defaults of false and null, since nothing here assigns them.
 */
using Brineria.Game;
using BRARIMEX;

namespace Project.Game.BehaveAutomation.Configs
{
    internal class AchievementForClickingOnBuildingsTest : IAutomationReporter, IInizializable
    {
        protected AchievementEntity discoveryFlowAchivement;

        public bool Initialized
        {
            get;
            private set;
        }

        public string ReportName
        {
            get;
            private set;
        }

        public bool Success
        {
            get;
            private set;
        }

        public void Initialize()
        {
            if (Initialized)
            {
                return;
            }
            Initialized = true;
            var discoveryFlow = GameData.GetDiscoveryFlow();
        }

        public void Prepare()
        {
        }

        public string GetReport()
        {
            return string.Empty;
        }

        public bool WriteToFile(string path)
        {
            return false;
        }
    }
}
