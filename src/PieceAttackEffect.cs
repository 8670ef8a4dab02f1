/// <summary>
/// The effect a piece shows on itself when it attacks, read from its (form's) document. Name is
/// the effect's asset bundle name ("effect_ss..." SpriteStudio or "effect_pd..." particles; empty
/// means none), NameCore the prefab inside an "effect_ss" bundle, SecondKey the SpriteStudio
/// animation to play, X/Y the offset from the piece at image scale 1, and Multi repeats it on
/// every hit of a multi-hit attack.
/// </summary>
public class PieceAttackEffect
{
    public string Name { get; private set; }
    public string NameCore { get; private set; }
    public string SecondKey { get; private set; }
    public float X { get; private set; }
    public float Y { get; private set; }
    public bool Multi { get; private set; }

    public PieceAttackEffect(Document _document)
    {
        Name = _document.s("attack_effect");
        // The prefab inside the bundle is named like the bundle unless the document says otherwise.
        NameCore = _document.s("attack_effect_core", Name);
        SecondKey = _document.s("attack_effect_key");
        X = _document.f("attack_effect_x");
        Y = _document.f("attack_effect_y");
        Multi = _document.b("attack_effect_multi");
    }
}
