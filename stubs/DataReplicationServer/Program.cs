// Stand-in for the data-replication (DRS) REST server: starts ReplicationServer on 127.0.0.1 from the command line.
using System;
using System.Threading;

namespace DataReplicationServer
{
	public static class Program
	{
		/// <summary>
		/// DataReplicationServer.exe PORT [USER:PASSWORD ...]; with no user every request is let in.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: DataReplicationServer.exe PORT [USER:PASSWORD ...]");
				return 2;
			}
			using (var server = new ReplicationServer(int.Parse(args[0])))
			{
				for (int i = 1; i < args.Length; i++)
				{
					int colon = args[i].IndexOf(':');
					server.AddUser(args[i].Substring(0, colon), args[i].Substring(colon + 1));
				}
				server.Start();
				Console.WriteLine("Data replication server listening on " + server.BaseUri + " (Ctrl+C stops it)");
				var stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}
}
