using System;

namespace CYNORIA.FenleRel
{
	public abstract class Scalar<T> : IScalar<T>, System.ICloneable
		where T:struct, IEquatable<T>
	{

		protected Scalar(T value)
		{
			this.Value = value;
		}

		public T Value
		{
			set;
			get;
		}

		/// <summary>
		/// Converting a null scalar throws NullReferenceException, because Value is read without a
		/// null check.
		/// </summary>
		public static implicit operator T(Scalar<T> scalar)
		{
			return scalar.Value;
		}

		#region ICloneable Members

		public abstract Scalar<T> Clone ();

		/// <summary>
		/// Routes the untyped interface call to the derived type's Clone.
		/// </summary>
		object System.ICloneable.Clone ()
		{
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
