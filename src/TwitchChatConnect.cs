using System.Threading;
using UnityEngine;
using System.Net.Sockets;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

/*
 * This class creates an Tcp connect with specific twitch channel to access its real time chat. 
 */
[CreateAssetMenu]
public class TwitchChatConnect: ScriptableObject{
    /// <summary>
    /// Static, so every asset of this type shares one account. ChatManager checks these before
    /// connecting.
    /// </summary>
    public static string accountName;
    public static string token;
    private TcpClient tcpClient;
    private StreamReader streamReader;
    private StreamWriter streamWriter;
    private string lastLine;
    /// <summary>
    /// Index of the next log line that NewTwitchMessage will examine.
    /// </summary>
    [SerializeField] private int logsIndex;
    /// <summary>
    /// Set by ClearLogs and consumed by the read loop, which empties logs and resets logsIndex
    /// together under the lock.
    /// </summary>
    [SerializeField] private bool isClearLogs = false;
    [SerializeField] private string serverHost = "irc.chat.twitch.tv";
    [SerializeField] private int serverPort = 6667;
    public List<string> logs = new List<string>();


    public bool IsConnected { get; private set; } = false;
    public string currentChannel { get; private set; }
    private CancellationTokenSource cancellationTokenSource;
/*
 * This method asynchrously creates a TcpClient and write channel Name to selected stream.
 *  @Param: channelName of the selected twitch channel. 
 */
    public async Task ConnectToTwitch(string streamerName){
        try{
            if (IsConnected){
                // Reconnecting closes the old socket and cancels the old read loop first.
                Disconnect();
            }
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(accountName))
            {
                throw new Exception("Twitch account is not linked. Aborting connection");
            }
            ClearLogs();
            tcpClient = new TcpClient();
            await tcpClient.ConnectAsync(serverHost, serverPort);
            // This StreamReader is used to read the messages from the chatroom. 
            streamReader = new StreamReader(tcpClient.GetStream());
            // This StreamWriter is used to send messages to the chatroom.
            streamWriter = new StreamWriter(tcpClient.GetStream()) {NewLine = "\r\n", AutoFlush = true};
            // PASS must precede NICK for IRC registration. The CAP request asks the server to send
            // message tags and command lines.
            await streamWriter.WriteLineAsync("PASS oauth:" + token);
            await streamWriter.WriteLineAsync("NICK " + accountName);
            await streamWriter.WriteLineAsync("CAP REQ :twitch.tv/membership twitch.tv/tags twitch.tv/commands");
            // Stored before JOIN so later PRIVMSG lines address the same channel.
            currentChannel = streamerName;
            await JoinChannel(currentChannel);
            // The read loop starts only after JOIN. IsConnected turns true when this loop reads
            // the welcome line, and until then WriteToChannel returns without sending.
            cancellationTokenSource = new CancellationTokenSource();
            _ = Task.Run(() => ReadMessages(cancellationTokenSource.Token), cancellationTokenSource.Token);
            Debug.Log("Connected to Twitch IRC.");
        }catch (Exception e){
            Debug.LogError("Error connecting to Twitch IRC: " + e.Message);
            Disconnect();
            throw e;
        }
    }
/*
 * this method writes the message asynchronously and sends it to the static twitch chat.
 * @Param: message we passed in.
 */
    public async Task WriteToChannel(string message){
        if (!IsConnected){
            Debug.LogError("Cannot send message: Not connected to Twitch IRC.");
            return;
        }
        try { 
            // Writes are serialized because the read task also writes PONG replies on the same
            // StreamWriter.
            await writeSemaphore.WaitAsync(); 
            // IRC format: everything after " :" is the message body and may contain spaces.
            await streamWriter.WriteLineAsync("PRIVMSG #" + currentChannel + " :" + message);
            Debug.Log("Message sent: " + message);
        }catch (Exception e){
            Debug.LogError("Error sending message: " + e.Message);
            throw e;
        }finally {
            writeSemaphore.Release();
        }
    }
/*
 * This join the twitch channel and initializes the stream 
 * @Param: channelName we passed in.
 */
    public async Task JoinChannel(string channelName){
        try{
            await writeSemaphore.WaitAsync();
            await streamWriter.WriteLineAsync("JOIN #" + channelName);
            Debug.Log("Joining channel: " + channelName);
        }catch (Exception e){
            Debug.LogError("Error joining channel: " + e.Message);
            Disconnect();
            throw e;
        }finally {
            writeSemaphore.Release();
        }
    }
