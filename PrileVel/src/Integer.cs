/*
 * Implements an arbitrary-size signed integer as a struct that keeps its magnitude in an array of
 * 32-bit words, least significant first, with a separate sign flag and two flags for infinite and
 * impossible results, whose word array is null. The arithmetic operators work word by word with
 * 64-bit intermediates for carries and borrows. Most of them first reduce mixed or negative signs
 * to operations on magnitudes by recursing on negated operands. Their results pass through the
 * copy constructor, which drops high zero words. Decimal text is converted in both directions
 * through six-digit base-million chunks, and Calculate evaluates an expression string by cutting
 * it up recursively and dispatching to the calculate overloads. A static prime list grows on
 * demand and is shared by Prime, Factorize and both GCD methods and LCM.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PrileVel
{
    /// <summary>
    /// Integer large number arythmetic
    /// </summary>
    [TypeConverter(typeof(IntegerTypeConverter))]
    public struct Integer
    {
        /// <summary>
        /// Base of the decimal chunks: six digits per chunk when printing in ToString and when
        /// parsing in the string constructor.
        /// </summary>
        static uint million = 1000000;
        /// <summary>
        /// Low 32 bits of a 64-bit intermediate, used to take one word out of a carry or product.
        /// </summary>
        static uint mask = uint.MaxValue;

        /// <summary>
        /// Set only by the (bool, string) constructor for the Infinit text; such a value has null
        /// words and prints as Infinit, with a minus sign if negative.
        /// </summary>
        bool infinit;
        /// <summary>
        /// Sign of the value; the magnitude in ints is never stored in two's complement.
        /// </summary>
        bool negative;
        /// <summary>
        /// Set only by the (bool, string) constructor for the Impossible text, as returned by an
        /// even root of a negative base; IsNumber reports it.
        /// </summary>
        bool impossible;
        /// <summary>
        /// Magnitude words in base 2^32, index 0 least significant. The numeric constructors always
        /// give at least one word, while the default struct and the special values have null here.
        /// </summary>
        uint[] ints;
        /// <summary>
        /// million as an Integer, the divisor that moves ToString from one base-million chunk to
        /// the next.
        /// </summary>
        static Integer mill = new Integer(million);

        /// <summary>
        /// Cache of primes in ascending order. Prime seeds it with 2 and 3 on first use and only
        /// ever appends to it, so the index of an entry is its prime index.
        /// </summary>
        static Collection<Integer> Primes = new Collection<Integer>();
        /// <summary>
        /// Marker text that the (bool, string) constructor compares against and that ToString
        /// prints.
        /// </summary>
        static string Infinit = "Infinit";
        static string Impossible = "Impossible";

        /// <summary>
        /// Picks the layout StrFormat applies to the decimal digits.
        /// </summary>
        static Integer.IntegerFormat Format = IntegerFormat.Normal;

        /// <summary>
        /// Normal groups digits in threes with commas; Scientific prints a dotted mantissa and the
        /// digit count.
        /// </summary>
        private enum IntegerFormat { Normal, Scientific }

        /// <summary>
        /// Primes factorization
        /// </summary>
        public class factor
        {
            /// <summary>
            /// A prime from Factorize, or the cofactor left over after trial division.
            /// </summary>
            public Integer num;
            /// <summary>
            /// Exponent of num; starts at 1 and is raised by inc for every further division.
            /// </summary>
            public int pow;
            public factor(Integer n)
            {
                num = n;
                pow = 1;
            }
            public factor(Integer n, int p)
            {
                num = n;
                pow = p;
            }
            public void inc()
            {
                pow++;
            }
        }

        #region operators
        /// <summary>
        /// Works on magnitudes only: the result is a fresh non-negative buffer as long as the
        /// longer operand, and it is returned without trimming, so it can carry high zero words.
        /// </summary>
        public static Integer operator &(Integer x, Integer y)
        {
            int maxi = x.ints.Length > y.ints.Length ? x.ints.Length : y.ints.Length;
            Integer a = new Integer(0, maxi);
            for (int i = 0; i < maxi; i++)
            {
                if (i < x.ints.Length && i < y.ints.Length)
                {
                    a.ints[i] = x.ints[i] & y.ints[i];
                }
                else if (i < x.ints.Length)
                {
                    // 0 & x is always 0, so every word beyond the shorter operand comes out
                    // cleared.
                    a.ints[i] = 0 & x.ints[i];
                }
                else
                {
                    a.ints[i] = 0 & y.ints[i];
                }
            }
            return a;
        }
        /// <summary>
        /// Like &amp;, the signs are ignored and the result is non-negative and untrimmed; words
        /// past the end of the shorter operand are copied from the longer one.
        /// </summary>
        public static Integer operator |(Integer x, Integer y)
        {
            int maxi = x.ints.Length > y.ints.Length ? x.ints.Length : y.ints.Length;
            Integer a = new Integer(0, maxi);
            for (int i = 0; i < maxi; i++)
            {
                if (i < x.ints.Length && i < y.ints.Length)
                {
                    a.ints[i] = x.ints[i] | y.ints[i];
                }
                else if (i < x.ints.Length)
                {
                    a.ints[i] = x.ints[i];
                }
                else
                {
                    a.ints[i] = y.ints[i];
                }
            }
            return a;
        }
        /// <summary>
        /// Same layout as |: words past the shorter operand are copied unchanged, because XOR with
        /// an implicit zero word keeps them.
        /// </summary>
        public static Integer operator ^(Integer x, Integer y)
        {
            int maxi = x.ints.Length > y.ints.Length ? x.ints.Length : y.ints.Length;
            Integer a = new Integer(0, maxi);
            for (int i = 0; i < maxi; i++)
            {
                if (i < x.ints.Length && i < y.ints.Length)
                {
                    a.ints[i] = x.ints[i] ^ y.ints[i];
                }
                else
                    if (i < x.ints.Length)
                    {
                        a.ints[i] = x.ints[i];
                    }
                    else
                    {
                        a.ints[i] = y.ints[i];
                    }
            }
            return a;
        }
        /// <summary>
        /// Shifts the magnitude left. The buffer gets s / 32 whole words plus one extra word for
        /// the bits carried out of the top. Except for s of 0, which returns a copy with the sign,
        /// the result is always non-negative.
        /// </summary>
        public static Integer operator <<(Integer x, int s)
        {
            //UnSigned
            if (s == 0)
            {
                return new Integer(x);
            }
            Integer y = new Integer(0, x.ints.Length + s / 32 + 1);
            if (s >= 32)
            {
                int i;
                int sr = s / 32;
                for (i = x.ints.Length - 1; i >= 0; i--)
                {
                    y.ints[i + sr] = x.ints[i];
                }
                return y << (s % 32);
            }
            else
            {
                // Each word is widened to 64 bits and shifted, and the bits pushed past bit 31
                // become the carry h added to the next word; for word 0x80000001 and s = 1, val is
                // 0x100000002, so 2 is stored and h = 1 moves up.
                ulong val;
                ulong h = 0;
                for (int i = 0; i < x.ints.Length; i++)
                {
                    val = x.ints[i];
                    val <<= s;
                    val += h;
                    y.ints[i] = (uint)(val & (mask));
                    h = val >> 32;
                }
                // Carry from the top word lands in the extra word reserved by the buffer size.
                y.ints[x.ints.Length] = (uint)(h & (mask));
                // The copy drops the extra word when no bits were carried into it.
                return new Integer(y);
            }
        }
        /// <summary>
        /// Shifts the magnitude right, discarding low bits; as with &lt;&lt;, only s of 0 keeps the
        /// sign.
        /// </summary>
        public static Integer operator >>(Integer x, int s)
        {//UnSigned
            if (s == 0)
            {
                return new Integer(x);
            }
            // Buffer of the words that survive the whole-word drop, plus one word that stays zero
            // and is trimmed by the final copy.
            Integer y = new Integer(0, x.ints.Length - s / 32 + 1);
            if (s >= 32)
            {
                // The lowest s / 32 words are dropped by moving the others down, then the
                // recursion shifts by s % 32 bits.
                int i, sr = s / 32;
                for (i = x.ints.Length - 1; i >= sr; i--)
                {
                    y.ints[i - sr] = x.ints[i];
                }
                return y >> (s % 32);
            }
            else
            {
                ulong val;
                ulong h = 0;
                // s low bits set, for s below 32.
                ulong lowmask = ((ulong)1 << s) - 1;
                // Walks from the top word down: h holds the low s bits of the word above and is
                // put back above bit 31 before shifting. For words [1, 3] and s = 1, word 1 gives
                // 1 with h = 1, and word 0 becomes 0x100000001 >> 1 = 0x80000000.
                for (int i = x.ints.Length - 1; i >= 0; i--)
                {
                    val = x.ints[i];
                    val += h << 32;
                    //h is s-bit;
                    h = val & lowmask;
                    val >>= s;
                    y.ints[i] = (uint)(val & mask);
                }
                return new Integer(y);
            }
        }

        #region Equality
        /// <summary>
        /// Comparison with zero is done directly: null words (the default struct and the special
        /// values) count as zero, and so does one zero word whatever its sign. Other numbers go
        /// through the Integer comparison.
        /// </summary>
        public static bool operator ==(Integer xx, int yy)
        {
            if (yy != 0)
            {
                return xx == new Integer((long)yy);
            }
            else
            {
                return xx.ints == null || (xx.ints.Length == 1 && xx.ints[0] == 0);
            }
        }
        public static bool operator !=(Integer xx, int yy)
        {
            return !(xx == yy);
        }
        /// <summary>
        /// Null words equal only other null words, whatever the flags. Otherwise trimmed copies are
        /// compared, so high zero words in untrimmed buffers do not change the result; the lengths
        /// and signs must match, then the words are compared from the top down.
        /// </summary>
        public static bool operator ==(Integer xx, Integer yy)
        {
            if (xx.ints == null)
            {
                return yy.ints == null;
            }
            if (yy.ints == null)
            {
                return false;
            }
            Integer x = new Integer(xx);
            Integer y = new Integer(yy);
            if (x.ints.Length != y.ints.Length)
            {
                return false;
            }
            int i = x.ints.Length;
            bool val = x.negative == y.negative;
            // Stops at the first differing word; val starts as the sign match, so a sign mismatch
            // ends the loop before any word is read.
            while (--i >= 0 && val != false)
            {
                val = x.ints[i] == y.ints[i];
            }
            return val;
        }
        public static bool operator !=(Integer x, Integer y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Null words rank as zero against a signed value: they are below any non-negative value
        /// and above any negative one. Past that, the sign decides first, then the trimmed length,
        /// then the highest differing word. Each test is reversed when both values are negative.
        /// </summary>
        public static bool operator <(Integer xx, Integer yy)
        {
            if (xx.ints == null)
            {
                return yy.ints != null && !yy.negative;
            }
            else if (yy.ints == null)
            {
                return xx.negative;
            }
            Integer x = new Integer(xx);
            Integer y = new Integer(yy);
            int i = x.ints.Length;
            if (x.negative && !y.negative)
            {
                return true;
            }
            else if (!x.negative && y.negative)
            {
                return false;
            }
            else if (x.ints.Length != y.ints.Length)
            {
                // For two negative values the longer one is the smaller.
                return (x.ints.Length < y.ints.Length) != x.negative;
            }
            // The do-while steps i to the top index before the first test and stops at index 0, so
            // word 0 is always compared. For [5, 2] < [7, 2], word 1 ties and 5 < 7 gives true.
            do
            {
                i = i - 1;
            }
            while (i > 0 && x.ints[i] == y.ints[i]);
            return x.negative ? x.ints[i] > y.ints[i] : x.ints[i] < y.ints[i];
        }
        /// <summary>
        /// Derived from &lt; with the operands swapped, as are the other orderings below via &lt;
        /// and ==.
        /// </summary>
        public static bool operator >(Integer x, Integer y)
        {
            return y < x;
        }
        public static bool operator <=(Integer x, Integer y)
        {
            return x < y || x == y;
        }
        public static bool operator >=(Integer x, Integer y)
        {
            return y <= x;
        }


        /// <summary>
        /// Less than zero only for a value with words and the negative flag.
        /// </summary>
        public static bool operator <(Integer x, int y)
        {
            if (y == 0)
            {
                return x.ints != null && x.negative;
            }
            else
            {
                return x < new Integer((long)y);
            }
        }
        /// <summary>
        /// Greater than zero needs words, no negative flag, and some nonzero word; a trimmed zero
        /// is a single zero word.
        /// </summary>
        public static bool operator >(Integer x, int y)
        {
            if (y == 0)
            {
                return x.ints != null && !x.negative && (x.ints.Length != 1 || x.ints[0] != 0);
            }
            else
            {
                return x > new Integer((long)y);
            }
        }
        /// <summary>
        /// Compares through a long, which the implicit conversion widens to an Integer.
        /// </summary>
        public static bool operator <=(Integer x, int y)
        {
            return x <= new Integer((long)y);
        }
        public static bool operator >=(Integer x, int y)
        {
            return x >= new Integer((long)y);
        }

        public static bool operator <(int x, Integer y)
        {
            return new Integer((long)x) < y;
        }
        public static bool operator >(int x, Integer y)
        {
            return new Integer((long)x) > y;
        }
        public static bool operator <=(int x, Integer y)
        {
            return new Integer((long)x) <= y;
        }
        public static bool operator >=(int x, Integer y)
        {
            return new Integer((long)x) >= y;
        }
        #endregion

        /// <summary>
        /// Flips the sign of a trimmed copy; zero is flipped too.
        /// </summary>
        public static Integer operator -(Integer x)
        {
            Integer y = new Integer(x);
            y.negative = !x.negative;
            return y;
        }
        /// <summary>
        /// Absolute value: a trimmed copy with the sign cleared. The - and % operators use it to
        /// compare magnitudes.
        /// </summary>
        public static Integer operator +(Integer x)
        {
            Integer y = new Integer(x);
            y.negative = false;
            return y;
        }
        /// <summary>
        /// calculate relies on this returning x + 1 when it handles a postfix "++".
        /// </summary>
        public static Integer operator ++(Integer x)
        {
            return x + 1;
        }
        public static Integer operator --(Integer x)
        {
            return x - 1;
        }
        /// <summary>
        /// Adds by sign cases: opposite values give 0 at once, mixed signs turn into subtraction of
        /// magnitudes, and a zero operand returns the other one. Otherwise the longer operand is
        /// made x and the words are added with carry. For 0xFFFFFFFF + 1, val is 0x100000000, so
        /// word 0 is 0 and the carry makes word 1 equal 1.
        /// </summary>
        public static Integer operator +(Integer x, Integer y)
        {
            // Catches x + (-x) before it reaches the magnitude subtraction.
            if (x == (-y))
            {
                return new Integer(0);
            }
            if (x.negative != y.negative)
            {
                if (x.negative)
                {
                    // x is negative and y is not, so the sum is y - |x|.
                    return y - (-x);
                }
                else
                {
                    return x - (-y);
                }
            }
            else if (x == 0)
            {
                return y;
            }
            else if (y == 0)
            {
                return x;
            }
            else if (y.ints.Length > x.ints.Length)
            {
                // The word loops below assume x has at least as many words as y.
                return y + x;
            }
            ulong val;
            ulong h = 0;
            // One word more than x, to hold the final carry.
            Integer z = new Integer(0, x.ints.Length + 1);
            int i;
            for (i = 0; i < y.ints.Length; i++)
            {
                val = (ulong)x.ints[i] + y.ints[i] + h;
                h = val >> 32;
                z.ints[i] = (uint)(val & mask);
            }
            // Carries through the words of x that have no partner in y; i starts one below
            // y.ints.Length and is pre-incremented in the condition.
            for (i = y.ints.Length - 1; ++i < x.ints.Length; )
            {
                val = x.ints[i] + h;
                h = val >> 32;
                z.ints[i] = (uint)(val & mask);
            }
            z.ints[x.ints.Length] = (uint)(h & mask);
            // Both operands share the sign in this branch, so the sum takes it.
            z.negative = x.negative;
            return new Integer(z);
        }
        public static Integer operator +(Integer x, int y)
        {
            return x + new Integer((long)y);
        }
        /// <summary>
        /// Subtracts by sign cases: mixed signs become additions of magnitudes, and same signs with
        /// |x| &lt; |y| swap the operands and negate. The word loop below then always has |x| &gt;=
        /// |y| and ends with no borrow out of the top. Copies at the start trim both operands.
        /// </summary>
        public static Integer operator -(Integer x, Integer y)
        {
            x = new Integer(x);
            y = new Integer(y);
            if (x == y)
            {
                return new Integer(0);
            }
            if (x.negative != y.negative)
            {
                if (x.negative)
                {
                    // -|x| - y = -(y + |x|).
                    return -(y + (-x));
                }
                else
                {
                    return x + (-y);
                }
            }
            // After this test |x| >= |y|, which the borrow loop needs.
            if (+x < +y)
            {
                return -(y - x);
            }
            if (y.ints == null)
            {
                return x;
            }
            if (y.ints.Length > x.ints.Length)
            {
                return -(y - x);
            }
            ulong val;
            ulong h = 0;
            Integer z = new Integer(0, x.ints.Length);
            for (int i = 0; i < y.ints.Length; i++)
            {
                // The right side is computed in 64 bits, so a y word of 0xFFFFFFFF plus a borrow
                // does not wrap.
                if (x.ints[i] < (ulong)y.ints[i] + h)
                {
                    // Borrow, also for equal words with a borrow in: 2^32 is added before
                    // subtracting, so the word does not wrap. For x = 0, y = 1 and no borrow in,
                    // this gives 0xFFFFFFFF and a borrow of 1 for the next word.
                    val = 0x100000000UL + x.ints[i] - y.ints[i] - h;
                    h = 1;
                }
                else
                {
                    // No borrow needed: the word of x covers y's word plus the incoming borrow.
                    val = (ulong)x.ints[i] - y.ints[i] - h;
                    h = 0;
                }
                z.ints[i] = (uint)(val & mask);
            }
            // Words of x beyond y only absorb the borrow. For x = 2^32 ([0, 1]) minus 1, word 0
            // becomes 0xFFFFFFFF with a borrow, word 1 becomes 0, and the copy trims the result to
            // [0xFFFFFFFF].
            for (int i = y.ints.Length; i < x.ints.Length; i++)
            {
                if (x.ints[i] < h)
                {
                    val = 0x100000000UL + x.ints[i] - h;
                    h = 1;
                }
                else
                {
                    val = x.ints[i] - h;
                    h = 0;
                }
                z.ints[i] = (uint)(val & mask);
            }
            // The copy drops the high zero words that the subtraction leaves.
            z.negative = x.negative;
            return new Integer(z);
        }
        public static Integer operator -(Integer x, int y)
        {
            return x - new Integer((long)y);
        }
        /// <summary>
        /// Multiplies the magnitude by one word and always returns a non-negative value. Powers of
        /// two become a left shift. For i of 31, 1 &lt;&lt; i is the negative int.MinValue, so 2^31
        /// takes the general loop. operator / below uses the same test.
        /// </summary>
        private static Integer mul(Integer x, uint y)
        {
            int i;
            for (i = 1; i < 32; i++)
            {
                if ((long)(ulong)y == (1 << i)) //power of 2
                {
                    return x << i;
                }
            }
            ulong val;
            ulong h = 0;
            Integer z = new Integer(0, x.ints.Length + 1);
            for (i = 0; i < x.ints.Length; i++)
            {
                // Fits in 64 bits: (2^32 - 1)^2 + (2^32 - 1) is 2^64 - 2^32.
                val = (ulong)y * x.ints[i] + h;
                h = val >> 32;
                z.ints[i] = (uint)(val & mask);
            }
            z.ints[x.ints.Length] = (uint)(h & mask);
            return new Integer(z);
        }
        /// <summary>
        /// Schoolbook multiplication by rows, from the most significant word of y down: z = z *
        /// 2^32 + x * y[i]. Zero operands return early, and the longer operand is made x so there
        /// are fewer rows.
        /// </summary>
        public static Integer operator *(Integer x, Integer y)
        {
            if (x == 0 || y == 0)
            {
                return new Integer(0);
            }
            else if (x.ints.Length < y.ints.Length)
            {
                return y * x;
            }
            else
            {
                // Starting from the top word, y = [3, 2] gives z = x*2, then (x*2) << 32 plus x*3,
                // which is x*(2*2^32 + 3).
                Integer z = mul(x, y.ints[y.ints.Length - 1]);
                for (int i = y.ints.Length - 2; i >= 0; i--)
                {
                    z <<= 32;
                    z += mul(x, y.ints[i]);
                }
                // The sign is set last because the shifts and mul only produce non-negative
                // values.
                z.negative = x.negative != y.negative;
                return z;
            }
        }
        public static Integer operator *(int x, Integer y)
        {
            return new Integer((long)x) * y;
        }
        public static Integer operator *(Integer x, int y)
        {
            return y * x;
        }
        public static Integer operator *(ulong x, Integer y)
        {
            return new Integer(x) * y;
        }
        /// <summary>
        /// Estimates how many times y fits into divd, as a sum of powers of two. Each pass doubles
        /// k until k*y reaches divd, steps k back one place, adds it to the quotient and subtracts
        /// k*y. The passes stop once the remainder is no longer above 10 or above y. For 12 and 3,
        /// k grows to 4 and steps back to 2, giving quotient 2 with remainder 6, which the caller
        /// then divides again.
        /// </summary>
        static ulong div(Integer divd, Integer y)
        {
            ulong quotient = 0;
            ulong k = 1;
            if (divd == y)
            {
                quotient = 1;
            }
            else
            {
                do
                {
                    k = 1;
                    Integer m = k * y;
                    while (divd > m)
                    {
                        k = k << 1;
                        m = k * y;
                    }
                    k = k >> 1;
                    quotient += k;
                    m = k * y;
                    divd = divd - m;
                }
                while ((divd > 10) && (divd > y));
            }
            return quotient;
        }
        /// <summary>
        /// Division by one word, truncating toward zero: a negative x is divided as a magnitude and
        /// the result negated. Zero gives a signed Infinit value, and powers of two up to 2^30
        /// become a right shift.
        /// </summary>
        public static Integer operator /(Integer x, uint y)
        {
            if (y == 0)
            {
                return new Integer(x.negative, Infinit);
            }
            if (x < 0)
            {
                return -(-x / y);
            }
            if (y < 0)
            {
                return -(x / (-(long)y));
            }
            if (x == 0)
            {
                return new Integer(0);
            }
            if (x == ((long)y))
            {
                return new Integer(1);
            }

            int i;
            for (i = 1; i < 32; i++)
            {
                if ((long)(ulong)y == (1 << i)) //power of 2
                {
                    return x >> i;
                }
            }
            // Long division from the top word: the remainder divd stays below suby, so shifting it
            // up 32 bits and adding the next word fits in 64 bits. Each quotient digit then fits
            // one word.
            ulong divd = 0;
            ulong suby = y;
            ulong val = 0;
            Integer z = new Integer(0, x.ints.Length);
            i = x.ints.Length;
            // Because the remainder is reduced below suby after every digit, the loop runs over
            // all words. Words whose partial dividend is still below suby keep their zero digit.
            while (divd < suby && --i >= 0)
            {
                divd <<= 32;
                divd += (ulong)x.ints[i];
                if (divd >= suby)
                {
                    // For x = [5, 1] (2^32 + 5) and y = 3, word 1 leaves divd = 1 with digit 0.
                    // Word 0 gives divd = 4294967301, digit 1431655767 and remainder 0.
                    val = divd / suby;
                    z.ints[i] = (uint)(val & mask);
                    val >>= 32;
                    divd %= suby; //remainder
                }
            }
            return new Integer(z);
        }
        /// <summary>
        /// Division of magnitudes, truncating toward zero, with the sign restored by negation.
        /// Results that fit 64 bits use native division, and a one-word divisor uses the word
        /// operator. Larger divisors use a shift-in-one-word loop whose quotient digits come from
        /// repeated div estimates.
        /// </summary>
        public static Integer operator /(Integer x, Integer y)
        {
            if (x == y)
            {
                return new Integer(1);
            }
            if (y == 0)
            {
                return new Integer(x.negative, Infinit);
            }
            if (x < 0)
            {
                return -(-x / y);
            }
            if (y < 0)
            {
                return -(x / (-y));
            }
            if (x < y || x == 0)
            {
                return new Integer(0);
            }
            // Both values are non-negative here, so the ulong conversion carries the whole value.
            if (x.ints.Length <= 2 && y.ints.Length <= 2)
            {
                ulong tx, ty, z;
                tx = (ulong)x;
                ty = (ulong)y;
                if (tx == 0)
                {
                    return new Integer(0);
                }
                if (ty == 0)
                {
                    return new Integer(0);
                }
                z = tx / ty;
                return new Integer(z);
            }
            if (y.ints.Length == 1)
            {
                return x / y.ints[0];
            }
            // remains is the running remainder and qutns the quotient so far, both shifted up one
            // word as each word of x is brought in.
            Integer remains = new Integer(0, x.ints.Length);
            Integer qutns = new Integer(0, x.ints.Length);
            int i = x.ints.Length;
            while (remains < y && --i >= 0)
            {
                // The shift returns a fresh trimmed array whose low word is zero, so the next word
                // of x can be written into it directly.
                remains <<= 32;
                remains.ints[0] = x.ints[i];
                qutns <<= 32;
                if (remains >= y)
                {
                    // div may return less than the full digit, so the estimate is repeated until
                    // the remainder drops below y. For 12 and 3 the estimates are 2, 1 and 1, and
                    // the low word of the quotient grows to 4.
                    while (remains >= y)
                    {
                        ulong ee = div(remains, y);
                        Integer pp = ee * y;
                        qutns.ints[0] += (uint)(ee & mask);
                        remains = remains - pp;
                    }
                }
            }
            return qutns;
        }
        public static Integer operator /(Integer x, int y)
        {
            return x / new Integer((long)y);
        }
        /// <summary>
        /// Remainder with the sign of x, because / truncates toward zero. A magnitude below y
        /// returns x unchanged. For -7 % 3, -7 / 3 is -2, and -7 - (-6) is -1.
        /// </summary>
        public static Integer operator %(Integer x, uint y)
        {
            if (+x < (long)y)
            {
                return x;
            }
            return new Integer(x - ((x / y) * (long)y));
        }
        /// <summary>
        /// Same scheme as the word remainder, with the magnitudes compared first.
        /// </summary>
        public static Integer operator %(Integer x, Integer y)
        {
            if (+x < +y)
            {
                return x;
            }
            return new Integer(x - ((x / y) * y));
        }

        /// <summary>
        /// A negative exponent gives 1 divided by x^-y in integer division, so the result is 0
        /// unless that power is 1 or -1, and a zero power gives Infinit.
        /// </summary>
        public static Integer Pow(Integer x, long y)
        {
            if (y < 0)
            {
                return 1 / Pow(x, -y);
            }
            else
            {
                return Pow(x, y, 1);
            }
        }
        /// <summary>
        /// Rational exponent nom/denom, both converted to long; calculate reaches it for "^" with
        /// denom 1 and for "_" with nom 1.
        /// </summary>
        public static Integer Power(Integer x, Integer nom, Integer denom)
        {
            return Pow(x, (long)nom, (long)denom);
        }
        /// <summary>
        /// Raises x to nom by repeated multiplication, then for denom above 1 searches an integer
        /// root of that power. From z, k doubles while (z+k)^denom is below the power, then z moves
        /// on by k or by k/2. This repeats while (z+1)^denom is still below, and a final step of
        /// one is taken on an exact match. For 27 with denom 3, z reaches 2 and the exact test
        /// makes it 3.
        /// </summary>
        private static Integer Pow(Integer x, long nom, long denom)
        {
            Integer y = new Integer(1);
            if (nom > 0)
            {
                while (nom-- > 0)
                {
                    y = y * x;
                }
            }
            if (denom > 1)
            {
                // An even root of a negative base yields the special value whose IsNumber is
                // false.
                if (denom % 2 == 0 && x.negative)
                {
                    return new Integer(true, Impossible);
                }
                // The root is taken of the magnitude and the sign put back afterwards, so odd
                // roots of negative powers come out negative.
                bool neg = y.negative;
                y = +y;
                Integer z, t;
                // The default struct has null words, which + treats as zero.
                z = new Integer();
                do
                {
                    Integer k = 1;
                    while ((t = Pow(z + k, denom)) < y)
                    {
                        k = k << 1;
                    }
                    if (t > x)
                    {
                        k = k >> 1;
                        z = z + k;
                    }
                    else
                    {
                        z = z + k;
                    }
                }
                while (Pow(z + 1, denom) < y);
                if (Pow(z + 1, denom) == y)
                {
                    z = z + 1;
                }
                if (neg)
                {
                    z.negative = true;
                }
                return z;
            }
            return y;
        }
        /// <summary>
        /// Multiplies n by every smaller positive value: for 4, f goes 4, 12, 24, 24. Negative
        /// input throws.
        /// </summary>
        public static Integer Factorial(Integer n)
        {
            if (n < 0)
            {
                throw new ArithmeticException("Factorial parameter fault");
            }
            if (n == 0 || n == 1)
            {
                return new Integer(1);
            }
            Integer f = n;
            for (Integer i = n - 1; i > 0; i--)
            {
                f *= i;
            }
            return f;
        }
        /// <summary>
        /// Steps down by two, so 5 gives 5*3*1 = 15; the loop stops once i is no longer above zero.
        /// </summary>
        public static Integer DoubleFactorial(Integer n)
        {
            if (n < 0)
            {
                throw new ArithmeticException("DoubleFactorial parameter fault");
            }
            if (n == 0 || n == 1)
            {
                return new Integer(1);
            }
            Integer f = n;
            for (Integer i = n - 2; i > 0; i -= 2)
            {
                f *= i;
            }
            return f;
        }
        /// <summary>
        /// magic square sum for both analitic and arithmetical sequeneces
        /// </summary>
        /// <param name="m">base</param>
        /// <param name="n">exponent</param>
        /// <param name="p">order</param>
        /// <param name="analitic">true for analitic sequence, false for arithmetical srquence</param>
        public static Integer MagicSum(int m, int n, int p, bool analitic)
        {
            // Both m and n must be at least 1; the Rational result must come out whole, or an
            // exception is thrown.
            if (m < 1 || n < 1)
            {
                throw new ArithmeticException("MagicSum orders >0 and dimension > 0 implemented");
            }
            // mn = m^n is passed to Rational.FaulHaber with the order p; the result is divided by
            // m^(n-1), and for analitic m^(n*p - n + 1) is also subtracted.
            Integer mn = Pow(m, n);
            Rational rs = Rational.FaulHaber(p, mn);
            rs = rs / (mn / m);
            if (analitic)
            {
                rs = rs - Pow(m, n * p - n + 1);
            }
            if (!rs.IsInteger())
            {
                throw new ArithmeticException("\nResult inexact\n");
            }
            else
            {
                return rs.integer();
            }
        }

        /// <summary>
        /// Mixed Magic sum table sum for analitic (true) and arithmetic (false) sequences
        /// </summary>
        /// <param name="m">Bases</param>
        /// <param name="p">Orger</param>
        /// <param name="analitic">true for analitic, false for arythmetic sequences</param>
        public static Integer[] MagicSum(int[] m, int p, bool analitic)
        {
            // Only order 1 is accepted; a null base array throws as well.
            if (m == null)
            {
                throw new ArithmeticException("MagicSum orders >0 and dimension > 0 implemented");
            }
            else if (p != 1)
            {
                throw new ArithmeticException("MagicSum orders >0 and dimension > 0 implemented");
            }
            // mult is the product of all bases. mn is then the sum 1..mult for arithmetic
            // sequences, or 0..mult-1 (mult(mult-1)/2) for analitic ones.
            Integer mult = new Integer(1);
            foreach (int f in m)
            {
                mult = mult * f;
            }
            Integer mn = mult * (mult + (analitic ? -1 : 1)) / 2;
            Integer[] ints = new Integer[m.Length];
            // The assignment sits in the iterator part, so it runs for each index before i++. For
            // bases {2, 3} arithmetic, mult is 6, mn is 21, and the entries are 21*2/6 = 7 and
            // 21*3/6 = 10.
            for (int i = 0; i < ints.Length; ints[i] = mn * m[i] / mult, i++) ;
            return ints;
        }

        /// <summary>
        /// math expression calculator
        /// </summary>
        /// <param name="str">expression</param>
        public static Integer Calculate(string str)
        {
            // Arithmetic operator characters. They are searched from index 1, so a leading '-'
            // stays a sign of the first number.
            char[] sign = new char[] { '^', '*', '/', '%', '_', '+', '-' };
            // Operator levels ordered from loosest to tightest binding; '_' is the root and '^'
            // the power.
            char[][] levels = { new char[] { '+', '-' }, new char[] { '_' }, new char[] { '*', '/', '%' }, new char[] { '^' } };
            int ind;
            List<string> op = new List<string>();
            // Innermost parentheses come first: the first ')' after the first '(' is taken, with
            // the last '(' before it. The inside is evaluated and spliced back as text, so
            // "2*(3+(1+1))" becomes "2*(3+2)" and is reparsed.
            if ((ind = str.IndexOf("(")) >= 0)
            {
                int ind2 = str.IndexOf(")", ind + 1);
                int opind = str.Substring(0, ind2).LastIndexOf("(");
                return calculate(str.Substring(0, opind), Calculate(str.Substring(opind + 1, ind2 - opind - 1)), str.Substring(ind2 + 1));
            }
            else
                if ((ind = str.IndexOf("++")) > 0 || (ind = str.IndexOf("--")) > 0 || (ind = str.IndexOf("!!")) > 0)
                {
                    // Postfix "++", "--" and "!!" take as operand the text after the last space
                    // before them, or everything from the start if there is none. The result is
                    // spliced back between the left and right text.
                    int opind = str.Substring(0, ind).LastIndexOf(" ");
                    return calculate(str.Substring(0, opind < 0 ? 0 : opind), calculate(str.Substring(opind + 1, ind - opind - 1), str.Substring(ind, 2)), str.Substring(ind + 2));
                }
                else
                    if ((ind = str.IndexOf("!")) > 0)
                    {
                        // "2 * 3!" takes operand "3", which gives 6, and reparses "2 *6" to 12.
                        int opind = str.Substring(0, ind).LastIndexOf(" ");
                        return calculate(str.Substring(0, opind < 0 ? 0 : opind), calculate(str.Substring(opind + 1, ind - opind - 1), str.Substring(ind, 1)), str.Substring(ind + 1));
                    }
                    else
                        if ((ind = str.IndexOf("AND")) > 0 || (ind = str.IndexOf("XOR")) > 0)
                        {
                            // AND and XOR are split at their first occurrence, and both sides are
                            // evaluated on their own; the word is handed to the binary switch,
                            // which trims the operator text.
                            return calculate(str.Substring(0, ind), str.Substring(ind, 3), str.Substring(ind + 3));
                        }
                        else
                            if ((ind = str.IndexOf("OR")) > 0 || (ind = str.IndexOf("<<")) > 0 || (ind = str.IndexOf(">>")) > 0)
                            {
                                // XOR has been handled above, so "OR" found here is the plain
                                // operator.
                                return calculate(str.Substring(0, ind), str.Substring(ind, 2), str.Substring(ind + 2));
                            }
                            else
                                if (str.IndexOfAny(sign, 1) > 0)
                                {
                                    ind = -1;
                                    // Signs are searched by level, loosest first: '+' and '-',
                                    // then '_', then '*', '/' and '%', then '^'.
                                    int to = -1;
                                    while (ind == -1 && ++to < levels.Length)
                                    {
                                        ind = str.IndexOfAny(levels[to], 1);
                                    }
                                    if (ind == -1)
                                    {
                                        return Calculate(str);
                                    }
                                    List<string> opero = new List<string>();
                                    // The string is split at every operator of that level, and
                                    // the parts are then folded left to right, so "8-3+2" gives 7.
                                    while (ind > 0)
                                    {
                                        // Each left part is trimmed and saved with the operator
                                        // character that ends it.
                                        op.Add(str.Substring(0, ind).Trim());
                                        opero.Add(str.Substring(ind, 1));
                                        str = str.Substring(ind + 1).Trim();
                                        // The rest is searched from index 0, and the loop stops
                                        // when no further operator of this level is found or one
                                        // is found at index 0.
                                        ind = str.IndexOfAny(levels[to]);
                                    }
                                    op.Add(str);
                                    // Each part is evaluated in full, since it can still hold
                                    // tighter operators, and then folded into the running answer.
                                    Integer answ = Calculate(op[0]);
                                    for (int i = 1; i < op.Count; i++)
                                    {
                                        answ = calculate(answ, opero[i - 1], op[i]);
                                    }
                                    return answ;
                                }
                                else
                                {
                                    // No operator remains, so the text is parsed as a number.
                                    return calculate(str);
                                }
        }
        private static Integer calculate(string s1, string op)
        {
            return calculate(calculate(s1), op);
        }
        /// <summary>
        /// Splicing a value back relies on ToString output being readable by the string
        /// constructor, which removes the comma grouping.
        /// </summary>
        private static Integer calculate(string s1, Integer n, string s2)
        {
            return Calculate(s1 + n.ToString() + s2);
        }
        private static Integer calculate(string s1, string op, string s2)
        {
            return calculate(Calculate(s1), op, Calculate(s2));
        }
        private static Integer calculate(Integer int1, string op, string s2)
        {
            return calculate(int1, op, Calculate(s2));
        }
        private static Integer calculate(string s1, string op, Integer int2)
        {
            return calculate(Calculate(s1), op, int2);
        }
        /// <summary>
        /// Postfix operators; "++" and "--" return the changed value, and any other text throws.
        /// </summary>
        private static Integer calculate(Integer int1, string op)
        {
            switch (op)
            {
                case "++":
                    return ++int1;
                case "--":
                    return --int1;
                case "!":
                    return Factorial(int1);
                case "!!":
                    return DoubleFactorial(int1);
            }
            throw new ArithmeticException("calculate opperanderror (" + int1 + "," + op + ")");
        }
        /// <summary>
        /// "^" raises to a power and "_" takes the floor root, so "27_3" is 3. A shift needs a
        /// one-word count and otherwise falls through to the exception.
        /// </summary>
        private static Integer calculate(Integer int1, string op, Integer int2)
        {
            op = op.Trim();
            switch (op)
            {
                case "AND":
                    return int1 & int2;
                case "OR":
                    return int1 | int2;
                case "XOR":
                    return int1 ^ int2;
                case "*":
                    return int1 * int2;
                case "/":
                    return int1 / int2;
                case "%":
                    return int1 % int2;
                case "+":
                    return int1 + int2;
                case "-":
                    return int1 - int2;
                case "^":
                    return Power(int1, int2, 1);
                case "_":
                    return Power(int1, 1, int2);
                case "<<":
                case ">>":
                    if (int2.ints.Length == 1)
                    {
                        if (op == "<<")
                        {
                            return int1 << (int)int2.ints[0];
                        }
                        else
                        {
                            return int1 >> (int)int2.ints[0];
                        }
                    }
                    break;
            }
            throw new ArithmeticException("calculate opperanderror (" + int1 + "," + op + int2 + ")");
        }
        private static Integer calculate(string str)
        {
            return new Integer(str);
        }
        #endregion
        /// <summary>
        /// Zero-filled, non-negative work buffer of mx words; the operators fill it and most of
        /// them trim it through the copy constructor.
        /// </summary>
        Integer(int vl, int mx)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            ints = new uint[mx];
            for (int i = 0; i < ints.Length; i++)
            {
                ints[i] = 0;
            }
        }
        /// <summary>
        /// Splits an order into an integer base and its power
        /// </summary>
        /// <param name="ord">Number to factorize</param>
        /// <param name="bs">Integer base of Order</param>
        /// <param name="pw">power of base of Order</param>
        public static void Split(int ord, out int bs, out int pw)
        {
            switch (ord)
            {
                case 4: bs = 2; pw = 2; break; //2^2
                case 8: bs = 2; pw = 3; break; //2^3
                case 9: bs = 3; pw = 2; break; //3^2
                case 16: bs = 2; pw = 4; break; //2^4
                case 25: bs = 5; pw = 2; break; //5^2
                case 27: bs = 3; pw = 3; break; //3^3
                case 32: bs = 2; pw = 5; break; //2^5
                case 36: bs = 6; pw = 2; break; //6^2
                case 49: bs = 7; pw = 2; break; //7^2
                case 64: bs = 2; pw = 6; break; //2^6
                case 81: bs = 3; pw = 4; break; //3^4
                case 125: bs = 5; pw = 3; break; //5^3
                case 128: bs = 2; pw = 7; break; //2^7
                case 216: bs = 6; pw = 3; break; //6^3
                case 243: bs = 3; pw = 5; break; //3^5
                case 256: bs = 2; pw = 8; break; //2^8
                case 343: bs = 7; pw = 3; break; //7^3
                case 512: bs = 2; pw = 9; break; //2^9
                case 625: bs = 5; pw = 4; break; //5^4
                case 729: bs = 3; pw = 6; break; //3^6
                case 1024: bs = 2; pw = 10; break; //2^10
                default: bs = ord; pw = 1; break;
            }
        }
        /// <summary>
        /// Only the Impossible value reports false; Infinit counts as a number.
        /// </summary>
        public bool IsNumber()
        {
            return !this.impossible;
        }
        /// <summary>
        /// nth prime number
        /// </summary>
        /// <param name="n">nth index</param>
        public static Integer Prime(int n)
        {
            if (Primes.Count == 0)
            {
                Primes.Add(new Integer(2));
                Primes.Add(new Integer(3));
            }
            if (n > Primes.Count)
            {
                while (Primes.Count < n)
                {
                    Prime(Primes.Count);
                }
            }
            if (n < Primes.Count)
            {
                return Primes[n];
            }
            else
            {
                Integer previous = Primes[Primes.Count - 1];
                bool isPrime = true;
                do
                {
                    isPrime = true;
                    previous += 2;
                    Integer n2;
                    // i starts at 1 so 2 is skipped, as every candidate is odd; n2 is assigned in
                    // the condition before the body reads it.
                    for (int i = 0; isPrime && ++i < Primes.Count && Primes[i] * (n2 = Primes[i]) <= previous; )
                    {
                        if (previous % n2 == 0)
                        {
                            isPrime = false;
                        }
                    }
                }
                while (!isPrime);
                Primes.Add(previous);
                return previous;
            }
        }
        /// <summary>
        /// Factorizing a number 0 + to 20at
        /// </summary>
        /// <param name="n">Number</param>
        /// <param name="factors">factors [num,pow]</param>
        /// <returns>true if factors count > 1,false otherwise</returns>
        public static bool Factorize(Integer n, out Collection<factor> factors)
        {
            factors = new Collection<factor>();
            Integer primeno;
            Integer nn = n;
            for (int i = 0; i < 20 && (primeno = Prime(i)) * primeno <= nn; i++)
            {
                if (nn % primeno == 0)
                {
                    factor f = new factor(primeno);
                    nn = nn / primeno;
                    while (nn % primeno == 0)
                    {
                        f.inc();
                        nn = nn / primeno;
                    }
                    factors.Add(f);
                }
            }
            if (nn > 1)
            {
                factors.Add(new factor(nn));
            }
            return factors.Count > 1;
        }
        /// <summary>
        /// Unpacks a factor object; anything else yields 1 and 1 and returns false.
        /// </summary>
        public static bool Factor(object o, out Integer n, out int pow)
        {
            n = 1;
            pow = 1;
            factor f = o as factor;
            if (f == null)
            {
                return false;
            }
            n = f.num;
            pow = f.pow;
            return true;
        }
        /// <summary>
        /// 2^n by shifting 1, so Exp(5) is 32; n must fit an int.
        /// </summary>
        public static Integer Exp(Integer n)
        {
            Integer f = new Integer(1);
            f <<= (int)((long)n);
            return f;
        }
        /// <summary>
        /// Floor of the base-2 logarithm, found by the same doubling search as the root in Pow. For
        /// 40, f reaches 4 and then 5, and stops because 2^6 = 64 is above 40.
        /// </summary>
        public static Integer Log(Integer n)
        {
            if (n <= 0)
            {
                throw new ArithmeticException("Log argument error");
            }
            if (n == 1)
            {
                return new Integer(0);
            }
            Integer f = new Integer(0);
            do
            {
                Integer i = 1;
                while (Exp(f + i) <= n)
                {
                    i <<= 1;
                }
                i = i >> 1;
                f += i;
            }
            while (Exp(f + 1) <= n);
            return f;
        }
        private string ToString(int digs)
        {
            Integer n = this.negative ? -this : this;
            // Only values below one million are printed; larger ones return "?". Callers pass
            // single chunks of n % million.
            if (n < mill)
            {
                // Zero-padded to digs digits, without the sign.
                return ((ulong)n).ToString("D" + digs.ToString());
            }
            else
            {
                return "?";
            }
        }
        /// <summary>
        /// Takes the zero-padded chunk digits and strips the leading zeros. In Normal layout commas
        /// are inserted every three digits from the right, so "000001234567" becomes "1,234,567".
        /// The Scientific layout reads 16 digits and so needs at least that many.
        /// </summary>
        static string StrFormat(string s)
        {
            string r = "";
            char[] trimz = { '0' };
            s = s.TrimStart(trimz);
            if (Integer.Format == Integer.IntegerFormat.Scientific)
            {
                r += s[0] + ".";
                int j;
                for (j = 1; j < 12; j += 3)
                {
                    r += s.Substring(j, 3) + ".";
                }
                r += s.Substring(j, 3) + " Exp " + s.Length;
            }
            else
            {
                int i;
                for (i = s.Length - 3; i > 0; i -= 3)
                {
                    r = "," + s.Substring(i, 3) + r;
                }
                r = s.Substring(0, i + 3) + r;
            }
            return r;
        }
        /// <summary>
        /// format must not be empty. Hexadecimal ignores the sign. "D" formats pad the decimal text
        /// on the left with zeros up to the width, and any other format returns plain ToString.
        /// </summary>
        public string ToString(string format)
        {
            string str = "";
            int n;
            // Hexadecimal formats print the most significant word first, in the given format; each
            // lower word takes its full eight digits.
            if (format[0] == 'X' && int.TryParse(format.Substring(1), out n))
            {
                for (int i = ints.Length - 1; i >= 0; i--)
                {
                    str += ints[i].ToString(i == ints.Length - 1 ? format : "X8");
                }
            }
            else
            {
                str = this.ToString();
                if (format[0] == 'D' && int.TryParse(format.Substring(1), out n))
                {
                    while (str.Length < n)
                    {
                        str = "0" + str;
                    }
                }
            }
            return str;
        }
        /// <summary>
        /// Special values print their marker, and null words without the infinite flag print
        /// "NULL". Otherwise the magnitude is cut into base-million chunks from the low end.
        /// 1234567 gives chunks 234567 and 000001, joined as "000001234567" and grouped by
        /// StrFormat.
        /// </summary>
        public override string ToString()
        {
            if (this.impossible)
            {
                return Impossible;
            }
            if (ints == null)
            {
                return this.infinit ? (this.negative ? "-" : "") + Infinit : "NULL";
            }
            Integer n = this.negative ? -this : this;
            if (n == 0)
            {
                return "0";
            }
            // million is 1000000, so digs is 6: each base-million chunk is printed as six zero-padded
            // digits, and the leading zeros of the top chunk are trimmed later in StrFormat.
            int digs = million.ToString().Length - 1;
            string str = "";
            while (n > 0)
            {
                // Uses the word remainder and then divides by mill, so each pass removes six
                // decimal digits.
                str = (n % million).ToString(digs) + str;
                n = n / mill;
            }
            return (this.negative ? "-" : "") + StrFormat(str);
        }
        /// <summary>
        /// Copies the sign and the words up to the highest nonzero one, keeping at least one word,
        /// so [5, 0, 0] becomes [5]. The infinite and impossible flags are not copied.
        /// </summary>
        public Integer(Integer val)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            if (val.ints != null)
            {
                int i = val.ints.Length;
                do
                {
                    i -= 1;
                }
                while (i > 0 && val.ints[i] == 0);
                this.ints = new uint[i + 1];
                for (i = 0; i < ints.Length; i++)
                {
                    ints[i] = val.ints[i];
                }
                this.negative = val.negative;
            }
        }
        /// <summary>
        /// Builds a special value when the text matches a marker; any other text leaves null words
        /// with the given sign.
        /// </summary>
        public Integer(bool neg, string str)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            this.negative = neg;
            if (str == Infinit)
            {
                this.ints = null;
                infinit = true;
            }
            if (str == Impossible)
            {
                this.ints = null;
                impossible = true;
            }
        }

        /// <summary>
        /// Parses decimal text: an empty string gives zero, and text with an inner space leaves
        /// null words. A leading '-' sets the sign and commas are removed. Digits are gathered into
        /// six-digit chunks, aligned so the first chunk holds length mod 6 digits, and each
        /// finished chunk is folded in as l * million + chunk. Non-digit characters are skipped but
        /// still count toward the chunk positions.
        /// </summary>
        public Integer(string str)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            str = str.Trim();
            if (string.IsNullOrEmpty(str))
            {
                ints = new uint[1];
                ints[0] = 0;
            }
            else
            {
                if (str.IndexOf(" ") < 0)
                {
                    if (str[0] == '-')
                    {
                        negative = true;
                        str = str.Substring(1);
                    }
                    str = str.Replace(",", "");
                    ulong x = 0;
                    ulong g = million;
                    int len = g.ToString().Length - 1;
                    int firstpart = str.Length % len;
                    Integer l = 0;
                    for (int j = 0; j < str.Length; j++)
                    {
                        // For "1234567" the first chunk is the single digit 1, taken at j = 1. The
                        // remaining six digits build x = 234567, and the final step makes 1 *
                        // 1000000 + 234567.
                        if (j == firstpart)
                        {
                            l = (int)(x % g);
                            x /= g;
                        }
                        else
                            if ((j - firstpart) % len == 0)
                            {
                                l *= (int)g;
                                l += (int)(x % g);
                                x /= g;
                            }
                        if (char.IsDigit(str, j))
                        {
                            x = 10 * x + (ulong)(str[j] - '0');
                        }
                    }
                    l *= (int)g;
                    l += (int)x;
                    // Only the words are taken from l; the sign was set from the text above.
                    this.ints = new uint[l.ints.Length];
                    for (int i = 0; i < this.ints.Length; i++)
                    {
                        this.ints[i] = l.ints[i];
                    }
                }
            }
        }
        /// <summary>
        /// The magnitude goes into one word, or two when the high half is nonzero.
        /// </summary>
        public Integer(long val)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            if (val < 0)
            {
                negative = true;
                val = -val;
            }
            uint valhi = (uint)(val >> 32);
            this.ints = new uint[valhi == 0 ? 1 : 2];
            if (valhi != 0)
            {
                this.ints[1] = (uint)(val >> 32);
            }
            this.ints[0] = (uint)(val & mask);
        }
        public Integer(ulong val)
        {
            infinit = false;
            negative = false;
            impossible = false;
            ints = null;
            uint valhi = (uint)(val >> 32);
            this.ints = new uint[valhi == 0 ? 1 : 2];
            if (valhi != 0)
            {
                this.ints[1] = (uint)(val >> 32);
            }
            this.ints[0] = (uint)(val & mask);
        }
        public static implicit operator Integer(int n)
        {
            return new Integer((long)n);
        }
        public static implicit operator Integer(long y)
        {
            return new Integer(y);
        }
        /// <summary>
        /// More than two words throws; the sign is applied to the assembled magnitude.
        /// </summary>
        public static explicit operator long(Integer y)
        {
            if (y.ints.Length > 2)
            {
                throw new ArithmeticException("Too large integer for Int64");
            }
            else if (y.ints.Length == 1)
            {
                if (!y.negative)
                {
                    return y.ints[0];
                }
                else
                {
                    return -((long)y.ints[0]);
                }
            }
            long x = y.ints[1];
            x <<= 32;
            x += y.ints[0];
            if (!y.negative)
            {
                return x;
            }
            else
            {
                return -x;
            }
        }
        /// <summary>
        /// Sign is ignored: only the magnitude is returned.
        /// </summary>
        public static explicit operator ulong(Integer y)
        {
            if (y.ints.Length > 2)
            {
                throw new ArithmeticException("Too large integer for UInt64");
            }
            else if (y.ints.Length == 1)
            {
                return y.ints[0];
            }
            ulong x = y.ints[1];
            x <<= 32;
            x += y.ints[0];
            return x;
        }
        /// <summary>
        /// dangerous!!!
        /// hexi hexi for overflow 53 usefull bites
        /// </summary>
        /// <param name="y"></param>
        public static explicit operator double(Integer y)
        {
            int s = 0;
            if (y.ints.Length > 2)
            {
                // The value is shifted right so that 57 to 64 significant bits remain as a ulong:
                // a top word with fewer bits is shifted less. The power of two is put back with Math.Pow.
                s = 32 * (y.ints.Length - 3);
                if ((y.ints[y.ints.Length - 1] & 0xff000000) != 0)
                {
                    s += 32;
                }
                else if ((y.ints[y.ints.Length - 1] & 0xff0000) != 0)
                {
                    s += 24;
                }
                else if ((y.ints[y.ints.Length - 1] & 0xff00) != 0)
                {
                    s += 16;
                }
                else if ((y.ints[y.ints.Length - 1] & 0xff) != 0)
                {
                    s += 8;
                }
            }
            // For up to two words s stays 0 and the value converts directly. The ulong then rounds
            // to the 53-bit double mantissa before scaling by 2^s.
            double x = (ulong)(y >> s);
            x *= Math.Pow(2, s);
            if (!y.negative)
            {
                return x;
            }
            else
            {
                return -x;
            }
        }
        /// <summary>
        /// Computes n! / (m!(n-m)!) as the product from n down to just above max(m, n-m), divided
        /// by the factorial of the count of factors taken. For 5 and 2, nn becomes 5*4 = 20 and nn2
        /// becomes 2, giving 10; for 6 and 3 it is 120 / 6 = 20.
        /// </summary>
        public static Integer Binomial(Integer n, Integer m)
        {
            if (n < 0 || m < 0 || m > n)
            {
                throw new ArithmeticException("Binomial parameter fault");
            }
            if (n == 0 || m == 0 || m == n)
            {
                return new Integer(1);
            }
            Integer nn = n;
            Integer n1 = n - 1;
            Integer nm = n - m;
            Integer nn2 = 1;
            Integer mi = 1;
            if (nm < m)
            {
                nm = m;
            }
            while (n1 > nm)
            {
                nn *= n1;
                n1--;
                mi++;
                nn2 *= mi;
            }
            nn /= nn2;
            return nn;
        }
        /// <summary>
        /// ints statement
        /// </summary>
        public uint[] Ints { get { return ints; } }
        /// <summary>
        /// Divides both values by each of the first 20 primes as long as both are divisible, so 12
        /// and 18 become 2 and 3.
        /// </summary>
        public static void GCD(ref Integer D, ref Integer N)
        {
            Integer primeno;
            for (int i = 0; i < 20; i++)
            {
                primeno = Prime(i);
                while (D % primeno == 0 && N % primeno == 0)
                {
                    D = D / primeno;
                    N = N / primeno;
                }
            }
        }
        /// <summary>
        /// Multiplies every prime present in both factorizations, raised to the smaller exponent;
        /// 360 and 84 share 2^2 and 3, giving 12.
        /// </summary>
        public static Integer GCD(Integer n, Integer m)
        {
            Collection<factor> nfactors, mfactors;
            Factorize(n, out nfactors);
            Factorize(m, out mfactors);
            Collection<factor> common = new Collection<factor>();
            foreach (factor nf in nfactors)
            {
                foreach (factor mf in mfactors)
                {
                    if (nf.num == mf.num)
                    {
                        common.Add(new factor(nf.num, nf.pow < mf.pow ? nf.pow : mf.pow));
                    }
                }
            }
            Integer gcdo = new Integer(1);
            foreach (factor f in common)
            {
                gcdo *= Pow(f.num, f.pow);
            }
            return gcdo;
        }
        /// <summary>
        /// Shared primes take the larger exponent, and primes found in only one factorization are
        /// appended with their own exponent. For 360 and 84 this gives 2^3, 3^2, 5 and 7, which is
        /// 2520.
        /// </summary>
        public static Integer LCM(Integer n, Integer m)
        {
            Collection<factor> nfactors, mfactors;
            Factorize(n, out nfactors);
            Factorize(m, out mfactors);
            Collection<factor> common = new Collection<factor>();
            foreach (factor nf in nfactors)
            {
                foreach (factor mf in mfactors)
                {
                    if (nf.num == mf.num)
                    {
                        common.Add(new factor(nf.num, nf.pow > mf.pow ? nf.pow : mf.pow));
                    }
                }
            }
            bool inserted;
            foreach (factor nf in nfactors)
            {
                inserted = false;
                foreach (factor f in common)
                {
                    if (nf.num == f.num)
                    {
                        inserted = true;
                    }
                }
                if (!inserted)
                {
                    common.Add(new factor(nf.num, nf.pow));
                }
            }
            foreach (factor mf in mfactors)
            {
                inserted = false;
                foreach (factor f in common)
                {
                    if (mf.num == f.num)
                    {
                        inserted = true;
                    }
                }
                if (!inserted)
                {
                    common.Add(new factor(mf.num, mf.pow));
                }
            }
            Integer lcmo = new Integer(1);
            foreach (factor f in common)
            {
                lcmo *= Pow(f.num, f.pow);
            }
            return lcmo;
        }
        public override bool Equals(object obj)
        {
            // Equality is the value comparison of ==, so trimmed and untrimmed forms of one value
            // compare equal.
            return obj is Integer && this == (Integer)obj;
        }
        public override int GetHashCode()
        {
            // The hash comes from the full decimal conversion, so every call pays for the chunked
            // division in ToString.
            return ToString().GetHashCode();
        }
    }
}
