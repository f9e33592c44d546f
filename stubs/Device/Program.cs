// The start: the console phone (see README). Optional arguments: display width and height.
using System;

namespace Device
{
	static class Program
	{
		static int Main ( string [] args )
		{
			var phone = args.Length == 2 ? new Phone ( int.Parse ( args [ 0 ] ), int.Parse ( args [ 1 ] ) ) : new Phone ( );
			try {
				Console.Write ( phone.Start ( ) );
				string line;
				while ( phone.Running && ( line = Console.ReadLine ( ) ) != null ) {
					Console.WriteLine ( "> " + line );
					Console.Write ( phone.Run ( line ) );
				}
				return 0;
			} catch ( Exception e ) {
				Console.WriteLine ( "crash: " + e.GetType ( ).FullName + ": " + e.Message );
				return 1;
			}
		}
	}
}
