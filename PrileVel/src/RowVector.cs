/*
 * Holds a fixed-length row of Rationals with elementwise sum, difference and negation, a cyclic
 * cross product through *, and products with a DimMatrix. Division goes through the matrix
 * Inverse. Each operator builds a new vector of x's Dim, and the y operand and any source array
 * need at least that many entries.
 */
using System;
using System.Collections.ObjectModel;

namespace PrileVel {
	public struct RowVector {
		private int _Dim;
		private Collection<Rational> vector;

		public int Dim { get { return _Dim; } }
		public Collection<Rational> Vector { get { return vector; } }

		public RowVector(int dim) {
			_Dim=dim;
			vector=new Collection<Rational>();
			for (int i=0;i<dim;i++)
				vector.Add(new Rational(0));
		}
		/// <summary>
		/// Copies the first dim entries; vc may be longer but not shorter.
		/// </summary>
		public RowVector(int dim,Rational[] vc) {
			_Dim=dim;
			vector=new Collection<Rational>();
			for (int i=0;i<dim;i++)
				vector.Add(vc[i]);
		}
		public RowVector(int dim,Collection<Rational> vc) {
			_Dim=dim;
			vector=new Collection<Rational>();
			for (int i=0;i<dim;i++)
				vector.Add(vc[i]);
		}

		public override bool Equals(object obj) {
			return base.Equals(obj);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region operators
		/// <summary>
		/// Entries are compared by Rational value, so 2/4 and 1/2 match.
		/// </summary>
		static public bool operator ==(RowVector x,RowVector y) {
			if(x.Dim != y.Dim)
				return false;
			for(int i=0;i<x.Dim;i++)
				if(x.vector[i] != y.vector[i])
					return false;
			return true;
		}
		static public bool operator !=(RowVector x,RowVector y) {
			return !(x==y);
		}

		public static RowVector operator *(RowVector x,DimMatrix y) {
			// The result gets y.Dim entries while the loop runs over x.Dim, so both sizes need to
			// agree.
			RowVector rtn=new RowVector(y.Dim);
			for (int i=0;i<x.Dim;i++) {
				for (int j=0;j<y.Dim;j++) {
					// Entry i accumulates the sum over j of x[j] times Matrix[j][i], so x is taken
					// against column i of the matrix.
					rtn.vector[i]+=x.vector[j]*y.Matrix[j][i];
				}
			}

			return rtn;
		}

		public static RowVector operator /(RowVector x,DimMatrix y) {
			return x*y.Inverse();
		}


		/// <summary>
		/// Entry i is x[i+1]*y[i+2] - x[i+2]*y[i+1], with indices taken modulo Dim; for three
		/// entries this is the cross product, so (1,0,0)*(0,1,0) gives (0,0,1).
		/// </summary>
		public static RowVector operator *(RowVector x,RowVector y) {
			RowVector rtn=new RowVector(x.Dim);
			for (int i=0;i<x.Dim;i++)
				rtn.vector[i]=x.vector[(i+1)%x.Dim]*y.vector[(i+2)%x.Dim]-x.vector[(i+2)%x.Dim]*y.vector[(i+1)%x.Dim];
			return rtn;
		}

		public static RowVector operator +(RowVector x,RowVector y) {
			RowVector rtn=new RowVector(x.Dim);
			for (int i=0;i<x.Dim;i++)
				rtn.vector[i]=x.vector[i]+y.vector[i];
			return rtn;
		}

		public static RowVector operator -(RowVector x,RowVector y) {
			RowVector rtn=new RowVector(x.Dim);
			for (int i=0;i<x.Dim;i++)
				rtn.vector[i]=x.vector[i]-y.vector[i];
			return rtn;
		}
		public static RowVector operator -(RowVector x) {
			RowVector rtn=new RowVector(x.Dim);

			for(int i=0;i<x.Dim;i++)
				rtn.vector[i]=-x.vector[i];
			return rtn;
		}

		#endregion
		/// <summary>
		/// Writes a header line, then every entry after a tab on one line.
		/// </summary>
		public override string ToString() {
			string text="RowVector dimension "+Dim.ToString()+Environment.NewLine;
			for (int i=0;i<Dim;i++)
				text+="\t"+vector[i].ToString();
			return text;
		}
	}
}
