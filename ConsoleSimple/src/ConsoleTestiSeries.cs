using System;
using Elrevia.Data.Provider;

namespace ConsoleSimple
{
	class ConsoleTestiSeries
	{
		[STAThread()]
		static void Main(string[] args)
		{
			// This demonstrates the use of the iSeries (when available) - edit the code below to make it work

			// Endit as appropriate
            string strSQL = @"select * from QIWS.QCUSTCDT";
			string connectionString =  "Database=*;" +
				"Username=;" + "Password= ;" + 
                "Assembly=PS.Data.iSeries, Version=1.0.0.0, Culture=neutral, PublicKeyToken=df047b757d3f379a";

			Console.Write("Connection to iSeries database system...");

			BdpConnection myConnection = new BdpConnection(connectionString);
			// Open throws if the connection fails, so "Done." is printed only after a successful
			// connection.
			myConnection.Open();

			Console.WriteLine("Done.");

			BdpCommand myCommand = new BdpCommand(strSQL, myConnection);
			BdpDataReader rdr = myCommand.ExecuteReader();

			Console.WriteLine("CustNo: Name (Street)");
			while (rdr.Read())
			{
				// Columns are looked up by name, so the query must return CUSNUM, LSTNAM and
				// STREET; a null value prints as empty text.
				Console.WriteLine
				(
					rdr["CUSNUM"] + ": " + rdr["LSTNAM"] + " (" + rdr["STREET"] + ")"
				);
			}

			rdr.Close();

		}

	}

}
