/*
 * Runs the game end to end against a local IRC server to check the theater chat: connecting with a
 * token, showing other viewers' messages and sending the player's, leaving, trimming old text,
 * replaying early messages, and failed logins or lost servers. Each test that connects starts the
 * server with port 0, reads back the port from Port, passes it and the account on the command
 * line, then enters a theater. A second raw TCP client acts as another viewer, and socket-driven
 * state is awaited with a larger frame budget. Dispose closes the chat connection, that client and
 * the server before the base teardown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ChatTests : Game
{
    /// <summary>
    /// Accounts the server accepts, by nick and password; the second map gives bob a colour that
    /// appears in his name tag, while ann has none and shows with a default colour.
    /// </summary>
    readonly TwitchIrcServer server = new TwitchIrcServer(new Dictionary<string, string> { ["viewer"] = "token", ["bob"] = "pw", ["ann"] = "pw" },
        new Dictionary<string, string> { ["bob"] = "#FF8000" }) { Log = null };
    /// <summary>
    /// The other viewer's socket and text streams, set up by Chatter and closed in Dispose.
    /// </summary>
    TcpClient other;
    StreamReader otherIn;
    StreamWriter otherOut;

    // The chat asset outlives the scene, so its connection is closed first.
    public override void Dispose()
    {
        // The chat connection is looked up by its asset name, and only a live one is disconnected.
        if (ChatManager.Instance?.Get("twitchChatConnect") is TwitchChatConnect chat && chat.IsConnected)
        {
            chat.Disconnect();
            Thread.Sleep(50);
        }
        other?.Close();
        server.Stop();
        base.Dispose();
    }

    // Socket threads answer in real time: a generous frame budget for a loaded machine.
    static void Net(Func<bool> arrived) => Until(arrived, 120);

    /// <summary>
    /// The streamer name typed here becomes the channel the chat joins, which is why messages go to
    /// #streamer.
    /// </summary>
    static void EnterTheater(params string[] args)
    {
        Start(args);
        OpenLobby();
        Host.Type("TheaterNameInput", "Movie night");
        Host.Type("StreamerInput", "streamer");
        Host.Click("CreateTheaterButton");
        Until(() => SceneManager.GetActiveScene().name == "GameScene");
    }

    /// <summary>
    /// The default token matches viewer's password in the server's account map; any other value
    /// fails authentication.
    /// </summary>
    void Join(string token = "token")
    {
        server.Start(0);
        EnterTheater("--irc", $"127.0.0.1:{server.Port}", "--twitch", "viewer:" + token);
    }

    void Chatter(string nick)
    {
        // With a 5000 ms receive timeout, a Heard that never sees its text throws instead of
        // blocking the test.
        other = new TcpClient("127.0.0.1", server.Port) { ReceiveTimeout = 5000 };
        otherIn = new StreamReader(other.GetStream());
        otherOut = new StreamWriter(other.GetStream()) { NewLine = "\r\n", AutoFlush = true };
        // The three IRC commands go in one write, separated by CRLF, with the writer's NewLine
        // ending the last.
        otherOut.WriteLine($"PASS oauth:pw\r\nNICK {nick}\r\nJOIN #streamer");
        // Waits for the server's JOIN echo so later messages are sent only after bob is in the
        // channel.
        Heard("JOIN");
    }

    /// <summary>
    /// Reads and discards lines until one contains the text, and returns that line.
    /// </summary>
    string Heard(string part)
    {
        string line;
        while (!(line = otherIn.ReadLine()).Contains(part)) { }
        return line;
    }

    [Fact]
    public void TheStreamersChatShowsOthersMessagesAndSendsThePlayers()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        Host.Press("t");
        Until(() => Show("ChannelName") == "streamer's Chat");
        Chatter("bob");

        otherOut.WriteLine("PRIVMSG #streamer :hi <b>all</b>");
        Net(() => Show("MessageBox") != "");
        // Markup in a viewer's message is broken by a zero-width space after each <, so it shows
        // as text.
        Assert.Equal("<color=#FF8000>bob</color>: hi <\u200Bb>all<\u200B/b>\n", Show("MessageBox"));

        Host.Submit("ChatInput", "hello");
        Net(() => Show("MessageBox").Contains("hello"));
        // The player's own message is added after bob's, under the viewer nick in its own colour.
        Assert.EndsWith("</b>\n<color=#00EE00>viewer</color>: hello\n", Show("MessageBox"));
        // The server relays the player's message to bob, proving it left the game.
        Assert.EndsWith("PRIVMSG #streamer :hello", Heard("PRIVMSG"));
        Assert.Equal("", Show("ChatInput"));
    }

    [Fact]
    public void LeavingResetsThePanelAndASecondLeaveOnlyWarns()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        Host.Press("t");
        Frames(2);
        Host.Submit("ChatInput", "hello");
        Net(() => Show("MessageBox") != "");

        Host.Click("LeaveChatButton");
        // After leaving, the channel title goes back to its capitalised placeholder.
        Assert.Equal("Streamer's Chat", Show("ChannelName"));
        Assert.Equal("", Show("MessageBox"));
        Assert.False(ChatManager.Instance.IsConnected);
        Host.Click("LeaveChatButton");
        Assert.True(Logged("Warning: [ChatManager] No active connection to leave."));
    }

    [Fact]
    public void WithoutAnAccountChatErrsAndBlankOrUnconnectedSendsAreRefused()
    {
        // No --twitch argument, so the player has no account and never connects.
        EnterTheater();
        Frames(5);
        Assert.Contains("Error: No twitch account is associated with this player", Log);

        Host.Press("t");
        Frames(2);
        Host.Submit("ChatInput", "  ");
        Get<ChatCanvasManager>("ChatPanel").SendChatMessage("");
        Assert.Contains("Warning: [ChatCanvasManager] Tried to send an empty message.", Log);
        // A blank or empty send only warns and puts nothing in the error box.
        Assert.Equal("", Show("ErrorBox"));
        Host.Submit("ChatInput", "hi");
        Assert.Equal("Error: [ChatManager] Cannot send message. Not connected to a channel.", Show("ErrorBox"));
    }

    [Fact]
    public void TheTextLimitTrimsWholeOldLines()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        Host.Press("t");
        Frames(2);
        Get<ChatCanvasManager>("ChatPanel").TextSizeLimit = 75;
        foreach (string word in new[] { "one", "two", "three" })
        {
            Host.Submit("ChatInput", word);
            Net(() => Show("MessageBox").Contains(word));
        }
        // Each line costs 31 characters of markup and name plus the word and a newline: 35, 35 and
        // 37. After three, 107 exceeds 75, so the oldest whole line goes, leaving 72.
        Assert.Equal("<color=#00EE00>viewer</color>: two\n<color=#00EE00>viewer</color>: three\n", Show("MessageBox"));

        // A line that fills the limit exactly stays whole.
        string full = "this message fills the chat box to the end.";
        Host.Submit("ChatInput", full);
        Net(() => Show("MessageBox").Contains(full));
        // 31 + 43 + 1 = 75 equals the limit, so both older lines are dropped and this one is kept
        // whole.
        Assert.Equal($"<color=#00EE00>viewer</color>: {full}\n", Show("MessageBox"));
    }

    [Fact]
    public void MessagesLoadedBeforeThePanelOpensAreReplayed()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        string got = null;
        // Waiting on this event proves the message arrived before the panel was ever opened.
        ChatManager.Instance.OnMessageReceived += m => got = m;
        Chatter("ann");
        otherOut.WriteLine("PRIVMSG #streamer :early");
        Net(() => got != null);

        Host.Press("t");
        Frames(2);
        Assert.Equal("streamer's Chat", Show("ChannelName"));
        Assert.Equal("<color=#FFFFFF>ann</color>: early\n", Show("MessageBox"));
    }

    [Fact]
    public void AWrongTokenEndsInTheFailedLoginNoticeAndNoConnection()
    {
        Join("wrong");
        Net(() => Logged("Authentication failed: Check your token or account name."));
        Frames(5);
        Assert.False(ChatManager.Instance.IsConnected);
    }

    [Fact]
    public void AViewerWritingTheFailedLoginPhraseKeepsTheChat()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        Chatter("bob");
        // The phrase arrives as ordinary chat text; the second line shows messages are still read
        // afterwards.
        otherOut.WriteLine("PRIVMSG #streamer :Login authentication failed\r\nPRIVMSG #streamer :still here");
        Net(() => ChatManager.Instance.GetLoadedMessages().Any(m => m.EndsWith("still here")));
        Assert.True(ChatManager.Instance.IsConnected);
    }

    [Fact]
    public void AClosedServerEndsTheConnection()
    {
        Join();
        Net(() => ChatManager.Instance.IsConnected);
        server.Stop();
        Net(() => !ChatManager.Instance.IsConnected);
    }

    [Fact]
    public void TwitchLoginStateIsCheckedAtStart()
    {
        Start("--twitch", "viewer:token");
        Assert.Contains("Logged in.", Log);
        Assert.DoesNotContain("Error", Log);
        Log.Clear();
        // A second Start without arguments must report an error and no login.
        Start();
        Assert.Contains("Error", Log);
        Assert.DoesNotContain("Logged in.", Log);
    }
}
