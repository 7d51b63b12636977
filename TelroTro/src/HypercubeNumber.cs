/*
 * Wraps a Numeric<U> value of type T and gives it arithmetic, comparison and equality operators.
 * Each operator builds Numeric<U> operands from the wrapped values, applies Numeric<U>'s own
 * operator and wraps the result in a new instance. Values can come from an int, a Numeric<U>,
 * another instance, or a digit string in a radix up to 36. Two static settings shared by every
 * instance of the same T and U shape ToString output, and Digit splits a value into mixed-radix
 * places.
 */
using System;
using System.Collections.ObjectModel;

using PrileVel;



namespace TelroTro
{
    class HypercubeNumber<T,U> where T:Numeric<U>
    {
        /// <summary>
        /// Shared by all instances of this closed generic type; set through Base and Digits and
        /// read only by ToString.
        /// </summary>
        static int basis = 10;
        static int digits = 0;
        T n;

        public  T Value { get { return n; }  }

        public  HypercubeNumber(T k) { n = k; }
        /// <summary>
        /// Horner-style parse: each character's position in the table is its digit value,
        /// lower-cased first so "1F" and "1f" agree; for "1f" in radix 16 the total is 1*16+15 =
        /// 31. The sum is kept in an int before conversion.
        /// </summary>
        public  HypercubeNumber(string digs,int rdx) { int total=0;
                                                       for (int i=0;i<digs.Length;i++) 
                                                         { total = (total * rdx)+"0123456789abcdefghijklmnopqrstuvwxyz".IndexOf(char.ToLowerInvariant(digs[i])); }
                                                        n = (T)new Numeric<U>(total);
            }

        public  HypercubeNumber(int k) { n =   (T)new Numeric<U>(k); }
        public HypercubeNumber(Numeric<U> k) { n =    (T)k; }
        public  HypercubeNumber(HypercubeNumber<T,U>  k) { n =(k.n)  as T; }
        public  T Mod(int d) {  return (this % d).n; }

        /// <summary>
        /// Mixed-radix split: dig[i] is the radix of place i, and places fill from the last to the
        /// first by taking the remainder and then dividing. With dig = [24,60,60] and value 3725,
        /// place 2 gets 5 (quotient 62), place 1 gets 2 (quotient 1) and place 0 gets 1, giving
        /// [1,2,5]. Whatever is left above place 0 is dropped, and an empty collection gives an
        /// empty array.
        /// </summary>
        public T[] Digit(Collection<HypercubeNumber<T,U>> dig)
        { T[] value = new T[dig.Count];
          HypercubeNumber<T,U> sub = new HypercubeNumber<T,U>(this);
          for (int i = value.Length - 1; i >= 0; i--)
          { value[i] = (sub % dig[i]).n;
              sub /= dig[i]; }
            return value;         
        }

        public override string ToString()

        { HypercubeNumber<T,U> sub = new HypercubeNumber<T, U>(n);
            // With digits at 0 the plain value string is returned; otherwise exactly digits
            // base-basis places are printed, most significant first, joined by dots. With basis 10
            // and digits 3, 123 gives "1.2.3", while 1234 gives "2.3.4" because higher places are
            // not printed.
            string result = "";
            if (digits == 0) result = n.ToString();
            else
            {
                for(int i=0;i<digits;i++)
                { result = (sub % basis).n.ToString() + (result != "" ? "." : "") + result;
                   sub =   sub / basis; }
            }

            return result;
        }

        public static  HypercubeNumber<T,U> operator ++(HypercubeNumber<T,U>  k) 
                      {Numeric<U> p = new Numeric<U>(k.n);
                       return new HypercubeNumber<T, U>(p++); }

        /// <summary>
        /// Parses ToString's output, so the result depends on the current Base and Digits settings.
        /// </summary>
        public static explicit operator long(HypercubeNumber<T,U> y) { return long.Parse(y.ToString());}

