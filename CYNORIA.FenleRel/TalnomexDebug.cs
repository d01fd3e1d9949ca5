/*
 * Writes named debug dumps of single values, vectors and matrices as plain text files, one file
 * per call. Every overload builds the same kind of path, creates its folder, overwrites the file,
 * writes the name as a heading underlined with dashes, then writes the values one per line. The
 * vector and matrix overloads that take a frequencies vector tag each line with the matching
 * frequency, and the overloads without one pass null through to them. Each body runs inside a try
 * with an empty catch, so any failure, including the argument checks thrown inside it, ends the
 * call silently with no exception reaching the caller.
 */
namespace CYNORIA.FenleRel
{
    using System;
    using System.IO;
    using System.Numerics;

    public static class TalnomexDebug
    {
        /// <summary>
        /// Writes a single complex value under a heading made from the name; the file holds the
        /// heading, a dash underline and the value.
        /// </summary>
        public static void Write(Complex value, string name, string directoryPath = null)
        {
            try
            {
                // With no directoryPath the file goes under an talnomex folder in the user's Personal
                // folder; otherwise it goes directly into directoryPath.
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                // The heading is only the last segment of the path, so a name such as "a/b" puts
                // the file in an "a" subfolder and uses "b" as the heading.
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    // The folder is created before the file is opened, because File.CreateText
                    // fails if the folder is missing; CreateDirectory does nothing if it already
                    // exists.
                    Directory.CreateDirectory(directory);
                }

                // CreateText replaces any existing file of the same name, so repeated calls with
                // one name keep only the last dump.
                using (var file = File.CreateText(filePath))
                {
                    file.WriteLine(string.Format("{0}", testName));
                    // One dash per heading character, so "gain" gets "----" beneath it.
                    for (var n = 0; n < testName.Length; n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    file.WriteLine(value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same layout as the complex overload, for a double.
        /// </summary>
        public static void Write(double value, string name, string directoryPath = null)
        {
            try
            {
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }

                using (var file = File.CreateText(filePath))
                {
                    file.WriteLine(string.Format("{0}", testName));
                    for (var n = 0; n < testName.Length; n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    file.WriteLine(value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes one vector element per line, each prefixed with "[frequency] " when frequencies
        /// is given.
        /// </summary>
        public static void Write(DoubleVector frequencies, DoubleVector vector, string name, string directoryPath = null)
        {
            try
            {
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }

                // Frequencies may be longer than the vector but not shorter, since element i reads
                // frequencies[i]. The exception is caught by the empty catch below, so the call
                // just ends with the folder created and no file written.
                if (!ReferenceEquals(frequencies, null) && frequencies.Length < vector.Length)
                {
                    throw new ArgumentOutOfRangeException("vector");
                }

                using (var file = File.CreateText(filePath))
                {
                    // The heading adds the element count in brackets, e.g. "fft[128]".
                    file.WriteLine(string.Format("{0}[{1}]", testName, vector.Length));
                    // The dash count equals the heading length: name length plus 2 brackets plus
                    // the digit count, where the digit count is floor(log10(N)) + 1. For "fft" and
                    // N = 128 it is 3 + 3 + 2 = 8, matching "fft[128]". For N = 0, log10 gives
                    // negative infinity, so no dashes are written.
                    for (var n = 0; n < testName.Length + 3 + Math.Floor(Math.Log10(vector.Length)); n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    for (var i = 0; i < vector.Length; i++)
                    {
                        // Without frequencies each line holds only the element value.
                        if (ReferenceEquals(frequencies, null))
                        {
                            file.WriteLine(vector[i]);
                        }
                        else
                        {
                            file.WriteLine(string.Format("[{0}] {1}", frequencies[i], vector[i]));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static void Write(DoubleVector vector, string name, string directoryPath = null)
        {
            // Passing null selects the unlabelled branch of the frequencies overload.
            Write(null, vector, name, directoryPath);
        }
        
        /// <summary>
        /// Same layout as the double vector overload, with complex elements.
        /// </summary>
        public static void Write(DoubleVector frequencies, ComplexVector vector, string name, string directoryPath = null)
        {
            try
            {
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }

                // Same length rule as the double vector overload; a shorter frequencies vector
                // ends the call without writing the file.
                if (!ReferenceEquals(frequencies, null) && frequencies.Length < vector.Length)
                {
                    throw new ArgumentOutOfRangeException("vector");
                }

                using (var file = File.CreateText(filePath))
                {
                    file.WriteLine(string.Format("{0}[{1}]", testName, vector.Length));
                    for (var n = 0; n < testName.Length + 3 + Math.Floor(Math.Log10(vector.Length)); n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    for (var i = 0; i < vector.Length; i++)
                    {
                        if (ReferenceEquals(frequencies, null))
                        {
                            file.WriteLine(vector[i]);
                        }
                        else
                        {
                            file.WriteLine(string.Format("[{0}] {1}", frequencies[i], vector[i]));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static void Write(ComplexVector vector, string name, string directoryPath = null)
        {
            // Passing null selects the unlabelled branch of the frequencies overload.
            Write(null, vector, name, directoryPath);
        }

        /// <summary>
        /// Writes every matrix entry on its own line, row by row, in the form "[i,j]=value", or
        /// "[i,j][frequency]=value" when frequencies is given.
        /// </summary>
        public static void Write(DoubleVector frequencies, DoubleMatrix matrix, string name, string directoryPath = null)
        {
            try
            {
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }

                // Frequencies are indexed by row, so they are checked against RowCount rather than
                // the total number of entries.
                if (!ReferenceEquals(frequencies, null) && frequencies.Length < matrix.RowCount)
                {
                    throw new ArgumentOutOfRangeException("matrix");
                }

                using (var file = File.CreateText(filePath))
                {
                    // The heading carries both dimensions, e.g. "m[10,3]".
                    file.WriteLine(string.Format("{0}[{1},{2}]", testName, matrix.RowCount, matrix.ColumnCount));
                    // The heading has 3 extra characters plus the digits of each dimension, which
                    // works out to name length + 5 + floor(log10 R) + floor(log10 C). For "m", 10
                    // by 3 this is 1 + 5 + 1 + 0 = 7, matching "m[10,3]".
                    for (var n = 0; n < testName.Length + 5 + Math.Floor(Math.Log10(matrix.RowCount)) + Math.Floor(Math.Log10(matrix.ColumnCount)); n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    for (var i = 0; i < matrix.RowCount; i++)
                    {
                        for (var j = 0; j < matrix.ColumnCount; j++)
                        {
                            if (ReferenceEquals(frequencies, null))
                            {
                                file.WriteLine(string.Format("[{0},{1}]={2}", i, j, matrix[i, j]));
                            }
                            else
                            {
                                // The frequency is argument 3 but appears before the value
                                // (argument 2) in the format, so every entry in row i shows
                                // frequencies[i].
                                file.WriteLine(string.Format("[{0},{1}][{3}]={2}", i, j, matrix[i, j], frequencies[i]));
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static void Write(DoubleMatrix matrix, string name, string directoryPath = null)
        {
            // Passing null selects the unlabelled branch of the frequencies overload.
            Write(null, matrix, name, directoryPath);
        }
        
        /// <summary>
        /// Same layout as the double matrix overload, with complex entries.
        /// </summary>
        public static void Write(DoubleVector frequencies, ComplexMatrix matrix, string name, string directoryPath = null)
        {
            try
            {
                var filePath = (directoryPath == null) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "talnomex", name + ".txt") : Path.Combine(directoryPath, name + ".txt");
                var directory = Path.GetDirectoryName(filePath);
                var testName = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                if (directory != null)
                {
                    Directory.CreateDirectory(directory);
                }

                // Same row-based length rule as the double matrix overload.
                if (!ReferenceEquals(frequencies, null) && frequencies.Length < matrix.RowCount)
                {
                    throw new ArgumentOutOfRangeException("matrix");
                }

                using (var file = File.CreateText(filePath))
                {
                    file.WriteLine(string.Format("{0}[{1},{2}]", testName, matrix.RowCount, matrix.ColumnCount));
                    // With zero rows or columns a log10 term is negative infinity, so the
                    // underline is empty.
                    for (var n = 0; n < testName.Length + 5 + Math.Floor(Math.Log10(matrix.RowCount)) + Math.Floor(Math.Log10(matrix.ColumnCount)); n++)
                    {
                        file.Write("-");
                    }

                    file.WriteLine(string.Empty);
                    for (var i = 0; i < matrix.RowCount; i++)
                    {
                        for (var j = 0; j < matrix.ColumnCount; j++)
                        {
                            if (ReferenceEquals(frequencies, null))
                            {
                                file.WriteLine(string.Format("[{0},{1}]={2}", i, j, matrix[i, j]));
                            }
                            else
                            {
                                file.WriteLine(string.Format("[{0},{1}][{3}]={2}", i, j, matrix[i, j], frequencies[i]));
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static void Write(ComplexMatrix matrix, string name, string directoryPath = null)
        {
            // Passing null selects the unlabelled branch of the frequencies overload.
            Write(null, matrix, name, directoryPath);
        }
    }
}
