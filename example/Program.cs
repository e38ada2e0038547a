// The start: stands in for the Unity player. It builds the kept objects and loads MainMenu, then
// reads one command a line and runs frames after each. The score server's address comes from the
// first argument or SCORE_SERVER, e.g. http://127.0.0.1:8095/.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SCORE_SERVER") ?? "";
        // The client appends paths such as "upload" straight onto the address, so a missing slash
        // is added here, while an empty address stays empty.
        if (server.Length > 0 && !server.EndsWith("/")) server += "/";
        Scenes.Register();
        Scenes.CreateKeptObjects(server);
        Host.LoadScene("MainMenu");
        // Frames run before the first command so that the menu is built.
        Commands.Settle();
        string line;
        while (!Host.QuitCalled && (line = Console.ReadLine()) != null)
        {
            // At most three words, so the third keeps its spaces: "type Name hello world" gives
            // the field Name the text "hello world".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1] : "";
            bool done = true;
            switch (words[0])
            {
                case "show": Console.Write(Commands.Show()); break;
                case "click": done = Commands.Click(arg); break;
                case "type": done = Commands.Type(arg, words.Length > 2 ? words[2] : ""); break;
                // A slide with no value counts as nothing to do.
                case "slide": done = words.Length > 2 && Commands.Slide(arg, float.Parse(words[2], CultureInfo.InvariantCulture)); break;
                case "back": Commands.Back(); break;
                case "wait": Commands.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                // The line is split again on every space, since each word after drag is its own
                // "x,y" world point.
                case "drag": Commands.Drag(line.Trim().Split(' ').Skip(1).Select(Point).ToArray()); break;
                case "quit": return;
                // Continue skips Settle, so an unknown command runs no frames.
                default: Console.WriteLine("unknown command: " + words[0]); continue;
            }
            if (!done) Console.WriteLine("nothing to do for: " + line.Trim());
            Commands.Settle();
        }
        // Reached when input ends or the game quits; the quit command returns before this line.
        if (Host.QuitCalled) Console.WriteLine("quit");
    }

    /// <summary>
    /// "1.5,-2" gives (1.5, -2, 0); anything after the second comma is ignored.
    /// </summary>
    static Vector3 Point(string xy)
    {
        string[] p = xy.Split(',');
        return new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), 0);
    }
}
