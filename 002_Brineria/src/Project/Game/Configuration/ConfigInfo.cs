/*
 * Describes one content config: its ContentConfigID, an optional filename, whether the config is
 * optional, and a selector that picks its TextDataSource from an XmlDataConfig.
 */
using Brineria.Game.Config;
using Brineria.Data;
using System;

namespace Project.Game.Configuration
{
	public struct ConfigInfo
	{
		public ConfigInfo(ContentConfigID configID)
		{
			this.configID = configID;
            this.filename = null;
			this.source = null;
            this.optional = false;
		}

		public bool optional;

		public string filename;

		public ContentConfigID configID;

		public Func<XmlDataConfig, TextDataSource> source;
	}
}
