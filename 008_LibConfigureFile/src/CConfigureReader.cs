/*
 * Reads text values from an XML file held in one XmlDocument: Load parses the file at a path and
 * reports success as a bool, and Read evaluates an XPath against that document. Read returns null
 * on every failure. Unload always returns false and leaves the document as it was.
 */
using System;
using System.Xml;

namespace LibConfigureFile
{
    public class CConfigureReader : IConfigureReader
    {
        private XmlDocument m_xd;

        public	CConfigureReader()
        {
            m_xd = new XmlDocument();
        }

        #region IConfigureReader 成员

        public string Read(string xpath)
        {
            XmlNode xn;
            try
            {
                // If Load was never called or failed, DocumentElement is null and the caught
                // exception makes Read return null.
                xn = m_xd.DocumentElement.SelectSingleNode(xpath);
            }
            catch (Exception)
            {
                return null;
            }
            if (xn != null)
            {
                try
                {
                    // Gives the first child's value, e.g. "80" for <port>80</port>; a node with no
                    // children returns null.
                    return xn.ChildNodes[0].Value;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region IConfigureLoader 成员
        public bool Load(string path)
        {
            try
            {
                m_xd.Load(path);
                return true;
            }
            catch (Exception) { return false; }
        }

        public bool Unload()
        {
            return false;
        }
        #endregion
    }
}
