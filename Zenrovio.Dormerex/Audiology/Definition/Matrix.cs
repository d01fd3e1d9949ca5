namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;
    using System.Globalization;

    /// <summary>Matrix definition between audiology and hardware</summary>
    public class Matrix
    {
        /// <summary>
        /// The matrix output
        /// </summary>
        private int m_Output;

        /// <summary>
        /// The matrix gain
        /// </summary>
        private int m_Gain;

        /// <summary>
        /// The slope
        /// </summary>
        private string m_Slope = string.Empty;

        /// <summary>Initializes a new instance of the <see cref="Matrix"/> class.</summary>
        public Matrix()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Matrix"/> class.</summary>
        /// <param name="matrix">The matrix string</param>
        /// <exception cref="ArgumentNullException">null Matrix</exception>
        /// <exception cref="ArgumentException">Matrix is not a valid format</exception>
        public Matrix(string matrix)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException("Matrix");
            }

            // Anything shorter than the smallest valid form, such as "1/2", is rejected before
            // splitting.
            if (matrix.Length < 3)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "The length of the Matrix string '{0}' is too short.  Invalid Matrix",
                        matrix));
            }

            string[] tokens;
            var i = 0;
            tokens = matrix.Trim().Split('/');
            // GetUpperBound(0) is the part count minus one, so only 2 or 3 parts pass: "110/50" or
            // "110/50/+6".
            if (tokens.GetUpperBound(0) < 1 || tokens.GetUpperBound(0) > 2)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "The Matrix string '{0}' does not have the correct number of parts designated by the '/' character.  Invalid Matrix",
                        matrix));
            }

            // Parts map by position: 0 is output, 1 is gain, 2 is slope. An empty or non-numeric
            // output or gain throws FormatException, and an out-of-range one throws
            // OverflowException. An empty third part equals no slope.
            foreach (var t in tokens)
            {
                switch (i)
                {
                    case 0:
                        this.Output = Convert.ToInt32(t, CultureInfo.InvariantCulture);
                        break;
                    case 1:
                        this.Gain = Convert.ToInt32(t, CultureInfo.InvariantCulture);
                        break;
                    case 2:
                        this.Slope = t;
                        break;
                }

                i++;
            }
        }

        /// <summary>Initializes a new instance of the <see cref="Matrix"/> class.</summary>
        /// <param name="output">The output value</param>
        /// <param name="gain">The gain value</param>
        public Matrix(int output, int gain)
        {
            this.Output = output;
            this.Gain = gain;
            this.Slope = string.Empty;
        }

        /// <summary>Initializes a new instance of the <see cref="Matrix"/> class.</summary>
        /// <param name="output">The output value</param>
        /// <param name="gain">The gain value</param>
        /// <param name="slope">The slope value (Database uses numerical tokens to represent slopes, but the audiology expects original representation (-12, +6, flat, etc.)</param>
        public Matrix(int output, int gain, string slope)
        {
            this.Output = output;
            this.Gain = gain;
            this.Slope = slope;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix"/> class.
        /// </summary>
        /// <param name="output">
        /// The output.
        /// </param>
        /// <param name="gain">
        /// The gain.
        /// </param>
        /// <param name="slope">
        /// The slope.
        /// </param>
        public Matrix(int output, int gain, object slope)
        {
            this.Output = output;
            this.Gain = gain;
            // Database values arrive as DBNull for no slope. A plain null is not handled here, and
            // slope.ToString would throw.
            if (slope == DBNull.Value)
            {
                this.Slope = string.Empty;
            }
            else
            {
                // A one-character slope is padded, so 6 becomes "06". Equality compares the padded
                // text.
                if (slope.ToString().Length == 1)
                {
                    this.Slope = "0" + slope;
                }
                else
                {
                    this.Slope = slope.ToString();
                }
            }
        }

        /// <summary>
        /// Gets or sets the matrix output
        /// </summary>
        public int Output
        {
            get { return this.m_Output; }
            set { this.m_Output = value; }
        }

        /// <summary>
        /// Gets or sets the matrix gain
        /// </summary>
        public int Gain
        {
            get { return this.m_Gain; }
            set { this.m_Gain = value; }
        }

        /// <summary>
        /// Gets or sets the matrix slope sign (null or string.Empty indicates the matrix has no slope, otherwise "+" or any other string is permitted).
        /// </summary>
        public string Slope
        {
            get { return this.m_Slope; }
            set
            {
                // Null is stored as empty, so null and empty slopes compare equal and format
                // alike.
                if (value == null)
                {
                    this.m_Slope = string.Empty;
                }
                else
                {
                    this.m_Slope = value;
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the current object, with any output attribute that has a leading zero
        /// </summary>
        /// <returns>The string presentation of the object</returns>
        public string ToStringWithLeadingZero()
        {
            // Only two-digit outputs get the zero: 95/40 becomes "095/40", while 5/40 and 120/40
            // stay as they are.
            if (this.m_Output >= 10 && this.m_Output < 100)
            {
                return "0" + ToString(this.m_Output, this.m_Gain, this.m_Slope);
            }

            return ToString(this.m_Output, this.m_Gain, this.m_Slope);
        }

        /// <summary>
        /// Returns a string that represents the current object
        /// </summary>
        /// <returns>The string presentation of the object</returns>
        public override string ToString()
        {
            return ToString(this.m_Output, this.m_Gain, this.m_Slope);
        }

        /// <summary>
        /// Returns a string that represents the current object
        /// </summary>
        /// <param name="output">The output</param>
        /// <param name="gain">The gain</param>
        /// <param name="slope">The slope</param>
        /// <returns>The string presentation of the object</returns>
        public static string ToString(int output, int gain, string slope)
        {
            var ret = output.ToString(CultureInfo.CurrentCulture) + "/" + gain.ToString(CultureInfo.CurrentCulture);
            // The slope part is appended only when non-empty, so output 110, gain 50 and no slope
            // give "110/50".
            if (slope != null && slope != string.Empty)
            {
                ret += "/" + slope;
            }

            return ret;
        }

        /// <summary>Compares 2 matrices by their values</summary>
        /// <param name="a">Matrix a</param>
        /// <param name="b">Matrix b</param>
        /// <returns>if matrices match or both are null</returns>
        public static bool operator ==(Matrix a, Matrix b)
        {
            // Both null count as equal, and exactly one null counts as unequal.
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return true;
            }

            if (ReferenceEquals(a, null))
            {
                return false;
            }

            if (ReferenceEquals(b, null))
            {
                return false;
            }

            // Slope text is compared ordinally and case-sensitively, so "06" and "6" differ.
            return a.m_Gain == b.m_Gain && a.m_Output == b.m_Output && a.m_Slope == b.m_Slope;
        }

        /// <summary>Compares 2 matrices by their values</summary>
        /// <param name="a">Matrix a</param>
        /// <param name="b">Matrix b</param>
        /// <returns>true if matrices do not match</returns>
        public static bool operator !=(Matrix a, Matrix b)
        {
            return !(a == b);
        }

        /// <summary>Determines if two Matrices are equal</summary>
        /// <param name="obj">The matrix for comparison</param>
        /// <returns>true if the matrices are equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }

            return this == (Matrix)obj;
        }

        /// <summary>Produce a hashcode for the object, based on it's values, as needed for equality comparison</summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode()
        {
            // Equal matrices give equal hashes. For example, 110 ^ (50 << 16) = 3276910, which is
            // then XORed with the slope hash. The fields are mutable, so changing one alters the
            // hash of a matrix already stored in a hash set.
            return this.m_Output ^ (this.m_Gain << 16) ^ (this.m_Slope ?? string.Empty).GetHashCode();
        }
    }
}
