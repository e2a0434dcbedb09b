/*
 * Admin menu actions of the main form. They cover a manual schema upgrade that walks a fixed,
 * ordered chain of blocks, tools that move picture columns between image and varbinary(max), SQL
 * Server tuners, log viewers and settings toggles. The upgrade, image-column and tuner actions go
 * through runLogged. It notes the migration log's length, runs the work, logs any exception, then
 * shows only what that run appended. All database actions share m_dbAgent, except the tuners,
 * which each get a new agent on master.
 */
namespace Colposcopy
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public partial class Mainform : System.Windows.Forms.Form
    {
        #region upgrade SQL manually
        /// <summary>
        /// One block of the upgrade chain: the version it brings the database to (null: none), the
        /// probe that says its schema is already there (null: the stored version decides), and its
        /// steps in the order they must run.
        /// </summary>
        private class UpgradeBlock
        {
            /// <summary>
            /// Written to the database by Update_version after the block's steps run. When Done is
            /// null, it is also compared with the stored version to decide whether the block runs.
            /// </summary>
            public string Version;
            /// <summary>
            /// When this returns true the block is skipped, whatever the stored version says.
            /// </summary>
            public Func<bool> Done;
            /// <summary>
            /// Each step returns a text that is logged, with null logged as empty.
            /// </summary>
            public Func<string>[] Steps;
        }

        /// <summary>
        /// Blocks run in array order. The steps are method groups bound to the agent, so nothing
        /// touches the database until upgradeSqlSchema invokes them.
        /// </summary>
        private UpgradeBlock[] upgradeBlocks()
        {
            DbAgent.CDbAgent a = m_dbAgent;
            // The first block has no Version, so it never writes one. Blocks 7.3, 10.1.0 and the
            // last one have no probe, so only the stored version decides for them. For example, a
            // stored "10.1" parses as 10.1 with no build part, which compares below 10.1.0, so the
            // 10.1.0 block still runs. _swVersion must contain '(' or Substring throws, and
            // upgradeBlocks fails before any block runs.
            return new UpgradeBlock[] {
                new UpgradeBlock { Version = null, Done = () => a.ColumnExists("InstallOrganize", "version"), Steps = new Func<string>[] {
                    a.Add_VersionCollum_InstallOrganize, a.Change_VersionCollumSize_InstallOrganize } },
                new UpgradeBlock { Version = "7.0.0", Done = a.CheckVersion7schema, Steps = new Func<string>[] {
                    a.Add_tableCytology, a.Add_tableContraception, a.Add_tableGynecologic, a.Add_tableHistrology,
                    a.Add_StoreGet_Cytology, a.Add_StoreGet_Contraception, a.Add_StoreGet_Gynecologic, a.Add_StoreGet_Histology,
                    a.Add_StoreAdd_Cytology, a.Add_StoreAdd_Contraception, a.Add_StoreAdd_Gynecologic, a.Add_StoreAdd_Histology,
                    a.Add_StoreUpdate_Cytology, a.Add_StoreUpdate_Contraception, a.Add_StoreUpdate_Genecologic, a.Add_StoreUpdate_Histology,
                    a.Add_StoreDelete_Cytology, a.Add_StoreDelete_Contraception, a.Add_StoreDelete_Gynecologic, a.Add_StoreDelete_Histology,
                    a.Add_Default_Cytology, a.Add_Default_Contraception, a.Add_Default_Gynecologic, a.Add_Default_Histology,
                    a.Create_tZoneTypeTable, a.Add_SeenColumnToAssessment, a.Add_tZoneTypeConstain1, a.Add_tZoneTypeConstain2,
                    a.Add_tZoneTypeAddStoreProcedure, a.Add_tZoneTypeDeleteStoreProcedure, a.Add_tZoneTypeUpdateStoreProcedure, a.Add_tZoneTypeGetStoreProcedure,
                    a.Alter_Add_ColpoAssessment, a.Alter_Update_ColpoAssessment,
                    a.Add_new12CollumnToPatientLogDetail, a.RevisedV7_Add_PatientLogDetail, a.RevisedV7_UpdatePatientLogDetail,
                    a.Add_new2CollumnToColpoAssessment, a.RevisedV7_Add_ColpoAssessment, a.RevisedV7_Update_ColpoAssessment,
                    a.Update_NewRemove2FieldFromPatientLogDetail, a.Refresh_AlterView_PatientLogDetail,
                    a.Add_View_ExcelPatientLogDetail, a.Add_View_ExcelColpoAssessment } },
                new UpgradeBlock { Version = "7.2.0", Done = a.CheckVersion720schema, Steps = new Func<string>[] {
                    a.Add_PartnerSmokerCollumnToPatientLogDetail, a.RevisedV720_Add_PatientLogDetail, a.RevisedV720_UpdatePatientLogDetail } },
                new UpgradeBlock { Version = "7.3", Steps = new Func<string>[] { a.RevisedV73_CreatView_ImageList } },
                new UpgradeBlock { Version = "9.0.14", Done = a.CheckVersion9014schema, Steps = new Func<string>[] {
                    a.Add_V9014FieldToPatientLogDetail, a.RevisedV9014_Add_PatientLogDetail, a.RevisedV9014_UpdatePatientLogDetail } },
                new UpgradeBlock { Version = "10.0.6", Done = a.CheckVersion1006schema, Steps = new Func<string>[] {
                    a.Alter_TablePhysicianAddBhideList, a.Alter_Update_Physician1006, a.Alter_Add_Physician1006 } },
                new UpgradeBlock { Version = "10.1", Done = a.CheckVersion101schema, Steps = new Func<string>[] {
                    a.RevisedV101_CreatInitialTable, a.RevisedV101_AlterInitialSize, a.AddDefaultInitial } },
                new UpgradeBlock { Version = "10.1.0", Steps = new Func<string>[] {
                    a.Add_PhysicianAssistID_PatientLogDetail, a.RevisedV1010_Add_PatientLogDetail, a.RevisedV1010_UpdatePatientLogDetail } },
                new UpgradeBlock { Version = "11.0.4", Done = a.CheckVersion1104schema, Steps = new Func<string>[] {
                    a.RevisedV1104_CreatInitialPatientTable, a.RevisedV1104_CreatSexPatientTable, a.RevisedV1104_CreatePhysicianLogAndLogDetailTable } },
                // The program's own version: "12.1.0" of "12.1.0(x64)DCM".
                new UpgradeBlock { Version = _swVersion.Substring(0, _swVersion.IndexOf('(')), Steps = new Func<string>[] {
                    a.Add_DicomColumns_PatientLogDetail, a.Refresh_View_PatientLogDetail } },
            };
        }

        /// <summary>
        /// "12.1.0", "7.3" or a stored char(50) value padded with spaces; text that holds no
        /// version counts as the oldest.
        /// </summary>
        private static Version parseVersion(string text)
        {
            // Null becomes empty, and the scan below keeps only the leading digits and dots.
            // "12.1.0(x64)" gives "12.1.0", and "7.3   " gives "7.3".
            string v = (text ?? "").Trim();
            int end = 0;
            while (end < v.Length && (char.IsDigit(v[end]) || v[end] == '.')) {
                end++;
            }
            Version ver;
            // A trailing dot is dropped, so "7." becomes "7". Version.TryParse needs at least a
            // major and a minor part, so "7", "" and "abc" all fail and become 0.0.
            return Version.TryParse(v.Substring(0, end).TrimEnd('.'), out ver) ? ver : new Version(0, 0);
        }

        /// <summary>
        /// Runs, oldest first, every block whose probe finds its schema missing (or, without a
        /// probe, whose version is above the stored one); each step's result and each new version
        /// go to the migration log, and dbVersion is read back at the end.
        /// </summary>
        private void upgradeSqlSchema()
        {
            string stored;
            // If the version cannot be read, stored becomes empty and parses as 0.0. Every block
            // without a probe then runs.
            try {
                stored = m_dbAgent.Get_version();
            }
            catch (Exception ex) {
                stored = "";
                migrationLog("Get_version: Error: " + ex.Message);
            }
            Version current = parseVersion(stored);
            migrationLog("=== Upgrade SQL manually: database version " + stored.Trim() + " ===");
            foreach (UpgradeBlock block in upgradeBlocks()) {
                // A probe takes precedence over the version. A block whose schema is missing runs
                // even when the stored version is already higher.
                bool run = block.Done != null ? !block.Done() : parseVersion(block.Version) > current;
                if (!run) {
                    continue;
                }
                // Steps run in order. An exception is turned into an error text and logged, and
                // the next step still runs.
                foreach (Func<string> step in block.Steps) {
                    string result;
                    try {
                        result = step();
                    }
                    catch (Exception ex) {
                        result = "Error: " + ex.Message;
                    }
                    // For method-group steps, Method.Name is the agent method's name.
                    migrationLog(step.Method.Name + ": " + (result ?? "").Trim());
                }
                // The stored version is only ever raised. A block run because its probe failed
                // writes nothing at or below current, and a block skipped by its probe writes
                // nothing at all. current moves up only when Update_version succeeds, so later
                // probe-less blocks compare against the new value.
                if (block.Version != null && parseVersion(block.Version) > current) {
                    try {
                        int rows = m_dbAgent.Update_version(block.Version);
                        current = parseVersion(block.Version);
                        migrationLog("Update_version " + block.Version + ": " + rows + " row(s)");
                    }
                    catch (Exception ex) {
                        migrationLog("Update_version " + block.Version + ": Error: " + ex.Message);
                    }
                }
            }
            try {
                // If this read fails, dbVersion keeps its previous value, and the closing log line
                // shows that value.
                dbVersion = m_dbAgent.Get_version().Trim();
            }
            catch (Exception ex) {
                migrationLog("Get_version: Error: " + ex.Message);
            }
            migrationLog("=== Upgrade SQL manually completed: database version " + dbVersion + " ===");
        }

        private void upgradeSQLManuallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Upgrade SQL Manually", upgradeSqlSchema);
        }
        #endregion

        #region migration log and log viewers
        private void migrationLog(string message)
        {
            ClassLogManager.Write(migrationLogFile, message);
        }

        /// <summary>
        /// Runs work, logging what it throws, then shows what this run added to the migration log.
        /// </summary>
        private void runLogged(string title, Action work)
        {
            // The log's length before the work starts, so the viewer shows only this run's lines.
            // It is 0 when the file does not exist yet, so a new file is shown whole.
            long start = File.Exists(migrationLogFile) ? new FileInfo(migrationLogFile).Length : 0;
            Cursor = Cursors.WaitCursor;
            try {
                // Exceptions are logged and not rethrown, so the viewer opens in every case, and
                // finally restores the cursor.
                work();
            }
            catch (Exception ex) {
                migrationLog(title + ": Error: " + ex.Message);
            }
            finally {
                Cursor = Cursors.Default;
            }
            string text = readLog(migrationLogFile, start);
            showLog(title, text);
        }

        /// <summary>
        /// The log from byte start on; a file shorter than start (rotated meanwhile) is read whole.
        /// </summary>
        private static string readLog(string file, long start = 0)
        {
            // A missing file gives a message text instead of an exception, so the viewer still
            // opens.
            if (String.IsNullOrEmpty(file) || !File.Exists(file)) {
                return "ไม่พบไฟล์ log\r\nNo log file: " + file;
            }
            // FileShare.ReadWrite lets the log be read while a writer may still hold it open.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                // If start lies beyond the end, the stream stays at 0. For example, start 5000 on
                // a 1200-byte file reads all 1200 bytes.
                if (start <= stream.Length) {
                    stream.Seek(start, SeekOrigin.Begin);
                }
                using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                    return reader.ReadToEnd();
                }
            }
        }

        private void showLog(string title, string text)
        {
            // The viewer is modal, and the using block disposes it once it closes.
            using (FormLogView view = new FormLogView(title, text)) {
                view.ShowDialog(this);
            }
        }

        /// <summary>
        /// The file WritePerformance is given for image timings, beside the migration log.
        /// </summary>
        private string perfLogFile
        {
            get { return Path.Combine(Path.GetDirectoryName(migrationLogFile), "imagePerformanceLog.txt"); }
        }

        private void viewLogFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the whole file, reading from start 0.
            showLog("Log File: " + migrationLogFile, readLog(migrationLogFile));
        }

        private void mnuViewDcmLog_Click(object sender, EventArgs e)
        {
            showLog("DICOM Log: " + logFilePath, readLog(logFilePath));
        }

        private void imagePerformaceLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showLog("Image Performance Log: " + perfLogFile, readLog(perfLogFile));
        }
        #endregion

        #region image column to varbinary(max)
        private void addVariableBinaryMaxToImageTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The result is trimmed and logged. An exception from the agent reaches runLogged's
            // catch and is logged there.
            runLogged("Add VarBinary(MAX)", () => migrationLog("Add_VarBinIntoImage: " + m_dbAgent.Add_VarBinIntoImage().Trim()));
        }

        private void copyImageToVariableBinaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Copy Image to VarBinary", () => migrationLog("Copy_ImageIntoVariableBinary: " + m_dbAgent.Copy_ImageIntoVariableBinary().Trim()));
        }

        /// <summary>
        /// Logs how many pictures still have no copy; all three at 0 means the copy is complete.
        /// </summary>
        private void recheckCompletionOfCopyImageProcessToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Recheck Copy Image", () => {
                // Expects at least one row. An empty table makes Rows[0] throw, and runLogged logs
                // that. For example, counts 0, 0 and 3 sum to 3, which logs "copy not complete".
                DataRow r = m_dbAgent.Recheck_ImageVsVarBinForImagelistAndColoAsses().Rows[0];
                int missing = Convert.ToInt32(r["MissingImageList"]) + Convert.ToInt32(r["MissingPic1"]) + Convert.ToInt32(r["MissingPic2"]);
                migrationLog(String.Format("Recheck_ImageVsVarBinForImagelistAndColoAsses: MissingImageList={0}, MissingPic1={1}, MissingPic2={2}: {3}",
                    r["MissingImageList"], r["MissingPic1"], r["MissingPic2"], missing == 0 ? "copy complete" : "copy not complete"));
            });
        }

        /// <summary>
        /// Switches to the copies (old columns kept as *_Old) and the image procedures to
        /// varbinary(max); only once all three *Bin columns exist.
        /// </summary>
        private void startUsingImageFromVariableBinaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Start Using Image from VarBinary", () => {
                // Nothing is renamed unless all three *Bin columns exist; otherwise this logs and
                // returns before any change.
                if (!m_dbAgent.VarBinMigrationCompleted()) {
                    migrationLog("RenameColumnsToVarBin: ยังไม่มีคอลัมน์ PicBin / Pic1Bin / Pic2Bin ครบ, not started (add and copy first)");
                    return;
                }
                // The procedure alterations below run only after the rename. If any call throws,
                // runLogged logs it and the calls after it are skipped.
                m_dbAgent.RenameColumnsToVarBin();
                migrationLog("RenameColumnsToVarBin: done, IsUsingVarBinary=" + m_dbAgent.IsUsingVarBinary);
                migrationLog("Alter_Add_ImageUseVarBin: " + m_dbAgent.Alter_Add_ImageUseVarBin());
                migrationLog("Alter_Update_ImageUseVarBin: " + m_dbAgent.Alter_Update_ImageUseVarBin());
                migrationLog("Alter_Add_ColpoAssessmentUseVarBin: " + m_dbAgent.Alter_Add_ColpoAssessmentUseVarBin());
                migrationLog("Alter_Update_ColpoAssessmentUseVarBin: " + m_dbAgent.Alter_Update_ColpoAssessmentUseVarBin());
            });
        }

        private void dropImageColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Drop Image Column", () => migrationLog("DeleteOldImageColumns: " + m_dbAgent.DeleteOldImageColumns()));
        }

        private void rollbackUsingPictureFromImageOldTypeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Rollback Using Picture from Image", () => {
                // Rolling back needs the *_Old columns. Without them this logs and returns before
                // any change.
                if (!m_dbAgent.HasOldImageColumns()) {
                    migrationLog("RenameColumnsToImage: ไม่พบคอลัมน์ Picture_Old / Pic1_Old / Pic2_Old, nothing to roll back to");
                    return;
                }
                m_dbAgent.RenameColumnsToImage();
                migrationLog("RenameColumnsToImage: done, IsUsingVarBinary=" + m_dbAgent.IsUsingVarBinary);
            });
        }

        private void samplingViewOriginalVSCopyImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<DbAgent.CDbAgent.SamplingImageItem> items;
            try {
                // Takes a sample of 10. On failure, runLogged is used only to log and show the
                // error, and the viewer is not opened.
                items = m_dbAgent.GetSamplingImages(10);
            }
            catch (Exception ex) {
                runLogged("Sampling View", () => migrationLog("GetSamplingImages: Error: " + ex.Message));
                return;
            }
            // The count is logged but not shown, since this path does not go through runLogged.
            migrationLog("GetSamplingImages: " + items.Count + " image(s)");
            using (FormSamplingImages view = new FormSamplingImages(items)) {
                view.ShowDialog(this);
            }
        }
        #endregion

        private void alterCharToVarcharInSQLTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runLogged("Alter Char to Nvarchar", () => migrationLog("AlterCharToNvarchar:\r\n" + m_dbAgent.AlterCharToNvarchar()));
        }

        #region SQL Server tuners
        /// <summary>
        /// A tuner works on master (its SQL names each database itself) and logs to the migration
        /// log; what Tune throws is logged too.
        /// </summary>
        private void runTuner(string title, Action<DbAgent.CDbAgent> tune)
        {
            runLogged(title, () => {
                try {
                    // Each run builds a new agent on master with the main form's server and
                    // credentials, leaving m_dbAgent untouched. Errors from building the agent or
                    // from tune are logged with the title, and the viewer then shows them.
                    tune(new DbAgent.CDbAgent(m_server, m_login, m_password, "master"));
                }
                catch (Exception ex) {
                    migrationLog("ERROR in " + title + ": " + ex.Message);
                }
            });
        }

        private void tempDdTunerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The tuners take the log path and the agent, but SqlServerConfigurator takes them in
            // the other order.
            runTuner("TempDB Tuner", agent => new TempDbTuner(migrationLogFile, agent).Tune());
        }

        private void sqlServerConfiguratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runTuner("SQL Server Configurator", agent => new SqlServerConfigurator(agent, migrationLogFile).AutoSetup());
        }

        private void masterDbAutoTuneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runTuner("Master DB Auto Tune", agent => new MasterDbTuner(migrationLogFile, agent).Tune());
        }

        private void msDbAutoTuneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            runTuner("MSDB Auto Tune", agent => new MsdbTuner(migrationLogFile, agent).Tune());
        }
        #endregion

        #region settings
        /// <summary>
        /// colposcopy.conf.bak, which createXmlConfFile offers to restore from.
        /// </summary>
        private void menuSaveConfigFile_Click(object sender, EventArgs e)
        {
            // The backup sits beside the config file, with .bak appended to its full name.
            string bak = ConfigureFile.XmlFileNamePath + ".bak";
            // BackupConfigFile returns false on failure and leaves the reason in errorMessage.
            if (ConfigureFile.BackupConfigFile(bak)) {
                MessageBox.Show("บันทึกไฟล์สำรองแล้ว\nBackup saved: " + bak);
            }
            else {
                MessageBox.Show("บันทึกไฟล์สำรองไม่สำเร็จ\nBackup failed: " + ConfigureFile.errorMessage);
            }
        }

        private void menuFixSplitPanel_Click(object sender, EventArgs e)
        {
            // The check state is toggled first. The new state is then applied to all seven
            // splitters and saved as "True" or "False".
            menuFixSplitPanel.Checked = !menuFixSplitPanel.Checked;
            foreach (SplitContainer s in new SplitContainer[] { splitContainer1, splitContainer2, splitContainer3, splitContainer4,
                splitContainer5, splitContainer6, splitContainer7 }) {
                s.IsSplitterFixed = menuFixSplitPanel.Checked;
            }
            ConfigureFile.update("/colposcopy/config/FixSplitPanel", menuFixSplitPanel.Checked.ToString());
        }

        /// <summary>
        /// Kept in the settings for the capture window, which reads FixCaptureFrame when it opens.
        /// </summary>
        private void menuFixCaptureFrame_Click(object sender, EventArgs e)
        {
            // The setting is only saved here. No open window is changed.
            menuFixCaptureFrame.Checked = !menuFixCaptureFrame.Checked;
            ConfigureFile.update("/colposcopy/config/FixCaptureFrame", menuFixCaptureFrame.Checked.ToString());
        }
        #endregion

        private void physicianLogInHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form queries the physician list in its constructor, so the query runs before the
            // dialog appears.
            using (FormPhysicianLog view = new FormPhysicianLog(m_dbAgent)) {
                view.ShowDialog(this);
            }
        }
    }
}
