using System.IO;

namespace TelroTro
{
    /// <summary>
    /// A square (or cube) in its normal position (^ 'N'), with its qualification. Squares compare
    /// by their numbers in that position, so the variants of one square are equal.
    /// </summary>
    internal class NormSquare<T, U> where T : Numeric<U>
    {
        public string name;
        public string qual;             // qualification text of the normal square
        public bool trilimit;           // its triagonals sum too (no "not-3-agonal")
        Hypercube<T, U> square;

        public NormSquare(string name, Hypercube<T, U> cube)
        {
            this.name = name;
            square = cube ^ 'N';
            qual = square.QualificationString();
            trilimit = qual.IndexOf("not-3-agonal") < 0;
        }

        /// <summary>
        /// Writes the numbers of the normal square and ends the line.
        /// </summary>
        public void WriteSquare(StreamWriter sw)
        {
            sw.WriteLine(square.QString());
        }

        /// <summary>
        /// Above 0 when n1 has the higher Dim, or the same Dim and the higher Order: cubes of another
        /// shape are ordered by these first, so that normalize's insertion sort has one order.
        /// </summary>
        static int Shape(NormSquare<T, U> n1, NormSquare<T, U> n2) =>
            n1.square.Dim != n2.square.Dim ? n1.square.Dim - n2.square.Dim : n1.square.Order - n2.square.Order;

        public static bool operator >(NormSquare<T, U> n1, NormSquare<T, U> n2) => Shape(n1, n2) > 0 || Shape(n1, n2) == 0 && n1.square > n2.square;

        public static bool operator <(NormSquare<T, U> n1, NormSquare<T, U> n2) => Shape(n1, n2) < 0 || Shape(n1, n2) == 0 && n1.square < n2.square;

        public static bool operator ==(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square == n2.square;

        public static bool operator !=(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square != n2.square;
    }
}
