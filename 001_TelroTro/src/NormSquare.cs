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

        public static bool operator >(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square > n2.square;

        public static bool operator <(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square < n2.square;

        public static bool operator ==(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square == n2.square;

        public static bool operator !=(NormSquare<T, U> n1, NormSquare<T, U> n2) => n1.square != n2.square;
    }
}
