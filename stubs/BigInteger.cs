// Stand-in for the global BigInteger class the scripts use for money and prices: a value type over
// System.Numerics.BigInteger (default 0), built from decimal text or text in a radix.
using System;
using N = System.Numerics.BigInteger;

public struct BigInteger : IComparable<BigInteger>
{
    private readonly N value;

    private BigInteger(N value) { this.value = value; }

    public BigInteger(string value) : this(value, 10) { }

    public BigInteger(string value, int radix)
    {
        N result = N.Zero;
        string digits = value.Trim();
        bool negative = digits.StartsWith("-");
        foreach (char ch in negative ? digits.Substring(1) : digits)
        {
            int d = char.IsDigit(ch) ? ch - '0' : char.IsLetter(ch) ? char.ToLowerInvariant(ch) - 'a' + 10 : 99;
            if (d >= radix) throw new FormatException("Invalid digit '" + ch + "' for radix " + radix);
            result = result * radix + d;
        }
        this.value = negative ? -result : result;
    }

    public static implicit operator BigInteger(int v) { return new BigInteger(v); }
    public static implicit operator BigInteger(long v) { return new BigInteger(v); }
    public static explicit operator int(BigInteger v) { return (int)v.value; }
    public static explicit operator long(BigInteger v) { return (long)v.value; }
    public static explicit operator float(BigInteger v) { return (float)v.value; }

    public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
    public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
    public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
    public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(a.value / b.value); }
    public static BigInteger operator %(BigInteger a, BigInteger b) { return new BigInteger(a.value % b.value); }
    public static bool operator ==(BigInteger a, BigInteger b) { return a.value == b.value; }
    public static bool operator !=(BigInteger a, BigInteger b) { return a.value != b.value; }
    public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
    public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
    public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
    public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

    public int CompareTo(BigInteger other) { return value.CompareTo(other.value); }
    public override bool Equals(object obj) { return obj is BigInteger b && b.value == value; }
    public override int GetHashCode() { return value.GetHashCode(); }
    public override string ToString() { return value.ToString(); }
}
