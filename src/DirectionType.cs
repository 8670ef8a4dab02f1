/// <summary>
/// Right is zero, so a default facing is Right.
/// </summary>
public enum DirectionType
{
	Right = 0,	// 右向き
	Left,		// 左向き
}
