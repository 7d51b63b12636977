/*
 * Enumerates Pythagorean triples from two integer parameters and builds text reports about them,
 * which Test, the only public method, gathers into one string, writes to a file and shows in a
 * maximized window. PythagoreanTriplet turns (n, k) into a triple. The primality and reduction
 * helpers use the shared prime table in prms to decide whether a triple is primitive or to divide
 * out its common factor. The count, table and location methods loop over n and k until the
 * hypotenuse passes a bound. Several helpers fill prms when they find it null, with primes below
 * 10000 or 1000 depending on the helper; Test fills it with primes below 1000 before anything
 * else.
 */
namespace PrileVel
{
    public class Pythagoras
    {
        /// <summary>
        /// Ascending primes from primes(); null until a method assigns it, then reused by later
        /// calls on this instance.
        /// </summary>
        private int[] prms = null;

        /// <summary>
        /// Uses Euclid's formula with v = n and u = n + 2k + 1, so u - v is odd: a = 2uv, b = u² -
        /// v², c = u² + v². For n = 0 it instead yields the family with c - b = 1, e.g. k = 1 gives
        /// (3, 4, 5). Returns whether a² + b² equals c² as computed in int arithmetic.
        /// </summary>
        private  static bool PythagoreanTriplet(int n, int k, out int a, out int b, out int c)
        {
            if (n == 0)
            {
                a = 2*k+1;
                c = a + 2*k*k;
                b = c - 1;
            }
            else
            {
                // Example n = 1, k = 1: a = 2*1*4 = 8, c = 8 + 9 = 17, b = 17 - 2 = 15, giving (8,
                // 15, 17). For fixed n, c grows with k, which the enumeration loops rely on to
                // stop.
                a = 2*n * (2*k+n+1);
                c = a + (2*k+1)*(2*k+1);
                b = c - 2*n*n;
            }
            return (a*a+b*b==c*c);
        }

        /// <summary>
        /// Trial division: each candidate starts one above the previous prime and is incremented
        /// until no earlier prime divides it. Setting n = -1 restarts the check against all earlier
        /// primes. The loop ends once a prime reaches max or the array, sized max/2, is full, and
        /// the primes below max are copied into an array of exactly that length.
        /// </summary>
        private static int[] primes(int max)
        {
            // The local array shadows the prms field, so this method never touches the instance
            // table; its max/2 slots cap how many primes can be found.
            int[] prms = new int[max / 2];
            int i = 1;
            int n = 2;

            prms[0] = n;
            do
            {
                prms[i] = prms[i-1]+1;
                for (n = -1; ++n < i; )
                {
                    if ((prms[i] % prms[n]) == 0)
                    {
                        prms[i]++;
                        n = -1;
                    }
                }
                i++;
            }
            while ((i<prms.Length)&&prms[i-1]<max);
            // The last prime found may be max or above and is dropped. Example max = 10: the five
            // slots fill with 2, 3, 5, 7, 11, the loop ends, 11 is discarded and {2, 3, 5, 7} is
            // returned.
            if (prms[i-1] >= max) i--;

            int[] prmx = new int[i];
            for (n = 0; n < i; n++)
            {
                prmx[n] = prms[n];
            }

            return prmx;
        }

