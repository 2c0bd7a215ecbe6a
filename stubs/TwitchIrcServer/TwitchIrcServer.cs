// Stand-in for Twitch's chat (IRC) server, bound to 127.0.0.1.
// Logs in accounts by their token, answers CAP REQ, keeps channel membership and
// relays each PRIVMSG to the other members of the channel with Twitch's tags.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public class TwitchIrcServer : IDisposable
{
    private class Account
    {
        public string Name;
        public string Token;
        public string Color;
        public int UserId;
    }

    private class Client
    {
        public TcpClient Tcp;
        public StreamReader Reader;
        public StreamWriter Writer;
        public string EndPoint;
        public string Pass;
        public string Nick;
        public Account Account;
    }

    private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, List<Client>> channels = new Dictionary<string, List<Client>>();
    private readonly List<Client> clients = new List<Client>();
    private readonly object sync = new object();
    private TcpListener listener;
    private CancellationTokenSource cts;

    public int Port { get; private set; }

    // Where connections and lines are logged; Console.WriteLine by default, null for silence.
    public Action<string> Log { get; set; } = Console.WriteLine;

    // tokens: account name -> token (without "oauth:"). colors: optional account name -> "#RRGGBB".
    public TwitchIrcServer(Dictionary<string, string> tokens, Dictionary<string, string> colors = null)
    {
        int userId = 1;
        foreach (var pair in tokens)
        {
            string color = null;
            if (colors != null && colors.TryGetValue(pair.Key, out color) && !Regex.IsMatch(color ?? "", "^#[0-9A-Fa-f]{6}$"))
                throw new ArgumentException("Colour of " + pair.Key + " must be #RRGGBB: " + color);
            accounts[pair.Key] = new Account { Name = pair.Key, Token = pair.Value, Color = color?.ToUpperInvariant() ?? "", UserId = userId++ };
        }
    }

    // Listens on 127.0.0.1:port (0 = any free port, see Port).
    public void Start(int port = 0)
    {
        cts = new CancellationTokenSource();
        // Plain TCP on loopback only; Twitch's chat server also takes TLS and WebSocket
        // connections.
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var accepting = listener;
        _ = Task.Run(() => AcceptLoop(accepting, cts.Token));
    }

    public void Stop()
    {
        if (listener == null) return;
        cts.Cancel();
        listener.Stop();
        listener = null;
        Client[] all;
        lock (sync)
        {
            all = clients.ToArray();
            clients.Clear();
            channels.Clear();
        }
        foreach (var client in all) client.Tcp.Close();
    }

    public void Dispose()
    {
        Stop();
    }

    private async Task AcceptLoop(TcpListener listener, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            TcpClient tcp;
            try
            {
                tcp = await listener.AcceptTcpClientAsync(token);
            }
            catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
            {
                return;
            }
            _ = Task.Run(() => HandleClient(tcp, token));
        }
    }

    private async Task HandleClient(TcpClient tcp, CancellationToken token)
    {
        var stream = tcp.GetStream();
        var client = new Client
        {
            Tcp = tcp,
            EndPoint = tcp.Client.RemoteEndPoint?.ToString(),
            Reader = new StreamReader(stream, new UTF8Encoding(false)),
            Writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true },
        };
        lock (sync) clients.Add(client);
        Log?.Invoke("[TwitchIrcServer] " + client.EndPoint + " connected");
        try
        {
            string line;
            while ((line = await client.Reader.ReadLineAsync(token)) != null)
            {
                if (line.Length == 0) continue;
                Log?.Invoke("[TwitchIrcServer] " + (client.Nick ?? client.EndPoint) + " > " + (line.StartsWith("PASS ", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line));
                if (!HandleLine(client, line))
                {
                    await CloseAfterFailedLogin(client);
                    break;
                }
            }
        }
        catch (Exception e) when (e is IOException || e is OperationCanceledException || e is ObjectDisposedException || e is SocketException)
        {
        }
        finally
        {
            lock (sync)
            {
                clients.Remove(client);
                foreach (var members in channels.Values) members.Remove(client);
            }
            tcp.Close();
            Log?.Invoke("[TwitchIrcServer] " + (client.Nick ?? client.EndPoint) + " disconnected");
        }
    }

    // Returns false when the connection has to be closed (failed login).
    private bool HandleLine(Client client, string line)
    {
        // Skip tags and prefix a client might send.
        if (line.StartsWith("@")) line = After(line, ' ');
        if (line.StartsWith(":")) line = After(line, ' ');
        string command = Before(line, ' ').ToUpperInvariant();
        string args = After(line, ' ');

        if (command == "CAP")
        {
            if (Before(args, ' ').ToUpperInvariant() == "REQ")
            {
                string caps = After(args, ' ');
                if (caps.StartsWith(":")) caps = caps.Substring(1);
                // Every capability is acknowledged; Twitch answers NAK for ones it does not
                // support.
                Send(client, ":tmi.twitch.tv CAP * ACK :" + caps);
            }
            return true;
        }
        if (command == "PASS")
        {
            if (client.Account == null) client.Pass = args.Trim();
            return true;
        }
        if (command == "NICK")
        {
            if (client.Account != null) return true;
            string nick = Before(args.Trim(), ' ').TrimStart(':').ToLowerInvariant();
            if (accounts.TryGetValue(nick, out Account account) && client.Pass == "oauth:" + account.Token)
            {
                client.Nick = nick;
                client.Account = account;
                // Only 001 is sent; Twitch follows it with 002 to 004 and the 375, 372 and 376
                // message-of-the-day lines.
                Send(client, ":tmi.twitch.tv 001 " + nick + " :Welcome, GLHF!");
                return true;
            }
            Send(client, ":tmi.twitch.tv NOTICE * :Login authentication failed");
            return false;
        }
        if (client.Account == null) return true;

        switch (command)
        {
            case "JOIN":
                foreach (string channel in ChannelNames(Before(args, ' ')))
                {
                    lock (sync)
                    {
                        if (!channels.TryGetValue(channel, out var members)) channels[channel] = members = new List<Client>();
                        if (!members.Contains(client)) members.Add(client);
                    }
                    // Only the JOIN echo is sent; Twitch follows it with more lines, such as the
                    // 353 and 366 name-list replies.
                    Send(client, ":" + client.Nick + "!" + client.Nick + "@" + client.Nick + ".tmi.twitch.tv JOIN " + channel);
                }
                break;
            case "PART":
                foreach (string channel in ChannelNames(Before(args, ' ')))
                {
                    lock (sync)
                    {
                        // No PART echo is sent back, unlike Twitch.
                        if (channels.TryGetValue(channel, out var members)) members.Remove(client);
                    }
                }
                break;
            case "PRIVMSG":
                string target = Before(args, ' ').ToLowerInvariant();
                int textStart = args.IndexOf(" :");
                string text = textStart >= 0 ? args.Substring(textStart + 2) : After(args, ' ');
                if (!target.StartsWith("#") || text.Length == 0) break;
                Client[] others;
                lock (sync)
                {
                    others = channels.TryGetValue(target, out var members) ? members.Where(m => m != client).ToArray() : new Client[0];
                }
                // The three tags go even to clients that never requested twitch.tv/tags; Twitch
                // sends tags only after that request, and more of them, such as badges and id.
                string relayed = "@color=" + client.Account.Color + ";display-name=" + client.Account.Name + ";user-id=" + client.Account.UserId
                    + " :" + client.Nick + "!" + client.Nick + "@" + client.Nick + ".tmi.twitch.tv PRIVMSG " + target + " :" + text;
                foreach (var other in others) Send(other, relayed);
                break;
            // PONG is ignored and a client's PING gets no answer; Twitch answers PING with PONG
            // and sends its own PINGs, closing connections that do not reply.
            case "PONG":
                break;
        }
        return true;
    }

    // Sends the failed-login notice's end of the connection gracefully: no more sends, drain what the client already wrote.
    private static async Task CloseAfterFailedLogin(Client client)
    {
        try
        {
            client.Tcp.Client.Shutdown(SocketShutdown.Send);
            using (var timeout = new CancellationTokenSource(2000))
            {
                while (await client.Reader.ReadLineAsync(timeout.Token) != null) { }
            }
        }
        catch (Exception)
        {
        }
    }

    private void Send(Client client, string line)
    {
        try
        {
            lock (client) client.Writer.WriteLine(line);
            Log?.Invoke("[TwitchIrcServer] " + (client.Nick ?? client.EndPoint) + " < " + line);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
        {
        }
    }

    private static IEnumerable<string> ChannelNames(string list)
    {
        return list.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim().ToLowerInvariant()).Where(c => c.StartsWith("#") && c.Length > 1);
    }

    private static string Before(string text, char separator)
    {
        int i = text.IndexOf(separator);
        return i >= 0 ? text.Substring(0, i) : text;
    }

    private static string After(string text, char separator)
    {
        int i = text.IndexOf(separator);
        return i >= 0 ? text.Substring(i + 1) : "";
    }
}
