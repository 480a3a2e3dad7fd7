/*
 * Starts the program: turns on visual styles, then runs the main window until it closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Vectrix3D.Tests")]

namespace Vectrix3D
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Vx3dDisplay());
		}
	}
}
