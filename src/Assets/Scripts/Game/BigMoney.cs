/*
 * Stores cash as a mantissa and a base-10 exponent, so amounts past the range of a plain double
 * can still be added, compared and printed. CreateFromString and GetString round-trip through a
 * text form like "2.5e2". Add, Sub and Multiply all end in Normalize, which brings the mantissa
 * back into [1, 10) and clamps negative or invalid results to zero. Compare and AddSigned line up
 * the two exponents before comparing or adding mantissas, and GetNumberString groups exponents in
 * threes into unit suffixes.
 */
using System;
using System.Globalization;

// A big amount of cash: mantissa * 10^exponent, mantissa kept in [1, 10) (or 0 for zero).
// All operations change this instance; callers copy with CreateFromString(other.GetString()).
// Money never goes below zero.
[Serializable]
public class BigMoney
{
    public double mantissa;
    public int exponent;

    /// <summary>
    /// Exponent gap beyond which the smaller operand is ignored in addition: adding 1e0 to 1e20
    /// (gap 20 &gt; 17) leaves 1e20 unchanged.
    /// </summary>
    private const int maxDigits = 17;
    /// <summary>
    /// Relative tolerance used by Compare, and scaled by 10 as the cutoff for treating a
    /// subtraction result as zero.
    /// </summary>
    private const double tolerance = 1e-9;
    /// <summary>
    /// Unit suffixes for groups 0 to 4; GetUnit switches to two-letter codes for higher groups.
    /// </summary>
    private static readonly string[] units = { "", "K", "M", "B", "T" };

    public BigMoney()
    {
        mantissa = 0;
        exponent = 0;
    }

    public void CreateFromString(string pValue)
    {
        mantissa = 0;
        exponent = 0;
        if (string.IsNullOrEmpty(pValue))
        {
            return;
        }
        string _text = pValue.Trim();
        int _exponent = 0;
        // "1.5e12" splits into mantissa text "1.5" and exponent 12; "250" has no exponent, parses
        // as 250 with exponent 0, and Normalize turns it into 2.5e2.
        int _e = _text.IndexOfAny(new char[] { 'e', 'E' });
        if (_e >= 0)
        {
            // An unparsable exponent or mantissa leaves the value at the zero set above.
            if (!int.TryParse(_text.Substring(_e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _exponent))
            {
                return;
            }
            _text = _text.Substring(0, _e);
        }
        double _mantissa;
        if (!double.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out _mantissa))
        {
            return;
        }
        mantissa = _mantissa;
        exponent = _exponent;
        Normalize();
    }

    public string GetString()
    {
        if (mantissa == 0)
        {
            return "0";
        }
        // The "R" format keeps every digit of the mantissa, so CreateFromString restores the same
        // value; mantissa 2.5 with exponent 2 gives "2.5e2".
        return mantissa.ToString("R", CultureInfo.InvariantCulture) + "e" + exponent.ToString(CultureInfo.InvariantCulture);
    }

    // Short display form: "12.5", "1.23K", "45.6M", "7.89B", "1.00T", then "aa", "ab" ... (no currency sign).
    // pShowDecimals: amounts below 1000 keep their cents; otherwise they show whole.
    public string GetNumberString(bool pShowDecimals = true)
    {
        if (mantissa == 0)
        {
            return "0";
        }
        if (exponent < 3)
        {
            // Below 1000 the plain value is built and floored to cents: 12.499 gives floor(1249.9)
            // / 100 = 12.49, shown as "12.49". The small epsilon absorbs binary errors such as
            // 12.5 * 100 landing just under 1250.
            double _value = mantissa * Math.Pow(10, exponent);
            if (pShowDecimals)
            {
                return (Math.Floor(_value * 100 + 1e-6) / 100).ToString("0.##", CultureInfo.InvariantCulture);
            }
            return Math.Floor(_value + 1e-9).ToString("0", CultureInfo.InvariantCulture);
        }
        // Mantissa 4.567 with exponent 7 gives group 2 ("M") and scaled 4.567 * 10 = 45.67, which
        // the middle branch floors to "45.6M".
        int _group = exponent / 3;
        double _scaled = mantissa * Math.Pow(10, exponent % 3);
        string _number;
        // Decimal places shrink as the scaled value grows, so each form shows three significant
        // digits: "1.23K", "45.6M", "789B".
        if (_scaled < 10)
        {
            _number = (Math.Floor(_scaled * 100 + 1e-6) / 100).ToString("0.00", CultureInfo.InvariantCulture);
        }
        else if (_scaled < 100)
        {
            _number = (Math.Floor(_scaled * 10 + 1e-6) / 10).ToString("0.0", CultureInfo.InvariantCulture);
        }
        else
        {
            _number = Math.Floor(_scaled + 1e-6).ToString("0", CultureInfo.InvariantCulture);
        }
        return _number + GetUnit(_group);
    }

    public void Add(BigMoney pValue)
    {
        AddSigned(pValue, 1);
    }

