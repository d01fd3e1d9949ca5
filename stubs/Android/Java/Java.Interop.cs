// Stands in for Java.Interop (Mono.Android): [Export] marks a method that layout onClick attributes reach
// by name; JavaCast is in Android.Runtime.Extensions.
using System;

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public static class JavaObjectExtensions
	{
		public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject
		{
			return Android.Runtime.Extensions.JavaCast<TResult>(instance);
		}
	}
}
