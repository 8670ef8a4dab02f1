// SDK stand-in: the Lobi community service's core bridge; the service is never ready here.
namespace Kayac.Lobi.SDK
{
	public static class LobiCoreBridge
	{
		public static bool IsReady()
		{
			return false;
		}
	}
}
