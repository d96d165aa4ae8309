/*
 * Starts the application by running a ControlFrm window on an STA thread.
 */
namespace VOD_Control
{
	using System;
	using System.Windows.Forms;

	public class Program
	{
		//程序入口
		[STAThread]
		static void Main()
		{
			Application.Run(new ControlFrm());
		}
	}
}
