/*
 * Stores a long count kept within plus or minus GameUtility.CountStopValue. The Val setter clamps
 * on write and the getter clamps again on read, while RawVal reads and writes the field with no
 * clamp. Every arithmetic operator builds a new instance through a constructor, so each result
 * passes through the same clamp. Multiplication goes through Mul, which falls back to the positive
 * or negative bound when its overflow check fails, and addition goes through Add. All comparisons
 * use the clamped Val.
 */
using UnityEngine;
using System;

#region BigInt
public class BigInt
{
	long v;
	private BigInt() { }
	public BigInt ( long _v) { Val = _v;}
	/// <summary>
	/// The cast truncates toward zero before clamping, so 2.9 stores 2 and -2.9 stores -2.
	/// </summary>
	public BigInt ( double _v ) {Val = (long)_v;}
	public BigInt ( int _v ) {Val = _v;}

	/// <summary>
	/// Each access builds a fresh instance, so a caller that changes the returned object does not
	/// change later results.
	/// </summary>
	public static BigInt OverFlowBigInt { get { return new BigInt(GameUtility.CountStopValue); } }
	public static BigInt UnderFlowBigInt { get { return new BigInt(-GameUtility.CountStopValue); } }

	public long RawVal {
		get { return v; }
		set { v = value; }
	}

	public long Val {
		get {
			if( v > GameUtility.CountStopValue) { return GameUtility.CountStopValue; }
			if( v < -GameUtility.CountStopValue) { return -GameUtility.CountStopValue; }
			return v;
		}
		set {
			if( value > GameUtility.CountStopValue) { v = GameUtility.CountStopValue; return;}
			if( value < -GameUtility.CountStopValue) { v = -GameUtility.CountStopValue; return;}
			v = value;
		}
	}

	/// <summary>
	/// Computes the magnitude twice: once as a long product, which can wrap, and once through ulong
	/// times double, which does not wrap the same way. A mismatch, or an exception such as Math.Abs
	/// on long.MinValue, returns a bound instead. Example: a.Val 3 and b -4 give 12 both ways, so
	/// the result is -12.
	/// </summary>
	static BigInt Mul( BigInt a, long b )
	{
		try
		{
			long expected = Math.Abs(a.Val * b);
			long av = Math.Abs(a.Val);
			double bv = Math.Abs(b);

			ulong result = (ulong)((ulong)av * bv); //long同士のかけ算だと32bitオーバー時にエラー出ないので、ulong使って無理やりオーバー検出する

			if( (long)result == expected) { return new BigInt(a.Val * b); }
			throw new OverflowException();
		}
		catch(Exception)
		{
			// Matching signs give the positive bound; any other case, including a zero operand,
			// gives the negative bound.
			if( (a.Val > 0 && b > 0) || (a.Val < 0 && b < 0) ) { return OverFlowBigInt; }
			return UnderFlowBigInt;
		}
	}

	/// <summary>
	/// Both sides truncate toward zero, so a.Val 10 and b -0.25 give 2 both ways and return -2;
	/// fractional products are cut, not rounded.
	/// </summary>
	static BigInt Mul( BigInt a, double b )
	{
		try
		{
			long expected = Math.Abs((long)(a.Val * b));
			long av = Math.Abs(a.Val);
			double bv = Math.Abs(b);

			ulong result = (ulong)((ulong)av * bv); //long同士のかけ算だと32bitオーバー時にエラー出ないので、ulong使って無理やりオーバー検出する

			if( (long)result == expected) { return new BigInt((long)(a.Val * b)); }
			throw new OverflowException();
		}
		catch(Exception)
		{
			if( (a.Val > 0 && b > 0.0) || (a.Val < 0 && b < 0.0f) ) { return OverFlowBigInt; }
			return UnderFlowBigInt;
		}
	}

	public void ValidateMax() { Maximize( GameUtility.CountStopValue ); }

	/// <summary>
	/// Maximize lowers Val to max when it is above it, and Minimize raises Val to min when it is
	/// below it; ValidateMax uses the global bound as max.
	/// </summary>
	public void Maximize( long max ) { if( Val > max) { Val = max; }}
	public void Minimize( long min ) { if( Val < min) { Val = min; }}

