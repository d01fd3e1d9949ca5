namespace CYNORIA.FenleRel.IO
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Provides functions for loading/exporting matrices from/to files.
    /// </summary>
    public static class MatrixInputOutput
    {
        /// <summary>
        /// Writes the specified <see cref="ComplexMatrix"/> to a file in the users "My Documents" folder with the specified
        /// name plus a txt file extension. The format of the files is
        /// <para>
        /// ROWS=10 COLUMNS=20
        /// </para>
        /// <para>
        /// COMPLEX[0,0]=(x+j*y)
        /// </para>
        /// <para>
        /// COMPLEX[0,1]=(x+j*y)
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        /// COMPLEX[9,19]=(x+j*y)
        /// </para>
        /// </summary>
        /// <param name="cm">The <see cref="ComplexMatrix"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void WriteComplexMatrixToFile(ComplexMatrix cm, string name)
        {
            // Creates or overwrites name plus ".txt" in the Personal folder.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                // Rows and columns are separated by a single space, which
                // LoadDoubleMatrixFromResource relies on when it splits the header.
                sw.WriteLine(string.Format("ROWS={0} COLUMNS={1}", cm.RowCount, cm.ColumnCount));
                for (int row = 0; row < cm.RowCount; row++)
                {
                    for (int column = 0; column < cm.ColumnCount; column++)
                    {
                        // Elements are written row-major, so the last column varies fastest.
                        sw.WriteLine("COMPLEX[{0},{1}]=({2})+({3})j", row, column, cm[row, column].Real, cm[row, column].Imaginary);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the specified <see cref="DoubleMatrix"/> to a file in the users "My Documents" folder with the specified
        /// name plus a txt file extension. The format of the files is
        /// <para>
        /// ROWS=10 COLUMNS=20
        /// </para>
        /// <para>
        /// DOUBLE[0,0]=x
        /// </para>
        /// <para>
        /// DOUBLE[0,1]=x
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        ///    .
        /// </para>
        /// <para>
        /// DOUBLE[9,19]=x
        /// </para>
        /// </summary>
        /// <param name="dm">The <see cref="DoubleMatrix"/> to store.</param>
        /// <param name="name">The file name to use for storage.</param>
        public static void WriteDoubleMatrixToFile(DoubleMatrix dm, string name)
        {
            // Creates or overwrites name plus ".txt" in the Personal folder.
            using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".txt")))
            {
                // This header is exactly what LoadDoubleMatrixFromResource parses: a single space,
                // then "=" in each part.
                sw.WriteLine(string.Format("ROWS={0} COLUMNS={1}", dm.RowCount, dm.ColumnCount));
                for (int row = 0; row < dm.RowCount; row++)
                {
                    for (int column = 0; column < dm.ColumnCount; column++)
                    {
                        // Writes the value with the invariant culture, and reloading parses with
                        // double.Parse under the same culture.
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "DOUBLE[{0},{1}]={2}", row, column, dm[row, column]));
                    }
                }
            }
        }

        /// <summary>
        /// Loads a <see cref="DoubleMatrix"/> from the specified resource.
        /// </summary>
        /// <param name="resource">The resource to load.</param>
        /// <returns>The <see cref="DoubleMatrix"/>.</returns>
        public static DoubleMatrix LoadDoubleMatrixFromResource(string resource)
        {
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
                    string line = reader.ReadLine();
                    // An empty resource falls through and returns null instead of a matrix.
                    if (line != null)
                    {
                        // Split the header line to get number of rows and columns.
                        string[] lineParts = line.Split(new[] { ' ' });
                        // Expects "ROWS=r COLUMNS=c"; a missing part throws
                        // IndexOutOfRangeException or FormatException.
                        string[] rowParts = lineParts[0].Split(new[] { '=' });
                        string[] columnParts = lineParts[1].Split(new[] { '=' });

                        // Now allocate it the proper size.
                        DoubleMatrix matrix = new DoubleMatrix(int.Parse(rowParts[1]), int.Parse(columnParts[1]));

                        // Lines may come in any order; each one sets only its own cell, and cells
                        // never listed keep the matrix default.
                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();

                            // Split the line at the = to get the index and the value.
                            string[] parts = line.Split(new[] { '=' });

                            // Trim the data to just the [q,r] part of the line
                            string trim = parts[0].Substring(7, parts[0].Length - 8);

                            // Now split the data on the ,
                            string[] data = trim.Split(new[] { ',' });
                            // Substring(7, len - 8) drops the 7-character "DOUBLE[" prefix and the
                            // closing "]", so "DOUBLE[2,3]" leaves "2,3".
                            matrix[Convert.ToInt32(data[0]), Convert.ToInt32(data[1])] = double.Parse(parts[1], CultureInfo.InvariantCulture);
                        }

                        return matrix;
                    }
                }
            }

            // Reached only when the resource has no header line.
            return null;
        }
    }
}
