/// <summary>
/// Raid-free page type with no members beyond what PageBase provides.
/// </summary>
public class StageSelect : PageBase
{
}
