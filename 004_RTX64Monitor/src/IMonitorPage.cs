/*
 * Implemented by hosted pages that the main window refreshes after status changes and resizes.
 */
namespace Rtx64Monitor
{
	public interface IMonitorPage
	{
		void UpdateUserInterface();
	}
}