        /// <summary>
        /// Decides primitivity from the parameters alone: with u = n + 2k + 1 and v = n, gcd(u, v)
        /// = gcd(n, 2k + 1), so the triple is primitive unless an odd prime divides both n and 2k +
        /// 1. Scanning starts at index 1, skipping 2, because 2k + 1 is odd.
        /// </summary>
        private bool IsPrimitivePythagoreanTriplet(int n, int k)
        {
            int ix = 0;

            if (prms == null)
            {
                primes(10000);
            }

            // the result is considered true if the triangle parameters are co-prime

            while (prms[++ix] <= n)
            {
                // 2k + 1 - p is a multiple of 2p exactly when p divides 2k + 1, both being odd.
                // Example n = 3, k = 1: p = 3 divides 3 and (3 - 3) % 6 is 0, so false; the triple
                // is (36, 27, 45) = 9 * (4, 3, 5).
                if ((n % prms[ix] == 0)&&((2*k + 1 - prms[ix])%(2*prms[ix])==0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as a table prime smaller than val divides it, true otherwise; 1
        /// and 2 find no such prime and give true.
        /// </summary>
        private bool IsPrimitiveSinglet(int val)
        {
            int row = -1;

            if (prms == null)
            {
                prms = primes(10000);
            }

            while (++row<prms.Length && prms[row] < val)
            {
                if (val % prms[row] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when no table prime up to the smaller of a and b divides both a and b.
        /// </summary>
        private bool IsPrimitiveDuplet(int a, int b, int c)
        {
            int ix = -1;
            int x = (a < b) ? a : b;

            if (prms == null) prms = primes(10000);

            while (++ix < prms.Length && prms[ix] <= x)
            {
                if ((a % prms[ix] == 0)&&(b % prms[ix] == 0))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Same test over all three values, bounded by the smallest, since a common prime factor
        /// can't exceed it.
        /// </summary>
        private bool IsPrimitiveTriplet(int a, int b, int c)
        {
            int ix = -1;
            int x = (a < b) ? ((a < c) ? a : c) : ((b < c) ? b : c);

            if (prms == null) prms = primes(10000);

            while (++ix < prms.Length && prms[ix] <= x)
            {
                if ((a % prms[ix] == 0) 
                    && (b % prms[ix] == 0) 
                    && (c % prms[ix] == 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Divides a, b and c in place by each common table prime as often as it divides all three,
        /// and returns the product of what was removed, 1 for a primitive triple. Example (36, 27,
        /// 45): 3 divides twice, leaving (4, 3, 5) and returning 9.
        /// </summary>
        private int PrimitiveTriplet(ref int a, ref int b, ref int c)
        {
            int ix = -1;
            int n = 1;
            int x = (a<b)?((a<c)?a:c):((b<c)?b:c);

            if (prms == null) prms = primes(10000);

            while (++ix<prms.Length && prms[ix] <= x)
            {
                // A while rather than an if, so a repeated factor such as 3² is fully removed
                // before the next prime.
                while ((a % prms[ix] == 0)
                    && (b % prms[ix] == 0)
                    && (c % prms[ix] == 0))
                {
                    a = a / prms[ix];
                    b = b / prms[ix];
                    c = c / prms[ix];
                    n *= prms[ix];
                }
            }

            return n;
        }

        /// <summary>
        /// Formats n as its prime factorization, e.g. 12 gives "2^2*3", 7 gives "7" and 1 gives
        /// "1".
        /// </summary>
        private string PrimeString(int n)
        {
            int ix = -1;
            string s = "";

            if (prms == null) prms = primes(10000);

            // The bound uses n as it shrinks, so the scan stops once the cofactor is no larger
            // than the next prime. For 12, n is 3 after removing 2², so 3 is never tried here and
            // is appended below.
            while (++ix<prms.Length && prms[ix] < n)
            {
                if (n % prms[ix] == 0)
                {
                    int p = 0;
                    while (n % prms[ix] == 0)
                    {
                        n /= prms[ix];
                        p++;
                    }
                    if (p==1)
                    {
                        s += (string.IsNullOrEmpty(s) ? "" : "*") + prms[ix].ToString();
                    }
                    else
                    {
                        s += (string.IsNullOrEmpty(s) ? "" : "*") + prms[ix].ToString() + "^" + p.ToString();
                    }
                }
            }
            // The empty-string test covers a prime or 1, which no smaller prime divides, so the
            // result is never empty.
            if (n != 1 || string.IsNullOrEmpty(s))
            {
                s += (string.IsNullOrEmpty(s) ? "" : "*") + n.ToString();
            }
            return s;
        }

        /// <summary>
        /// Renders a grid with one row per k from kmn up to but not including kmx and one column
        /// per n from nmn to nmx inclusive. Each cell shows (a,b,c) when primitive, or otherwise
        /// the removed factor followed by the reduced triple, since PrimitiveTriplet rewrites a, b
        /// and c in place.
        /// </summary>
        private string PythagoreanTable(int nmn, int nmx, int kmn, int kmx)
        {
            int a, b, c;
            string s = "k\\n";

            for (int n = nmn; n <= nmx; n++)
            {
                s += "         "+n.ToString("d3") + "        "; 
            }
            s += "\r\n";

            for (int k = kmn; k < kmx; k++)
            {
                s += k.ToString("d3") + " ";
                for (int n = nmn; n <= nmx; n++)
                {

                    if (Pythagoras.PythagoreanTriplet(n, k, out  a, out  b, out  c))
                    {
                        int npt = 1;
                        if ((npt = this.PrimitiveTriplet(ref a, ref  b, ref  c)) == 1)
                        {
                            s = s + "(" + a.ToString("d5") + "," + b.ToString("d5") + "," + c.ToString("d5") + ")";
                        }
                        else
                        {
                            s = s + npt.ToString("d2") + "*[" + a.ToString("d4") + "," + b.ToString("d4") + "," + c.ToString("d4") + "]";
                        }
                    }
                    s += ((n == nmx) ? "\r\n" : "|");
                }
            }
            return s + "\r\n";
        }

        /// <summary>
        /// Writes pre, c and its count of primitive triples, then one term per division step: the
        /// prime, the quotient and both their counts. Example c = 65: count 4, then "(5 * 13) 1 *
        /// 1"; the bound is the shrinking c, so 13 itself is not tried.
        /// </summary>
        private string PythagoreanCount(string pre, int c)
        {
            int ix = -1;
            string cs = pre + c.ToString("D4") + ":" + this.PythagoreanCount(c).ToString()+" = ";


            if (prms == null) prms = primes(10000);

            while (++ix<prms.Length && prms[ix] < c)
            {
                while (c % prms[ix] == 0)
                {
                    c /= prms[ix];
                    cs += pre+"\t(" + prms[ix].ToString() + " * " + c.ToString() + ") " + this.PythagoreanCount(prms[ix]).ToString() + " * " + this.PythagoreanCount(c).ToString();
                };
            }

            return cs;
        }

         /// <summary>
         /// Counts primitive triples with n ≥ 1 whose hypotenuse divides c. Example c = 25:
         /// hypotenuses 5 (n = 1, k = 0) and 25 (n = 3, k = 0, triple (24, 7, 25)) qualify, giving
         /// 2.
         /// </summary>
         private int PythagoreanCount(int c)
        {
            int a, b, k, nc = 0;

            // The k = 0 triple has the smallest hypotenuse for its n, so once it passes c no later
            // n can qualify; the inner loop ends likewise because the hypotenuse grows with k.
            // Here k receives the hypotenuse.
            for (int n = 0; Pythagoras.PythagoreanTriplet(++n, 0, out  a, out  b, out  k) && k <= c; )
            {
                for (int ix = -1; Pythagoras.PythagoreanTriplet(n, ++ix, out  a, out  b, out k) && k <= c; )
                {
                    if (IsPrimitivePythagoreanTriplet(n, ix) && ((c % k) == 0))
                    {
                        nc++;
                    }
                }
            }
            return nc;
        }

        /// <summary>
        /// Lists the triples PythagoreanCount counts for c, numbered, each with its parameters, the
        /// multiplier c/k scaling it to hypotenuse c, and that multiplier factored; for c = 25 the
        /// multipliers are 5 for (4, 3, 5) and 1 for (24, 7, 25).
        /// </summary>
        private string PythagoreanTable(int c)
        {
            string s="";
            int a, b, k;
            int pc = 0;

            for (int n = 0; Pythagoras.PythagoreanTriplet(++n, 0, out  a, out  b, out  k) && k <= c; )
            {
                for (int m = -1; Pythagoras.PythagoreanTriplet(n, ++m, out  a, out  b, out k) && k <= c; )
                {
                    if (IsPrimitivePythagoreanTriplet(n, m) && ((c % k) == 0))
                    {
                        s += "\r\n" + "\t" + (++pc).ToString("d2") + " : ";

                        s = s + "PT([" + n.ToString("d2") + "," + m.ToString("d2") + "]) ";
                        s = s + (c / k).ToString("d4") + " * [" + a.ToString("d4") + "," + b.ToString("d4") + "," + k.ToString("d4") + "]";
                        s = s + "\t" + (c / k).ToString("d4") + " = " + this.PrimeString(c / k);
                    }
                }
            }
            return "triplets with c = " + c.ToString() + " = " + this.PrimeString(c) + " : " + s + "\r\n";
            
        }

        /// <summary>
        /// For each threshold x in cmx and each primitive hypotenuse h below x, counts h in Np and
        /// adds ⌊(x-1)/h⌋ to N(&lt;x) and ⌊x/h⌋ to N(&lt;=x), the number of multiples, i.e. scaled
        /// triples included.
        /// </summary>
        private string PythagoreanTable(int[] cmx)
        {
            int a, b, c;
            int[] p = new int[cmx.Length];
            int[] n = new int[cmx.Length];
            int[] t = new int[cmx.Length];
            
            for (int j=0; j<cmx.Length; j++)
            {
                p[j] = n[j] = t[j] = 0;
            }
                
            // Enumeration stops at hypotenuses above the last element, so counts are complete only
            // when that element is the largest threshold.
            for (int j = 0; Pythagoras.PythagoreanTriplet(++j, 0, out  a, out  b, out  c) && c <= cmx[cmx.Length-1]; )
            {
                for (int ix = -1; Pythagoras.PythagoreanTriplet(j, ++ix, out  a, out  b, out c) && c <= cmx[cmx.Length - 1]; )
                {
                    if (IsPrimitivePythagoreanTriplet(j, ix))
                    {
                        for (int k=0; k<cmx.Length; k++)
                        {
                            if (c < cmx[k])
                            {
                                p[k]++;
                                // Example x = 26: primitive hypotenuses below it are 5, 13, 17,
                                // 25, so Np = 4, N(<x) = 5 + 1 + 1 + 1 = 8 and N(<=x) = 5 + 2 + 1
                                // + 1 = 9.
                                n[k] += ((cmx[k]-1) / c);
                                t[k] += (cmx[k] / c);
                            }
                     }
                    }
                }
            }
                
             string s = "f(x)\\x ";
             for (int i = 0; i < cmx.Length; i++)
             {
                 s = s + cmx[i].ToString("d5")+"  ";

             }
             s += "\r\n";

             s += " N(<x) ";
             for (int i = 0; i < cmx.Length; i++)
             {
                 s = s + n[i].ToString("d5") + "  ";

             }
             s += "\r\n";

            s += "N(<=x) ";
            for (int i = 0; i < cmx.Length; i++)
            {
                s = s + t[i].ToString("d5") + "  ";

            }
             s += "\r\n";


             s += " Np(x) ";
             for (int i = 0; i < cmx.Length; i++)
             {
                 s = s + p[i].ToString("d5") + "  ";

             }
             return s + "\r\n";
        }
        /// <summary>
        /// Finds c = k² + u² with 1 ≤ k &lt; u and u - k odd, which are the parameters
        /// PythagoreanTriplet needs for hypotenuse c: n = k and (u - k - 1)/2. Both k and u stay
        /// below 100. The first match also writes c as a heading, and b marks that a trailing
        /// newline is due.
        /// </summary>
        private string PythagoreanLocations(int c)
        {
            string s = "";
            bool b = false;
            int k = 0;
            int pc = 0;

            while ((++k < 100) && ((c - k * k) >= (k + 1) * (k + 1)))
            {
                int ix = -1;

                // Empty body: ix stops at the smallest value whose square reaches c - k², or at
                // 100.
                while ((++ix < 100) && (ix * ix < (c - k * k)))
                {
                }

                // Example c = 25: k = 1 and 2 leave 24 and 21, not squares; k = 3 leaves 16 = 4²
                // and 4 - 3 - 1 = 0 is even, giving [03,00] and (24, 7, 25). (15, 20, 25) is not
                // found here; PythagoreanLocations2 reaches it through 5 * 5.
                if ((ix*ix == (c - k * k)) && ((ix - k - 1) % 2 == 0))
                {
                     if (!b)
                    {
                        s += c.ToString("d4") + "\r\n\t" + (++pc).ToString() + "[" + k.ToString("d2") + "," + ((ix - k - 1) / 2).ToString("d2") + "] ";
                    }
                    else
                    {
                        s += "\r\n\t" + (++pc).ToString() + "[" + k.ToString("d2") + "," + ((ix - k - 1) / 2).ToString("d2") + "] ";
                    }
                    int a,b2,c2;
                    Pythagoras.PythagoreanTriplet(k, (ix - k - 1) / 2, out  a, out b2, out c2);
                    int npt = 1;
                    if ((npt = this.PrimitiveTriplet(ref a, ref  b2, ref  c2)) == 1)
                    {
                        s = s + "(" + a.ToString("d5") + "," + b2.ToString("d5") + "," + c2.ToString("d5") + ")";
                    }
                    else
                    {
                        s = s + npt.ToString("d2") + "*[" + a.ToString("d4") + "," + b2.ToString("d4") + "," + c2.ToString("d4") + "]";
                    }
                    
                    b = true;
                }
            }
            if (b)
            {
                s += "\r\n";
            }
            return s;
        }

        /// <summary>
        /// Prints the decompositions of c, then for each table prime p &lt; c dividing c those of
        /// c/p found recursively, prefixed with "p * ". A quotient reachable along several factor
        /// orders is printed once per path; with 325, the decompositions of 5 appear under both 65
        /// and 25.
        /// </summary>
        private string PythagoreanLocations2(int c)
        {
            if (prms == null) prms = primes(1000);

            string s = PythagoreanLocations(c);
            for (int k = -1; ++k < prms.Length && prms[k] < c; )
            {
                string sub;
                if (c % prms[k] == 0 && (sub = this.PythagoreanLocations2(c / prms[k])) != "")
                {
                    s += prms[k].ToString()+" * " + sub;
                }
            }
            return s;
        }


        /// <summary>
        /// Derives the primitive-triple count from the factorization instead of enumerating: a
        /// prime's count comes from PythagoreanCount, and for val = p^e * r with p the smallest
        /// prime factor it returns A + (2A + 1) * C, where A = e * ptc(p) and C = ptc(r), or 0 when
        /// r is 1.
        /// </summary>
        private int ptc(int val)
        {
            if (prms == null) prms = primes(1000);

            for (int ix = -1; ++ix<prms.Length && prms[ix] <= val; )
            {
                if (val == prms[ix])
                {
                    return this.PythagoreanCount(val);
                }
                else
                {
                    if (val % prms[ix] == 0)
                    {
                        int n=0;
                        while (val % prms[ix] == 0)
                        {
                            val /= prms[ix];
                            n++;
                        }
                        // Example val = 65: p = 5, e = 1, A = 1, r = 13 with ptc 1, so 1 + 3 * 1 =
                        // 4, matching PythagoreanCount(65).
                        int a = n * ptc(prms[ix]);
                        int ao = (val == 1) ? 0 : ptc(val);
                        return a+(2*a+1)*ao;
                    }
                }
            }
            // Reached when no table prime up to val equals or divides it, as for val = 1.
            return -1;
        }

        /// <summary>
        /// Builds one report string in fixed sections, writes it to a file in the working
        /// directory, then shows that file in a window and returns once it is closed.
        /// </summary>
        public void Test()
        {
            string s = "";

            int px = 1000;

            // Fills the shared table with primes below 1000 before any helper can, so every later
            // call here uses that smaller table.
            if (prms == null) prms = primes(px);

            int val = 65;
            s += this.PythagoreanTable(val);

            s += "ptc(" + val.ToString() + ") = " + this.ptc(val).ToString() + "\r\n\r\n";

            for (int j = 1; j < 10; j++)
            {
                for (int k = 0; k < 10; k++)
                {
                    // Grid of j² + k² for j 1..9 and k 0..9, ten values per row.
                    s += (((j * j) + (k * k)).ToString("d4") + ((k < 9) ? " " : "\r\n"));
                }
            }
            s += "\r\n";
            for (int j = 1; j < 10; j++)
            {
                s += (((j * j) + 1).ToString("d4") + ((j < 9) ? " " : "\r\n"));
            }

            foreach (int i in new int[] { 25, 35, 65, 325, 5525, 9425 })
            {
                s += this.PythagoreanTable(i);
                s += this.PythagoreanLocations2(i);
            }

            s += "\r\n";

            {
                int i;
                int cnt;
                int j;

                for (i= 0; i < 10; i++)
                {
                    s += i.ToString("d2") + " : ";

                    for (j = 1; j < 10; j++)
                    {
                        // The hypotenuse PythagoreanTriplet gives for n = j and k = i, i.e. (2i +
                        // 1 + j)² + j².
                        cnt = 2 * j * (2 * i + j + 1) + (2*i+1) * (2*i+1); 
                        s += cnt.ToString("d4") + ((j < 9) ? " , " : "\r\n");
                    }
                }
                s += "\r\n";

                for (j = 1; j < 10; j++)
                {
                    // 2j² + 2j + 1 = j² + (j + 1)², the k = 0 hypotenuse for n = j, printed with
                    // its factorization.
                    int k = 2*(j * j)+2*j+1;
                    s += k.ToString()+"="+this.PrimeString(k) + ((j < 9) ? "," : "\r\n");
                }
                {
                    string t = "";
                    s += "\r\n\r\nPrime numbers (singlet triplets)\r\n";
                    // Primes with count 1 are listed plainly; other positive counts go into a
                    // braced list appended afterwards.
                    for (i = 0; i < prms.Length; i++)
                    {
                        int n = this.PythagoreanCount(prms[i]);
                        if (n == 1)
                        {
                            s += prms[i].ToString()+" ";
                        }
                        else if (n > 0)
                        {
                            t += "{"+n.ToString() + " : " + prms[i].ToString() + "} ";
                        }
                    }
                    if (!string.IsNullOrEmpty(t))
                    {
                        s += "\r\n" + t;
                    }
                    s += "\r\n\r\n";
                }

                for (i = 0; i < 40; i++)
                {
                    s += "\r\nPrime number " + prms[i].ToString() + " count " + this.PythagoreanCount(prms[i]).ToString() + "\r\n\t";
                    int cntpr = 0;
                    // For the first 40 primes, counts each product p_i * p_j2 with j2 ≥ i, so each
                    // pair and square appears once, wrapping after every fifth entry.
                    for (int j2 = i;  j2<40; j2++)
                    {
                        if ((cnt = this.PythagoreanCount(prms[i] * prms[j2])) > 0)
                        {
                            s += "{" + cnt.ToString("d2") + " : " + prms[i].ToString("d4") + "*" + prms[j2].ToString("d4") + ((++cntpr % 5 == 0) ? "}\r\n\t" : "} ");
                        }
                    }
                }
                s += "\r\n";
            }


            using (System.IO.StreamWriter f = new System.IO.StreamWriter("PythagoreanTriplets.rtf"))
            {
                f.Write(s);
            }

            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            {
                System.Windows.Forms.RichTextBox tb = new System.Windows.Forms.RichTextBox();
                tb.Dock = System.Windows.Forms.DockStyle.Fill;
                // The report was written as plain text, so it is loaded as such whatever the
                // file's extension.
                tb.LoadFile("PythagoreanTriplets.rtf", System.Windows.Forms.RichTextBoxStreamType.PlainText);
                form.Controls.Add(tb);

                // Blocks until the window is closed; a form shown modally is not disposed on close, so
                // it is disposed here.
                form.ShowDialog();
                form.Dispose();
            }

        }

    }
 }
