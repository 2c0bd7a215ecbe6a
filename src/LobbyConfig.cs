/// <summary>
/// The settings of a new theater, in the order LobbySceneManager gathers them.
/// </summary>
public class LobbyConfig
{
    public bool isPrivate;
    public string streamerName;
    public string theaterName;
    public int maxPlayers;

    public LobbyConfig(bool isPrivate, string streamerName, string theaterName, int maxPlayers)
    {
        this.isPrivate = isPrivate;
        this.streamerName = streamerName;
        this.theaterName = theaterName;
        this.maxPlayers = maxPlayers;
    }
}
