/// <summary>
/// The effect a piece's attack or heal shows on each target, read from its (form's) document.
/// Name, NameCore and SecondKey as in PieceAttackEffect; Delay is the wait in seconds between the
/// attack's hit frame and the hits on the targets; RandX/RandY are the random jitter around the
/// target (-1 means the default, from the target's largeness); Ground puts it at the target's
/// feet; Multi repeats it on every hit; ShowHealCommonEffect lets healed pieces show the common
/// heal effect as well.
/// </summary>
public class PieceTargetEffect
{
    public string Name { get; private set; }
    public string NameCore { get; private set; }
    public string SecondKey { get; private set; }
    public float Delay { get; private set; }
    public float RandX { get; private set; }
    public float RandY { get; private set; }
    public bool Ground { get; private set; }
    public bool Multi { get; private set; }
    public bool ShowHealCommonEffect { get; private set; }

    public PieceTargetEffect(Document _document)
    {
        Name = _document.s("target_effect");
        NameCore = _document.s("target_effect_core", Name);
        SecondKey = _document.s("target_effect_key");
        Delay = _document.sec("target_effect_delay_ms", 0f);
        RandX = _document.f("target_effect_rand_x", -1f);
        RandY = _document.f("target_effect_rand_y", -1f);
        Ground = _document.b("target_effect_ground");
        Multi = _document.b("target_effect_multi");
        ShowHealCommonEffect = _document.b("show_heal_common_effect", true);
    }
}
