/// <summary>
/// A page that adds nothing of its own to PageBase.
/// </summary>
public class BasicPage : PageBase {

}
