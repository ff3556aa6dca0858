/*
 * One row of the installed array types list, showing the type's first version and description and
 * carrying the shared configure command.
 */
using System.Linq;
using TACLibrary.Config;
using TACResources;

namespace TACPreferences
{
	public class InstalledArrayType
	{
		public string ArrayType { get; private set; }
		public string Description { get; private set; }
		public string Version { get; private set; }
		public GenericCommand<InstalledArrayType> ConfigCommand { get; private set; }

		public InstalledArrayType(TACArrayConfig config, GenericCommand<InstalledArrayType> configCommand)
		{
			this.ArrayType = config.ArrayType;
			// With no versions, Version and Description stay null.
			if (config.Versions != null && config.Versions.Count > 0)
			{
				var version = config.Versions.First();
				this.Version = version.Version;
				this.Description = version.Description;
			}
			this.ConfigCommand = configCommand;
		}
	}
}
