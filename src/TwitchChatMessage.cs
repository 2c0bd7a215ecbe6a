using UnityEngine;

/*
 * One chat message read from Twitch chat: a raw IRC PRIVMSG line with Twitch's tags, e.g.
 * @color=#1E90FF;display-name=Foo;user-id=1 :foo!foo@foo.tmi.twitch.tv PRIVMSG #channel :hello
 */
public class TwitchChatMessage
{
    public string DisplayName { get; private set; }
    public string Message { get; private set; }
    public Color Color { get; private set; } = Color.white;

    public TwitchChatMessage(string rawLine)
    {
        string rest = (rawLine ?? "").TrimEnd('\r', '\n');
        string colorTag = null;

        //Tags: "@key=value;key=value " in front of the line.
        if (rest.StartsWith("@"))
        {
            int space = rest.IndexOf(' ');
            string tags = space >= 0 ? rest.Substring(1, space - 1) : rest.Substring(1);
            rest = space >= 0 ? rest.Substring(space + 1) : "";
            foreach (string tag in tags.Split(';'))
            {
                int eq = tag.IndexOf('=');
                if (eq < 0) continue;
                string key = tag.Substring(0, eq);
                string value = UnescapeTag(tag.Substring(eq + 1));
                if (key == "display-name") DisplayName = value;
                else if (key == "color") colorTag = value;
            }
        }

        //Prefix ":nick!nick@nick.tmi.twitch.tv" gives the sender's nick when there is no display-name.
        if (rest.StartsWith(":"))
        {
            int end = rest.IndexOfAny(new[] { '!', ' ' });
            string nick = end >= 0 ? rest.Substring(1, end - 1) : rest.Substring(1);
            if (string.IsNullOrEmpty(DisplayName)) DisplayName = nick;
        }

        //The text follows the first " :" after the prefix; it may itself contain ':'.
        int textStart = rest.IndexOf(" :");
        Message = textStart >= 0 ? rest.Substring(textStart + 2) : "";

        if (!string.IsNullOrEmpty(colorTag) && ColorUtility.TryParseHtmlString(colorTag, out Color parsed))
        {
            Color = parsed;
        }
    }

    //Tag values escape ';' ' ' '\' CR LF as \: \s \\ \r \n.
    private static string UnescapeTag(string value)
    {
        if (value.IndexOf('\\') < 0) return value;
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (c == '\\' && i + 1 < value.Length)
            {
                c = value[++i];
                c = c == ':' ? ';' : c == 's' ? ' ' : c == 'r' ? '\r' : c == 'n' ? '\n' : c;
            }
            else if (c == '\\') continue;
            sb.Append(c);
        }
        return sb.ToString();
    }
}
