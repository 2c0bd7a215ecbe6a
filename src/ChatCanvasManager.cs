using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/*
 * This class is responsible for displaying the interfaces for the twitch chat in LobbyScene.
 */
public class ChatCanvasManager : MonoBehaviour
{
    //Objects
    [Header("objects")]
    [SerializeField] private TextMeshProUGUI ChannelName;
    /// <summary>
    /// Rich text in this box is rendered, so messages must arrive already escaped by ChatManager.
    /// </summary>
    [SerializeField] private TextMeshProUGUI MessageBox;
    [SerializeField] private TextMeshProUGUI ErrorBox;
    [SerializeField] private TMP_InputField MessageInput;
    [SerializeField] ScrollRect ScrollView;

    //Chat
    [Header("config")]
    public int TextSizeLimit = 2000;

    //Input
    private PlayerControls playerControls;
    private InputAction submitAction;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        playerControls = new PlayerControls();
        submitAction = playerControls.Player.SendMessage;
        submitAction.Enable();

        //Begin Initializing
        StartCoroutine(Initialize());
    }

    //When destroyed, UnSubscribe from methods
    void OnDestroy()
    {
        // Null-conditional because Unity never calls Start on an object that was never enabled,
        // yet OnDestroy can still run.
        submitAction?.Disable();
        // ChatManager may already be gone during scene teardown, and then there is nothing to
        // unsubscribe from.
        if (ChatManager.Instance == null) return;

        ChatManager.Instance.OnJoinedChannel -= OnJoinedChannel;
        ChatManager.Instance.OnLeftChannel -= OnLeftChannel;
        ChatManager.Instance.OnMessageReceived -= OnMessageReceived;
        ChatManager.Instance.OnErrorOccurred -= OnErrorOccurred;
    }

    //Subscribe to methods & call RequestLoadedMessages (on OnJoinedChannel), If already connected then call OnJoinedChannel manually
    IEnumerator Initialize(){
        // Polls once per frame, so this works whichever object runs Awake first.
        yield return new WaitUntil(() => ChatManager.Instance != null);

        // If the join happened before this canvas existed, its event was missed. Replay it, then
        // reload the logged messages. This order matters because OnJoinedChannel clears MessageBox
        // and would wipe the replayed lines.
        if (ChatManager.Instance.IsConnected){
            
            OnJoinedChannel(ChatManager.Instance.ConnectedChannelName);
            RequestLoadedMessages();
        }

        // Subscribing in the same frame as the replay means no event can arrive between the two on
        // the main thread.
        ChatManager.Instance.OnJoinedChannel += OnJoinedChannel;
        ChatManager.Instance.OnLeftChannel += OnLeftChannel;
        ChatManager.Instance.OnMessageReceived += OnMessageReceived;
        ChatManager.Instance.OnErrorOccurred += OnErrorOccurred;
        
    }
    
    //OnJoinedChannel change ChannelName object's text to "JoinedChannel's Chat"
    public void OnJoinedChannel(string channelName)
    {
        Debug.Log($"[ChatCanvasManager] Joined channel: {channelName}");
        ChannelName.text =  $"{channelName}'s Chat";
        MessageBox.text = ""; //Clear chat
        
        if (ErrorBox != null ) ErrorBox.text = ""; //Clear Error message
    }

    //OnLeftChannel, Reset to base state
    public void OnLeftChannel()
    {
        Debug.Log($"[ChatCanvasManager] Left channel");
        ChannelName.text = "Streamer's Chat";
        MessageBox.text = ""; //Clear chat

        if (ErrorBox != null ) ErrorBox.text = ""; //Clear Error message
    }

    public void OnMessageReceived(string formatted_message)
    {
        // Read before writing, because appending text grows the content and moves the normalized
        // position away from the bottom. The view only follows new lines when the user was already
        // at the bottom.
        bool isScrollAtBottom = IsScrollAtBottom();
 
        WriteText(formatted_message + "\n"); //Only real difference is text is already formatted.

        if (isScrollAtBottom) ScrollToBottom();
        
    }

    //OnErrorOccurred write to ErrorBox asif OnMessageReceived, if no ErrorBox write to message content. 
    public void OnErrorOccurred(string errorMessage)
    {
        if (ErrorBox != null ){
            ErrorBox.text = $"Error: {errorMessage}";
        }  else {
            WriteText($"<color=#FF0000>Error: {errorMessage}</color>\n");
        }
    }

    //Make Sure message isn't empty, Call Chatmanager to send the message, input handled elsewhere.
    public void SendChatMessage(string message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            Debug.LogWarning("[ChatCanvasManager] Tried to send an empty message.");
            return;
        }
        ChatManager.Instance.SendChatMessage(message);
    }

    //Another listing For read from MessageInput.
    public void OnInputEndEdit(){
        Debug.Log(submitAction.WasPerformedThisFrame());
        // End-edit also fires when the field loses focus, so a message is sent only if the submit
        // action was performed this frame.
        if (submitAction.WasPerformedThisFrame())
        {
            SendFromMessageInput();
        }
    }

    //Send from MessageInput field
    public void SendFromMessageInput() {
        if (MessageInput == null || string.IsNullOrWhiteSpace(MessageInput.text)){
            return;
        }
        SendChatMessage(MessageInput.text);
        MessageInput.text = "";
    }

    //Request old messages and display them.
    private void RequestLoadedMessages(){
        foreach (string message in ChatManager.Instance.GetLoadedMessages()){
            OnMessageReceived(message);
        }

    }

    //Check if user is scrolled to the bottom.
    private bool IsScrollAtBottom()
    {
        // Within 1% of the scrollable height counts as the bottom, which absorbs small float
        // drift.
        return ScrollView.verticalNormalizedPosition <= 0.01f; // 1 = top, 0 = bottom
    }

    //Force rebuild layout and deterministically scroll to bottom.
    private void ScrollToBottom()
    {
        // Rebuild first so the content height includes the new text. Otherwise 0 would point at
        // the bottom of the old height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(MessageBox.rectTransform);
        ScrollView.verticalNormalizedPosition = 0f;

    }

    //Write incoming text to the chat Ui and remove old chats if out of text limit.
    private void WriteText(string formatted_message)
    {
        MessageBox.text += formatted_message;

        //Trim lines if the number of characters excced the text size limit.
        if (MessageBox.text.Length > TextSizeLimit)
        {
            // Example: limit 2000 and length 2030 give overflow 30. The search for '\n' starts at
            // index 29, and everything up to and including that newline is dropped. At least 30
            // characters go, always ending on a line boundary. With no newline, exactly 30
            // characters are cut.
            int overflow = MessageBox.text.Length - TextSizeLimit;

            //Trim lines until overflow is covered.
            int lineEnd = MessageBox.text.IndexOf('\n', overflow - 1);
            MessageBox.text = lineEnd >= 0 ? MessageBox.text.Substring(lineEnd + 1) : MessageBox.text.Substring(overflow);
        }
    }
}
