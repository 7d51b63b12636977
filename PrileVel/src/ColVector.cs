/*
 * Holds a column of Rational values and the arithmetic on it: construction from zeros, arrays or
 * collections, multiplication by a DimMatrix, division by a matrix through its inverse, a dot
 * product with a RowVector, a cyclic cross product, and element-wise sum, difference and negation.
 * Each operator fills a fresh zero-filled ColVector and leaves its operands unchanged. Lengths
 * come from one operand's Dim and are not checked against the other.
 */
using System;
using System.Collections.ObjectModel;

namespace PrileVel
{
    public struct ColVector
    {
        private int _Dim;
        /// <summary>
        /// A reference type, so copies of this struct share one collection, and a
        /// default-initialized ColVector has it null.
        /// </summary>
        private Collection<Rational> vector;

        public int Dim
        {
            get { return _Dim; }
        }
        /// <summary>
        /// Hands out the live collection, so writes through it change this vector and every copy of
        /// it.
        /// </summary>
        public Collection<Rational> Vector
        {
            get { return vector; }
        }

        public ColVector(int dim)
        {
            _Dim = dim;
            vector = new Collection<Rational>();
            for (int i = 0; i < dim; ++i)
            {
                vector.Add(new Rational((Integer)0));
            }
        }
        /// <summary>
        /// Copies only the first dim entries of vc, so vc may be longer than dim but must not be
        /// shorter.
        /// </summary>
        public ColVector(int dim, Rational[] vc)
        {
            _Dim = dim;
            vector = new Collection<Rational>();
            for (int i = 0; i < dim; ++i)
            {
                vector.Add(vc[i]);
            }
        }
        public ColVector(int dim, Collection<Rational> vc)
        {
            _Dim = dim;
            vector = new Collection<Rational>();
            for (int i = 0; i < dim; ++i)
            {
                vector.Add(vc[i]);
            }
        }
        public ColVector(int dim, int[] vc)
        {
            _Dim = dim;
            vector = new Collection<Rational>();
            for (int i = 0; i < dim; ++i)
            {
                vector.Add(new Rational((Integer)vc[i]));
            }
        }

        /// <summary>
        /// Matrix times vector: entry i is the sum over j of row i of x times entry j of y.
        /// Example: [[1,2],[3,4]] times (5,6) gives (17,39).
        /// </summary>
        public static ColVector operator *(DimMatrix x, ColVector y)
        {
            ColVector res = new ColVector(y.Dim);
            for (int i = 0; i < x.Dim; ++i)
            {
                for (int j = 0; j < y.Dim; ++j)
                {
                    // += on an indexer reads the element, adds, and writes it back.
                    res.vector[i] += x.Matrix[i][j] * y.vector[j];
                }
            }
            return res;
        }

        #region operators

        public override bool Equals(object obj) { return base.Equals(obj); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static bool operator ==(ColVector x, ColVector y)
        {
            if (x.Dim != y.Dim)
                return false;
            for (int i = 0; i < x.Dim; ++i)
            {
                if (x.vector[i] != y.vector[i])
                    return false;
            }
            return true;
        }
        public static bool operator !=(ColVector x, ColVector y)
        {
            return !(x == y);
        }
        /// <summary>
        /// Returns y's inverse times x, which is the vector v with y·v = x when y's determinant is
        /// nonzero.
        /// </summary>
        public static ColVector operator /(ColVector x, DimMatrix y)
        {
            return y.Inverse() * x;
        }
        /// <summary>
        /// Dot product over x.Dim entries, e.g. (1,2,3) with (4,5,6) gives 32.
        /// </summary>
        public static Rational operator /(RowVector x, ColVector y)
        {
            Rational p = new Rational((Integer)0);
            for (int i = 0; i < x.Dim; ++i)
            {
                p += x.Vector[i] * y.vector[i];
            }
            return p;
        }
        /// <summary>
        /// Entry i combines the two entries after it, wrapping around; for Dim 3 this is the cross
        /// product, e.g. (1,0,0) with (0,1,0) gives (0,0,1).
        /// </summary>
        public static ColVector operator *(ColVector x, ColVector y)
        {
            ColVector v = new ColVector(x.Dim);
            for (int i = 0; i < x.Dim; ++i)
            {
                v.vector[i] = x.vector[(i + 1) % x.Dim] * y.vector[(i + 2) % x.Dim]
                            - x.vector[(i + 2) % x.Dim] * y.vector[(i + 1) % x.Dim];
            }
            return v;
        }

        public static ColVector operator +(ColVector x, ColVector y)
        {
            ColVector add = new ColVector(x.Dim);
            for (int i = 0; i < x.Dim; ++i)
            {
                add.vector[i] = x.vector[i] + y.vector[i];
            }
            return add;
        }
        public static ColVector operator -(ColVector x, ColVector y)
        {
            ColVector sub = new ColVector(x.Dim);
            for (int i = 0; i < x.Dim; ++i)
            {
                sub.vector[i] = x.vector[i] - y.vector[i];
            }
            return sub;
        }
        public static ColVector operator -(ColVector x)
        {
            ColVector neg = new ColVector(x.Dim);
            for (int i = 0; i < x.Dim; ++i)
            {
                neg.vector[i] = -x.vector[i];
            }
            return neg;
        }

        /// <summary>
        /// The header ends in CRLF; the entries follow on one line, each preceded by a tab.
        /// </summary>
        public override string ToString()
        {
            string res = "ColVector dimension " + Dim.ToString() + "\r\n";
            for (int i = 0; i < Dim; ++i)
            {
                res += "\t" + vector[i].ToString();
            }
            return res;
        }
        #endregion
    }
}
