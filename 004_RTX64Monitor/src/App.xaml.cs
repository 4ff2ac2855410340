using System.Windows;

namespace Rtx64Monitor
{
	public partial class App : Application
	{
	}
}
