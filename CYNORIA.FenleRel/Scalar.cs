/*
 * Wraps a mutable struct value that converts implicitly back to that value and prints as it, while
 * subclasses define copying through Clone.
 */
using System;

namespace CYNORIA.FenleRel
{
	public abstract partial class Scalar<TValue> : IScalar<TValue>, System.ICloneable
		where TValue:struct, IEquatable<TValue>
	{

		protected Scalar(TValue value)
		{
			this.Value = value;
		}

		public TValue Value
		{
			set;
			get;
		}

		public static implicit operator TValue(Scalar<TValue> scalar)
		{
			// A null scalar throws NullReferenceException here, since Value is read without a
			// check.
			return scalar.Value;
		}

		#region ICloneable Members

		public abstract Scalar<TValue> Clone ();

		object System.ICloneable.Clone ()
		{
			// Interface callers get the subclass's typed copy.
			return this.Clone ();
		}

		#endregion
		
		#region Object Overrides

		public override string ToString()
		{
			return this.Value.ToString();
		}

		#endregion
	}
}
