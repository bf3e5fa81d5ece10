// Stand-in for Java.Lang.Object and Java.Lang.Class: the base of platform objects, and boxed values.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		internal object Boxed;

		public static implicit operator Object (int value) { return new Object { Boxed = value }; }
		public static implicit operator Object (long value) { return new Object { Boxed = value }; }
		public static implicit operator Object (float value) { return new Object { Boxed = value }; }
		public static implicit operator Object (double value) { return new Object { Boxed = value }; }
		public static implicit operator Object (bool value) { return new Object { Boxed = value }; }
		public static implicit operator Object (string value) { return value == null ? null : new Object { Boxed = value }; }
		public static explicit operator int (Object value) { return Convert.ToInt32 (value.Boxed); }
		public static explicit operator long (Object value) { return Convert.ToInt64 (value.Boxed); }
		public static explicit operator float (Object value) { return Convert.ToSingle (value.Boxed); }
		public static explicit operator double (Object value) { return Convert.ToDouble (value.Boxed); }
		public static explicit operator bool (Object value) { return (bool)value.Boxed; }
		public static explicit operator string (Object value) { return value?.ToString (); }

		public override string ToString ()
		{
			return Boxed != null ? Boxed.ToString () : base.ToString ();
		}

		public void Dispose () { Dispose (true); }

		/// <summary>
		/// Does nothing here, where Xamarin.Android releases the object's Java reference.
		/// </summary>
		protected virtual void Dispose (bool disposing) { }
	}

	public class Class : Object
	{
		public Type Type { get; private set; }
		/// <summary>
		/// Gives the .NET full name, not a Java class name.
		/// </summary>
		public string Name { get { return Type.FullName; } }

		public static Class FromType (Type type) { return new Class { Type = type }; }
	}
}
