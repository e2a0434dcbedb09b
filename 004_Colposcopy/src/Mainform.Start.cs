namespace Colposcopy
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Mainform : System.Windows.Forms.Form
    {
        /// <summary>
        /// Start-up: settings (colposcopy.conf written with the defaults, or restored from its
        /// .bak, when missing), the window layout, then the licence. A failed licence leaves the
        /// window locked behind the logo and nothing more runs.
        /// </summary>
        private void Mainform_Load(object sender, EventArgs e)
        {
            if (!System.IO.File.Exists(ConfigureFile.XmlFileNamePath)) {
                createXmlConfFile(ConfigureFile.XmlFileNamePath);
            }
            readConfigFile();
            restoreLayout();
            // From here on, closing the window saves the layout.
            bMainformSetupHadloaded = true;

            if (!checkSignature() || !checkLicense()) {
                showLogo(true);
                setMenuItem(false);
                return;
            }
            AfterLicenseChecked();
        }

        /// <summary>
        /// All that follows a passed licence: database check (FormConfigureDB, which starts the
        /// SQL service when autoSqlService says so and saves what FormEditSql changes), the agent
        /// on Colposcopy, the installation unit, login, lists.
        /// </summary>
        private void AfterLicenseChecked()
        {
            FormConfigureDB formDB = new FormConfigureDB();
            bool dbOk = formDB.CheckDB(ConfigureFile, this);
            m_server = formDB.Server;
            m_login = formDB.Login;
            m_password = formDB.Password;
            m_sqlServiceName = formDB.SqlServiceName;
            b_autoSqlService = formDB.AutoSqlService;
            formDB.Close();
            formDB.Dispose();
            if (!dbOk) {
                showLogo(true);
                setMenuItem(false);
                return;
            }
            m_dbAgent = new DbAgent.CDbAgent(m_server, m_login, m_password, "Colposcopy");
            installUnit_id = readConf("unitid", installUnit_id);
            tMachine.Text = m_dbAgent.Get_InstallUnitName(installUnit_id);
            showLogin();
        }

        private void Mainform_Closing(object sender, CancelEventArgs e)
        {
            // The layout is saved by Mainform_FormClosed.
            exitClick = true;
            if (m_dbAgent != null) {
                logOut();
            }
        }

        /// <summary>
        /// A setting of /colposcopy/config, or def when the file or the key is missing (read then
        /// returns its error text).
        /// </summary>
        private string readConf(string key, string def)
        {
            string value = ConfigureFile.read("/colposcopy/config/" + key);
            return ConfigureFile.accessSucceeded ? value : def;
        }

        private int readConf(string key, int def)
        {
            int value;
            return int.TryParse(readConf(key, ""), out value) ? value : def;
        }

        private bool readConf(string key, bool def)
        {
            string value = readConf(key, null);
            return value == null ? def : ConvertToBoolean(value);
        }

        private void readConfigFile()
        {
            m_server = readConf("server", m_server);
            m_login = readConf("login", m_login);
            m_password = readConf("password", m_password);
            m_sqlServiceName = readConf("sqlServiceName", m_sqlServiceName);
            b_autoSqlService = readConf("autoSqlService", b_autoSqlService);
            installUnit_id = readConf("unitid", installUnit_id);
            recLimit = readConf("reclimit", recLimit);
            picWidth = readConf("picwidth", picWidth);
            picHeight = readConf("picheight", picHeight);
            p9W = readConf("p9width", p9W);
            p9H = readConf("p9height", p9H);
            pBigW = readConf("pbigwidth", pBigW);
            pBigH = readConf("pbigheight", pBigH);
            m_capture = readConf("capture", m_capture);
            bEnableFoot = readConf("enablefoot", bEnableFoot);
            m_footName = readConf("footname", m_footName);
            localAe = readConf("localAe", localAe);
            targetAe = readConf("targetAe", targetAe);
            pacsHost = readConf("pacsHost", pacsHost);
            pacsPort = readConf("pacsPort", pacsPort);
            modality = readConf("modality", modality);
            accNumPrefix = readConf("AccNumPrefix", accNumPrefix);
            bAutoGenAccNum = readConf("AutoGenAccNum", bAutoGenAccNum);
            m_UserInternalCapture = readConf("UseInternalCapture", m_UserInternalCapture);
            m_ExeCommand = readConf("ExeCommand", m_ExeCommand);
            m_ExeArguments = readConf("ExeArguments", m_ExeArguments);
            m_WatchVdoFolder = readConf("WatchVdoFolder", m_WatchVdoFolder);
            m_WatchImgFolder = readConf("WatchImgFolder", m_WatchImgFolder);
            m_videoFilter = readConf("VideoFilter", m_videoFilter);
            m_ImageFilter = readConf("ImageFilter", m_ImageFilter);
            MwlLocalAe = readConf("MwlLocalAe", MwlLocalAe);
            MwlTargetAe = readConf("MwlTargetAe", MwlTargetAe);
            MwlHost = readConf("MwlHost", MwlHost);
            MwlPort = readConf("MwlPort", MwlPort);
            MwlModality = readConf("MwlModality", MwlModality);
            mwlDateFormat = readConf("MwlDateFormat", mwlDateFormat);
            mwlNameSeperator = readConf("MwlNameSeperator", mwlNameSeperator);
            mwlNameFormat = readConf("MwlNameFormat", mwlNameFormat);
            mwlCulture = readConf("MwlCulture", mwlCulture);
            bComboLogin = readConf("ComboLogin", bComboLogin);
            headAlign = readConf("HeadAlignment", headAlign);
            dcmCharSet = readConf("DicomSpecificCharacterSet", dcmCharSet);
            dcmPnFormat = readConf("DicomPatientNameFormat", dcmPnFormat);
            // FODICOM or RZDCX, any case; other text keeps the default engine.
            Enum.TryParse(readConf("DicomEngine", ""), true, out engine);
        }

        /// <summary>
        /// The layout that updateConfigFile saves: the seven splitters, the MWL pane, the window
        /// position (kept only when some of the window would be on a screen).
        /// </summary>
        private void restoreLayout()
        {
            SplitContainer[] splits = { splitContainer1, splitContainer2, splitContainer3, splitContainer4,
                splitContainer5, splitContainer6, splitContainer7 };
            bool fixSplit = readConf("FixSplitPanel", true);
            for (int i = 0; i < splits.Length; i++) {
                try {
                    splits[i].SplitterDistance = readConf("MainSplit" + (i + 1), splits[i].SplitterDistance);
                }
                catch (ArgumentException) {
                    // a negative distance keeps the designer's
                }
                splits[i].IsSplitterFixed = fixSplit;
            }
            menuFixSplitPanel.Checked = fixSplit;
            menuFixCaptureFrame.Checked = readConf("FixCaptureFrame", true);
            mnuHideMwl.Checked = readConf("HideMwlPane", false);
            splitContainer3.Panel2Collapsed = mnuHideMwl.Checked;

            // Stored as "X,Y", for example "120,80".
            string[] xy = readConf("MainLocation", "").Split(',');
            int x, y;
            if (xy.Length == 2 && int.TryParse(xy[0], out x) && int.TryParse(xy[1], out y)) {
                if (IsRectVisibleOnAnyScreen(new Rectangle(x, y, this.Width, this.Height))) {
                    this.Location = new Point(x, y);
                }
            }
        }

        /// <summary>
        /// Any text: "True" or "1" (any case, spaces around ignored) is true; anything else, such
        /// as "False" or the error text ClassConfigureFile.read returns for a missing key, is false.
        /// </summary>
        internal static bool ConvertToBoolean(string value)
        {
            if (value == null) {
                return false;
            }
            string v = value.Trim().ToLower();
            return v == "true" || v == "1";
        }

        #region patient list search
        private void tSearchPatient_TextChanged(object sender, EventArgs e)
        {
            searchData[0] = tSearchPatient.Text;
            filterPatientList();
        }

        private void tSearchHn_TextChanged(object sender, EventArgs e)
        {
            searchData[1] = tSearchHn.Text;
            filterPatientList();
        }

        private void tSearchId_TextChanged(object sender, EventArgs e)
        {
            searchData[2] = tSearchId.Text;
            filterPatientList();
        }

        private void tSearchSurName_TextChanged(object sender, EventArgs e)
        {
            searchData[3] = tSearchSurName.Text;
            filterPatientList();
        }

        /// <summary>
        /// Every search box that holds text narrows the list: its field starts with the text.
        /// </summary>
        private void filterPatientList()
        {
            string filter = "";
            for (int i = 0; i < searchFields.Length; i++) {
                if (!String.IsNullOrEmpty(searchData[i])) {
                    if (filter != "") {
                        filter += " AND ";
                    }
                    filter += "[" + searchFields[i] + "] LIKE '" + searchData[i].Replace("'", "''") + "%'";
                }
            }
            dvPatient.RowFilter = filter;
            // At most recLimit rows go to the grid.
            if (dvPatient.Table != null && dvPatient.Count > recLimit) {
                DataTable shown = dvPatient.Table.Clone();
                for (int i = 0; i < recLimit; i++) {
                    shown.ImportRow(dvPatient[i].Row);
                }
                dgPatientList.DataSource = shown;
            }
            else {
                dgPatientList.DataSource = dvPatient;
            }
            tVisibleRow.Text = Math.Min(dvPatient.Count, recLimit).ToString();
        }

        /// <summary>
        /// The list scope changed (the physician's patients or all registered ones): reload.
        /// </summary>
        private void CbSearchPatList_CheckedChanged(object sender, EventArgs e)
        {
            if (m_dbAgent != null && physician_id > 0) {
                update_patientList(physician_id);
            }
        }

        /// <summary>
        /// Loads the physician's patients (Get_PatientLog), or every registered patient
        /// (Get_RegisterPatient) when cbSearchPatList is checked, then applies the search boxes.
        /// </summary>
        private void update_patientList(int physicianId)
        {
            string table;
            dsPatient = new DataSet();
            if (cbSearchPatList.Checked) {
                m_dbAgent.Get_RegisterPatient(ref dsPatient);
                table = "Patient";
            }
            else {
                m_dbAgent.Get_PatientLog(physicianId, ref dsPatient);
                table = "Patient_log";
            }
            // The grid is handed its source again, so it builds the columns of the new table.
            dgPatientList.DataSource = null;
            dvPatient.Table = dsPatient.Tables[table];
            tTotalAcc.Text = dvPatient.Table.Rows.Count.ToString();
            filterPatientList();
        }

        #endregion

        #region reminder filter
        private void tSearchReminder_TextChanged(object sender, EventArgs e)
        {
            filterReminderList();
        }

        private void cbSearchStatus_SelectedValueChanged(object sender, EventArgs e)
        {
            filterReminderList();
        }

        private void cbEnableStatus_CheckedChanged(object sender, EventArgs e)
        {
            cbSearchStatus.Enabled = cbEnableStatus.Checked;
            filterReminderList();
        }

        /// <summary>
        /// The text is looked for anywhere in any text column of the reminder list; with the
        /// status filter on, only the status chosen in cbSearchStatus (its value, Status_id) stays.
        /// </summary>
        private void filterReminderList()
        {
            string filter = "";
            if (tSearchReminder.Text != "" && dvReminder.Table != null) {
                string text = tSearchReminder.Text.Replace("'", "''");
                foreach (DataColumn c in dvReminder.Table.Columns) {
                    if (c.DataType == typeof(string)) {
                        filter += (filter == "" ? "(" : " OR ") + "[" + c.ColumnName + "] LIKE '%" + text + "%'";
                    }
                }
                if (filter != "") {
                    filter += ")";
                }
            }
            if (cbEnableStatus.Checked && cbSearchStatus.SelectedValue != null) {
                filter += (filter == "" ? "" : " AND ") + "[Status_id] = " + Convert.ToInt32(cbSearchStatus.SelectedValue);
            }
            dvReminder.RowFilter = filter;
        }
        #endregion
    }
}
