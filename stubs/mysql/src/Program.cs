// Stand-in for the MySQL command-line client mysql.exe: runs MariaDB's mysql client with the same arguments, standard input and output.
using System.Diagnostics;
using System.Linq;

static class Program
{
	static int Main(string[] args)
	{
		ProcessStartInfo info = new ProcessStartInfo("mysql", string.Join(" ", args.Select(a => "'" + a.Replace("'", "'\\''") + "'")));
		info.UseShellExecute = false;
		using (Process process = Process.Start(info))
		{
			process.WaitForExit();
			return process.ExitCode;
		}
	}
}
