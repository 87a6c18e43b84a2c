// Starts the app as Unity's player would (see Scene), then reads commands from standard input until quit or its end.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Printed for any non-empty line that no branch takes, including wait with a number that
        /// does not parse or key with an unknown key code.
        /// </summary>
        const string Usage = "commands: wait SECONDS | found | lost | click NAME | key KEYCODE | screen | quit";

        /// <summary>
        /// Gives 2 for an unknown argument and 0 otherwise; a trailing --data or --streaming with
        /// no directory after it also falls to the usage error.
        /// </summary>
        public static int Main(string[] args)
        {
            // Unity's defaults on Linux: persistent data under ~/.config/unity3d, StreamingAssets beside the program.
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", Scene.CompanyName, Scene.ProductName);
            string streaming = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            bool editor = false;
            for (int i = 0; i < args.Length; i++)
            {
                // The ++i consumes the directory so the loop does not read it as a flag; relative
                // paths are resolved against the current directory.
                if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--streaming" && i + 1 < args.Length) streaming = Path.GetFullPath(args[++i]);
                else if (args[i] == "--editor") editor = true;
                else
                {
                    Console.Error.WriteLine("usage: Player [--data DIR] [--streaming DIR] [--editor]");
                    return 2;
                }
            }

            Scene.Load(data, streaming, editor);
            string line;
            // The loop also ends once the app has quit on its own, not only on quit or end of
            // input.
            while (!Host.HasQuit && (line = Console.ReadLine()) != null)
            {
                // Splits only at the first space, so a name keeps its spaces: "click Main
                // Menu/Start" gives arg "Main Menu/Start", and "wait  2" gives " 2", trimmed to
                // "2".
                var parts = line.Trim().Split(' ', 2);
                string arg = parts.Length > 1 ? parts[1].Trim() : "";
                if (parts[0] == "quit") break;
                else if (parts[0] == "wait" && double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds)) Commands.Wait(seconds);
                else if (parts[0] == "found" || parts[0] == "lost") Commands.Track(parts[0] == "found");
                else if (parts[0] == "click") { if (!Commands.Click(arg)) Console.WriteLine("no active object " + arg); }
                else if (parts[0] == "key" && Enum.TryParse(arg, true, out KeyCode key)) Commands.Key(key);
                else if (parts[0] == "screen") Console.Write(Commands.Describe());
                else if (parts[0] != "") Console.WriteLine(Usage);
            }
            // Reached on quit, at end of input, or after the app quit, so shutdown runs on every
            // path except a bad argument.
            Host.Quit();
            return 0;
        }
    }
}
