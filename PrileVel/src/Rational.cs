/*
 * Represents exact rational numbers as a sign flag plus a mixed form made of Integer parts: whole
 * part Ipart, numerator Npart and denominator Dpart. Every constructor except the one taking a
 * single Integer passes these parts through fraction(), which carries whole units and reduces. The
 * operators rebuild the improper numerator Ipart*Dpart+Npart, combine values by cross-multiplying,
 * and hand the result to a constructor that splits it again. Exp and Log sum series until a term
 * drops to a tolerance set by the shared static digits. Bernoulli caches its results in a static
 * list that FaulHaber draws on. Calculate evaluates text expressions by recursive splitting,
 * turning part results back into text through ToString.
 */
using System;
using System.ComponentModel;

namespace PrileVel {
	/// <summary>
	/// Through the TypeConverter attribute on Rational, System.ComponentModel conversion goes to
	/// the string constructor; CanConvertFrom accepts no source type other than string.
	/// </summary>
	public class RationalTypeConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context,Type t) {
			return t==typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object val) {
			return new Rational((string) val);
		}
	}

	[TypeConverter(typeof(RationalTypeConverter))]
	public struct Rational {
		private bool Accurate;
		/// <summary>
		/// Prefix that ToString puts before inexact values and that the string constructor strips,
		/// so approximate text parses back.
		/// </summary>
		private string Aprox;

		/// <summary>
		/// Series tolerance for Exp and Log: 0 means 1/Accuracy, that is 1/1000000, and any other
		/// value n means 1/10^n; being static, it applies to every caller at once.
		/// </summary>
		public static int digits=0;
		private static Integer Accuracy=new Integer(1000000);
		/// <summary>
		/// Memo of Bernoulli numbers, with Berns[k] holding B(k); entries are appended only at
		/// index Count, so the list has no gaps.
		/// </summary>
		private static System.Collections.Generic.List<Rational> Berns=new System.Collections.Generic.List<Rational>();

		/// <summary>
		/// Optional label that Root sets to the approximate prefix when its result does not power
		/// back to its input; Root never clears it.
		/// </summary>
		public static System.Windows.Forms.Label Display=null;

		private bool negative;
		private Integer Ipart,Npart,Dpart;

		private static Rational Power(Rational x,Integer n) {
			// Rebuilds the improper numerator from the mixed form, e.g. 2 1/3 gives 3*2+1 = 7; the
			// sign of x goes with it into the power.
			Integer e=x.Dpart*x.Ipart+x.Npart;
			return new Rational(new Integer(0),Integer.Power(x.negative?-e:e,n,new Integer(1)),Integer.Power(x.Dpart,n,new Integer(1)));
		}

		/// <summary>
		/// Scales the signed numerator b of x by D^(n-1), where D is x's denominator, so x =
		/// b*D^(n-1)/D^n. The root of x is then the integer root of b*D^(n-1) divided by D, and
		/// that division happens after the Integer.Power calls. For example, x = 9/4 and n = 2 give
		/// 9*4 = 36, whose root is 6, and 6/4 = 3/2.
		/// </summary>
		public static Rational Root(Rational x,Rational n) {
			if (n.Dpart==0)
				throw new ArithmeticException("Rational Root "+n);

			Integer enumerator=n.Dpart*n.Ipart+n.Npart;
			Integer b=x.Dpart*x.Ipart+x.Npart;
			if (x.negative) b=-b;
			Integer rootmenot=b*Integer.Power(x.Dpart,enumerator-1,n.Dpart);			
			rootmenot=Integer.Power(rootmenot, n.Dpart ,enumerator);
			// A result that is not a number is returned without the division by D.
			if (!rootmenot.IsNumber())
				return new Rational(rootmenot);
			Rational y=new Rational(rootmenot);
			y/=x.Dpart;
			// The check raises y back to n and runs only when a label is set; an exact root leaves
			// the label as it was.
			if (Display != null && Power(y,n) != x)
				Display.Text="Approximately ";
			return y;
		}

		/// <summary>
		/// Computes x^(p/q) as the q-th root of x^p, where p is the improper numerator of n; e.g. n
		/// = 2 1/2 gives p = 5, q = 2. A negative n first inverts x: 4^(-1/2) becomes (1/4)^(1/2) =
		/// 1/2.
		/// </summary>
		public static Rational Power(Rational x,Rational n) {
			if (n.negative)
				return Power((Integer) 1/x,-n);
			Integer enumerator=n.Dpart*n.Ipart+n.Npart;
			Rational xn=Power(x,enumerator);  // pow(x,n.numerator)
			if (n.Npart==0)
				return xn;
			return Root(xn,new Rational(n.Dpart));  // pow(xn,(1/denominator))
		}

		/// <summary>
		/// Sums the Taylor series 1 + x + x^2/2! + ..., deriving each term from the last by
		/// multiplying by x/k; for x = 1 the added terms run 1, 1/2, 1/6, 1/24. The loop stops at
		/// the first term whose magnitude is at most the tolerance. For |x| above 1 the early terms
		/// grow, so it runs on until they fall again.
		/// </summary>
		public static Rational Exp(Rational x) {
			Integer no=new Integer(0); 
			Rational rtn=new Rational((Integer) 1);
			Rational accu=new Rational((Integer) 0,(Integer) 1,digits==0?Accuracy:Integer.Power(new Integer(10),new Integer(digits),new Integer(1)));
			Rational increase=new Rational((Integer) 0);

			increase=new Rational((Integer) 1);
			do {
				no+=1;
				increase*=x/no;
				rtn+=increase;
			}
			while (+increase>accu);
			return rtn;
		}

		public static Rational Log(Rational x) {
			// Uses ln x = 2*(z + z^3/3 + z^5/5 + ...) with z = (x-1)/(x+1); for x = 3, z = 1/2. For x
			// at or below 0 the terms never get small, so such x is refused.
			if (!(x>(Integer) 0))
				throw new ArithmeticException("Log argument error");
			Rational zi=(x-(Integer) 1)/(x+(Integer) 1);
			Integer teller=new Integer(1);
			Rational sum=new Rational(0); 
			Rational accu=new Rational((Integer) 0,(Integer) 1,digits==0?Accuracy:Integer.Power(new Integer(10),new Integer(digits),new Integer(1)));
			Rational tikkie=new Rational((Integer) 0);

			tikkie=zi;
			Rational z2=zi*zi;

			do {
				sum+=tikkie;
				// Turns z^k/k into z^(k+2)/(k+2): multiply by k, step k to k+2, multiply by z^2,
				// then divide by k+2; for z = 1/2 the first step goes from 1/2 to 1/24.
				tikkie*=teller;
				teller+=2;
				tikkie*=z2;
				tikkie/=teller;
			}
			while (+tikkie>accu);
			// The series gives half of ln x, so the sum is doubled; for x = 3, 2*(1/2 + 1/24 +
			// 1/160 + ...) nears 1.0986.
			sum*=new Integer(2);
			return sum;
		}

		/// <summary>
		/// Normalizes the parts in place. Whole units of N/D move into I, and a zero fraction gets
		/// denominator 1. A numerator that divides the denominator becomes 1 over D/N, so I=0,
		/// N=14, D=4 gives I=3, N=2, D=4 and then 3 1/2. Other fractions go to Integer.GCD unless D
		/// equals Accuracy, and a zero D is left as it is.
		/// </summary>
		private static void fraction(ref bool neg, ref Integer I, ref Integer N, ref Integer D) {
			if (N==0)
				D=(Integer) 1;
			else if (D!=0) {
				I+=N/D;
				N=N%D;
				if (N==0)
					D=(Integer) 1;
				else if (D%N==0) {
					D/=N;
					N=(Integer) 1;
				}
				else if (D!=Accuracy)
					Integer.GCD(ref D,ref N);
			}
			// Clearing the sign of a zero keeps == and the sign tests in the comparisons from
			// treating -0 and 0 as different.
			if(I==0 && N==0)
				neg=false;
		}

		public Rational(Integer I,Integer N,Integer D) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			// A nonzero whole part decides the sign alone; otherwise the sign is that of N/D, so
			// (0, 1, -2) gives -1/2.
			negative=I!=0?I<0:N!= 0 ? (N<0 ^ D<0):false;

			I=+I; N=+N; D=+D;

			fraction(ref negative,ref I,ref N,ref D);
			Ipart=I;	Npart=N;	Dpart=D;
		}


		public Rational(bool neg,Integer I,Integer N,Integer D) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			negative=neg;

			I=+I; N=+N; D=+D;

			fraction(ref negative,ref I,ref N,ref D);
			Ipart=I;	Npart=N;	Dpart=D;
		}
		/// <summary>
		/// Takes an improper fraction with the sign given apart; fraction() carries its whole units
		/// into Ipart, so (true, 7, 2) gives -3 1/2.
		/// </summary>
		public Rational(bool neg,Integer N,Integer D) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			negative=neg;
			Ipart=(Integer) 0;
		
			N=+N; D=+D;

			fraction(ref negative,ref Ipart,ref N,ref D);
			Npart=N;	Dpart=D;
		}
		/// <summary>
		/// Writes the mixed form that the string constructor reads back, so -7/3 becomes "-2 1/3".
		/// Calculate depends on this round trip when it splices a part result into the expression
		/// text.
		/// </summary>
		public override string ToString() {
			if (!Ipart.IsNumber())
				return Ipart.ToString();

			if (Npart==0 && Ipart==0)
				return "0";

			string rtn=Accurate?"":Aprox;
			rtn+= negative?"-":"";
			if (Npart==0) 
				return rtn+Ipart.ToString();
			if (Ipart != 0)
				rtn=rtn+Ipart.ToString()+" ";
			rtn=rtn+Npart.ToString()+"/"+Dpart.ToString();
			return rtn;
		}
		/// <summary>
		/// Goes through double, so precision is that of double, formatted with digs decimals.
		/// </summary>
		public string ToString(int digs) {
			return ((double) this).ToString("F"+digs.ToString());
		}

		/// <summary>
		/// Uses the recurrence B(n) = -1/(n+1) times the sum over k = 1..n of C(n+1,k+1)*B(n-k),
		/// which yields B(1) = -1/2. For n = 2: 3*B(1) + 1*B(0) = -1/2, and dividing by -3 gives
		/// 1/6.
		/// </summary>
		public static Rational Bernoulli(int n) {
			if (n==0)
				return new Rational((Integer) 1);

			if (n<Berns.Count)
				return Berns[n];
		
			Rational rtn=new Rational((Integer) 0);

			Rational q;
			Integer bin;
			for (int k=1; k<=n; k++) {
				q=Bernoulli(n-k);
				bin=Integer.Binomial(n+1,k+1);
				q*=bin;
				rtn+=q;
			}
			rtn/=(-(n+1));

			// The call for k = 1 reaches every lower n first, so when n returns the list holds
			// B(0)..B(n-1) and B(n) lands at index n; seeding B(0) starts that order.
			if (Berns.Count==0)
				Berns.Add(new Rational((Integer) 1));

			if (n==Berns.Count)
				Berns.Add(rtn);
			return rtn;
		}

		public bool IsAccurate() {
			return Accurate;
		}

		/// <summary>
		/// Multiplies by 2^n by shifting the improper numerator, so 3/4 &lt;&lt; 1 gives 6/4 = 1
		/// 1/2; &gt;&gt; shifts the denominator instead, so 3/4 &gt;&gt; 1 is 3/8.
		/// </summary>
		public static Rational operator <<(Rational x,int n)	{
			Integer ix=x.Ipart;
			Integer dx=x.Dpart;
			Integer nx=x.Npart;

			ix=ix*dx+nx;
			return new Rational(x.negative,ix<<n,x.Dpart);
		}
		public static Rational operator >>(Rational x,int n)	{
			Integer ix=x.Ipart;
			Integer dx=x.Dpart;
			Integer nx=x.Npart;

			ix=ix*dx+nx;
			return new Rational(x.negative,ix,dx<<n);
		}
		public static Rational operator -(Rational x) {
			return new Rational(!x.negative,x.Ipart,x.Npart,x.Dpart);
		}

		/// <summary>
		/// Absolute value; the other operators use +x as the magnitude.
		/// </summary>
		public static Rational operator +(Rational x) {
			return new Rational(false,x.Ipart,x.Npart,x.Dpart);
		}

		/// <summary>
		/// Reduces every sign combination to adding two nonnegative values or to a subtraction,
		/// then cross-multiplies; 1 1/2 + 1/3 gives 3*3 + 2*1 = 11 over 6, that is 1 5/6.
		/// </summary>
		public static Rational operator +(Rational x,Rational y) {
			if (y.Ipart==0 && y.Npart==0)
				return x;
			if (x.Ipart==0 && x.Npart==0)
				return y;

			if (x.negative && y.negative)
				return -(-x + -y);
			if (y.negative)
				return x-(-y);
			if (x.negative)
				return y-(-x);

			Integer d=y.Dpart*(x.Ipart*x.Dpart+x.Npart)+x.Dpart * (y.Ipart * y.Dpart+y.Npart);
			Integer e=x.Dpart * y.Dpart;
			return new Rational(new Integer(0),d,e);
		}
		
		/// <summary>
		/// A negative y turns into addition, and a smaller |x| swaps the operands and negates. The
		/// remaining step subtracts the smaller magnitude from the larger, or adds both when x is
		/// negative, and keeps the sign of x; -3 - 1 becomes 3 + 1 with a minus sign, giving -4.
		/// </summary>
		public static Rational operator -(Rational x,Rational y) {
			if (y.Ipart==0 && y.Npart==0)
				return x;
			if (x.Ipart==0 && x.Npart==0)
				return -y;
			if (y.negative)
				return x+(-y);
			if (+x < +y)
				return -(y-x);

			Integer d=y.Dpart * (x.Ipart * x.Dpart+x.Npart);
			if (x.negative)
				d+=x.Dpart * (y.Ipart * y.Dpart+y.Npart);
			else
				d-=x.Dpart * (y.Ipart * y.Dpart+y.Npart);
			Integer e=x.Dpart*y.Dpart;

			return new Rational(x.negative,d,e);
		}

		/// <summary>
		/// Multiplies improper numerators and denominators; the result is negative exactly when the
		/// signs differ.
		/// </summary>
		public static Rational operator *(Rational x,Rational y) {
			Integer d=(x.Ipart * x.Dpart + x.Npart) * (y.Ipart * y.Dpart + y.Npart);
			Integer e=x.Dpart * y.Dpart;
			return new Rational(x.negative!=y.negative,d,e);
		}

		/// <summary>
		/// Multiplies by the reciprocal of y by cross-multiplying; 1/2 divided by 3/4 gives 4 over
		/// 6, which is 2/3.
		/// </summary>
		public static Rational operator /(Rational x,Rational y)
		{
			Integer c=y.Dpart * (x.Ipart * x.Dpart+x.Npart);
			Integer d=x.Dpart * (y.Ipart * y.Dpart+y.Npart);
			return new Rational(x.negative!=y.negative,c,d);
		}

		/// <summary>
		/// The mixed Integer forms pass a signed numerator with a zero whole part, so the
		/// three-part constructor takes the sign from numerator and denominator; (-1/2)*3 gives -3
		/// over 2, that is -1 1/2.
		/// </summary>
		public static Rational operator *(Rational x,Integer y) {
			Integer e=x.Dpart*x.Ipart+x.Npart;
			if(x.negative) e=-e;
			return new Rational(new Integer(0),y*e,x.Dpart);
		}
		public static Rational operator *(Integer y,Rational x) {
			Integer e=x.Dpart*x.Ipart+x.Npart;
			if(x.negative) e=-e;
			return new Rational(new Integer(0),y*e,x.Dpart);
		}
		public static Rational operator /(Rational x,Integer y) {
			Integer e=x.Dpart*x.Ipart+x.Npart;
			if(x.negative) e=-e;
			return new Rational(new Integer(0),e,y*x.Dpart);
		}
		/// <summary>
		/// Computes y*Dpart over x's improper numerator, with x's sign placed on Dpart; 1 / (2/3)
		/// gives 3/2.
		/// </summary>
		public static Rational operator /(Integer y,Rational x) {
			Integer e=x.Dpart;
			if(x.negative) e=-e;
			return new Rational(new Integer(0),y*e,x.Dpart*x.Ipart+x.Npart);
		}

		private static Rational floor(Rational x) {
			return new Rational(x.negative,x.Ipart,(Integer) 0,(Integer) 1);
		}
		
		/// <summary>
		/// A value whose magnitude is below that of y is returned unchanged.
		/// </summary>
		public static Rational operator %(Rational x,Rational y) {
			if (+x<+y) return x;
			// Computes x - floor(x/y)*y, where floor takes the whole part with its sign, so the
			// remainder has the sign of x as for Integer, e.g. 7/2 % 1 = 1/2 and -7 % 3 = -1.
			return new Rational(x-floor(x/y)*y);
		}

		public static Rational operator +(Rational x,Integer y) {
			return x+new Rational(y);
		}
		
		public static Rational operator +(Integer y,Rational x) {
			return new Rational(y)+x;
		}

		public static Rational operator -(Rational x,Integer y) {
			return x-new Rational(y);
		}
		
		public static Rational operator -(Integer y,Rational x) {
			return new Rational(y)-x;
		}

		public static bool operator ==(Rational xx,Rational yy) {
			if (xx.negative!=yy.negative)
				return false;
			Integer x=yy.Dpart*(xx.Ipart*xx.Dpart+xx.Npart);
			Integer y=xx.Dpart * (yy.Ipart * yy.Dpart+yy.Npart);
			return x==y;
		}
		
		public static bool operator !=(Rational x,Rational y) {
			return !(x==y);
		}

		public static bool operator ==(Rational xx,Integer yy) { 
			if (xx.negative!=yy<0 || xx.Npart!=0)
				return false;
			return xx.Ipart==+yy;
		}
		
		public static bool operator !=(Rational x,Integer y) {
			return !(x==y);
		}

		/// <summary>
		/// Decides from whole parts alone; the fraction part matters only for a negative x, where
		/// -2 1/2 &lt; -2 holds but -2 &lt; -2 does not.
		/// </summary>
		public static bool operator <(Rational xx,Integer yy) {
			if(xx.Ipart==0) return xx.negative?yy>=0:yy>=1;
			if (xx.negative!=yy<0)
				return xx.negative;
			if (xx.negative)
				return xx.Npart==0?(xx.Ipart>-yy):(xx.Ipart>=-yy);
			else
				return xx.Ipart<yy;
		}
		/// <summary>
		/// Mirrors &lt;: for a positive x with a fraction, equal whole parts already make x larger,
		/// so 2 1/2 &gt; 2.
		/// </summary>
		public static bool operator >(Rational xx,Integer yy) {
			if(xx.Ipart==0) return xx.negative||xx.Npart==0?yy<=-1:yy<=0;
			if (xx.negative!=yy<0)
				return !xx.negative;
			if (xx.negative)
				return xx.Ipart<-yy;
			else
				return xx.Npart==0?(xx.Ipart>yy):(xx.Ipart>=yy);
		}

		/// <summary>
		/// A negative value is below any nonnegative one. With equal signs the cross products are
		/// compared, and the result flips for two negatives: -1/2 &lt; -1/3 because 3 &gt; 2.
		/// </summary>
		public static bool operator <(Rational xx,Rational yy) {
			if (xx.negative!=yy.negative)
				return xx.negative;
			Integer x=yy.Dpart*(xx.Ipart*xx.Dpart+xx.Npart);
			Integer y=xx.Dpart * (yy.Ipart * yy.Dpart+yy.Npart);
			return xx.negative?y<x:x<y;
		}

		public static bool operator >(Rational x,Rational y) { return y<x; }

		public static bool operator <=(Rational x,Rational y) {
			return (x<y || x==y);
		}

		public static bool operator >=(Rational x,Rational y) {
			return (y<=x);
		}

		/// <summary>
		/// Adds one to the signed value. A negative value with no whole part turns into D-N over D,
		/// so -1/3 goes to 2/3. A larger negative shrinks its whole part, so -2 1/3 goes to -1 1/3.
		/// The change to Ipart acts on the copy, not on the caller's value.
		/// </summary>
		public static Rational operator ++(Rational x) {
			if (x.Ipart==0 && x.negative)
				return new Rational(false,x.Ipart,x.Dpart-x.Npart,x.Dpart);
			if (x.negative)
				return -new Rational(--x.Ipart,x.Npart,x.Dpart);
			return new Rational(++x.Ipart,x.Npart,x.Dpart);
		}

		/// <summary>
		/// Mirror of ++: a nonnegative value below one goes to -(D-N)/D, so 1/3 becomes -2/3 and 0
		/// becomes -1.
		/// </summary>
		public static Rational operator --(Rational x) {
			if (x.Ipart==0 && !x.negative)
				return new Rational(true,x.Ipart,x.Dpart-x.Npart,x.Dpart);
			if (x.negative)
				return -new Rational(++x.Ipart,x.Npart,x.Dpart);
			return new Rational(--x.Ipart,x.Npart,x.Dpart);
		}

		/// <summary>
		/// Sums i^p for i = 1..n by Faulhaber's formula with the numbers from Bernoulli. The term
		/// for k = p holds B(1) = -1/2 and is subtracted so that +1/2 is used there. For p = 1 and
		/// n = 3, k = 1 gives -1/2*2*3 = -3, which is subtracted, k = 2 gives 9, and 12/2 = 6.
		/// </summary>
		public static Rational FaulHaber(int p,Integer n) {
			Rational rtn=new Rational((Integer) 0);
			Rational q;
			Integer bin;
			for (int k=1; k<=p+1; k++) {
				q=Bernoulli(p+1-k);
				bin=Integer.Binomial(p+1,k);
				bin*=Integer.Pow(n,k);
				q*=bin;
				if (k==p) rtn-=q;
				else rtn+=q;
			}
			rtn/=(p+1);
			return rtn;
		}

		public static Rational Calculate(string str) {
			// Spaced " / " and " - " become backslash and tilde, so the slash inside "1/3" and a
			// leading minus in "-2" stay part of a number.
			str=str.Replace(" / "," \\ ");
			str=str.Replace(" - "," ~ ");

			char[] op={'^','*','\\','%','_','+','~'};
			// Levels run from loosest to tightest binding; the first level found in the text is
			// split on, and the pieces are evaluated on their own, so "2 + 3 * 4" gives 2 + 12.
			// Within a level the fold goes left to right, and ^ does too.
			char[][] levels={new[]{'+','~'},new[]{'_'},new[]{'*','\\','%'},new[]{'^'}};
			int index;
			var stap=new System.Collections.Generic.List<string>();

			// Takes the first ")" and the last "(" before it, which form an innermost pair,
			// evaluates that pair, and splices the result text back in its place.
			if ((index=str.IndexOf("("))>=0) {
				int end=str.IndexOf(")",index+1);
				int begin=str.Substring(0,end).LastIndexOf("(");
				return calculate(str.Substring(0,begin),Calculate(str.Substring(begin+1,end-begin-1)),str.Substring(end+1));
			}
			if ( (index=str.IndexOf("++"))>0 || (index=str.IndexOf("--"))>0 || (index=str.IndexOf("!!"))>0) {
				int begin=str.Substring(0,index).LastIndexOf(" ");
				return calculate("",calculate(str.Substring(0,index),str.Substring(index,2)),str.Substring(index+2));
			}
			if ((index=str.IndexOf("!"))>0) {
				int begin=str.Substring(0,index).LastIndexOf(" ");
				return calculate(str.Substring(0,(begin<0)?0:begin),calculate(str.Substring(begin+1,index-begin-1),str.Substring(index,1)),str.Substring(index+1));
			}
			if ((index=str.IndexOf("AND"))>0 || (index=str.IndexOf("XOR"))>0) {
				return calculate(str.Substring(0,index),str.Substring(index,3),str.Substring(index+3));
			}
			if ((index=str.IndexOf("OR"))>0 || (index=str.IndexOf("<<"))>0 || (index=str.IndexOf(">>"))>0) {
				return calculate(str.Substring(0,index),str.Substring(index,2),str.Substring(index+2));
			}

			if (str.IndexOfAny(op)>0) {
				index=-1;
				int i=-1;
				while (index==-1 && (++i)<levels.Length) index=str.IndexOfAny(levels[i]);
				if (index==-1)
					return Calculate(str);
				var opers=new System.Collections.Generic.List<string>();
				// Splits on every operator of the loosest level found and folds the pieces from left
				// to right, e.g. "8 ~ 3 + 2" gives (8-3)+2.
				while (index>0) {
					stap.Add(str.Substring(0,index).Trim());
					opers.Add(str.Substring(index,1));
					str=str.Substring(index+1).Trim();
					index=str.IndexOfAny(levels[i]);
				}
				stap.Add(str);
				Rational rtn=Calculate(stap[0]);
				for (i=1; i<stap.Count; i++)
					rtn=calculate(rtn,opers[i-1],stap[i]);
				return rtn;
			}
			return calculate(str);
		}

		private static Rational calculate(string s1,string op) {
			return calculate(calculate(s1),op);
		}
		private static Rational calculate(string s1,Rational n,string s2) {
			return Calculate(s1+n+s2);
		}
		private static Rational calculate(string s1,string op,string s2) {
			return calculate(Calculate(s1),op,Calculate(s2));
		}
		private static Rational calculate(Rational int1,string op,string s2) {
			return calculate(int1,op,Calculate(s2));
		}
		private static Rational calculate(string s1,string op,Rational int2) {
			return calculate(Calculate(s1),op,int2);
		}
		private static Rational calculate(Rational int1,string op) {
			switch (op) {
				case "++": return ++int1;
				case "--": return --int1;
				default : throw new ArithmeticException("calculate opperanderror ("+int1+","+op+")");
			}
		}
		/// <summary>
		/// Maps operator text to the arithmetic. "_" takes a root, so "8 _ 3" is 8^(1/3) = 2. The
		/// shifts run only when the count's Ipart has a single element in Ints.
		/// </summary>
		private static Rational calculate(Rational int1,string op,Rational int2) {
			op = op.Trim();
			switch (op) {
				case "*":
					return int1*int2;
				case @"\":
					return int1/int2;
				case "%":
					return int1%int2;
				case "+":
					return int1+int2;
				case "~":
					return int1-int2;
				case "^":
					return Power(int1,int2);
				case "_":
					return Power(int1,(Integer) 1/int2);
				case "<<":
				case ">>":
					if (int2.Ipart.Ints.Length==1)
						return op=="<<"?(int1<<(int) int2.Ipart.Ints[0]):(int1>>(int) int2.Ipart.Ints[0]);
					break;
			}
			throw new ArithmeticException("calculate opperanderror ("+int1+","+op+int2+")");
		}

		private static Rational calculate(string str) {
			return new Rational(str);
		}

		/// <summary>
		/// The cast throws for null or for any object that is not a Rational.
		/// </summary>
		public override bool Equals(object o) {
			return this==(Rational) o;
		}

		public override int GetHashCode() {
			return ToString().GetHashCode();
		}

		public Rational(Rational val) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			negative=val.negative;
			Ipart=val.Ipart;
			Npart=val.Npart;
			Dpart=val.Dpart;
			fraction(ref negative,ref Ipart,ref Npart,ref Dpart);
		}
		public Rational(Integer val) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			negative=val<0;
			// An Impossible value, such as an even root of a negative, stays Impossible.
			Ipart=val.IsNumber()?+val:val;
			Npart=(Integer) 0;
			Dpart=(Integer) 1;
		}


		/// <summary>
		/// Reads an optional approximate prefix and an optional leading minus. Then it reads
		/// decimal text, a whole number, n/d or the mixed "a n/d"; "2 1/3" gives I = 2, N = 1, D =
		/// 3.
		/// </summary>
		public Rational(string s) {
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			s=s.Trim();
			if (s.IndexOf(Aprox)==0)
				s=s.Substring(Aprox.Length);
			
			if (s[0]=='-') {
				negative=true;
				s=s.Substring(1).Trim();
			}
			// Decimal text such as "1.25" becomes 1 and 25/100, which fraction() reduces to 1/4;
			// ".5" has no whole part.
			if (s.IndexOf('.')>=0) {
				int index=s.IndexOf('.');
				Ipart=new Integer(index<=0?"":s.Substring(0,index));
				Npart=new Integer(s.Substring(index+1));
				Dpart=Integer.Power(new Integer(10),new Integer(s.Length-index-1),new Integer(1));
			}
			else {
				int indexspace=s.IndexOf(" ");
				int indexslash=s.IndexOf("/");
				if (indexslash>0) {
					// A slash counts only between two digits; otherwise the text is read as a
					// whole number.
					if (!(char.IsDigit(s[indexslash-1]) && char.IsDigit(s[indexslash+1])))
						indexslash=-1;
				}
				if (indexslash<=0) {
					// Without a fraction, only the text before the first space is read.
					Ipart=new Integer(indexspace<=0?s:s.Substring(0,indexspace));
					Npart=new Integer(0);
					Dpart=new Integer(1);
				} else {
					if (indexspace<0) {
						Ipart=new Integer(0);
						Npart=new Integer(s.Substring(0,indexslash));
						Dpart=new Integer(s.Substring(indexslash+1));
					} else {
						Ipart=new Integer(s.Substring(0,indexspace));
						Npart=new Integer(s.Substring(indexspace+1,indexslash-indexspace-1));
						Dpart=new Integer(s.Substring(indexslash+1));
					}
				}
			}
			fraction(ref negative,ref Ipart,ref Npart,ref Dpart);
		}

		public Rational(double val,int digits) { // cannot handle exact int of 18 digits and more
			Accurate=true; Aprox="Approximately ";
			negative=false;
			Ipart=(Integer) 0; Npart=(Integer) 0; Dpart=(Integer) 1;

			// The magnitude is stored, with the sign apart, as in every other constructor.
			negative=val<0;
			val=Math.Abs(val);
			// The fraction is truncated to digits decimal places; 2.75 with digits 2 gives 2 and
			// 75/100, reduced to 2 3/4.
			Ipart=(Integer) (long) Math.Floor(val);
			Dpart=(Integer) (long) Math.Pow(10.0,digits);
			Npart=(Integer) (long) Math.Floor((long) Dpart*(val-Math.Floor(val)));
			fraction(ref negative,ref Ipart,ref Npart,ref Dpart);
		}

		public static double Real(Rational x) {
			return (double) x;
		}

		public static explicit operator double(Rational x) {
			// The fraction is divided in Integer arithmetic first, to 64 binary places, so that
			// a numerator and denominator beyond the range of double still give its value.
			double y=(double) x.Ipart+(double) ((x.Npart<<64)/x.Dpart)/Math.Pow(2,64);
			if (!(x.negative))
				return y;
			return -y;
		}

		public bool IsInteger() {
			return Npart==0;
		}

		/// <summary>
		/// Returns the whole part's magnitude only, so -2 1/3 gives 2.
		/// </summary>
		public Integer integer() {
			return Ipart;
		}

		/// <summary>
		/// Brings a vector to a common denominator: d is the LCM of the denominators, each entry
		/// times d is then whole, and the signed results come back with d in denom. For example,
		/// [1/2, -2/3] gives [3, -4] with denom 6. An empty array fails at vec[0].
		/// </summary>
		public static Integer[] Vector(Rational[] vec,ref Integer denom) {
			Integer d=vec[0].Dpart;
			int i;
			for (i=1; i<vec.Length; i++)
				d=Integer.LCM(d,vec[i].Dpart);
			Integer[] rtn=new Integer[ vec.Length ];
			Rational[] n=new Rational[vec.Length];

			for (int k=0; k<vec.Length; k++)
				n[k]=vec[k]*d;
			for (int k=0; k<vec.Length; k++)
				rtn[k]=(n[k].Ipart*n[k].Dpart+n[k].Npart)*(n[k].negative?-1:1);
			denom=d;
			return rtn;
		}

	}
}
