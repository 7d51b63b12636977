/*
 * Square matrix of Rational entries stored as jagged rows, with exact arithmetic and an inverse
 * built from cofactors. SubMatrix removes one row and column. Determinant expands along the first
 * row and recurses on those minors. Adjunct signs each minor's determinant and transposes the
 * result. Inverse divides the adjunct by the determinant, and matrix division and ColVector
 * division go through it. Each minor recomputes its own determinant, so Inverse and ToString cost
 * on the order of Dim factorial. The operators size their result from the matrix operand, or from
 * the left one when both are matrices.
 */
using System;

namespace PrileVel
{
    public struct DimMatrix
    {
        private int _Dim;
        /// <summary>
        /// Array of row arrays. Copies of this struct share it, and the Matrix getter hands it out
        /// directly, so writes through Matrix change this matrix.
        /// </summary>
        private Rational[][] matrix;

        public int Dim
        {
            get { return _Dim; }
        }

        public Rational[][] Matrix
        {
            get { return matrix; }
        }

        /// <summary>
        /// unit true gives the identity and false the zero matrix; both fill every entry, so no
        /// element is left unset.
        /// </summary>
        public DimMatrix(int dim, bool unit)
        {
            _Dim = dim; // always quadratic
            matrix = new Rational[dim][];
            for (int i = 0; i < dim; ++i)
            {
                matrix[i] = new Rational[dim];
            }
            for (int i = 0; i < dim; ++i)
            {
                for (int j = 0; j < dim; ++j)
                {
                    matrix[i][j] = new Rational((Integer)((unit == true) ? (i == j ? 1 : 0) : 0));
                }
            }
        }
        /// <summary>
        /// Copies the top-left dim by dim block of src into new row arrays, so replacing entries of
        /// src later does not affect this matrix.
        /// </summary>
        public DimMatrix(int dim, Rational[][] src)
        {
            _Dim = dim; // always quadratic
            matrix = new Rational[dim][];
            for (int i = 0; i < dim; ++i)
            {
                matrix[i] = new Rational[dim];
            }
            for (int i = 0; i < dim; ++i)
            {
                for (int j = 0; j < dim; ++j)
                {
                    matrix[i][j] = src[i][j];
                }
            }
        }
        public DimMatrix(int dim, int[][] src)
        {
            _Dim = dim; // always quadratic
            matrix = new Rational[dim][];
            for (int i = 0; i < dim; ++i)
            {
                matrix[i] = new Rational[dim];
            }
            for (int i = 0; i < dim; ++i)
            {
                for (int j = 0; j < dim; ++j)
                {
                    matrix[i][j] = new Rational((Integer)src[i][j]);
                }
            }
        }

        /// <summary>
        /// Drops row k and column l. Rows below k move up by one and columns right of l move left
        /// by one. Example: SubMatrix(1,1) of a 3x3 keeps the four corners, and entry [2][2] lands
        /// at [1][1].
        /// </summary>
        public DimMatrix SubMatrix(int k, int l)
        {
            DimMatrix sub = new DimMatrix(Dim - 1, false);
            for (int i = 0; i < Dim; ++i)
            {
                for (int j = 0; j < Dim; ++j)
                {
                    if (i != k && j != l)
                        sub.matrix[(i > k ? i - 1 : i)][(j > l ? j - 1 : j)] = matrix[i][j];
                }
            }
            return sub;
        }

        /// <summary>
        /// Entry [j][i] gets the signed minor of [i][j], so the result is the transposed cofactor
        /// matrix; for [[a,b],[c,d]] it is [[d,-b],[-c,a]].
        /// </summary>
        public DimMatrix Adjunct()
        {
            DimMatrix adj = new DimMatrix(Dim, false);
            for (int i = 0; i < Dim; ++i)
            {
                for (int j = 0; j < Dim; ++j)
                {
                    adj.matrix[j][i] = (Integer)((((i + j) % 2) == 0) ? 1 : -1) * SubMatrix(i, j).Determinant();
                }
            }
            return adj;
        }

        /// <summary>
        /// Needs a nonzero determinant. Example: for [[2,0],[0,4]] the adjunct [[4,0],[0,2]]
        /// divided by 8 gives [[1/2,0],[0,1/4]].
        /// </summary>
        public DimMatrix Inverse()
        {
            return Adjunct() / Determinant();
        }

