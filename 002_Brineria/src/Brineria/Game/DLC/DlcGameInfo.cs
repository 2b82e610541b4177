/*
 * Supplies DLC code with the game's platform and deploy environment, taken from dlcService, and a
 * semantic version built from the four GameInfo version parts, plus the build time and a fixed
 * user group.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.DLC
{
	public class DlcGameInfo : IInjectable, IDlcGameInfo, IService
	{
		protected ABService abService;
		
		protected DlcService dlcService;
		
		public DlcGameInfo() : base()
		{}
		
		/// <summary>
		/// Platform and Env dereference dlcService, so they throw until Inject has run.
		/// </summary>
		public string Platform
		{
			get { return this.dlcService.Platform; }
		}
		
		public DeployEnvironment Env
		{
			get { return this.dlcService.DeployEnv; }
		}
		
		public SemVersion Version
		{
			get
			{
				var version = GameInfo.Version;
			
				return SemVersion.SystemVersion(version.major, version.minor, version.build, version.revision);
			}
		}

		public uint BuildTime
		{
			get { return GameInfo.Version.unixTime; }
		}
		
		public int UserGroup
		{
			get { return 0; }
		}

		public void Inject(IContext context)
		{
			context.AutoWire(ref this.abService);
            context.AutoWire(ref this.dlcService);
		}
	}
}
