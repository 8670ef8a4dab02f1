/// <summary>
/// Contract for piece AI: one call updates its action, one its targets.
/// </summary>
public interface IPieceAI
{
	void UpdateAct();
	void UpdateTargets();
}