/*
 * This leaves the given twitch channel.
 * @Param: channelName we passed in.
 */
    public async Task LeaveChannel(string channelName){
        try{
            await writeSemaphore.WaitAsync();
            await streamWriter.WriteLineAsync("PART #" + channelName);
            Debug.Log("Left channel: " + channelName);
        }catch (Exception e){
            Debug.LogError("Error leaving channel: " + e.Message);
            throw e;
        }finally {
            writeSemaphore.Release();
        }
    }
/*
 * The method disconnect the twitch connnect when we don't needed anymore.
 */
    public void Disconnect(){
        // Cleared first so Update and WriteToChannel stop using the streams at once.
        IsConnected = false;
        try{
            cancellationTokenSource?.Cancel();
            streamReader?.Close();
            streamWriter?.Close();
            // Closing the socket also ends a ReadLineAsync that is blocked in the read loop.
            tcpClient?.Close();
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }
/*
 * This method read messages from the twitch chat read the messages and print them to logs if anything in the log.
 * @Param: Cancellation Token to avoid overlapping threads. 
 */
    private async Task ReadMessages(CancellationToken token){
        try{
            while (!token.IsCancellationRequested)
            {
                // Clearing on this thread, under the lock, keeps NewTwitchMessage from seeing
                // cleared logs with an old index.
                if (isClearLogs)
                {
                    lock (logs) { logs.Clear(); logsIndex = 0; }
                    isClearLogs = false;
                }
                lastLine = await readAsync(token);
                // Null unless cancelled: the server closed the connection or the read failed.
                if (lastLine == null && !token.IsCancellationRequested) Disconnect();
                if (!string.IsNullOrEmpty(lastLine))
                {
                    lock (logs) logs.Add(lastLine);
                    // PING lines that HandleServerMessage does not consume are echoed back as PONG
                    // with the same payload. Twitch drops connections that leave PING unanswered.
                    if (!HandleServerMessage(lastLine) && lastLine.StartsWith("PING"))
                    {
                        await writeSemaphore.WaitAsync();
                        await streamWriter.WriteLineAsync(lastLine.Replace("PING", "PONG"));
                        writeSemaphore.Release();
                    }
                }
            }
        }catch(Exception e) when (e is IOException || e is OperationCanceledException){
            Debug.LogError("Error reading messages: " + e.Message);
            Disconnect();
        }
    }
    private bool HandleServerMessage(string message){
        // IsConnected becomes true only here, when the server's welcome line arrives.
        if (message.Contains("Welcome, GLHF!")){
            IsConnected = true;
            Debug.Log("Successfully connected and authenticated.");
            return true;
        }
        if (message.StartsWith(":tmi.twitch.tv NOTICE * :Login authentication failed")){
            Debug.LogError("Authentication failed: Check your token or account name.");
            Disconnect();
            return true;
        }

        // Any other NOTICE line is logged and consumed, so it is never answered as a PING.
        if (message.Contains("NOTICE"))
        {
            Debug.LogError("Twitch notice received: " + message);
            return true;
        }

        return false;
    }
    private async Task<string> readAsync(CancellationToken token){
        // Only one ReadLineAsync may run at a time, even across an old and a new read loop.
        await readSemaphore.WaitAsync(token);
        try {
            // ReadLineAsync takes no token here, so cancellation is checked only before the read
            // starts.
            token.ThrowIfCancellationRequested();
            return await streamReader.ReadLineAsync();
        } catch (OperationCanceledException) {
            Debug.Log("[TwitchChatConnect] Stream read cancelled");
            return null;
        } catch (ObjectDisposedException) {
            Debug.LogWarning("[TwitchChatConnect] Stream was disposed. Exiting gracefully.");
            return null;
        } catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        } finally {
            readSemaphore.Release();
        }
    }

    public void ClearLogs()
    {
        isClearLogs = true;
    }

    public bool NewTwitchMessage(out TwitchChatMessage newMessage)
    {
        newMessage = null;
        // The read task adds to the logs on another thread.
        lock (logs)
        {
            // Returns false when there are no lines, or when the index is past the end.
            if (logs.Count < logsIndex || logs.Count == 0)
            {
                return false;
            }
            for (int i = logsIndex; i < logs.Count; i++)
            {
                if (logs[i].Contains("PRIVMSG"))
                {
                    logsIndex = i + 1;
                    newMessage = new TwitchChatMessage(logs[i]);
                    return true;
                }
            }
            // No chat line was found, so every line up to the end counts as consumed.
            logsIndex = logs.Count;
            return false;
        }
    }

    /// <summary>
    /// Count 1 with max 1 makes each semaphore a mutex.
    /// </summary>
    private SemaphoreSlim readSemaphore = new SemaphoreSlim(1, 1);
    private SemaphoreSlim writeSemaphore = new SemaphoreSlim(1, 1);
}
