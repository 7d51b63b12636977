/*
 * Wraps one int in a reference type with arithmetic, equality and ordering operators; U appears
 * only in type tests and the error message, so Numeric<A> and Numeric<B> never compare equal or
 * order against each other. Binary operators return new instances, while ++ changes the instance
 * it is given.
 */
using System;

namespace TelroTro
{
    public class Numeric<U> : IComparable
    {
        private int n;
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Same closed type compares by the wrapped int; anything else, null included, falls to
            // reference equality and yields false.
            if (obj is Numeric<U>)
            {
                return n.Equals(((Numeric<U>)obj).n);
            }
            return base.Equals(obj);
        }

        public override string ToString()
        {
            return n.ToString();
        }

        public int CompareTo(object obj)
        {
            if (obj is Numeric<U>)
            {
                return n.CompareTo(((Numeric<U>)obj).n);
            }

            // Null and Numeric values with a different type argument land here too.
            throw new ArgumentException("obj not Numeric<" +
                typeof(U) + ">");
        }

        public Numeric(int k)
        {
            n = k;
        }

        public Numeric(Numeric<U> k)
        {
            n = k.n;
        }

        public static Numeric<U> operator ++(Numeric<U> k)
        {
            // Mutates the shared object: after b = a; a++; both a and b read one higher, and a
            // postfix result refers to that same updated object.
            k.n++;
            return k;
        }

        public static Numeric<U> operator +(Numeric<U> k,
            Numeric<U> l)
        {
            return new Numeric<U>(k.n + l.n);
        }

        public static Numeric<U> operator +(Numeric<U> k,
            int l)
        {
            return new Numeric<U>(k.n + l);
        }

        public static Numeric<U> operator -(Numeric<U> k,
            Numeric<U> l)
        {
            return new Numeric<U>(k.n - l.n);
        }

        public static Numeric<U> operator -(Numeric<U> k,
            int l)
        {
            return new Numeric<U>(k.n - l);
        }

        public static Numeric<U> operator *(Numeric<U> k,
            Numeric<U> l)
        {
            return new Numeric<U>(k.n * l.n);
        }

        public static Numeric<U> operator *(Numeric<U> k,
            int l)
        {
            return new Numeric<U>(k.n * l);
        }

        public static Numeric<U> operator /(Numeric<U> k,
            Numeric<U> l)
        {
            // Integer division truncates toward zero, e.g. 7 / 2 gives 3 and -7 / 2 gives -3; a
            // zero divisor throws DivideByZeroException.
            return new Numeric<U>(k.n / l.n);
        }

        public static Numeric<U> operator /(Numeric<U> k,
            int l)
        {
            return new Numeric<U>(k.n / l);
        }

        public static Numeric<U> operator %(Numeric<U> k,
            Numeric<U> l)
        {
            return new Numeric<U>(k.n % l.n);
        }

        public static Numeric<U> operator %(Numeric<U> k,
            int l)
        {
            return new Numeric<U>(k.n % l);
        }

        public static bool operator ==(Numeric<U> k,
            Numeric<U> l)
        {
            // Object.Equals counts two nulls as equal and one null as unequal before calling the
            // override.
            return Object.Equals(k, l);
        }

        public static bool operator !=(Numeric<U> k,
            Numeric<U> l)
        {
            return !Object.Equals(k, l);
        }

        public static bool operator <(Numeric<U> k,
            Numeric<U> l)
        {
            // Unlike ==, a null operand here throws NullReferenceException.
            return k.n < l.n;
        }

        public static bool operator >(Numeric<U> k,
            Numeric<U> l)
        {
            return k.n > l.n;
        }
    }
}
