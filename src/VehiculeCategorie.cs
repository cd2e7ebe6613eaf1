/*
 * Holds one vehicle category entry as six string properties. Each is a plain get/set over its
 * backing field with no validation or conversion, and unset properties stay null.
 */
using System;

namespace SeldeLor
{
    public class VehiculeCategorie
    {
        private String m_categorie;
        /// <summary>
        /// Validity bounds are kept as strings, so no date parsing or ordering check happens here.
        /// </summary>
        private String m_validFrom;
        private String m_validTo;
        private String m_code;
        private String m_sign;
        private String m_value;

        public String Categorie { get { return m_categorie; } set { m_categorie = value; } }
        public String ValidFrom { get { return m_validFrom; } set { m_validFrom = value; } }
        public String ValidTo { get { return m_validTo; } set { m_validTo = value; } }
        public String Code { get { return m_code; } set { m_code = value; } }
        public String Sign { get { return m_sign; } set { m_sign = value; } }
        public String Value { get { return m_value; } set { m_value = value; } }

    }
}
