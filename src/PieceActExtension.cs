/// <summary>
/// Act changes of a piece. Each one only sets the next act: Piece.Update runs the act's handler
/// (OnIdle, OnWalk, OnAttack, ...) once the piece's act lock is free, so an act set while an
/// attack or knockback holds the lock waits for it.
/// </summary>
public static class PieceActExtension
{
    public static void Idle(this Piece piece) { piece.act = Act.Idle; }
    public static void Walk(this Piece piece) { piece.act = Act.Walk; }
    public static void Back(this Piece piece) { piece.act = Act.Back; }
    public static void Attack(this Piece piece) { piece.act = Act.Attack; }
    public static void Knockback(this Piece piece) { piece.act = Act.Knockback; }
    public static void Dead(this Piece piece) { piece.act = Act.Dead; }
    public static void RunAway(this Piece piece) { piece.act = Act.RunAway; }
}
