/*
 * Pairs a header byte array with a data byte array; the constructor sets both, and either can be
 * replaced later.
 */
namespace SeldeLor
{
    public class BiometricTemplate
    {
        private byte[] m_header;
        private byte[] m_data;

        public byte[] Header
        {
            get { return m_header; }
            set { m_header = value; }
        }

        public byte[] Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// Keeps the caller's array references without copying or checking for null, so changes the
        /// caller makes to those arrays show here.
        /// </summary>
        public BiometricTemplate(byte[] header, byte[] data)
        {
            Header = header;
            Data = data;
        }
    }
}
