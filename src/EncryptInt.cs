using System;

/// <summary>
/// An int kept masked in memory (XOR with a random mask per value), so the plain number is not
/// stored. Reading gives back the exact value; default(EncryptInt) reads as 0.
/// </summary>
[Serializable]
public struct EncryptInt {

    private int mask;
    private int masked;

    public EncryptInt(int _value) {
        mask = Random.Shared.Next(int.MinValue, int.MaxValue);
        masked = _value ^ mask;
    }

    private int Value {
        get { return masked ^ mask; }
    }

    public static implicit operator EncryptInt(int _value) {
        return new EncryptInt(_value);
    }

    public static implicit operator int(EncryptInt _value) {
        return _value.Value;
    }

    public string ToString(string _format) {
        return Value.ToString(_format);
    }

    public override string ToString() {
        return Value.ToString();
    }
}