    public void Sub(BigMoney pValue)
    {
        AddSigned(pValue, -1);
    }

    public void Multiply(double pFactor)
    {
        mantissa *= pFactor;
        Normalize();
    }

    public bool IsGreater(BigMoney pValue)
    {
        return Compare(pValue) > 0;
    }

    public bool IsGreaterOrEqual(BigMoney pValue)
    {
        return Compare(pValue) >= 0;
    }

    // 1, 0 or -1; amounts that differ only by rounding noise count as equal.
    private int Compare(BigMoney pValue)
    {
        // Normalized values are never negative, so when either side is zero the mantissas alone
        // order them.
        if (mantissa == 0 || pValue.mantissa == 0)
        {
            return mantissa.CompareTo(pValue.mantissa);
        }
        int _diff = exponent - pValue.exponent;
        // Mantissas stay in [1, 10), so an exponent gap of two or more decides the result alone:
        // 9.9e3 is always below 1e5.
        if (_diff > 1)
        {
            return 1;
        }
        if (_diff < -1)
        {
            return -1;
        }
        // With a gap of at most one, the own mantissa is shifted to the other's exponent: 1.2e4
        // against 9.5e3 compares 12 with 9.5.
        double _own = mantissa * Math.Pow(10, _diff);
        double _other = pValue.mantissa;
        if (Math.Abs(_own - _other) <= tolerance * Math.Max(_own, _other))
        {
            return 0;
        }
        return _own > _other ? 1 : -1;
    }

    private void AddSigned(BigMoney pValue, int pSign)
    {
        if (pValue.mantissa == 0)
        {
            return;
        }
        // Starting from zero the result takes the other value with the sign applied; subtracting
        // from zero gives a negative mantissa, which Normalize turns into 0.
        if (mantissa == 0)
        {
            mantissa = pSign * pValue.mantissa;
            exponent = pValue.exponent;
            Normalize();
            return;
        }
        int _diff = exponent - pValue.exponent;
        // The other amount is too small to register, so the own value stays as it is.
        if (_diff > maxDigits)
        {
            return;
        }
        // The own amount is negligible here, so the result is the other value with the sign
        // applied (a subtraction therefore ends at 0).
        if (_diff < -maxDigits)
        {
            mantissa = pSign * pValue.mantissa;
            exponent = pValue.exponent;
            Normalize();
            return;
        }
        if (_diff >= 0)
        {
            // 5e3 + 2e2 has gap 1, so the mantissa becomes 5 + 2 / 10 = 5.2 and the exponent stays
            // 3.
            mantissa = mantissa + pSign * pValue.mantissa / Math.Pow(10, _diff);
        }
        else
        {
            // 2e2 + 5e3 has gap -1: the own mantissa shrinks to 0.2, the sum is 5.2, and the
            // exponent moves up to 3.
            mantissa = mantissa / Math.Pow(10, -_diff) + pSign * pValue.mantissa;
            exponent = pValue.exponent;
        }
        // Subtraction leftovers within 1e-8 of zero, in units of the current exponent, are
        // cleared, so subtracting an equal amount ends at exactly 0.
        if (pSign < 0 && Math.Abs(mantissa) <= tolerance * 10)
        {
            mantissa = 0;
        }
        Normalize();
    }

    private void Normalize()
    {
        if (mantissa <= 0 || double.IsNaN(mantissa) || double.IsInfinity(mantissa))
        {
            mantissa = 0;
            exponent = 0;
            return;
        }
        // The shift is floor(log10): 52 gives 1 and becomes 5.2 with the exponent raised by one;
        // 0.052 gives -2 and becomes 5.2 with the exponent lowered by two.
        int _shift = (int)Math.Floor(Math.Log10(mantissa));
        if (_shift != 0)
        {
            mantissa = _shift > 0 ? mantissa / Math.Pow(10, _shift) : mantissa * Math.Pow(10, -_shift);
            exponent += _shift;
        }
        // Rounding to 14 places can lift a value like 9.999999999999999 to 10, and Log10 can be
        // off by one near powers of ten, so the checks below correct by a single step.
        mantissa = Math.Round(mantissa, 14);
        if (mantissa >= 10)
        {
            mantissa /= 10;
            exponent++;
        }
        else if (mantissa < 1)
        {
            mantissa *= 10;
            exponent--;
        }
    }

    private static string GetUnit(int pGroup)
    {
        if (pGroup < units.Length)
        {
            return units[pGroup];
        }
        int _index = pGroup - units.Length;
        // Two letters cover 676 groups, from group 5 to 680; from group 681 onward the form is "e"
        // plus the exponent, e.g. "e2043".
        if (_index >= 26 * 26)
        {
            return "e" + (pGroup * 3).ToString(CultureInfo.InvariantCulture);
        }
        // Group 5 gives "aa", group 6 "ab", and group 31 (index 26) "ba".
        return ((char)('a' + _index / 26)).ToString() + ((char)('a' + _index % 26)).ToString();
    }
}
