/*
 * Writes one string into every node an XPath selects in the file named by FilePath, which must be
 * set before Write. Each call loads the file fresh and saves it back, and any failure returns
 * false.
 */
using System;
using System.Xml;

namespace LibConfigureFile
{
    class ConfigureWriter : IConfigureWriter
    {
        private string m_strFilePath;
        public ConfigureWriter()
        {
        }

        #region IConfigureWriter 成员

        public string FilePath
        {
            get
            {
                return m_strFilePath;
            }
            set
            {
                m_strFilePath = value; 
            }
        }

        public bool Write(string xpath, string xmlvalue)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(m_strFilePath);
                // An XPath matching nothing leaves content unchanged, yet the file is still saved
                // and true returned.
                foreach (XmlNode xn in xd.SelectNodes(xpath))
                {
                    xn.InnerText = xmlvalue;
                }
                xd.Save(m_strFilePath);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
        #endregion
    }



}
