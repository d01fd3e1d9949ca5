namespace CYNORIA.FenleRel.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Numerics;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Provides functions for loading/exporting vectors from/to files.
    /// </summary>
    public static class VectorInputOutput
    {
        /// <summary>
        /// Writes the specified <see cref="ComplexVector"/> to a file in the users "My Documents" folder with the specified
        /// name plus a txt file extension. The format of the file is
        /// <para>
        /// LENGTH=#
        /// </para>
        /// <para>
        /// COMPLEX[0]=(x+j*y)
        /// </para>
        /// <para>
        /// COMPLEX[1]=(x+j*y)
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        /// COMPLEX[n-1]=(x+j*y)
        /// </para>
        /// </summary>
        /// <param name="cv">The <see cref="ComplexVector"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void WriteComplexVectorToFile(ComplexVector cv, string name)
        {
            // The file is created or overwritten in the folder returned for
            // SpecialFolder.Personal; name is used as given with ".txt" appended.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                // j counts the written elements so each line carries its own index.
                int j = 0;
                sw.WriteLine(string.Format("LENGTH={0}", cv.Length));
                // Values are written with Complex.ToString under the current culture, so this
                // format is not the comma-separated one that ComplexTryParse reads back.
                foreach (Complex option in cv)
                {
                    sw.WriteLine(string.Format("COMPLEX[{0}]={1}", j++, option));
                }
            }
        }
        
        /// <summary>
        /// Legacy code to support writing in the old format.
        /// </summary>
        /// <param name="cv">The <see cref="ComplexVector"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void LegacyWriteComplexVectorToFile(ComplexVector cv, string name)
        {
            // Writes all real parts first and then all imaginary parts, with no length header, so
            // a reader has to split the line count in half.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                foreach (Complex option in cv)
                {
                    // F16 prints sixteen fixed decimal places, so 0.5 becomes 0.5000000000000000.
                    sw.WriteLine(string.Format("{0:F16}", option.Real));
                }

                foreach (Complex option in cv)
                {
                    sw.WriteLine(string.Format("{0:F16}", option.Imaginary));
                }
            }
        }

        /// <summary>
        /// Writes the specified <see cref="DoubleVector"/> to a file in the users "My Documents" folder with the specified
        /// name plus a txt file extension. The format of the files is
        /// <para>
        /// LENGTH=#
        /// </para>
        /// <para>
        /// DOUBLE[0]=x
        /// </para>
        /// <para>
        /// DOUBLE[1]=x
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        /// DOUBLE[n-1]=x
        /// </para>
        /// </summary>
        /// <param name="dv">The <see cref="DoubleVector"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void WriteDoubleVectorToFile(DoubleVector dv, string name)
        {
            // The file is created or overwritten in the Personal folder with ".txt" appended to
            // name.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                int j = 0;
                // The header holds the element count, so a reader can size its buffer before
                // reading the indexed lines.
                sw.WriteLine(string.Format("LENGTH={0}", dv.Length));
                foreach (double option in dv)
                {
                    sw.WriteLine(string.Format("DOUBLE[{0}]={1}", j++, option));
                }
            }
        }
        
        /// <summary>
        /// Supports writing the file in the old format.
        /// </summary>
        /// <param name="dv">The <see cref="DoubleVector"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void LegacyWriteDoubleVectorToFile(DoubleVector dv, string name)
        {
            // One value per line with no header, which matches what LoadDoubleVectorFromResource
            // parses.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                foreach (double option in dv)
                {
                    // F16 gives sixteen fixed decimals under the current culture.
                    sw.WriteLine(string.Format("{0:F16}", option));
                }
            }
        }

        /// <summary>
        /// Loads a <see cref="DoubleVector"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="DoubleVector"/>.</returns>
        public static DoubleVector LoadDoubleVectorFromResource(string resource)
        {
            List<double> valueList = new List<double>();
            // The resource is looked up in the assembly that called this method, not in this
            // library.
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                // GetManifestResourceStream returns null for an unknown name, so the name is
                // reported here instead of failing later.
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    // Every line must parse as a double, including blank ones; an empty resource
                    // yields an empty vector.
                    while (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        double value;
                        // Parsing uses the current culture, so a decimal comma or point in the
                        // resource has to match it.
                        if (!double.TryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a double value.", text));
                        }

                        valueList.Add(value);
                    }
                }
            }

            return valueList.ToArray();
        }

        /// <summary>
        /// Loads a <see cref="ComplexVector"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="ComplexVector"/>.</returns>
        public static ComplexVector LoadComplexVectorFromResource(string resource)
        {
            List<Complex> valueList = new List<Complex>();
            // The resource is looked up in the calling assembly.
            Assembly currentAssembly = Assembly.GetCallingAssembly();
            using (Stream stream = currentAssembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("{0} was not found.", resource));
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    // Each line must be "real,imaginary"; an empty resource yields an empty
                    // vector.
                    while (!reader.EndOfStream)
                    {
                        string text = reader.ReadLine();
                        Complex value;
                        if (!ComplexTryParse(text, out value))
                        {
                            throw new FormatException(string.Format("{0} cannot be converted to a double value.", text));
                        }

                        valueList.Add(value);
                    }
                }
            }

            return valueList.ToArray();
        }

        /// <summary>
        /// Creates a <see cref="Complex"/> from it's string representation
        /// </summary>
        /// <param name="text">The string representation to parse.</param>
        /// <param name="value">Receives the <see cref="Complex"/> if the parse was successful.</param>
        /// <returns><b>true</b> if parsing was successful.</returns>
        public static bool ComplexTryParse(string text, out Complex value)
        {
            // Exactly one comma is required, so "1,2,3" or a culture that writes decimals with
            // commas fails to parse.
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

            // The out value is set to zero on failure because the language requires it to be
            // assigned.
            value = Complex.Zero;
            return false;
        }
    }
}
