/*
 * Builds a default XML configuration as text and writes it to the configured path, first offering
 * to restore from a ".bak" copy when one exists. A separate helper reports whether a rectangle
 * overlaps the working area of any attached screen. Both methods return a bool that tells the
 * caller whether the step succeeded.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO.Ports;
using System.Management;
using System.Resources;

namespace Colposcopy
{
	public partial class Mainform : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true when the file is restored from the backup or written from the defaults.
		/// Returns false when the restore fails or the write throws. A failed restore gets no
		/// message from this method, while the other outcomes each show one.
		/// </summary>
		private bool createXmlConfFile(string fileNamePath)
		{
			// Each element is appended with a trailing CRLF, except the closing root tag, so the
			// file ends without a newline.
			string strText="";

			strText+="<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
            strText+=" <colposcopy>\r\n";
            strText+="<config>\r\n";
            strText+="<server>(local)\\NORNEVAN</server>\r\n";
            strText+="<login>sa</login>\r\n";
            strText+="<password>CHANGE_ME</password>\r\n";
            strText+="<unitid>1</unitid>\r\n";
            strText+="<reclimit>180</reclimit>\r\n";
            strText+="<picwidth>352</picwidth>\r\n";
            strText+="<picheight>239</picheight>\r\n";
            strText+="<p9width>352</p9width>\r\n";
            strText+="<p9height>239</p9height>\r\n";
            strText+="<pbigwidth>352</pbigwidth>\r\n";
            strText+="<pbigheight>239</pbigheight>\r\n";
            strText+="<capture>D:\\video</capture>\r\n";
            strText+="<enablefoot>True</enablefoot>\r\n";
            // Elements split across two lines, such as footname, ExeCommand, ExeArguments and the
            // watch folders, hold a line break as their text rather than being empty.
            strText+="<footname>\r\n";
            strText+="</footname>\r\n";
            strText+="<videodevice>Pinnacle 710-USB</videodevice>\r\n";
            strText+="<localAe>DSRSVC </localAe>\r\n";
            strText+="<targetAe>COLPO</targetAe>\r\n";
            strText+="<pacsHost>localhost</pacsHost>\r\n";
            strText+="<pacsPort>104</pacsPort>\r\n";
            strText+="<UseInternalCapture>1</UseInternalCapture>\r\n";
            strText+="<ExeCommand>\r\n";
            strText+="</ExeCommand>\r\n";
            strText+="<ExeArguments>\r\n";
            strText+="</ExeArguments>\r\n";
            strText+="<WatchVdoFolder>\r\n";
            strText+="</WatchVdoFolder>\r\n";
            strText+="<WatchImgFolder>\r\n";
            strText+="</WatchImgFolder>\r\n";
            strText+="<VideoFilter>.*</VideoFilter>\r\n";
            strText+="<ImageFilter>.bmp,.jpg,.jpeg,.gif,.tif,.tga</ImageFilter>\r\n";
            strText+="<modality>US</modality>\r\n";
            strText+="<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName>\r\n";
            strText+="<AccNumPrefix>CP</AccNumPrefix>\r\n";
            strText += "<MwlLocalAe>DSRSVC</MwlLocalAe>\r\n";
            strText += "<MwlTargetAe>TargetAe</MwlTargetAe>\r\n";
            strText += "<MwlHost>localhost</MwlHost>\r\n";
            strText += "<MwlPort>104</MwlPort>\r\n";
            strText += "<MwlModality>US</MwlModality>\r\n";
            strText += "<MwlDateFormat>yyyy-MM-dd</MwlDateFormat>\r\n";
            strText += "<MwlNameSeperator>^</MwlNameSeperator>\r\n";
            strText += "<MwlNameFormat>I^N^S</MwlNameFormat>\r\n";
            strText += "<MwlCulture>th-TH</MwlCulture>\r\n";
            strText += "<autoSqlService>False</autoSqlService>\r\n";
            strText+="<DetailSplit1>163</DetailSplit1>\r\n";
            strText+="<DetailSplit2>643</DetailSplit2>\r\n";
            strText+="<DetailWidth>1529</DetailWidth>\r\n";
            strText+="<DetailHeight>956</DetailHeight>\r\n";
            strText+="<MainSplit1>87</MainSplit1>\r\n";
            strText+="<MainSplit2>81</MainSplit2>\r\n";
            strText+="<MainSplit3>758</MainSplit3>\r\n";
            strText+="<MainSplit4>65</MainSplit4>\r\n";
            strText+="<MainSplit5>269</MainSplit5>\r\n";
            strText+="<MultiFilePac>False</MultiFilePac>\r\n";
            strText+="<FixSplitPanel>True</FixSplitPanel>\r\n";
            strText+="<FormHeight>0</FormHeight>\r\n";
            strText+="<FormWidth>0</FormWidth>\r\n";
            strText+="<bShowFileName>True</bShowFileName>\r\n";
            strText+="<bShowHn>True</bShowHn>\r\n";
            strText+="<bShowDateTime>True</bShowDateTime>\r\n";
            strText+="<TextFontName>Arial</TextFontName>\r\n";
            strText+="<TextFontSize>20</TextFontSize>\r\n";
            strText+="<TextFontStyle>0</TextFontStyle>\r\n";
            strText+="<DateColor>Red</DateColor>\r\n";
            strText+="<DateLeft>0</DateLeft>\r\n";
            strText+="<DateTop>0</DateTop>\r\n";
            strText+="<FormPatientDatailLocation>384,7</FormPatientDatailLocation>\r\n";
            strText+="<FormCaptureLocation>0,0</FormCaptureLocation>\r\n";
            strText+="<FixCaptureFrame>True</FixCaptureFrame>\r\n";
            strText+="<dbFormHeight>0</dbFormHeight>\r\n";
            strText+="<dbFormWidth>0</dbFormWidth>\r\n";
            strText+="<maxRow>40</maxRow>\r\n";
            strText+="<HideMwlPane>True</HideMwlPane>\r\n";
            strText+="<MainSplit6>268</MainSplit6>\r\n";
            // The value uses the same text form that a Size gives from ToString, "{Width=...,
            // Height=...}".
            strText+="<AddPatSize>{Width=916, Height=677}</AddPatSize>\r\n";
            strText+="<AddPatV>392</AddPatV>\r\n";
            strText+="<MainSplit7>176</MainSplit7>\r\n";
            // The location is written as "x,y", and negative values are allowed. Here both
            // coordinates are -8.
            strText+="<MainLocation>-8,-8</MainLocation>\r\n";
            strText+="<AutoGenAccNum>True</AutoGenAccNum>\r\n";
            strText+="<ComboLogin>True</ComboLogin>\r\n";
            strText += "<HeadAlignment>Left</HeadAlignment>\r\n";
            strText += "<DicomSpecificCharacterSet>ISO_IR 192</DicomSpecificCharacterSet>\r\n";
            strText += "<DicomPatientNameFormat>DicomPN</DicomPatientNameFormat>\r\n";
            strText += "<DicomEngine>FODICOM</DicomEngine>\r\n";
            strText += "</config>\r\n";
            strText += "</colposcopy>";
            // The backup path is the configured path with ".bak" appended. The user is only asked
            // about it when that file exists.
            if (System.IO.File.Exists(ConfigureFile.XmlFileNamePath + ".bak"))// config file bak,create from it?
            {
                // Answering No, or closing the box without Yes, falls through and writes the
                // built-in defaults instead.
                if (MessageBox.Show("Found Backup Configure File: " + ConfigureFile.XmlFileNamePath + ".bak \n\nClick [Yes] to recover from Backup file,[No] to create from default", "WARNING", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // If the restore fails, the method returns at once, and the defaults are not
                    // written as a fallback.
                    if (!ConfigureFile.CreateConfigFileFromBackup(ConfigureFile.XmlFileNamePath + ".bak")) 
                        return false;
                    else 
                    {
                        MessageBox.Show("Create file " + ConfigureFile.XmlFileNamePath + " Succeeded");
                        return true;
                    }
                }
            }

            try
            {
                // WriteAllText replaces any existing file at this path. With no encoding argument
                // it writes UTF-8 without a byte order mark, which matches the declared encoding.
                System.IO.File.WriteAllText(ConfigureFile.XmlFileNamePath , strText);
                MessageBox.Show("Create file " + ConfigureFile.XmlFileNamePath + " Succeeded"); 
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}
        /// <summary>
        /// Returns true as soon as one screen's working area, which excludes areas such as the
        /// taskbar, shares at least one pixel with rect. Returns false when no screen overlaps it.
        /// For example, a 100x100 rectangle at (-8,-8) overlaps a working area starting at (0,0),
        /// so the result is true.
        /// </summary>
        private bool IsRectVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen s in Screen.AllScreens)
            {
                // IntersectsWith uses strict comparisons, so a rectangle that only touches a
                // working area's edge does not count as visible. For example, a rectangle starting
                // exactly at x = Right does not overlap.
                if (s.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
