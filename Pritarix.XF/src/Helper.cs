/*
 * Exposes a static Init that forwards initialization to Standard.Helper.Init.
 */
namespace Pritarix.XF
{
	public static class Helper
	{
		public static void Init()
		{
			Standard.Helper.Init();
		}
	}
}
