/// <summary>
/// ページを構成する部品（ページ、パーツ、リスト、行など）の目印。
/// Marker for anything a page is built from; the shared option helpers are extension methods on it
/// (see IPageComponentExtentions).
/// </summary>
public interface IPageComponent
{
}
