/// <summary>
/// The end-of-run menu's scene changes.
/// </summary>
public class LostMenuScript : LevelChangerScript
{
}
