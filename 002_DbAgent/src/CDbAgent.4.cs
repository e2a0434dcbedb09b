/*
 * Reads lookup lists and visit reports into DataSets through the shared m_dbEngine, writes edited
 * lookup tables back, and creates or alters database views and stored procedures. Reads run a
 * stored procedure or a text query and return the filled DataSet. Each Update_ method builds add,
 * update and delete procedure commands whose parameters are bound to DataRow columns by
 * SourceColumn, then hands them to m_dbEngine.Update. The table name passed to Update must match
 * the name the Get_ method filled, so a caller edits a DataSet from a Get_ method and passes it
 * back unchanged in shape. The Creat and Alter methods return a status string instead of throwing,
 * and some depend on one another, so they must run in the order the database objects refer to each
 * other.
 */
using System;
using System.Data;
using DbEngine;

namespace DbAgent
{
    public partial class CDbAgent
    {
        /// <summary>
        /// Returns every row of VIEW_VisitStatisticReport for one physician, sorted by patient
        /// first name and then visit time, in a table named after the view.
        /// </summary>
        public DataSet Get_VisitStatisticReportByPhysician(int physician_id)
        {
            // The id is written into the SQL text as a quoted literal; for physician_id 7 the
            // statement ends with WHERE Physician_id = '7' order by pFirstName,VisitDateTime. The
            // line break and tabs inside the string only lay out the SQL and do not change the
            // query.
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt("SELECT * FROM VIEW_VisitStatisticReport\r\n" +
                                                               "\t\t            WHERE Physician_id = '" +
                                                               physician_id.ToString() +
                                                               "' order by pFirstName,VisitDateTime");
            // Passing null instead of an existing DataSet means the caller works with the DataSet
            // that Fill returns.
            return m_dbEngine.Fill(null, "VIEW_VisitStatisticReport", dbCommand);
        }
        /// <summary>
        /// Same query as the physician report but filtered on Patient_id; for patient_id 12 the
        /// filter reads WHERE Patient_id = '12', with the same sort order and table name.
        /// </summary>
        public DataSet Get_VisitStatisticReportByPatient(int patient_id)
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt("SELECT * FROM VIEW_VisitStatisticReport\r\n" +
                                                               "\t\t            WHERE Patient_id = '" +
                                                               patient_id.ToString() +
                                                               "' order by pFirstName,VisitDateTime");
            return m_dbEngine.Fill(null, "VIEW_VisitStatisticReport", dbCommand);
        }

