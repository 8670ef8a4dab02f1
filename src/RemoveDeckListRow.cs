/// <summary>
/// List row whose UpdateContents override does nothing.
/// </summary>
public class RemoveDeckListRow : ListRowBase
{
    public override void UpdateContents() {
    }
}
