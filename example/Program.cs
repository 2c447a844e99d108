using System;
using UnityEngine;

/// <summary>
/// The start: plays the game in the console. Usage: Example &lt;save folder&gt;; then type commands
/// (call, key escape, run, focus, show, quit) one a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameHost.Start(args.Length > 0 ? args[0] : "save");
        bool prompt = !Console.IsInputRedirected;
        while (!Engine.QuitRequested)
        {
            if (prompt) Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null)
            {
                Engine.Quit();
                break;
            }
            try
            {
                GameHost.Execute(line, Console.Out);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
