/*
 * Restores the application's XML configuration file and tests whether a rectangle overlaps any
 * screen. createXmlConfFile writes to the path in ConfigureFile.XmlFileNamePath, preferring a
 * ".bak" backup when the user accepts one and otherwise a built-in default document.
 * IsRectVisibleOnAnyScreen is independent of it and compares a rectangle against each screen's
 * working area.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace Colposcopy {
    public partial class Mainform : Form {

        /// <summary>
        /// Returns true only when the configuration file is restored or written. Every outcome is
        /// reported to the user in a message box, so this needs a UI thread. The target path comes
        /// from ConfigureFile.XmlFileNamePath.
        /// </summary>
        private bool createXmlConfFile(string fileNamePath) {

            // Default document: one config element under the colposcopy root, with one child per
            // setting stored as text. Flags are True/False and sizes or points are strings such as
            // "384,7" or "{Width=916, Height=677}".
            string xmlConfig = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n <colposcopy>\r\n<config>\r\n<server>(local)\\NORNEVAN</server>\r\n<login>sa</login>\r\n<password>CHANGE_ME_PASSWORD</password>\r\n<unitid>1</unitid>\r\n<reclimit>180</reclimit>\r\n<picwidth>352</picwidth>\r\n<picheight>239</picheight>\r\n<p9width>352</p9width>\r\n<p9height>239</p9height>\r\n<pbigwidth>352</pbigwidth>\r\n<pbigheight>239</pbigheight>\r\n<capture>D:\\video</capture>\r\n<enablefoot>True</enablefoot>\r\n<footname>\r\n</footname>\r\n<videodevice>Pinnacle 710-USB</videodevice>\r\n<localAe>DSRSVC </localAe>\r\n<targetAe>COLPO</targetAe>\r\n<pacsHost>localhost</pacsHost>\r\n<pacsPort>104</pacsPort>\r\n<UseInternalCapture>1</UseInternalCapture>\r\n<ExeCommand>\r\n</ExeCommand>\r\n<ExeArguments>\r\n</ExeArguments>\r\n<WatchVdoFolder>\r\n</WatchVdoFolder>\r\n<WatchImgFolder>\r\n</WatchImgFolder>\r\n<VideoFilter>.*</VideoFilter>\r\n<ImageFilter>.bmp,.jpg,.jpeg,.gif,.tif,.tga</ImageFilter>\r\n<modality>US</modality>\r\n<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName>\r\n<AccNumPrefix>CP</AccNumPrefix>\r\n<MwlLocalAe>DSRSVC</MwlLocalAe>\r\n<MwlTargetAe>TargetAe</MwlTargetAe>\r\n<MwlHost>localhost</MwlHost>\r\n<MwlPort>104</MwlPort>\r\n<MwlModality>US</MwlModality>\r\n<MwlDateFormat>yyyy-MM-dd</MwlDateFormat>\r\n<MwlNameSeperator>^</MwlNameSeperator>\r\n<MwlNameFormat>I^N^S</MwlNameFormat>\r\n<MwlCulture>th-TH</MwlCulture>\r\n<autoSqlService>False</autoSqlService>\r\n<DetailSplit1>163</DetailSplit1>\r\n<DetailSplit2>643</DetailSplit2>\r\n<DetailWidth>1529</DetailWidth>\r\n<DetailHeight>956</DetailHeight>\r\n<MainSplit1>87</MainSplit1>\r\n<MainSplit2>81</MainSplit2>\r\n<MainSplit3>758</MainSplit3>\r\n<MainSplit4>65</MainSplit4>\r\n<MainSplit5>269</MainSplit5>\r\n<MultiFilePac>False</MultiFilePac>\r\n<FixSplitPanel>True</FixSplitPanel>\r\n<FormHeight>0</FormHeight>\r\n<FormWidth>0</FormWidth>\r\n<bShowFileName>True</bShowFileName>\r\n<bShowHn>True</bShowHn>\r\n<bShowDateTime>True</bShowDateTime>\r\n<TextFontName>Arial</TextFontName>\r\n<TextFontSize>20</TextFontSize>\r\n<TextFontStyle>0</TextFontStyle>\r\n<DateColor>Red</DateColor>\r\n<DateLeft>0</DateLeft>\r\n<DateTop>0</DateTop>\r\n<FormPatientDatailLocation>384,7</FormPatientDatailLocation>\r\n<FormCaptureLocation>0,0</FormCaptureLocation>\r\n<FixCaptureFrame>True</FixCaptureFrame>\r\n<dbFormHeight>0</dbFormHeight>\r\n<dbFormWidth>0</dbFormWidth>\r\n<maxRow>40</maxRow>\r\n<HideMwlPane>True</HideMwlPane>\r\n<MainSplit6>268</MainSplit6>\r\n<AddPatSize>{Width=916, Height=677}</AddPatSize>\r\n<AddPatV>392</AddPatV>\r\n<MainSplit7>176</MainSplit7>\r\n<MainLocation>-8,-8</MainLocation>\r\n<AutoGenAccNum>True</AutoGenAccNum>\r\n<ComboLogin>True</ComboLogin>\r\n<HeadAlignment>Left</HeadAlignment>\r\n</config>\r\n</colposcopy>";

            // The backup name is the config path with ".bak" appended, so conf.xml is checked as
            // conf.xml.bak.
            if (File.Exists(ConfigureFile.XmlFileNamePath + ".bak")) {
                // Answering No falls through to writing the default document and leaves the backup
                // file untouched.
                if (MessageBox.Show($"Found Backup Configure File: {ConfigureFile.XmlFileNamePath + ".bak"} {"\n\n"}Click [Yes] to recover from Backup file,[No] to create from default", "WARNING", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    if (ConfigureFile.CreateConfigFileFromBackup(ConfigureFile.XmlFileNamePath + ".bak")) {
                        MessageBox.Show($"Create file {ConfigureFile.XmlFileNamePath} Succeeded");
                        return true;
                    }
                    // A failed restore returns false right away and does not fall back to the
                    // default document.
                    return false;
                }
            }
            try {
                // WriteAllText creates the file or overwrites an existing one, writing UTF-8
                // without a byte-order mark.
                File.WriteAllText(ConfigureFile.XmlFileNamePath, xmlConfig);
                MessageBox.Show($"Create file {ConfigureFile.XmlFileNamePath} Succeeded");

                return true;
            }
            catch (Exception ex) {
                // Any write failure, such as a missing folder or denied access, is shown only as
                // its message.
                MessageBox.Show(ex.Message);

                return false;
            }
        }
        /// <summary>
        /// Method to check if a rectangle is visible on any of the available screens
        /// </summary>
        /// <param name="rect">Rectangle to check visibility for</param>
        /// <returns>Whether or not the form would be visible on any screen</returns>
        private bool IsRectVisibleOnAnyScreen(Rectangle rect) {
            // Working areas exclude taskbars and docked toolbars. Just touching an edge is not an
            // intersection, but any positive overlap is. For example, a window at -8,-8 that is
            // 100 pixels square overlaps a primary screen at 0,0.
            foreach (Screen screen in Screen.AllScreens) {
                if (screen.WorkingArea.IntersectsWith(rect))
                    return true;
            }

            // Reached only when the rectangle lies entirely outside every screen's working area.
            return false;
        }
    }
}
