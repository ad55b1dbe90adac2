/*
 * Reads version metadata of the assembly that contains this code, not the caller's, and returns
 * null when the attribute or version is missing.
 */
using System.Reflection;

namespace It.Quarara.Client.SharedUtils
{
	public static class AssemblyUtilities
	{
		public static string? GetInformationalVersion()
		{
			var infoVersionAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>();
			return infoVersionAttribute?.InformationalVersion;
		}

		public static string? GetAssemblyVersion()
		{
			var version = Assembly.GetExecutingAssembly().GetName().Version;
			if (version == null)
			{
				return null;
			}

			return $"{version.Major}.{version.Minor}.{version.Build}";
		}
	}
}