        /// <summary>
        /// Every arithmetic operator follows one pattern: both sides become Numeric&lt;U&gt;,
        /// Numeric&lt;U&gt;'s operator does the work, and the result is wrapped; int operands go
        /// through Numeric&lt;U&gt;'s int constructor.
        /// </summary>
        public static HypercubeNumber<T,U> operator +(HypercubeNumber<T,U> k,HypercubeNumber<T ,U> l) 
             { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) + new Numeric<U>(l.n)); }

        public static HypercubeNumber<T,U> operator +(HypercubeNumber<T,U> k, int l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) + new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator +(int l, HypercubeNumber<T,U> k) { return new HypercubeNumber<T,U>(new Numeric<U>(l) + new Numeric<U>(k.n)); }

        public static HypercubeNumber<T,U> operator -(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) - new Numeric<U>(l.n)); }

        public static HypercubeNumber<T,U> operator -(HypercubeNumber<T,U> k, int l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) - new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator -(int l, HypercubeNumber<T,U> k) { return new HypercubeNumber<T,U>(new Numeric<U>(l) - new Numeric<U>(k.n)); }

   
        public static HypercubeNumber<T,U> operator *(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n )* new  Numeric<U>(l.n)); }

        public static HypercubeNumber<T,U> operator *(HypercubeNumber<T,U> k, T l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) * new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator *(HypercubeNumber<T,U> k,  int l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) * new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator %(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) % new Numeric<U>(l.n)); }

        public static HypercubeNumber<T,U> operator %(HypercubeNumber<T,U> k, T l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) % new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator %(HypercubeNumber<T,U> k, int l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) % new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator /(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) / new  Numeric<U>(l.n)); }

        public static HypercubeNumber<T,U> operator /(HypercubeNumber<T,U> k, T l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) / new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator /(HypercubeNumber<T,U> k,  int l) { return new HypercubeNumber<T,U>(new Numeric<U>(k.n) / new Numeric<U>(l)); }

        public static HypercubeNumber<T,U> operator /(int l, HypercubeNumber<T,U> k) { return new HypercubeNumber<T,U>(new Numeric<U>(l) / new Numeric<U>(k.n)); }

        public static bool operator ==(HypercubeNumber<T,U> k, T l) { return k.Value == l; }

        public static bool operator !=(HypercubeNumber<T,U> k, T l) { return !k.Equals(l); }

        public static bool operator ==(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return k.Value == l.Value; }

        public static bool operator !=(HypercubeNumber<T,U> k, HypercubeNumber<T,U> l) { return k.Value != l.Value; }

        /// <summary>
        /// Only a null argument yields a result (1); any other value throws ArgumentException.
        /// </summary>
        public int CompareTo(T obj)
        {
            if (obj == null) return 1;

            throw new ArgumentException("obj not HypercubeNumber");
        }
        
        /// <summary>
        /// Changes the radix ToString uses for every instance with this T and U.
        /// </summary>
        public static void Base(int bas) {basis=bas;}
        public static void Digits(int dig) { digits = dig; } 

        /// <summary>
        /// Ordering is delegated to Numeric&lt;U&gt;'s comparison operators on the two wrapped
        /// values.
        /// </summary>
        public static bool operator <(HypercubeNumber<T, U> k, HypercubeNumber<T, U> l)
        {
            Numeric<U> p = new Numeric<U>(k.n);
            Numeric<U> q = new Numeric<U>(l.n);
            return p < q;
        }

        public static bool operator >(HypercubeNumber<T, U> k, HypercubeNumber<T, U> l) { Numeric<U> p = new Numeric<U>(k.n); Numeric<U> q = new Numeric<U>(l.n); return p > q; }




        public override int GetHashCode() { return base.GetHashCode();}


        /// <summary>
        /// A T argument is judged through CompareTo; anything else falls back to object's reference
        /// equality, which matches the base hash returned by GetHashCode.
        /// </summary>
        public  override  bool  Equals(Object obj)
        {

            if (obj is T)
            {
              
                return (this.CompareTo((T)obj) == 0);
            }
            return   base.Equals(obj);

        }
    }

    }
