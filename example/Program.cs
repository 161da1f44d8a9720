using System;
using System.IO;

/// <summary>
/// The start: loads the plug-in into a stand-in game on GAME_FOLDER (the current folder by
/// default), runs one command a line from standard input, and prints what the player sees after
/// each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string gameFolder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();

        using (GameHost host = new GameHost(gameFolder))
        {
            string command;

            while ((command = Console.ReadLine()) != null)
            {
                if (command.Trim().Length == 0)
                {
                    continue;
                }

                Console.WriteLine($"> {command}");

                try
                {
                    host.Run(command);
                }
                catch (Exception error) when (error is ArgumentException || error is FormatException || error is IndexOutOfRangeException)
                {
                    Console.WriteLine($"Not a command: {error.Message}");
                }

                Console.WriteLine(host.Describe());
            }
        }
    }
}