        // cofactor expansion along the first row
        public Rational Determinant()
        {
            // Recursion stops at 1x1; the empty minor of a 1x1 has determinant 1. The cost grows as
            // Dim factorial.
            if (Dim == 0)
                return new Rational((Integer)1);
            // Example for [[a,b],[c,d]]: l = 0 adds a·d and l = 1 subtracts b·c, giving ad − bc.
            if (Dim == 1)
                return matrix[0][0];

            Rational det = new Rational((Integer)0);
            int k = 0; // always first row
            for (int l = 0; l < Dim; ++l)
            {
                Rational a = matrix[k][l];             // lth element of row k
                Rational sub = SubMatrix(k, l).Determinant(); // det of sub matrix
                Rational tmp = sub * a;
                det += (Integer)(((k + l) % 2) == 0 ? 1 : -1) * tmp; // sign of cofactor * minor = signed term
            }
            return det;
        }

        #region operators

        public override bool Equals(object obj) { return base.Equals(obj); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static bool operator ==(DimMatrix x, DimMatrix y)
        {
            // Matrices of different sizes are unequal without any entry being compared.
            if (x.Dim != y.Dim)
                return false;
            for (int i = 0; i < y.Dim; ++i)
            {
                for (int j = 0; j < y.Dim; ++j)
                {
                    if (x.matrix[i][j] != y.matrix[i][j])
                        return false;
                }
            }
            return true;
        }
        public static bool operator !=(DimMatrix x, DimMatrix y)
        {
            return !(x == y);
        }
        /// <summary>
        /// The result starts as zeros, so += leaves exactly x times each entry.
        /// </summary>
        public static DimMatrix operator *(Rational x, DimMatrix y)
        {
            DimMatrix mul = new DimMatrix(y.Dim, false);
            for (int i = 0; i < y.Dim; ++i)
            {
                for (int j = 0; j < y.Dim; ++j)
                {
                    mul.matrix[i][j] += x * y.matrix[i][j];
                }
            }
            return mul;
        }
        public static DimMatrix operator *(DimMatrix x, Rational y)
        {
            return y * x;
        }
        /// <summary>
        /// Row-by-column product, cubic in Dim; y must be at least x.Dim square. Example:
        /// [[1,2],[3,4]] times [[0,1],[1,0]] gives [[2,1],[4,3]].
        /// </summary>
        public static DimMatrix operator *(DimMatrix x, DimMatrix y)
        {
            DimMatrix mul = new DimMatrix(x.Dim, false);
            for (int i = 0; i < x.Dim; ++i)
            {
                for (int j = 0; j < x.Dim; ++j)
                {
                    for (int k = 0; k < x.Dim; ++k)
                    {
                        mul.matrix[i][j] += x.matrix[i][k] * y.matrix[k][j];
                    }
                }
            }
            return mul;
        }
        public static DimMatrix operator +(DimMatrix x, DimMatrix y)
        {
            DimMatrix add = new DimMatrix(x.Dim, false);
            for (int i = 0; i < x.Dim; ++i)
            {
                for (int j = 0; j < x.Dim; ++j)
                {
                    add.matrix[i][j] = x.matrix[i][j] + y.matrix[i][j];
                }
            }
            return add;
        }
        public static DimMatrix operator -(DimMatrix x, DimMatrix y)
        {
            DimMatrix sub = new DimMatrix(x.Dim, false);
            for (int i = 0; i < x.Dim; ++i)
            {
                for (int j = 0; j < x.Dim; ++j)
                {
                    sub.matrix[i][j] = x.matrix[i][j] - y.matrix[i][j];
                }
            }
            return sub;
        }
        /// <summary>
        /// Divides every entry by the scalar y; Inverse uses this with the determinant.
        /// </summary>
        public static DimMatrix operator /(DimMatrix x, Rational y)
        {
            DimMatrix quo = new DimMatrix(x.Dim, false);
            for (int i = 0; i < x.Dim; ++i)
            {
                for (int j = 0; j < x.Dim; ++j)
                {
                    quo.matrix[i][j] += x.matrix[i][j] / y;
                }
            }
            return quo;
        }
        /// <summary>
        /// Right division, x times y's inverse, so y needs a nonzero determinant.
        /// </summary>
        public static DimMatrix operator /(DimMatrix x, DimMatrix y)
        {
            return x * y.Inverse();
        }

        public override string ToString()
        {
            // Computes the determinant on every call, so printing a large matrix is as slow as
            // Determinant.
            string res = "matrix dimension " + Dim.ToString() + " det = " + Determinant().ToString() + "\r\n";
            for (int i = 0; i < Dim; ++i)
            {
                for (int j = 0; j < Dim; ++j)
                {
                    res += "\t" + matrix[i][j].ToString();
                }
                res += "\r\n";
            }

            return res;
        }
        #endregion
    }
}
