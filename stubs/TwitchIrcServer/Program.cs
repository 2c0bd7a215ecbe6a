// Stand-in for Twitch's chat (IRC) server, bound to 127.0.0.1.
// Usage: dotnet run --project stubs/TwitchIrcServer -- <port> <account>:<token>[:#RRGGBB] [...]
using System;
using System.Collections.Generic;
using System.Threading;

public static class TwitchIrcServerProgram
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("Usage: TwitchIrcServer <port> <account>:<token>[:#RRGGBB] [<account>:<token>[:#RRGGBB] ...]");
            return 1;
        }
        var tokens = new Dictionary<string, string>();
        var colors = new Dictionary<string, string>();
        for (int i = 1; i < args.Length; i++)
        {
            string[] parts = args[i].Split(':', 3);
            if (parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
            {
                Console.Error.WriteLine("Bad account (want <account>:<token>[:#RRGGBB]): " + args[i]);
                return 1;
            }
            // Accounts and tokens come from the command line rather than Twitch's OAuth service.
            tokens[parts[0]] = parts[1];
            if (parts.Length == 3) colors[parts[0]] = parts[2];
        }

        using (var server = new TwitchIrcServer(tokens, colors))
        {
            server.Start(port);
            Console.WriteLine("[TwitchIrcServer] Listening on 127.0.0.1:" + server.Port + " for " + string.Join(", ", tokens.Keys) + " (Ctrl+C to stop)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
        return 0;
    }
}
