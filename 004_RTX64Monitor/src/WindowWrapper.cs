/*
 * Presents a raw window handle as a Windows Forms IWin32Window dialog owner.
 */
using System;
using System.Windows.Forms;

namespace Rtx64Monitor
{
	public class WindowWrapper : IWin32Window
	{
		public WindowWrapper(IntPtr handle)
		{
			this.Handle = handle;
		}

		public IntPtr Handle { get; private set; }
	}
}
