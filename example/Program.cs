// The host: loads the game's scene and runs frames, fed by typed player input, one command a line
// (from a file given as the argument, or from standard input).
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host(Scene.Load(), Console.Out);
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while (!host.Quit && (line = input.ReadLine()) != null)
        {
            try { host.Run(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException) { Console.WriteLine(e.Message); }
        }
    }
}
