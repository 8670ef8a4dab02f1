using System;

/// <summary>
/// A float kept masked in memory (its bits XOR a random mask per value), so the plain number is
/// not stored. Reading gives back the exact value; default(EncryptFloat) reads as 0.
/// </summary>
[Serializable]
public struct EncryptFloat {

    private int mask;
    private int masked;

    public EncryptFloat(float _value) {
        mask = Random.Shared.Next(int.MinValue, int.MaxValue);
        masked = BitConverter.SingleToInt32Bits(_value) ^ mask;
    }

    private float Value {
        get { return BitConverter.Int32BitsToSingle(masked ^ mask); }
    }

    public static implicit operator EncryptFloat(float _value) {
        return new EncryptFloat(_value);
    }

    public static implicit operator float(EncryptFloat _value) {
        return _value.Value;
    }

    public override string ToString() {
        return Value.ToString();
    }
}
