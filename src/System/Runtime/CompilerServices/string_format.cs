/*
 * Provides FormattableString and FormattableStringFactory, the types C# interpolated strings use
 * when they are converted to FormattableString. Create rejects a null format or argument array and
 * wraps both without copying. Formatting is deferred until ToString, which passes them to
 * String.Format with the chosen provider. Invariant formats with the invariant culture, and the
 * parameterless ToString uses the current culture.
 */
namespace System.Runtime.CompilerServices
{
	public static class FormattableStringFactory
	{
		public static System.FormattableString Create(string format, params object[] arguments)
		{
			if (format == null)
				throw new ArgumentNullException("format");
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			return new ConcreteFormattableString(format, arguments);
		}

		/// <summary>
		/// Keeps the caller's array by reference. GetArguments returns that same array, so changes
		/// made to it show up in later formatting.
		/// </summary>
		sealed class ConcreteFormattableString : FormattableString
		{
			readonly string _format;
			readonly Object[] _arguments;

			internal ConcreteFormattableString(string format, Object[] arguments)
			{
				_format = format;
				_arguments = arguments;
			}

			public override string Format { get { return _format; } }

			public override Object[] GetArguments()
			{
				return _arguments;
			}

			public override int ArgumentCount { get { return _arguments.Length; } }

			/// <summary>
			/// An index outside the array throws IndexOutOfRangeException.
			/// </summary>
			public override object GetArgument(int index)
			{
				return _arguments[index];
			}

			public override string ToString(IFormatProvider formatProvider)
			{
				return String.Format(formatProvider, _format, _arguments);
			}
		}
	}
}

namespace System
{
	public abstract class FormattableString : IFormattable
	{
		public abstract string Format { get; }
		public abstract object[] GetArguments();
		public abstract int ArgumentCount { get; }
		public abstract object GetArgument(int index);

		/// <summary>
		/// The format string passed through IFormattable is ignored, and only the provider is used.
		/// </summary>
		string IFormattable.ToString(string ignored, IFormatProvider formatProvider)
		{
			return ToString(formatProvider);
		}

		public static string Invariant(FormattableString formattable)
		{
			if (formattable == null)
			{
				throw new ArgumentNullException("formattable");
			}

			return formattable.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Depends on the current culture: 1.5 formats as "1,5" under de-DE, while Invariant gives
		/// "1.5".
		/// </summary>
		public override string ToString()
		{
			return ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		public abstract string ToString(IFormatProvider formatProvider);
	}
}
