using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays the Unity player's part: builds the scene, then reads commands, one a line, from the file
    /// named on the command line or from standard input, and runs one frame after each.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            ServerEvents.PrintOperations(Console.Out);
            using var webApi = new GameWebApiStandIn.GameWebApi(GameManager.Settings.ApiServer);
            HostScene.Build();
            PlayerLoop.RunFrame();
            var commands = new Commands(Console.Out);
            using TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    commands.Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
                PlayerLoop.RunFrame();
            }
            return 0;
        }
    }
}
