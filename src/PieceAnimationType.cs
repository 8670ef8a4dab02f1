/// <summary>
/// Animation kinds for a piece; Stop is zero, so it is the default.
/// </summary>
public enum PieceAnimationType
{
	Stop = 0,
	Run,
	Attack,
	Damage,
	Escape,
}
