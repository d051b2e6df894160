/*
 * Holds a fixed two-by-two integer table, and its static constructor makes sure Unit's class
 * constructor has run.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;

namespace Elrevia.Vcl.DBGrids
{
	[StructLayout(LayoutKind.Sequential, Pack=1, Size=1)]
	internal struct ScrollArrowTable
	{
		internal static int[,] ScrollArrows = new int[,]{{3, 2}, {2, 3}};
		
		static ScrollArrowTable()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
