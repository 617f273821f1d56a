/*
 * Holds a damage amount as an ObscuredLong kept between a lower and an upper stop value, which
 * default to plus and minus GameUtility.CountStopDamageValue. Writes through Val clamp into that
 * range, and reads clamp again, so changing the bounds also affects an amount already stored.
 * Multiplication and addition catch exceptions and return a bound chosen by the operands' signs.
 * Comparisons and equality use the clamped long value.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public struct Dmg {
    ObscuredLong v;
    /// <summary>
    /// A default-initialised Dmg has both bounds at zero, so Val reads zero until the bounds are
    /// set by a constructor or SetCountStopValue.
    /// </summary>
    ObscuredLong countStopValueMax;
    ObscuredLong countStopValueMin;
    Dmg(bool dummy = false){
        countStopValueMax = GameUtility.CountStopDamageValue;
        countStopValueMin = -GameUtility.CountStopDamageValue;
        v = 0L;
    }
    public Dmg(long _v) {
        countStopValueMax = GameUtility.CountStopDamageValue;
        countStopValueMin = -GameUtility.CountStopDamageValue;
        v = 0L;
        // Assigned through Val after the bounds are set so the input is clamped; with a stop value
        // of 100, new Dmg(250L) holds 100.
        Val = _v;
    }
    public Dmg(double _v) {
        countStopValueMax = GameUtility.CountStopDamageValue;
        countStopValueMin = -GameUtility.CountStopDamageValue;
        v = 0L;
        // The cast truncates toward zero before clamping, so 2.9 becomes 2 and -2.9 becomes -2.
        Val = (long)_v;
    }
    public Dmg(int _v) {
        countStopValueMax = GameUtility.CountStopDamageValue;
        countStopValueMin = -GameUtility.CountStopDamageValue;
        v = 0L;
        Val = (long)_v;
    }
    public void SetCountStopValue(ObscuredLong min, ObscuredLong max) {
        countStopValueMin = min;
        countStopValueMax = max;
        // Reassigning Val re-clamps the stored amount into the new range; 100 becomes 50 after the
        // bounds are set to -50..50.
        Val = Val;
    }
    public Dmg OverFlowBigInt {
        // Built through the long constructor, so the result has the default bounds, not this
        // instance's, and is clamped by them.
        get { return new Dmg((long)countStopValueMax); }
    }
    public Dmg UnderFlowBigInt {
        get { return new Dmg((long)countStopValueMin); }
    }
    //ObscuredLongの直接値が
    //シリアル化で取得できない為
    //セットアップ用の為直接値を返す
    public ObscuredLong RawVal {
        get { return v; }
        set { v = value; }
    }
    public ObscuredLong Val {
        // The getter writes the clamped value back, so an amount placed through RawVal, or one
        // left outside narrowed bounds, is corrected on its first read.
        get {
            if(v>countStopValueMax) {
                v = countStopValueMax;
            }
            if(v<countStopValueMin) {
                v = countStopValueMin;
            }
            return v;
        }
        set {
            if(value > countStopValueMax) {
                v = countStopValueMax;
            }else
            if(value < countStopValueMin) {
                v = countStopValueMin;
            } else {
                v = value;
            }
        }
    }

    public override string ToString() {
        return Val.ToString();
    }

    static Dmg Mul(Dmg a,long b) {
        try {
            // The long product's magnitude is compared with the same magnitude computed through
            // ulong and double. A mismatch throws, and the catch returns a bound instead. For 5 *
            // 3 both sides are 15, so Dmg(15) is returned.
            var dd = Math.Abs(a.Val * b);
            var d0 = Math.Abs((long)a.Val);
            double d1 = Math.Abs(b);
            var bd = (ulong)((ulong)d0 * d1);
            if(bd ==(ulong)dd)  {
                return new Dmg(a.Val* b);
            } else {
                throw new System.OverflowException();
            }
        } catch (Exception) {
            // Operands with the same sign give the upper bound; any other combination gives the
            // lower bound.
            if (a.Val > 0 && b > 0 || a.Val < 0 && b < 0) {
                return a.OverFlowBigInt;
            } else {
                return a.UnderFlowBigInt;
            }
        }
    }
    static Dmg Mul(Dmg a, double b) {
        try {
            var dd = Math.Abs((long)(a.Val * b));
            var d0 = Math.Abs((long)a.Val);
            var d1 = Math.Abs(b);
            var bd = (ulong)((ulong)d0 * d1);
            if(bd ==(ulong)dd)  {
                return new Dmg(a.Val * b);
            } else {
                throw new System.OverflowException();
            }
        } catch (Exception) {
            if (a.Val > 0 && b > 0.0 || a.Val < 0 && b < 0.0) {
                return a.OverFlowBigInt;
            } else {
                return a.UnderFlowBigInt;
            }
        }
    }
    /// <summary>
    /// float and int arguments are widened to double and long, and the reversed-order overloads
    /// forward with the operands swapped, so a*b and b*a match.
    /// </summary>
    public static Dmg operator *(Dmg a, float b) { return Mul(a, (double)b); }
    public static Dmg operator *(float b, Dmg a) { return Mul(a, (double)b); }
    public static Dmg operator *(Dmg a, double b) { return Mul(a, b); }
    public static Dmg operator *(double b, Dmg a) { return Mul(a, b); }
    public static Dmg operator *(Dmg a, int b) { return Mul(a, (long)b);  }
    public static Dmg operator *(int b, Dmg a) { return Mul(a, (long)b); }
    public static Dmg operator *(Dmg a, long b) { return Mul(a,b); }
    public static Dmg operator *(long b, Dmg a) { return Mul(a, b); }
    /// <summary>
    /// Results go through the double or long constructors and truncate toward zero; Dmg(7) / 2
    /// gives 3, and an integer division by zero throws.
    /// </summary>
    public static Dmg operator /(Dmg a, double b) { return new Dmg(a.Val / b); }
    public static Dmg operator /(double b, Dmg a) { return new Dmg(b / a.Val); }
    public static Dmg operator /(Dmg a, int b) { return new Dmg(a.Val / b); }
    public static Dmg operator /(int b, Dmg a) { return new Dmg(b / a.Val); }

    public void ValidateMax() {
        Maximize(countStopValueMax);
    }
    /// <summary>
    /// Lowers the amount to max if it is larger; the result is still limited by the stop bounds.
    /// </summary>
    public void Maximize(long max) {
        if(Val > max) {
            Val = max;
        }
    }
    /// <summary>
    /// Raises the amount to at least min, so -5 with min 0 becomes 0, unless min lies outside the
    /// stop bounds.
    /// </summary>
    public void Minimize(long min) {
        if(Val < min) {
            Val = min;
        }
    }

    public bool IsPlus { get { return 0 < Val; } }
    public bool IsMinus { get { return Val < 0; } }
    public bool IsZero { get { return Val == 0; } }
    /// <summary>
    /// The sign cases only decide which bound is returned when the sum throws: both positive give
    /// the upper bound, both negative the lower, and mixed signs the upper.
    /// </summary>
    static Dmg Add(long a,long b, Dmg src) {
        if (0 < a && 0 < b) {
            try {
                return WithBounds(a + b, src);
            } catch(Exception) {
                return src.OverFlowBigInt;
            }
        }
        else if (a <0 && b < 0) {
            try {
                return WithBounds(a + b, src);
            } catch (Exception) {
                return src.UnderFlowBigInt;
            }
        }
        else {
            try {
                return WithBounds(a + b, src);
            } catch (Exception) {
                return src.OverFlowBigInt;
            }
        }
    }
    /// <summary>
    /// src is a copy, so the result keeps the first operand's bounds and is clamped by them; 70 +
    /// 50 under a bound of 100 gives 100.
    /// </summary>
    static Dmg WithBounds(long value, Dmg src) {
        src.Val = value;
        return src;
    }
    public static Dmg operator +(Dmg a, Dmg b) { return Add(a.Val, b.Val, a); }
    public static Dmg operator +(Dmg a , long b) { return Add(a.Val, b, a); }
    public static Dmg operator +(long b, Dmg a) { return Add(a.Val, b, a); }
    public static bool operator <=(Dmg a, Dmg b) { return a.Val <= b.Val; }
    public static bool operator >=(Dmg a, Dmg b) { return a.Val >= b.Val; }
    public static bool operator <(Dmg a, Dmg b) { return a.Val < b.Val; }
    public static bool operator >(Dmg a, Dmg b) { return a.Val > b.Val; }
    public static bool operator <=(Dmg a, long b) { return a.Val <= b; }
    public static bool operator >=(Dmg a, long b) { return a.Val >= b; }
    public static bool operator <(Dmg a, long b) { return a.Val < b; }
    public static bool operator >(Dmg a, long b) { return a.Val > b; }
    public static bool operator <=(long a, Dmg b) { return a <= b.Val; }
    public static bool operator >=(long a, Dmg b) { return a >= b.Val; }
    public static bool operator <(long a, Dmg b) { return a < b.Val; }
    public static bool operator >(long a, Dmg b) { return a > b.Val; }
    public static bool operator <=(Dmg a, int b) { return a.Val <= b; }
    public static bool operator >=(Dmg a, int b) { return a.Val >= b; }
    public static bool operator <(Dmg a, int b) { return a.Val < b; }
    public static bool operator >(Dmg a, int b) { return a.Val > b; }
    public static bool operator <=(int a,Dmg b) { return a <= b.Val; }
    public static bool operator >=(int a, Dmg b) { return a >= b.Val; }
    public static bool operator <(int a, Dmg b) { return a < b.Val; }
    public static bool operator >(int a, Dmg b) { return a > b.Val; }
    /// <summary>
    /// Compares clamped values, so an amount stored above the bound equals the bound.
    /// </summary>
    public static bool operator ==(Dmg a, Dmg b) { return (long)a.Val == (long)b.Val; }
    public static bool operator !=(Dmg a, Dmg b) { return (long)a.Val != (long)b.Val; }
    public override int GetHashCode() {
        return base.GetHashCode();
    }
    public override bool Equals(object obj) {
        return base.Equals(obj);
    }
}
