// Stand-in for the Internet Explorer program (IExplore.exe), which the program starts with a web
// address and which this machine lacks. It hands the address on to xdg-open, the desktop's way to
// open a web address, where there is one, and otherwise prints it.
using System;
using System.Diagnostics;
using System.IO;

namespace IExplore
{
    static class Program
    {
        static int Main(string[] args)
        {
            string strUrl = string.Join(" ", args);
            foreach (string strDir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                if (strDir.Length > 0 && File.Exists(Path.Combine(strDir, "xdg-open")))
                {
                    ProcessStartInfo objInfo = new ProcessStartInfo(Path.Combine(strDir, "xdg-open"), "\"" + strUrl + "\"");
                    objInfo.UseShellExecute = false;
                    Process.Start(objInfo);
                    return 0;
                }
            }
            Console.WriteLine(strUrl);
            return 0;
        }
    }
}
