/*
 * Reads one numeric value from a resource embedded in the assembly of the method that called the
 * loader, which is not necessarily this library. Each loader opens the resource stream and parses
 * only its first line; any later lines are ignored. The parsed value is returned through the
 * target scalar type's implicit conversion. A missing resource throws
 * MissingManifestResourceException, a first line that does not parse throws FormatException, and
 * an empty resource yields null. Complex values are read from a "real,imaginary" line by
 * ComplexTryParse.
 */
namespace CYNORIA.FenleRel.IO
{
    using System;
    using System.IO;
    using System.Numerics;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Provides functions for loading scalar values from external resources.
    /// </summary>
    public static class ScalarInputOutput
    {
        /// <summary>
        /// Loads a <see cref="DoubleScalar"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="DoubleScalar"/>.</returns>
        public static DoubleScalar LoadDoubleScalarFromResource(string resource)
        {
            // GetCallingAssembly is resolved from the caller at run time, so calling this loader
            // through a helper in another assembly changes which assembly's resources are
            // searched.
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    // An empty stream skips parsing and falls through to the null return instead
                    // of throwing.
                    if (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        double value;
                        // With no culture argument, parsing follows the current culture's number
                        // format, including its decimal separator.
                        if (!double.TryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a double value.", text));
                        }

                        // The double becomes a DoubleScalar through that type's implicit
                        // conversion from double.
                        return value;
                    }
                }
            }

            // Reached only for an empty resource, so callers must handle a null result; the other
            // loaders behave the same way.
            return null;
        }

        /// <summary>
        /// Loads a <see cref="IntegerScalar"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="IntegerScalar"/>.</returns>
        public static IntegerScalar LoadIntegerScalarFromResource(string resource)
        {
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    if (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        int value;
                        // Integer parsing accepts surrounding whitespace and a leading sign; text
                        // such as "12.0" or "1e3" fails and throws below.
                        if (!int.TryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a int value.", text));
                        }

                        return value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads a <see cref="UnsignedIntegerScalar"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="UnsignedIntegerScalar"/>.</returns>
        public static UnsignedIntegerScalar LoadUnsignedIntegerValueFromResource(string resource)
        {
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    if (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        uint value;
                        // Unsigned parsing rejects negative text such as "-1", which leads to the
                        // FormatException.
                        if (!uint.TryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a int value.", text));
                        }

                        return value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads a <see cref="ComplexScalar"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="ComplexScalar"/>.</returns>
        public static ComplexScalar LoadComplexScalarFromResource(string resource)
        {
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    if (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        Complex value;
                        // The line must have the "real,imaginary" form that ComplexTryParse
                        // accepts.
                        if (!ComplexTryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a double value.", text));
                        }

                        return value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a <see cref="Complex"/> from it's string representation
        /// </summary>
        /// <param name="text">The string representation to parse.</param>
        /// <param name="value">Receives the <see cref="Complex"/> if the parse was successful.</param>
        /// <returns><b>true</b> if parsing was successful.</returns>
        public static bool ComplexTryParse(string text, out Complex value)
        {
            // Splitting on commas must give exactly two parts, each parsed as a double in the
            // current culture. For example, "1.5,-2" gives 1.5 - 2i, while "1.5" and "1,2,3" fail.
            string[] items = text.Split(new[] { ',' });
            if (items.Length == 2)
            {
                double real, imaginary;
                if (double.TryParse(items[0], out real) && double.TryParse(items[1], out imaginary))
                {
                    value = new Complex(real, imaginary);
                    return true;
                }
            }

            // The out parameter must be assigned on every path, so a failed parse leaves it as
            // zero.
            value = Complex.Zero;
            return false;
        }
    }
}
