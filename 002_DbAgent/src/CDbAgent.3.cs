/*
 * Reads and saves patient-log, reminder, install-unit, image, clip, lookup and
 * colposcopy-assessment data through the shared m_dbEngine. Read methods build a stored-procedure
 * or SQL-text command, attach any Int32 key with addparam, and Fill named tables into a DataSet.
 * Save methods build an add, an update and a delete command whose parameters name a SourceColumn,
 * then pass all three with one table name to m_dbEngine.Update. That table name matches the one
 * the matching read method fills, so a DataSet can be loaded, edited and sent back. Most save
 * methods turn any exception into a return of 0, but Update_InstallUnit and Update_ColpoAssessment
 * let exceptions reach the caller.
 */
using System;
using System.Data;
using DbEngine;

namespace DbAgent
{
    public partial class CDbAgent
    {
        /// <summary>
        /// Loads seven lookup lists into one DataSet so a single call can fill every picker on the
        /// patient-log detail screen. Each list lands in its own table, and callers find each list
        /// by that table name.
        /// </summary>
        public DataSet Get_PatientLogDetailCombo()
        {
            DataSet ds;
            ds = new DataSet();
            // Each procedure here takes no parameters, so every list comes back whole and
            // unfiltered.
            IDbCommand command = m_dbEngine.CreateCommand("Get_ComboReason");
            m_dbEngine.Fill(ds, "comboReason", command);

            // The command variable is reassigned before each Fill. Every Fill runs with the
            // command built just above it, one list after another, so a failure in any list stops
            // the method before the later lists are loaded.
            command = m_dbEngine.CreateCommand("Get_ComboContrace");
            m_dbEngine.Fill(ds, "ComboContrace", command);

            command = m_dbEngine.CreateCommand("Get_ComboCytology");
            m_dbEngine.Fill(ds, "ComboCytology", command);

            command = m_dbEngine.CreateCommand("Get_ComboHistology");
            m_dbEngine.Fill(ds, "ComboHistology", command);

            command = m_dbEngine.CreateCommand("Get_ComboProblem");
            m_dbEngine.Fill(ds, "ComboProblem", command);

            command = m_dbEngine.CreateCommand("Get_ComboPreviousTreat");
            m_dbEngine.Fill(ds, "ComboPreviousTreat", command);
            
            command = m_dbEngine.CreateCommand("Get_ComboReferBy");
            m_dbEngine.Fill(ds, "ComboReferBy", command);

            // The caller gets the DataSet with every table filled in the order above, or an
            // exception if any Fill failed part way.
            return ds;
        }

        /// <summary>
        /// Returns the reminders for one patient log together with the full status list, which can
        /// be used to show or choose each reminder's Status_id. The "ReminderLog" table name is the
        /// one Update_RemiderLog saves, so this DataSet can be edited and handed back to it.
        /// </summary>
        public DataSet Get_RemiderLogDetail(int patientLog_id)
        {
            DataSet ds = new DataSet();

            IDbCommand command = m_dbEngine.CreateCommand("Get_ReminderLogDetail");
            // Only the reminder query is filtered by the patient log; the status query below takes
            // no parameter.
            addparam(command, DbType.Int32, "@PatientLog_Id", patientLog_id);
            m_dbEngine.Fill(ds, "ReminderLog", command);

            // A second table in the same DataSet, so reminders and their possible statuses travel
            // together.
            command = m_dbEngine.CreateCommand("Get_Status");
            m_dbEngine.Fill(ds, "Status", command);

            return ds;
        }

