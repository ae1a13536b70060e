using System;
using System.IO;

namespace RENBEMEX.Zeus.Utilities
{
    /// <summary>
    /// Reads a profile (INI) file the way Windows does: [Section] headers and key=value lines,
    /// section and key names matched without regard to case, names and values trimmed, lines
    /// starting with ';' ignored. A missing file, section or key, or a number that does not
    /// parse, gives the default.
    /// </summary>
    public class IniFile
    {
        private string m_priv_strFileName;

        public IniFile(string strFileName)
        {
            m_priv_strFileName = strFileName;
        }

        public string GetString(string strSection, string strKey, string strDefault)
        {
            if (!File.Exists(m_priv_strFileName))
                return strDefault;
            bool bInSection = false;
            foreach (string strRawLine in File.ReadAllLines(m_priv_strFileName))
            {
                string strLine = strRawLine.Trim();
                int iEquals = strLine.IndexOf('=');
                if (strLine.StartsWith(";"))
                    continue;
                if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                    bInSection = string.Equals(strLine.Substring(1, strLine.Length - 2).Trim(), strSection, StringComparison.OrdinalIgnoreCase);
                else if (bInSection && iEquals > 0 && string.Equals(strLine.Substring(0, iEquals).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                    return strLine.Substring(iEquals + 1).Trim();
            }
            return strDefault;
        }

        public short GetInt16(string strSection, string strKey, short sDefault)
        {
            short sValue;
            return short.TryParse(GetString(strSection, strKey, null), out sValue) ? sValue : sDefault;
        }

        public int GetInt32(string strSection, string strKey, int iDefault)
        {
            int iValue;
            return int.TryParse(GetString(strSection, strKey, null), out iValue) ? iValue : iDefault;
        }
    }
}
