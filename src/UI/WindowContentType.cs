/*
 * Two kinds of window content: Resources and Common.
 */
namespace EvbeRo.UI
{
	public enum WindowContentType
	{
		Resources,
		Common
	}
}