        /// <summary>
        /// Writes the pending inserts, edits and deletes of the "ReminderLog" table back through
        /// three stored procedures chosen per row by m_dbEngine.Update. Every parameter names a
        /// SourceColumn, so each row's column value is bound to the matching parameter when that
        /// row is sent.
        /// </summary>
        public int Update_RemiderLog(DataSet ds)
        {
            // The insert command carries no ReminderLog_id, because the key is not sent for a new
            // row and no output parameter is declared to bring one back into the row.
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_ReminderLog");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLog_id";
            Param.SourceColumn = "PatientLog_Id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@NoteDateTime";
            Param.SourceColumn = "NoteDateTime";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@DueDateTime";
            Param.SourceColumn = "DueDateTime";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Note";
            Param.SourceColumn = "Note";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Status_id";
            Param.SourceColumn = "Status_id";
            icAdd.Parameters.Add(Param);
            Param = null;


            // The update command takes the same fields as the insert plus ReminderLog_id, which
            // identifies the row to change.
            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_ReminderLog");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ReminderLog_id";
            Param.SourceColumn = "ReminderLog_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLog_id";
            Param.SourceColumn = "PatientLog_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@NoteDateTime";
            Param.SourceColumn = "NoteDateTime";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@DueDateTime";
            Param.SourceColumn = "DueDateTime";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Note";
            Param.SourceColumn = "Note";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Status_id";
            Param.SourceColumn = "Status_id";
            icUpdate.Parameters.Add(Param);
            Param = null;



            // Deleting needs only the key, so the delete command has that single parameter.
            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_ReminderLog");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ReminderLog_id";
            Param.SourceColumn = "ReminderLog_id";
            icDelete.Parameters.Add(Param);
            Param = null;
            try
            {
                // The engine's return value goes straight back to the caller. Any exception, for
                // example one row rejected by a procedure, is caught, so the caller sees 0 and
                // cannot tell a failure from an empty save.
                return m_dbEngine.Update(ds, "ReminderLog", icAdd, icUpdate, icDelete);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds a one-line display label for an install unit from three name columns of the first
        /// row the procedure returns. If there is no usable row, the caller gets a fixed message
        /// instead of an exception.
        /// </summary>
        public string Get_InstallUnitName(int InstallUnit_id)
        {
            DataSet ds = new DataSet();
            IDbCommand command = m_dbEngine.CreateCommand("Get_InstallUnitName");
            addparam(command, DbType.Int32, "@InstallUnit_id", InstallUnit_id);
            m_dbEngine.Fill(ds, "InstallUnit", command);

            // This default survives whenever the lookup below throws: no table, no row, or a
            // missing column.
            string str = "No InstallUnit ID was founded";

            try
            {
                // TrimEnd strips trailing padding from each part before joining. For example,
                // "Clinic  ", "North" and "Unit A   " become "Clinic - North - Unit A". An empty
                // result set makes Rows[0] throw, and the catch keeps the default text.
                str = ds.Tables["InstallUnit"].Rows[0]["OrganizeName"].ToString().TrimEnd()
                + " - " + ds.Tables["InstallUnit"].Rows[0]["SiteName"].ToString().TrimEnd()
                + " - " + ds.Tables["InstallUnit"].Rows[0]["UnitName"].ToString().TrimEnd();
            }
            catch { }

            return str;
        }

        /// <summary>
        /// Runs the same procedure as Get_InstallUnitName but returns the whole result table, so
        /// callers can read any column rather than only the joined label.
        /// </summary>
        public DataTable Get_InstallUnit(int InstallUnit_id)
        {
            DataSet ds = new DataSet();
            IDbCommand command = m_dbEngine.CreateCommand("Get_InstallUnitName");
            addparam(command, DbType.Int32, "@InstallUnit_id", InstallUnit_id);
            m_dbEngine.Fill(ds, "InstallUnit", command);

            // Copy returns a table that belongs to no DataSet, so the caller can add it to a
            // DataSet of its own. A table already owned by a DataSet cannot be added to another
            // one.
            return ds.Tables["InstallUnit"].Copy();
        }

        /// <summary>
        /// Returns every install unit in a table named "InstallUnit", the same table name that
        /// Update_InstallUnit writes back.
        /// </summary>
        public DataSet Get_InstallUnit()
        {
            DataSet ds = new DataSet();
            IDbCommand command = m_dbEngine.CreateCommand("Get_InstallUnit");
            m_dbEngine.Fill(ds, "InstallUnit", command);

            return ds;
        }

        /// <summary>
        /// Saves the pending changes of the "InstallUnit" table. There is no try/catch here, so an
        /// engine or procedure error propagates to the caller instead of becoming 0.
        /// </summary>
        public int Update_InstallUnit(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_InstallUnit");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallSite_id";
            Param.SourceColumn = "InstallSite_Id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@UnitName";
            Param.SourceColumn = "UnitName";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Location";
            Param.SourceColumn = "Location";
            icAdd.Parameters.Add(Param);
            Param = null;

            // This parameter is declared as an Int32 output mapped to the InstallUnit_Id column.
            // That is the shape used to carry a key generated by the database back into the
            // inserted row.
            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallUnit_id";
            Param.SourceColumn = "InstallUnit_Id";
            Param.DbType = DbType.Int32;
            Param.Direction = ParameterDirection.Output;
            icAdd.Parameters.Add(Param);
            Param = null;

            // The update command sends more than the unit's own fields. It also sends organization
            // and site names, addresses, report lines and the logo, with their ids, so the row's
            // organization and site columns are all handed to Update_InstallUnit as well.
            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_InstallUnit");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallUnit_id";
            Param.SourceColumn = "InstallUnit_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@UnitName";
            Param.SourceColumn = "UnitName";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Location";
            Param.SourceColumn = "Location";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@OrganizeName";
            Param.SourceColumn = "OrganizeName";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SiteName";
            Param.SourceColumn = "SiteName";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Addr";
            Param.SourceColumn = "Addr";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SiteAddr";
            Param.SourceColumn = "SiteAddr";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallSite_id";
            Param.SourceColumn = "InstallSite_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallOrganize_id";
            Param.SourceColumn = "InstallOrganize_id";
            icUpdate.Parameters.Add(Param);
            Param = null;


            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ReportLine1";
            Param.SourceColumn = "ReportLine1";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ReportLine2";
            Param.SourceColumn = "ReportLine2";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Logo";
            Param.SourceColumn = "Logo";
            icUpdate.Parameters.Add(Param);
            Param = null;

            // Deleting is keyed on InstallUnit_id alone.
            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_InstallUnit");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InstallUnit_id";
            Param.SourceColumn = "InstallUnit_id";
            icDelete.Parameters.Add(Param);
            Param = null;
            // The result of Update is returned unchanged, and exceptions are not caught.
            return m_dbEngine.Update(ds, "InstallUnit", icAdd, icUpdate, icDelete);
        }

        /// <summary>
        /// Returns the images recorded for one patient-log detail in a table named "ImageList",
        /// matching the table Update_Image saves. The DataSet is whatever the engine's Fill
        /// returns.
        /// </summary>
        public DataSet Get_Image(int patientLogDetail_id)
        {
            IDbCommand command = m_dbEngine.CreateCommand("Get_Image");
            addparam(command, DbType.Int32, "@PatientLogDetail_id", patientLogDetail_id);
            return m_dbEngine.Fill(null, "ImageList", command);
        }

        /// <summary>
        /// Counts a patient's images in View_ImageList, which lets a caller size the row window it
        /// passes to the paged Get_ImageAll.
        /// </summary>
        public int Get_ImageAllRowCount(int patient_id)
        {
            IDbCommand command = m_dbEngine.CreateCommandTxt("select COUNT(patient_id) from View_ImageList where Patient_id=" + patient_id.ToString());
            // SQL COUNT yields an integer, so the scalar can be unboxed straight to int. A patient
            // with no images gives 0.
            return (int)m_dbEngine.ExecuteScalar(command);
        }

        /// <summary>
        /// Returns all of a patient's images, oldest visit first, with the same columns as the
        /// paged overload but without its extra rn column.
        /// </summary>
        public DataSet Get_ImageAll(int patient_id)
        {
            IDbCommand command = m_dbEngine.CreateCommandTxt("select ImageList_id,PatientLogDetail_id,VisitDateTime,SetDefault,Caption,Comment,Picture from View_ImageList where Patient_id=" + patient_id.ToString() + " order by VisitDateTime ASC");
            return m_dbEngine.Fill(null, "ImageList", command);
        }

        /// <summary>
        /// Returns one window of a patient's images, numbered by VisitDateTime. rowBegin is
        /// exclusive and rowEnd is inclusive. For example, rowBegin 10 and rowEnd 20 keep rows
        /// numbered 11 through 20, which is ten rows. The first page uses rowBegin 0, because
        /// numbering starts at 1. Images with the same VisitDateTime can fall in either order, so
        /// they may move between pages.
        /// </summary>
        public DataSet Get_ImageAll(int patient_id, int rowBegin, int rowEnd)
        {
            // The inner query adds the rn column, and the outer select * passes it through to the
            // result table along with the image columns.
            IDbCommand command = m_dbEngine.CreateCommandTxt("select * from (select ImageList_id,PatientLogDetail_id,VisitDateTime,SetDefault,Caption,Comment,Picture, ROW_NUMBER()OVER(order by VisitDateTime) rn from View_ImageList where Patient_id=" + patient_id.ToString() + ") t where rn>" + rowBegin.ToString() + " and rn<=" + rowEnd.ToString());
            return m_dbEngine.Fill(null, "ImageList", command);
        }
        /// <summary>
        /// Saves the pending changes of the "ImageList" table and returns the value of the insert
        /// command's output parameter, read after the save. It does not return a count of rows.
        /// </summary>
        public int Update_Image(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_Image");
            IDataParameter Param;

            // The output parameter mapped to ImageList_Id is what the method reads after Update to
            // produce its return value. Because the same command object serves every inserted row,
            // the value read afterwards is the one left by the last insert that ran.
            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ImageList_id";
            Param.SourceColumn = "ImageList_Id";
            Param.DbType = DbType.Int32;
            Param.Direction = ParameterDirection.Output;
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_Id";
            icAdd.Parameters.Add(Param);
            Param = null;


            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SetDefault";
            Param.SourceColumn = "SetDefault";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Caption";
            Param.SourceColumn = "Caption";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Comment";
            Param.SourceColumn = "Comment";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Picture";
            Param.SourceColumn = "Picture";
            icAdd.Parameters.Add(Param);
            Param = null;


            // The update command repeats the insert's fields and adds ImageList_id as the key of
            // the row to change.
            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_Image");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ImageList_id";
            Param.SourceColumn = "ImageList_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_id";
            icUpdate.Parameters.Add(Param);
            Param = null;


            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SetDefault";
            Param.SourceColumn = "SetDefault";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Caption";
            Param.SourceColumn = "Caption";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Comment";
            Param.SourceColumn = "Comment";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Picture";
            Param.SourceColumn = "Picture";
            icUpdate.Parameters.Add(Param);
            Param = null;


            // Deleting is keyed on ImageList_id alone.
            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_Image");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ImageList_id";
            Param.SourceColumn = "ImageList_id";
            icDelete.Parameters.Add(Param);
            Param = null;
            // A failed save returns 0, even when an earlier row of this call was inserted and set
            // the output parameter.
            try
            {
                m_dbEngine.Update(ds, "ImageList", icAdd, icUpdate, icDelete);
            }
            catch (Exception)
            {
                return 0;
            }
            // When Update inserted nothing, the output value is only what the parameter held
            // before, so a non-insert save normally reaches the else branch and returns 0.
            if (((IDataParameter)icAdd.Parameters["@ImageList_id"]).Value != null)
            {
                return (int)((IDataParameter)icAdd.Parameters["@ImageList_id"]).Value;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Returns the video clips for one patient-log detail in a table named "ClipList", the
        /// table Update_Clip saves.
        /// </summary>
        public DataSet Get_Clip(int patientLogDetail_id)
        {
            IDbCommand command = m_dbEngine.CreateCommand("Get_Clip");
            addparam(command, DbType.Int32, "@PatientLogDetail_id", patientLogDetail_id);
            return m_dbEngine.Fill(null, "ClipList", command);
        }

        /// <summary>
        /// Saves the pending changes of the "ClipList" table and returns the engine's result, or 0
        /// on any exception. The insert command has no output parameter, so a new row's ClipList_id
        /// is not written back into the DataSet.
        /// </summary>
        public int Update_Clip(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_Clip");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_Id";
            icAdd.Parameters.Add(Param);
            Param = null;


            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ClipFileName";
            Param.SourceColumn = "ClipFileName";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Comment";
            Param.SourceColumn = "Comment";
            icAdd.Parameters.Add(Param);
            Param = null;

            // The update command carries ClipList_id as the key, plus the same fields as the
            // insert.
            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_Clip");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ClipList_id";
            Param.SourceColumn = "ClipList_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_id";
            icUpdate.Parameters.Add(Param);
            Param = null;


            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ClipFileName";
            Param.SourceColumn = "ClipFileName";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Comment";
            Param.SourceColumn = "Comment";
            icUpdate.Parameters.Add(Param);
            Param = null;


            // Deleting is keyed on ClipList_id alone.
            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_Clip");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ClipList_id";
            Param.SourceColumn = "ClipList_id";
            icDelete.Parameters.Add(Param);
            Param = null;
            try
            {
                return m_dbEngine.Update(ds, "ClipList", icAdd, icUpdate, icDelete);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Saves an "Initial" lookup table with one text column. Inserts send only the text, while
        /// updates and deletes are keyed on InitialID. The engine's result is returned, or 0 if
        /// anything throws.
        /// </summary>
        public int Update_Initial(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_Initial");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Initial";
            Param.SourceColumn = "Initial";
            icAdd.Parameters.Add(Param);
            Param = null;

            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_Initial");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InitialID";
            Param.SourceColumn = "InitialID";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Initial";
            Param.SourceColumn = "Initial";
            icUpdate.Parameters.Add(Param);
            Param = null;

            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_Initial");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InitialID";
            Param.SourceColumn = "InitialID";
            icDelete.Parameters.Add(Param);
            Param = null;
            try
            {
                return m_dbEngine.Update(ds, "Initial", icAdd, icUpdate, icDelete);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Works the same way as Update_Initial, but for the "InitialPatient" table and its own
        /// procedures. Inserts send only Initial, and updates and deletes are keyed on InitialID.
        /// Any exception becomes 0.
        /// </summary>
        public int Update_InitialPatient(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_InitialPatient");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Initial";
            Param.SourceColumn = "Initial";
            icAdd.Parameters.Add(Param);
            Param = null;

            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_InitialPatient");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InitialID";
            Param.SourceColumn = "InitialID";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Initial";
            Param.SourceColumn = "Initial";
            icUpdate.Parameters.Add(Param);
            Param = null;

            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_InitialPatient");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@InitialID";
            Param.SourceColumn = "InitialID";
            icDelete.Parameters.Add(Param);
            Param = null;
            try
            {
                return m_dbEngine.Update(ds, "InitialPatient", icAdd, icUpdate, icDelete);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Saves the "SexPatient" lookup table. Inserts send only Sex, and updates and deletes are
        /// keyed on SexID. Any exception becomes 0.
        /// </summary>
        public int Update_SexPatient(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_SexPatient");
            IDataParameter Param;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Sex";
            Param.SourceColumn = "Sex";
            icAdd.Parameters.Add(Param);
            Param = null;

            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_SexPatient");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SexID";
            Param.SourceColumn = "SexID";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Sex";
            Param.SourceColumn = "Sex";
            icUpdate.Parameters.Add(Param);
            Param = null;

            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_SexPatient");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SexID";
            Param.SourceColumn = "SexID";
            icDelete.Parameters.Add(Param);
            Param = null;
            try
            {
                return m_dbEngine.Update(ds, "SexPatient", icAdd, icUpdate, icDelete);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the colposcopy assessment for one patient-log detail in a table named
        /// "ColpoAssessment", the table Update_ColpoAssessment saves.
        /// </summary>
        public DataSet Get_ColpoAssessment(int patientLogDetail_id)
        {
            IDbCommand command = m_dbEngine.CreateCommand("Get_ColpoAssessment");
            addparam(command, DbType.Int32, "@PatientLogDetail_id", patientLogDetail_id);
            return m_dbEngine.Fill(null, "ColpoAssessment", command);
        }

        /// <summary>
        /// Saves the pending changes of the "ColpoAssessment" table through a wide insert and
        /// update that share the same field list. There is no try/catch, so failures reach the
        /// caller, and on success the engine's result is returned.
        /// </summary>
        public int Update_ColpoAssessment(DataSet ds)
        {
            IDbCommand icAdd = m_dbEngine.CreateCommand("Add_ColpoAssessment");
            IDataParameter Param;

            // An Int32 output mapped to ColpoAssessment_id, the shape used to bring a generated
            // key back into the inserted row.
            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ColpoAssessment_id";
            Param.SourceColumn = "ColpoAssessment_id";
            Param.DbType = DbType.Int32;
            Param.Direction = ParameterDirection.Output;
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Anatomy_id";
            Param.SourceColumn = "Anatomy_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Adequaty";
            Param.SourceColumn = "Adequaty";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Impression";
            Param.SourceColumn = "Impression";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Margin_id";
            Param.SourceColumn = "Margin_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Colour_id";
            Param.SourceColumn = "Colour_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Vessels_id";
            Param.SourceColumn = "Vessels_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Iodine_id";
            Param.SourceColumn = "Iodine_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SurfaceContour";
            Param.SourceColumn = "SurfaceContour";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@LesionSize";
            Param.SourceColumn = "LesionSize";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Note";
            Param.SourceColumn = "Note";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Pic1";
            Param.SourceColumn = "Pic1";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Pic2";
            Param.SourceColumn = "Pic2";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@MarginSeen";
            Param.SourceColumn = "MarginSeen";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ColourSeen";
            Param.SourceColumn = "ColourSeen";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@VesselsSeen";
            Param.SourceColumn = "VesselsSeen";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@IodineSeen";
            Param.SourceColumn = "IodineSeen";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@tZoneType_id";
            Param.SourceColumn = "tZoneType_id";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@bEntireLesionSeen";
            Param.SourceColumn = "bEntireLesionSeen";
            icAdd.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@bEntireSquamo";
            Param.SourceColumn = "bEntireSquamo";
            icAdd.Parameters.Add(Param);
            Param = null;

            // The update command carries ColpoAssessment_id and PatientLogDetail_id, then every
            // assessment field in the same order as the insert. Adding a field means adding it to
            // both commands.
            IDbCommand icUpdate = m_dbEngine.CreateCommand("Update_ColpoAssessment");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ColpoAssessment_id";
            Param.SourceColumn = "ColpoAssessment_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Anatomy_id";
            Param.SourceColumn = "Anatomy_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Adequaty";
            Param.SourceColumn = "Adequaty";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Impression";
            Param.SourceColumn = "Impression";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Margin_id";
            Param.SourceColumn = "Margin_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Colour_id";
            Param.SourceColumn = "Colour_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Vessels_id";
            Param.SourceColumn = "Vessels_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Iodine_id";
            Param.SourceColumn = "Iodine_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@SurfaceContour";
            Param.SourceColumn = "SurfaceContour";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@LesionSize";
            Param.SourceColumn = "LesionSize";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Note";
            Param.SourceColumn = "Note";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Pic1";
            Param.SourceColumn = "Pic1";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@Pic2";
            Param.SourceColumn = "Pic2";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@MarginSeen";
            Param.SourceColumn = "MarginSeen";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@ColourSeen";
            Param.SourceColumn = "ColourSeen";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@VesselsSeen";
            Param.SourceColumn = "VesselsSeen";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@IodineSeen";
            Param.SourceColumn = "IodineSeen";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@tZoneType_id";
            Param.SourceColumn = "tZoneType_id";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@bEntireLesionSeen";
            Param.SourceColumn = "bEntireLesionSeen";
            icUpdate.Parameters.Add(Param);
            Param = null;

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@bEntireSquamo";
            Param.SourceColumn = "bEntireSquamo";
            icUpdate.Parameters.Add(Param);
            Param = null;

            // The delete command is keyed on PatientLogDetail_id, not ColpoAssessment_id. A
            // deleted row sends its PatientLogDetail_id, so the procedure identifies the target by
            // the log detail.
            IDbCommand icDelete = m_dbEngine.CreateCommand("Delete_ColpoAssessment");

            Param = m_dbEngine.CreateParameter();
            Param.ParameterName = "@PatientLogDetail_id";
            Param.SourceColumn = "PatientLogDetail_id";
            icDelete.Parameters.Add(Param);
            Param = null;
            // The engine's result is returned, and exceptions pass through.
            return m_dbEngine.Update(ds, "ColpoAssessment", icAdd, icUpdate, icDelete);
        }

        /// <summary>
        /// Runs the reminder report with optional filters in a table named "View_ReminderReport".
        /// Each id that is not zero becomes a parameter, and a zero id leaves that parameter off
        /// the command.
        /// </summary>
        public DataSet Get_ReminderReport(int patient_id, int physician_id, int status_id)
        {
            IDbCommand command = m_dbEngine.CreateCommand("Get_ReminderReport");

            // Zero means "no filter" here. For example, a call with (0, 5, 0) sends only
            // @Physician_id = 5, so the procedure falls back on its own handling of the two
            // parameters it did not receive.
            if (patient_id != 0)
            {
                addparam(command, DbType.Int32, "@Patient_id", patient_id);
            }

            if (physician_id != 0)
            {
                addparam(command, DbType.Int32, "@Physician_id", physician_id);
            }

            if (status_id != 0)
            {
                addparam(command, DbType.Int32, "@Status_id", status_id);
            }

            // The DataSet comes from the engine's Fill, under the table name callers use to bind
            // the report.
            return m_dbEngine.Fill(null, "View_ReminderReport", command);
        }
    }
}
