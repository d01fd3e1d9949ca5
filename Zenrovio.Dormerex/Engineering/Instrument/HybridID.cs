using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The three-part id of the hybrid (the circuit) an instrument is built on, as its engineering
    /// identity holds it. Two ids are equal when all three parts are.
    /// </summary>
    public class HybridID
    {
        private readonly uint m_partA;
        private readonly uint m_partB;
        private readonly uint m_partC;

        public HybridID(uint partA, uint partB, uint partC)
        {
            m_partA = partA;
            m_partB = partB;
            m_partC = partC;
        }

        public uint PartA
        {
            get { return m_partA; }
        }

        public uint PartB
        {
            get { return m_partB; }
        }

        public uint PartC
        {
            get { return m_partC; }
        }

        public override bool Equals(object obj)
        {
            HybridID other = obj as HybridID;
            return other != null && other.m_partA == m_partA && other.m_partB == m_partB && other.m_partC == m_partC;
        }

        public override int GetHashCode()
        {
            return (int)(m_partA ^ (m_partB << 11) ^ (m_partC << 22));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", m_partA, m_partB, m_partC);
        }
    }
}
