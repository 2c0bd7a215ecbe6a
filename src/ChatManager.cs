using UnityEngine;

/*
 * This class is responsible for communication through TwitchChatConnect. 
 */
public class ChatManager : MonoBehaviour
{
    //Singleton
    public static ChatManager Instance;

    //Dependancies
    [SerializeField] private TwitchChatConnect twitchChatConnect;

    //Events
    public delegate void MessageEventHandler(string message);
    /// <summary>
    /// Raised on the main thread from Update, and also after a local send completes.
    /// </summary>
    public event MessageEventHandler OnMessageReceived;

    public delegate void JoinChannelHandler(string channelName);
    public event JoinChannelHandler OnJoinedChannel;

    public delegate void LeaveChannelHandler();
    public event LeaveChannelHandler OnLeftChannel;

    public delegate void ErrorEventHandler(string errorMessage);
    public event ErrorEventHandler OnErrorOccurred;

    void Update()
    {   
        //Skip checking for messages if not connected. Also stops error handling for loops over empty lists.
        if (!IsConnected) return;

        //look for new messages from twitch chat, if one is found then format the message and throw the chatmessage event
        if (twitchChatConnect.NewTwitchMessage(out TwitchChatMessage newMessage)){

            string formatted_message = FormatMessage(newMessage);

            // FormatMessage returns "" only for a null message.
            if (!string.IsNullOrEmpty(formatted_message)){
                OnMessageReceived?.Invoke(formatted_message);
            }
            
        }
    }

    //Indicates whether the player is currently connected to a Twitch chat.
    public bool IsConnected => twitchChatConnect.IsConnected; 
    
    //The name of the Twitch channel the player is connected to.
    public string ConnectedChannelName => twitchChatConnect.currentChannel; 

    //Singleton awake
    void Awake()
    { 
        // The first instance wins and later copies destroy themselves.
        if (Instance != null) 
        {
            Debug.LogError("[ChatManager] Multiple instances detected. Destroying duplicate.");
            Destroy(gameObject);
            return;
        } 
        Instance = this;
    }

    //Start is dependant on LobbyManager running start first because it is an adjacent script.
    //Start connect to twitch
    void Start()
    {
        //Do not attempt connect if invalid
        if (string.IsNullOrEmpty(TwitchChatConnect.token) ||  string.IsNullOrEmpty(TwitchChatConnect.accountName)){
        
            // Checked here so the error reaches the canvas through the event, without attempting a
            // socket.
            HandleError("No twitch account is associated with this player");
            return;
        }

        //Retrieve streamerName from LobbyManager.
        string streamerName = LobbyManager.Instance?.GetStreamerName();
        if (!string.IsNullOrEmpty(streamerName)){
            ConnectToTwitch(streamerName);
            return;
        }
        
        HandleError("[ChatManager] Streamer name is null or empty.");
    }

    
    //Uses Twitchchatconnect to connect to a Twitch channel by streamer name and invokes OnJoinedChannel.
    public async void ConnectToTwitch(string streamerName)
    {
        try
        {
            await twitchChatConnect.ConnectToTwitch(streamerName);
            // Fires once the JOIN line is written. The read task may not yet have seen the welcome
            // line that sets IsConnected.
            OnJoinedChannel?.Invoke(streamerName);
        }
        catch (System.Exception e)
        {
            HandleError($"[ChatManager] Error connecting to Twitch: {e.Message}");
        }
    }
    
    //Uses Twitchchatconnect to disconnect from current twitch chat and invokes OnLeftChannel.
    public void LeaveChat()
    {
        if (!IsConnected)
        {
            Debug.LogWarning("[ChatManager] No active connection to leave.");
            return;
        }

        try
        {
            twitchChatConnect.Disconnect();
            OnLeftChannel?.Invoke();
        }
        catch (System.Exception e)
        {
            HandleError($"[ChatManager] Error leaving channel: {e.Message}");
        }
    }

    //Uses Twitchchatconnect To send a chat message to twitch chat and also invokes the OnMessageReceived event.
    public async void SendChatMessage(string message)
    {
        if (!IsConnected)
        {
            HandleError("[ChatManager] Cannot send message. Not connected to a channel.");
            return;
        }

        try
        {
            // The local echo uses a fixed green name color and the same escaping as received
            // messages.
            await twitchChatConnect.WriteToChannel(message);

            //When sent, also throw message received event.
            OnMessageReceived?.Invoke(
                $"<color=#00EE00>{EscapeRichText(TwitchChatConnect.accountName)}</color>: {EscapeRichText(message)}"
            );
        }
        catch (System.Exception e)
        {
            HandleError($"[ChatManager] Error sending message: {e.Message}");
        }
    }

    //Returns a list of formatted messages that have been loaded prior to this.
    public System.Collections.Generic.List<string> GetLoadedMessages(){

        System.Collections.Generic.List<string> all_messages = new System.Collections.Generic.List<string>();
        
        // The read task appends to logs from another thread, and NewTwitchMessage uses the same
        // lock.
        lock (twitchChatConnect.logs)
        foreach (string log in twitchChatConnect.logs){
            // Only PRIVMSG lines are chat. Everything else is server or protocol traffic.
            if (log.Contains("PRIVMSG")){
                    all_messages.Add(FormatMessage(new TwitchChatMessage(log)));
            }
        }
        return all_messages; 

    }

    //Format Chat message
    public string FormatMessage(TwitchChatMessage raw_message){

        if (raw_message == null) return "";

        // Gives six hex digits with no '#' and no alpha, so '#' is added in the tag below.
        string htmlColor = ColorUtility.ToHtmlStringRGB(raw_message.Color); //Must Convert Color class into a html string

        return $"<color=#{htmlColor}>{EscapeRichText(raw_message.DisplayName)}</color>: {EscapeRichText(raw_message.Message)}"; //Colors name and appends message.
    }

    //Shows chat text literally by keeping TextMeshPro from reading any '<' as the start of a tag.
    private static string EscapeRichText(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        // A zero-width space after every '<' stops TextMeshPro from parsing a tag, so "<b>" shows
        // literally. Null or empty text is returned unchanged.
        return text.Replace("<", "<\u200B");
    }

    //Handle errors centrally. Logs the error and throw event.
    private void HandleError(string errorMessage)
    {
        Debug.LogError(errorMessage);
        OnErrorOccurred?.Invoke(errorMessage);
    }
}
