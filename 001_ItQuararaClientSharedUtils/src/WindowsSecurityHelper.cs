/*
 * Checks on Windows whether the current process identity is in the built-in Administrators role,
 * and disposes that identity once the check returns.
 */
using System.Runtime.Versioning;
using System.Security.Principal;

namespace It.Quarara.Client.SharedUtils
{
	public static class WindowsSecurityHelper
	{
		[SupportedOSPlatform("windows")]
		public static bool IsRunningAsAdministrator()
		{
			using var identity = WindowsIdentity.GetCurrent();
			var principal = new WindowsPrincipal(identity);

			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}
	}
}