	public bool IsPlus { get { return 0 < Val; } }
	public bool IsMinus { get { return Val < 0; } }
	public bool IsZero { get { return Val == 0; } }


	/// <summary>
	/// The sign branches only choose which bound the catch returns. The sum itself goes through the
	/// constructor, so CountStopValue plus 5 is stored as CountStopValue.
	/// </summary>
	static BigInt Add( long a, long b )
	{
		if( a > 0 && b > 0 )
		{
			try { return new BigInt( a + b ); }
			catch(Exception) { return OverFlowBigInt; }
		}
		else if( a < 0 && b < 0)
		{
			try { return new BigInt( a + b ); }
			catch(Exception) { return UnderFlowBigInt; }
		}
		else
		{
			try { return new BigInt( a + b ); }
			catch(Exception) { return OverFlowBigInt; }
		}
	}

	public static BigInt operator *(BigInt a, float  b) { return Mul(a, (double)b); }
	public static BigInt operator *(float  b, BigInt a) { return Mul(a, (double)b); }

	public static BigInt operator *(BigInt a, double  b) { return Mul(a, b); }
	public static BigInt operator *(double  b, BigInt a) { return Mul(a, b); }

	public static BigInt operator *(BigInt a, int b) { return Mul(a, (long)b); }
	public static BigInt operator *(int b, BigInt a) { return Mul(a, (long)b); }

	public static BigInt operator *(BigInt a, long b) { return Mul(a, b); }
	public static BigInt operator *(long b, BigInt a) { return Mul(a, b); }


	/// <summary>
	/// Division has no overflow check: the quotient is truncated and then clamped by the
	/// constructor, and an integer divisor of zero throws DivideByZeroException.
	/// </summary>
	public static BigInt operator /(BigInt a, double  b) { return new BigInt((long)(a.Val / b)); }
	public static BigInt operator /(double  b, BigInt a) { return new BigInt((long)(b / a.Val)); }

	public static BigInt operator /(BigInt a, int b) { return new BigInt(a.Val / b); }
	public static BigInt operator /(int b, BigInt a) { return new BigInt(b / a.Val); }


	public static BigInt operator +(BigInt a, BigInt b) { return Add( a.Val , b.Val ); }

	public static BigInt operator +(BigInt a, long b) { return Add( a.Val , b ); }
	public static BigInt operator +(long b, BigInt a) { return Add( a.Val , b ); }

	public static BigInt operator /(long b, BigInt a) { return new BigInt(b / a.Val); }


	public static bool operator <=(BigInt a, BigInt b) { return a.Val <= b.Val; }
	public static bool operator >=(BigInt a, BigInt b) { return a.Val >= b.Val; }

	public static bool operator <(BigInt a, BigInt b) { return a.Val < b.Val; }
	public static bool operator >(BigInt a, BigInt b) { return a.Val > b.Val; }


	public static bool operator <=(BigInt a, long b) { return a.Val <= b; }
	public static bool operator >=(BigInt a, long b) { return a.Val >= b; }

	public static bool operator <(BigInt a, long b) { return a.Val < b; }
	public static bool operator >(BigInt a, long b) { return a.Val > b; }

	public static bool operator <=(long a, BigInt b) { return a <= b.Val; }
	public static bool operator >=(long a, BigInt b) { return a >= b.Val; }

	public static bool operator <(long a, BigInt b) { return a < b.Val; }
	public static bool operator >(long a, BigInt b) { return a > b.Val; }


	public static bool operator <=(BigInt a, int b) { return a.Val <= b; }
	public static bool operator >=(BigInt a, int b) { return a.Val >= b; }

	public static bool operator <(BigInt a, int b) { return a.Val < b; }
	public static bool operator >(BigInt a, int b) { return a.Val > b; }

	public static bool operator <=(int a, BigInt b) { return a <= b.Val; }
	public static bool operator >=(int a, BigInt b) { return a >= b.Val; }

	public static bool operator <(int a, BigInt b) { return a < b.Val; }
	public static bool operator >(int a, BigInt b) { return a > b.Val; }
}
#endregion