        /// <summary>
        /// Runs the Get_Status procedure and returns its rows in a table named Status, which is the
        /// table name Update_status expects.
        /// </summary>
        public DataSet Get_Status()
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_Status");
            return m_dbEngine.Fill(null, "Status", dbCommand);
        }

        /// <summary>
        /// Saves the added, changed and deleted rows of the Status table in ds by calling the
        /// Add_Status, Update_Status and Delete_Status procedures, and returns the count
        /// m_dbEngine.Update reports.
        /// </summary>
        public int Update_status(DataSet ds)
        {
            IDbCommand add_cmd;
            IDataParameter cmdParam;

            // Each parameter is tied to a column by SourceColumn, so for every added row the value
            // of that row's StatusDes column is sent as @StatusDes.
            add_cmd = m_dbEngine.CreateCommand("Add_Status");
            // Parameter for StatusDes
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@StatusDes";
            cmdParam.SourceColumn = "StatusDes";
            add_cmd.Parameters.Add(cmdParam);
            // Parameter for Status_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Status_id";
            cmdParam.SourceColumn = "Status_id";
            cmdParam.DbType = DbType.Int32;
            // The key is an output parameter on the add command, so the value the procedure sets
            // for a new row can be written back into that row's Status_id column, which later
            // updates and deletes of the same row rely on.
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            // The update command sends the row's key together with the new description; its
            // parameters set no DbType or SourceVersion, so they take the provider defaults.
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Status");
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Status_id";
            cmdParam.SourceColumn = "Status_id";
            update_cmd.Parameters.Add(cmdParam);
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@StatusDes";
            cmdParam.SourceColumn = "StatusDes";
            update_cmd.Parameters.Add(cmdParam);
            // The delete command needs only the key column of the deleted row.
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Status");
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Status_id";
            cmdParam.SourceColumn = "Status_id";
            del_cmd.Parameters.Add(cmdParam);

            // A failure, such as a constraint violation, reaches the caller as an exception, as
            // in the other Update_ methods, so 0 means only that no row had changed.
            return m_dbEngine.Update(ds, "Status", add_cmd, update_cmd, del_cmd);
        }

        /// <summary>
        /// Loads the six lookup lists used together on one form into a single DataSet, one table
        /// per procedure, each named after the list it holds.
        /// </summary>
        public DataSet Get_ComboAssessment()
        {
            // The same DataSet is passed to every Fill, so the tables accumulate in it; the value
            // Fill returns is not needed here because ds is returned at the end.
            DataSet ds = new DataSet();
            IDbCommand dbCommand;
            // The table names Anatomy, Margin, Colour, Vessels, Iodine and tZoneType match the
            // names the corresponding Update_ methods pass to m_dbEngine.Update, so a table edited
            // from this DataSet can be saved by passing the same DataSet to that method.
            dbCommand = m_dbEngine.CreateCommand("Get_Anatomy");
            m_dbEngine.Fill(ds, "Anatomy", dbCommand);

            dbCommand = m_dbEngine.CreateCommand("Get_Margin");
            m_dbEngine.Fill(ds, "Margin", dbCommand);

            dbCommand = m_dbEngine.CreateCommand("Get_Colour");
            m_dbEngine.Fill(ds, "Colour", dbCommand);

            dbCommand = m_dbEngine.CreateCommand("Get_Vessels");
            m_dbEngine.Fill(ds, "Vessels", dbCommand);

            dbCommand = m_dbEngine.CreateCommand("Get_Iodine");
            m_dbEngine.Fill(ds, "Iodine", dbCommand);

            dbCommand = m_dbEngine.CreateCommand("Get_tZoneType");
            m_dbEngine.Fill(ds, "tZoneType", dbCommand);

            return ds;
            
        }

        /// <summary>
        /// Saves the tZoneType table of ds through Add_tZoneType, Update_tZoneType and
        /// Delete_tZoneType, binding the Des and tZoneType_id columns, and returns the count from
        /// m_dbEngine.Update.
        /// </summary>
        public int Update_tZoneType(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_tZoneType");
            //add cmdParam:@Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            // Current is the value as edited, so the insert sends the description the user typed.
            cmdParam.SourceVersion = DataRowVersion.Current;
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @tZoneType_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@tZoneType_id";
            cmdParam.SourceColumn = "tZoneType_id";
            cmdParam.DbType = DbType.Int32;
            // Marked as an output parameter so the new key produced by Add_tZoneType can be
            // written back into the added row's tZoneType_id column.
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_tZoneType");
            // Update cmdParam: @tZoneType_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@tZoneType_id";
            cmdParam.SourceColumn = "tZoneType_id";
            // The key is read from the Original version, so if the key column was edited in the
            // DataSet, the procedure still receives the key the row was loaded with and targets
            // that database row.
            cmdParam.SourceVersion = DataRowVersion.Original;
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            // The description, by contrast, comes from the Current version, so the update sends
            // the edited text under the original key.
            cmdParam.SourceVersion = DataRowVersion.Current;
            update_cmd.Parameters.Add(cmdParam);

            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_tZoneType");
            // Delete c,dParam: @tZoneType_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@tZoneType_id";
            cmdParam.SourceColumn = "tZoneType_id";
            // Original is also the version a deleted row still holds, so the key of the row as
            // loaded is what Delete_tZoneType receives.
            cmdParam.SourceVersion = DataRowVersion.Original;
            del_cmd.Parameters.Add(cmdParam);
            // The catch passes any exception from Update on to the caller, so failures surface in
            // the same way as in Update_Margin, which has no try block.
            try
            {
                return m_dbEngine.Update(ds, "tZoneType", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Anatomy table of ds through Add_Anatomy, Update_Anatomy and Delete_Anatomy,
        /// with AnatomyName as the only data column and Anatomy_id as the key, and returns the
        /// count from m_dbEngine.Update.
        /// </summary>
        public int Update_Anatomy(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Anatomy");
            //add anatomy:@AnatomyName
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@AnatomyName";
            cmdParam.SourceColumn = "AnatomyName";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Anatomy_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key is returned by Add_Anatomy as an output parameter so a newly added row gets
            // its database key in Anatomy_id.
            cmdParam.ParameterName = "@Anatomy_id";
            cmdParam.SourceColumn = "Anatomy_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);
            
            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Anatomy");
            // Update cmdParam: @Anatomy_id
            cmdParam = m_dbEngine.CreateParameter();
            // Unlike Update_tZoneType, the key parameters here set no SourceVersion, so they take
            // the default row version.
            cmdParam.ParameterName = "@Anatomy_id";
            cmdParam.SourceColumn = "Anatomy_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @AnatomyName
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@AnatomyName";
            cmdParam.SourceColumn = "AnatomyName";
            update_cmd.Parameters.Add(cmdParam);
            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Anatomy");
            // Delete c,dParam: @Anatomy_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Anatomy_id";
            cmdParam.SourceColumn = "Anatomy_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Anatomy", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Cytology table through the Add_, Update_ and Delete_Cytology procedures,
        /// binding CytologyItems and the Cytology_id key in the same pattern as Update_Anatomy.
        /// </summary>
        public int Update_Cytology(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Cytology");
            //add cmdParam:@CytologyItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@CytologyItems";
            cmdParam.SourceColumn = "CytologyItems";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Cytology_id
            cmdParam = m_dbEngine.CreateParameter();
            // The new row's key comes back from Add_Cytology through this output parameter into
            // the Cytology_id column.
            cmdParam.ParameterName = "@Cytology_id";
            cmdParam.SourceColumn = "Cytology_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Cytology");
            // Update cmdParam: @Cytology_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Cytology_id";
            cmdParam.SourceColumn = "Cytology_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @CytologyItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@CytologyItems";
            cmdParam.SourceColumn = "CytologyItems";
            update_cmd.Parameters.Add(cmdParam);
            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Cytology");
            // Delete c,dParam: @Cytology_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Cytology_id";
            cmdParam.SourceColumn = "Cytology_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Cytology", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Contraception table through the Add_, Update_ and Delete_Contraception
        /// procedures, binding ContraceptionItems and the Contraception_id key; the table name must
        /// match the one Get_Contraception fills.
        /// </summary>
        public int Update_Contraception(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Contraception");
            //add cmdParam:@ContraceptionItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@ContraceptionItems";
            cmdParam.SourceColumn = "ContraceptionItems";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Contraception_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Contraception is returned through this output parameter into
            // the added row.
            cmdParam.ParameterName = "@Contraception_id";
            cmdParam.SourceColumn = "Contraception_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Contraception");
            // Update cmdParam: @Contraception_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Contraception_id";
            cmdParam.SourceColumn = "Contraception_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @ContraceptionItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@ContraceptionItems";
            cmdParam.SourceColumn = "ContraceptionItems";
            update_cmd.Parameters.Add(cmdParam);
            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Contraception");
            // Delete c,dParam: @Contraception_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Contraception_id";
            cmdParam.SourceColumn = "Contraception_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Contraception", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Gynecologic table through the Add_, Update_ and Delete_Gynecologic procedures,
        /// binding GynecologicItems and the Gynecologic_id key; the table name must match the one
        /// Get_Gynecologic fills.
        /// </summary>
        public int Update_Gynecologic(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Gynecologic");
            //add cmdParam:@GynecologicItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@GynecologicItems";
            cmdParam.SourceColumn = "GynecologicItems";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Gynecologic_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Gynecologic is returned through this output parameter into
            // the added row.
            cmdParam.ParameterName = "@Gynecologic_id";
            cmdParam.SourceColumn = "Gynecologic_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Gynecologic");
            // Update cmdParam: @Gynecologic_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Gynecologic_id";
            cmdParam.SourceColumn = "Gynecologic_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @GynecologicItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@GynecologicItems";
            cmdParam.SourceColumn = "GynecologicItems";
            update_cmd.Parameters.Add(cmdParam);
            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Gynecologic");
            // Delete c,dParam: @Gynecologic_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Gynecologic_id";
            cmdParam.SourceColumn = "Gynecologic_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Gynecologic", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Histology table through the Add_, Update_ and Delete_Histology procedures,
        /// binding HistologyItems and the Histology_id key; the table name must match the one
        /// Get_Histology fills.
        /// </summary>
        public int Update_Histology(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Histology");
            //add cmdParam:@HistologyItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@HistologyItems";
            cmdParam.SourceColumn = "HistologyItems";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Histology_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Histology is returned through this output parameter into the
            // added row.
            cmdParam.ParameterName = "@Histology_id";
            cmdParam.SourceColumn = "Histology_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Histology");
            // Update cmdParam: @Histology_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Histology_id";
            cmdParam.SourceColumn = "Histology_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @HistologyItems
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@HistologyItems";
            cmdParam.SourceColumn = "HistologyItems";
            update_cmd.Parameters.Add(cmdParam);
            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Histology");
            // Delete c,dParam: @Histology_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Histology_id";
            cmdParam.SourceColumn = "Histology_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Histology", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Saves the Margin table, which has a Score column beside its description, through the
        /// Add_, Update_ and Delete_Margin procedures, and returns the count from
        /// m_dbEngine.Update.
        /// </summary>
        public int Update_Margin(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Margin");
            //add cmdParam:@Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            add_cmd.Parameters.Add(cmdParam);
            // add cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            // Score is bound like Des, by column name only, so its type is left to the provider
            // and to the value held in the row.
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Margin_id
            cmdParam = m_dbEngine.CreateParameter();
            // The output key parameter comes after the two data parameters in the add command,
            // just as in the other Add_ commands that carry a score.
            cmdParam.ParameterName = "@Margin_id";
            cmdParam.SourceColumn = "Margin_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Margin");
            // Update cmdParam: @Margin_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Margin_id";
            cmdParam.SourceColumn = "Margin_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            update_cmd.Parameters.Add(cmdParam);

            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Margin");
            // Delete c,dParam: @Margin_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Margin_id";
            cmdParam.SourceColumn = "Margin_id";
            del_cmd.Parameters.Add(cmdParam);

            // There is no try block here; an exception from Update reaches the caller directly,
            // just as it does through the rethrowing catch in the other Update_ methods.
            return m_dbEngine.Update(ds, "Margin", add_cmd, update_cmd, del_cmd);
        }

        /// <summary>
        /// Saves the Colour table through the Add_, Update_ and Delete_Colour procedures with the
        /// same Des, Score and key layout as Update_Margin.
        /// </summary>
        public int Update_Colour(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Colour");
            //add cmdParam:@Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            add_cmd.Parameters.Add(cmdParam);
            // add cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Colour_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Colour is returned through this output parameter into the
            // Colour_id column of the added row.
            cmdParam.ParameterName = "@Colour_id";
            cmdParam.SourceColumn = "Colour_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Colour");
            // Update cmdParam: @Colour_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Colour_id";
            cmdParam.SourceColumn = "Colour_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            update_cmd.Parameters.Add(cmdParam);

            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Colour");
            // Delete c,dParam: @Colour_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Colour_id";
            cmdParam.SourceColumn = "Colour_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Colour", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Vessels table through the Add_, Update_ and Delete_Vessels procedures with the
        /// same Des, Score and key layout as Update_Margin.
        /// </summary>
        public int Update_Vessels(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Vessels");
            //add cmdParam:@Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            add_cmd.Parameters.Add(cmdParam);
            // add cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Vessels_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Vessels is returned through this output parameter into the
            // Vessels_id column of the added row.
            cmdParam.ParameterName = "@Vessels_id";
            cmdParam.SourceColumn = "Vessels_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Vessels");
            // Update cmdParam: @Vessels_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Vessels_id";
            cmdParam.SourceColumn = "Vessels_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            update_cmd.Parameters.Add(cmdParam);

            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Vessels");
            // Delete c,dParam: @Vessels_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Vessels_id";
            cmdParam.SourceColumn = "Vessels_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Vessels", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the Iodine table through the Add_, Update_ and Delete_Iodine procedures with the
        /// same Des, Score and key layout as Update_Margin.
        /// </summary>
        public int Update_Iodine(DataSet ds)
        {

            IDbCommand add_cmd;
            IDataParameter cmdParam;
            add_cmd = m_dbEngine.CreateCommand("Add_Iodine");
            //add cmdParam:@Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            add_cmd.Parameters.Add(cmdParam);
            // add cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            add_cmd.Parameters.Add(cmdParam);
            // Add cmdParam: @Iodine_id
            cmdParam = m_dbEngine.CreateParameter();
            // The key produced by Add_Iodine is returned through this output parameter into the
            // Iodine_id column of the added row.
            cmdParam.ParameterName = "@Iodine_id";
            cmdParam.SourceColumn = "Iodine_id";
            cmdParam.DbType = DbType.Int32;
            cmdParam.Direction = ParameterDirection.Output;
            add_cmd.Parameters.Add(cmdParam);

            //Update cmd
            IDbCommand update_cmd = m_dbEngine.CreateCommand("Update_Iodine");
            // Update cmdParam: @Iodine_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Iodine_id";
            cmdParam.SourceColumn = "Iodine_id";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam: @Des
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Des";
            cmdParam.SourceColumn = "Des";
            update_cmd.Parameters.Add(cmdParam);
            // Update cmdParam:@Score
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Score";
            cmdParam.SourceColumn = "Score";
            update_cmd.Parameters.Add(cmdParam);

            // Delete command
            IDbCommand del_cmd = m_dbEngine.CreateCommand("Delete_Iodine");
            // Delete c,dParam: @Iodine_id
            cmdParam = m_dbEngine.CreateParameter();
            cmdParam.ParameterName = "@Iodine_id";
            cmdParam.SourceColumn = "Iodine_id";
            del_cmd.Parameters.Add(cmdParam);
            try
            {
                return m_dbEngine.Update(ds, "Iodine", add_cmd, update_cmd, del_cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns only the tZoneType list, in a table named tZoneType, so Update_tZoneType can
        /// save it without loading the other lists that Get_ComboAssessment fills.
        /// </summary>
        public DataSet Get_tZoneType()
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_tZoneType");
            return m_dbEngine.Fill(null, "tZoneType", dbCommand);

        }

        /// <summary>
        /// This and the single-list reads below each run the procedure named Get_ plus the list
        /// name and return a DataSet whose one table carries the name the matching Update_ method
        /// passes to m_dbEngine.Update.
        /// </summary>
        public DataSet Get_Cytology()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Cytology");
            return m_dbEngine.Fill(null, "Cytology", dbCommand);

        }

        public DataSet Get_Contraception()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Contraception");
            return m_dbEngine.Fill(null, "Contraception", dbCommand);
        }
        public DataSet Get_Gynecologic()
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_Gynecologic");
            return m_dbEngine.Fill(null, "Gynecologic", dbCommand);
        }
        public DataSet Get_Histology()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Histology");
            return m_dbEngine.Fill(null, "Histology", dbCommand);
        }
        public DataSet Get_Anatomy()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Anatomy");
            return m_dbEngine.Fill(null, "Anatomy", dbCommand);
        }

        /// <summary>
        /// Margin, Colour, Vessels and Iodine are also loaded by Get_ComboAssessment; these methods
        /// load one list on its own.
        /// </summary>
        public DataSet Get_Margin()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Margin");
            return m_dbEngine.Fill(null, "Margin", dbCommand);
        }
        public DataSet Get_Colour()
        {
            IDbCommand dbCommand;
            dbCommand  = m_dbEngine.CreateCommand("Get_Colour");
            return m_dbEngine.Fill(null, "Colour", dbCommand);
        }
        public DataSet Get_Vessels() 
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_Vessels");
            return m_dbEngine.Fill(null, "Vessels", dbCommand);
        }

        public DataSet Get_Iodine()
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_Iodine");
            return m_dbEngine.Fill(null, "Iodine", dbCommand);
        }

        /// <summary>
        /// Returns the clip rows of one patient in a table named PatientClipList, by calling the
        /// procedure that CreatGetPatientClipList creates, which reads from the view that
        /// CreatViewClipList creates.
        /// </summary>
        public DataSet Get_PatientClipList(int Patient_id)
        {
            IDbCommand dbCommand;
            dbCommand = m_dbEngine.CreateCommand("Get_PatientClipList");
            // The id is passed as an Int32 parameter named @Patient_id, which matches the
            // parameter the created procedure declares.
            addparam(dbCommand, DbType.Int32, "@Patient_id", Patient_id);

            return m_dbEngine.Fill(null, "PatientClipList", dbCommand);
        }

        /// <summary>
        /// Returns the Patient row for one id as a DataTable rather than a DataSet.
        /// </summary>
        public System.Data.DataTable Get_Patient(int Patient_id)
        {
            System.Data.IDbCommand dbCommand;
            // The id is appended as an unquoted number; for Patient_id 15 the query is select *
            // from Patient where Patient_id = 15.
            dbCommand = this.m_dbEngine.CreateCommandTxt("select * from Patient where Patient_id = "+Patient_id);
            System.Data.DataSet ds= this.m_dbEngine.Fill(null,"Patient",dbCommand);
            // The first table is the one Fill named Patient, since this query fills only one
            // table; an unknown id therefore gives a table with no rows.
            return ds.Tables[0];
        }

        /// <summary>
        /// Creates the VIEW_ClipList view and returns either a success text or the database error
        /// text; it must run before CreatGetPatientClipList, whose procedure reads this view.
        /// </summary>
        public string CreatViewClipList() {
            IDbCommand dbCommand;
            // The view joins each clip to its visit detail through PatientLogDetail_ID, and each
            // visit detail to its patient log, so every clip row carries the patient id and the
            // visit time.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nCREATE VIEW dbo.VIEW_ClipList\r\nAS\r\nSELECT     dbo.PatientLog.Patient_id, dbo.PatientLogDetail.PatientLogDetail_id, dbo.PatientLogDetail.VisitDateTime, dbo.ClipList.ClipList_ID, \r\n                      dbo.ClipList.ClipFileName\r\nFROM         dbo.PatientLogDetail INNER JOIN\r\n                      dbo.ClipList ON dbo.PatientLogDetail.PatientLogDetail_id = dbo.ClipList.PatientLogDetail_ID INNER JOIN\r\n                      dbo.PatientLog ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id\r\n\r\n");

            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "View_ClipList successfully being created.";
            }
            catch (Exception ex)
            {
                // The error text is returned without the Error: prefix used by the other methods,
                // so a caller can recognise success only by comparing with the success message. If
                // the view already exists, CREATE VIEW fails and that failure's message is
                // returned.
                return ex.Message;

            }

        }

        /// <summary>
        /// Creates the Get_PatientClipList procedure that Get_PatientClipList calls, and returns a
        /// success or Error: text instead of throwing.
        /// </summary>
        public string CreatGetPatientClipList()
        {
            IDbCommand dbCommand;

            // The parameter defaults to null, and under the usual ANSI null handling Patient_id =
            // NULL matches no row, so calling the procedure without an id returns no clips.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nCREATE PROCEDURE Get_PatientClipList\r\n\t(\r\n\t\t@Patient_id int = null\r\n\t)\r\nAS\r\n\tSELECT * FROM View_ClipList\r\n\tWHERE\r\n\t(Patient_id = @Patient_id)\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Get_PatientClipList successfully being created.";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }

        }
        /// <summary>
        /// Creates the Get_ComboReferBy procedure, which returns each distinct referby value from
        /// VIEW_PatientLogDetail once, with no sort order; UpdateComboBoxSortingOrder later alters
        /// it, so this must have run first.
        /// </summary>
        public string CreatGet_ComboReferBy()
        {
            IDbCommand dbCommand;
            // CREATE PROCEDURE fails if the procedure already exists, and that failure is returned
            // as an Error: text.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nCREATE PROCEDURE Get_ComboReferBy\r\n\t\r\nAS\r\n\tselect distinct referby from VIEW_PatientLogDetail\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Get_ComboReferBy successfully being created.";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }

        }

        /// <summary>
        /// Alters six combo-box procedures one after another so that each returns its distinct
        /// values sorted, and returns a text listing the steps that succeeded.
        /// </summary>
        public string UpdateComboBoxSortingOrder()
        {
            IDbCommand dbCommand;
            // Each ALTER is sent as its own command, because ALTER PROCEDURE must be the first
            // statement of its batch and cannot share a batch with another ALTER.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\n\r\nALTER PROCEDURE [dbo].[Get_ComboContrace]\r\n\t\r\nAS\r\n\tSELECT distinct Contraception FROM VIEW_PatientLogDetail order by Contraception\r\n\t\r\n\tRETURN\r\n\r\n\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // On the first failure the method returns at once with only the error text;
                // procedures already altered stay altered, and their success lines are dropped
                // from the result.
                return "Error: " + ex.Message;

            }
            // The message grows by one line per completed ALTER; after all six it holds six lines
            // ending in CRLF.
            string message = "ALTER GET_ComboContrace Successfull\r\n";

            dbCommand = m_dbEngine.CreateCommandTxt("\r\n\r\nALTER PROCEDURE [dbo].[Get_ComboCytology]\r\n\t\r\nAS\r\n\tSELECT distinct Cytology FROM VIEW_PatientLogDetail order by Cytology\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboCytology Successfull\r\n";

            // Histology, PreviousTreatment, ProblemArea and ReasonForVisit follow the same
            // pattern: distinct values of one VIEW_PatientLogDetail column, ordered by that
            // column.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE [dbo].[Get_ComboHistology]\r\n\t\r\nAS\r\n\tSELECT distinct Histology FROM VIEW_PatientLogDetail order by Histology\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboHistology Successfull\r\n";

            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE [dbo].[Get_ComboPreviousTreat]\r\n\t\r\nAS\r\n\tSELECT distinct PreviousTreatment FROM VIEW_PatientLogDetail order by PreviousTreatment\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboPreviousTreat Successfull\r\n";

            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE [dbo].[Get_ComboProblem]\r\n\t\r\nAS\r\n\tSELECT distinct ProblemArea FROM VIEW_PatientLogDetail order by ProblemArea\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboProblem Successfull\r\n";

            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE [dbo].[Get_ComboReason]\r\n\t\r\nAS\r\n\tSELECT distinct ReasonForVisit FROM VIEW_PatientLogDetail order by ReasonForVisit\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboReason Successfull\r\n";

            // ALTER needs Get_ComboReferBy to exist already, so CreatGet_ComboReferBy must have
            // run first; otherwise this last step fails and the method returns only the error,
            // although the earlier five changes stay applied.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE [dbo].[Get_ComboReferBy]\r\n\t\r\nAS\r\n\tselect distinct referby from VIEW_PatientLogDetail order by referby\r\n\t\r\n\tRETURN\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;

            }
            message += "ALTER Get_ComboReferBy Successfull\r\n";

            // Reached only when all six ALTER statements succeeded.
            return message;

        }

        public string AlterAdd_Image() {
            IDbCommand dbCommand;
            // SCOPE_IDENTITY returns the identity value created by this procedure's own INSERT, so
            // an identity created in another scope, such as a trigger, does not end up in
            // @ImageList_id. Caption and Comment are char columns, so values shorter than 50 or
            // 250 characters come back padded with spaces.
            dbCommand = m_dbEngine.CreateCommandTxt("\r\nALTER PROCEDURE Add_Image\r\n\t(\r\n\t\t@PatientLogDetail_id int ,\r\n\t\t@SetDefault bit ,\r\n\t\t@Caption char(50) ,\r\n\t\t@Comment char(250),\r\n\t\t@Picture image,\r\n\t\t@ImageList_id int out\r\n\t)\r\nAS\r\n\tINSERT INTO ImageList\r\n\t(\r\n\t\tPatientLogDetail_id ,\r\n\t\tSetDefault ,\r\n\t\tCaption ,\r\n\t\tComment ,\r\n\t\tPicture\r\n\t)\r\n\tVALUES\r\n\t(\r\n\t\t@PatientLogDetail_id ,\r\n\t\t@SetDefault ,\r\n\t\t@Caption ,\r\n\t\t@Comment ,\r\n\t\t@Picture\r\n\t)\r\n\tSET @ImageList_id = SCOPE_IDENTITY()\r\n");
            try
            {
                this.m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Add_Image successfully be fixed.";
            }
            catch (Exception ex)
            {
                // A failure, such as Add_Image not yet existing for the ALTER, is returned as an
                // Error: text, and the procedure stays as it was.
                return "Error: " + ex.Message;

            }

        }
    }
}
