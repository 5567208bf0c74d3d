// Stand-in for Android (the phone): the program's start; parses the options, launches the app and reads the screen's commands from standard input.
using System;
using System.Threading;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new PhoneOptions();
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                var eq = value?.IndexOf('=') ?? -1;
                if (args[i] == "--data" && value != null) options.DataDir = value;
                else if (args[i] == "--wifi" && value != null) options.WifiFile = value;
                else if (args[i] == "--pref" && eq > 0) options.Preferences[value.Substring(0, eq)] = value.Substring(eq + 1);
                else
                {
                    Console.Error.WriteLine("usage: AndroidHost [--data DIR] [--wifi FILE] [--pref key[:bool|int|long|double]=value]...");
                    return 2;
                }
            }

            // Standard input is the phone's keyboard and standard output its screen; what the app itself writes to the console goes to standard error.
            var keyboard = Console.In;
            var display = Console.Out;
            Console.SetOut(Console.Error);
            var screen = new object();
            var running = false;
            using var phone = Phone.Start(options);
            lock (screen) display.Write(phone.Screen());

            // What changes on its own (toasts, dialogs, pages that open after a wait) is shown between commands.
            new Thread(() =>
            {
                for (; ; Thread.Sleep(300))
                    lock (screen)
                        if (!running && phone.Ui.IsQuiet(TimeSpan.FromMilliseconds(200)) && phone.Refresh() is string text)
                            display.Write(Environment.NewLine + text);
            }) { IsBackground = true }.Start();

            for (string line; (line = keyboard.ReadLine()) != null && line.Trim() != "quit"; running = false)
            {
                lock (screen)
                {
                    running = true;
                    display.WriteLine();
                    if (Console.IsInputRedirected) display.WriteLine("> " + line);
                    display.Write(phone.Run(line));
                }
            }
            return 0;
        }
    }
}
