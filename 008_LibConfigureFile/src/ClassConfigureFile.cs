/*
 * Edits an XML configuration file whose path is given to the constructor, reloading it from disk
 * at the start of each operation. Each operation catches any exception and records the outcome in
 * fields read through accessSucceeded, errorMessage and hresult. Only failures set errorMessage
 * and hresult, so they keep the last failure's values after a later success. update, create,
 * backup and restore write the document out with a line break put between each "><" pair, while
 * delete uses XmlDocument.Save.
 */
using System;
using System.IO;
using System.Xml;

namespace LibConfigureFile
{
	public class ClassConfigureFile
	{
		private XmlDocument xml;
		private string filePath;

		private string errMessage;
		private bool accSucceeded;
		private int m_hresult;
		public bool accessSucceeded
		{
			get
			{
				return this.accSucceeded;
			}
		}
		public string errorMessage
		{
			get
			{
				return this.errMessage;
			}
		}
		public int hresult
		{
			get
			{
				return this.m_hresult;
			}
		}
		public ClassConfigureFile( string xmlFilePath)
		{
			xml = new XmlDocument();
			this.filePath = xmlFilePath;
		}
		public string XmlFileNamePath
		{
			get {
				return filePath;
			}
		}

		//读取节点数据
		public string read( string node)
		{
			try
			{
				this.xml.PreserveWhitespace = true;
				xml.Load( filePath);
				this.accSucceeded = true;
				// Carriage returns and line feeds are stripped from the text. On failure,
				// including an XPath that matches nothing, the exception message is returned as if
				// it were a value, so callers must check accessSucceeded.
				return xml.SelectSingleNode( node).InnerText.Replace( "\r", "").Replace( "\n", "");
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return e.Message;
			}
		}

		//更新节点数据
		public bool update( string node, string value)
		{
			try
			{
				//覆盖原始文件
				this.xml.PreserveWhitespace = true;
				xml.Load( filePath);
				// Replaces all children of the first matching node with one text node; a
				// non-matching XPath throws and the method returns false.
				xml.SelectSingleNode( node).InnerText = value;

				//获取源数据
				string srclines = xml.OuterXml;
				// Puts tags on separate lines, e.g. "<a><b>1</b></a>" becomes
				// "<a>\r\n<b>1</b>\r\n</a>"; breaks loaded as preserved whitespace already
				// separate their tags, so they are not doubled.
				srclines = srclines.Replace( @"><", ">\r\n<");
				System.IO.File.WriteAllText( this.filePath, srclines);
				this.accSucceeded = true;
				return true;
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return false;
			}
		}

		//增加节点数据
		public bool create( string root, string node, string value)
		{
			try
			{
				//覆盖原始文件
				this.xml.PreserveWhitespace = true;
				xml.Load( filePath);
				XmlNode rootnode = xml.SelectSingleNode( root);
				XmlElement engin = this.xml.CreateElement( node);
				engin.InnerText = value;
				// The new element goes last under the root, and a same-named sibling is kept, so
				// repeated calls add duplicates.
				rootnode.AppendChild( engin);

				//获取源数据
				string srclines = xml.OuterXml;
				srclines = srclines.Replace( @"><", ">\r\n<");
				System.IO.File.WriteAllText( this.filePath, srclines);
				this.accSucceeded = true;
				return true;
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return false;
			}
		}

		//备份配置文件
		public bool BackupConfigFile(string backupNamePath)
		{
			try
			{
				this.xml.PreserveWhitespace = true;
				xml.Load( filePath);

				//获取源数据
				string srclines = xml.OuterXml;
				srclines = srclines.Replace( @"><", ">\r\n<");
				// The backup is the re-parsed, reformatted document rather than a byte copy of the
				// file.
				System.IO.File.WriteAllText( backupNamePath, srclines);
				this.accSucceeded = true;
				return true;
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return false;
			}
		}
		//从备份配置文件恢复
		public bool CreateConfigFileFromBackup( string backupNamePath)
		{
			try
			{
				this.xml.PreserveWhitespace = true;
				// Restore reads only from the backup path; the filePath field plays no part here.
				xml.Load( backupNamePath);

				//获取源数据
				string srclines = xml.OuterXml;
				srclines = srclines.Replace( @"><", ">\r\n<");
				// The target name drops the ".bak" ending, so "app.xml.bak" restores to "app.xml";
				// paths shorter than four characters throw.
				System.IO.File.WriteAllText( backupNamePath.Substring( 0, backupNamePath.Length -4), srclines);
				this.accSucceeded = true;
				return true;
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return false;
			}
		}

		//删除节点数据
		public bool delete( string node)
		{
			try
			{
				this.xml.PreserveWhitespace = true;
				xml.Load( filePath);
				// RemoveAll drops the node's children and attributes but leaves an empty element
				// of the same name in place.
				xml.SelectSingleNode( node).RemoveAll();
				xml.Save( filePath);                     //将对xml文档所做的更改保存到文件中 
				this.accSucceeded = true;
				return true;
			}
			catch( Exception e)
			{
				this.accSucceeded = false;
				this.errMessage = e.Message;
				this.m_hresult = e.HResult;
				return false;
			}
		}
        //创建Xml配置文件
        public bool CreateXmlConfFile(string rootElimentName, string rootChildName)
        {
            try
            {
                /////////创建XML声明部份//////////
                XmlDeclaration xmldecl;
                // Starts from an empty document, so what an earlier read, update or create loaded
                // is not added to.
                xml = new XmlDocument();
                xmldecl = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xml.DocumentElement;
                // On a fresh document DocumentElement is null, so the declaration is inserted as
                // the only child.
                xml.InsertBefore(xmldecl, root);

                //创建根元素节点
                XmlElement rootEliment = xml.CreateElement(string.Empty, rootElimentName, string.Empty);
                xml.AppendChild(rootEliment);

                //创建根元素节点的子节点
                XmlElement rootChildEliment = xml.CreateElement(string.Empty, rootChildName, string.Empty);
                rootEliment.AppendChild(rootChildEliment);

                // Overwrites any existing file at filePath with the whole document on one line,
                // without the added line breaks.
                File.WriteAllText( filePath, xml.OuterXml);
                accSucceeded = true;
                return true;
            }
            catch (Exception ex)
            {
                accSucceeded = false;
                errMessage = ex.Message;
                m_hresult = ex.HResult;
                return false;
            }
        }
	}
}
