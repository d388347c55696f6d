using System;

namespace Fly
{
    /// <summary>
    /// dotnet run --project Fly [-- --mobile] [-- --scene NAME]: starts at Splash (or NAME), then
    /// carries out the commands read from standard input, one a line, until it ends or quit; then
    /// quits the application, which saves PlayerPrefs.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool mobile = false;
            string scene = "Splash";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--mobile")
                {
                    mobile = true;
                }
                else if (args[i] == "--scene" && i + 1 < args.Length)
                {
                    scene = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Fly [--mobile] [--scene Splash|Fly|Runner|Test]");
                    return 2;
                }
            }
            Host.RegisterScenes();
            Host host = new Host(mobile);
            host.Echo = true;
            host.Load(scene);
            string line;
            while (!host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected && line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                }
                host.Execute(line);
            }
            host.Quit();
            return 0;
        }
    }
}
