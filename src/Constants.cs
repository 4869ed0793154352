/// <summary>
/// Addresses the options menu opens. Placeholders: the game's real pages are not part of this code.
/// </summary>
public static class Constants
{
    public const string PrivacyURL = "https://example.com/privacy";
    public const string TwitterURL = "https://example.com/twitter";
    public const string InstagramURL = "https://example.com/instagram";
    public const string DiscordURL = "https://example.com/discord";
}
