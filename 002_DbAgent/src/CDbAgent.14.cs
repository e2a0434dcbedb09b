/*
 * Reads and writes physician, patient, log, reminder and lookup data in a SQL Server database, and
 * attaches or detaches database files. The constructor sets up the one shared m_dbEngine, and
 * every method then builds a command on it, either from a stored-procedure name (CreateCommand) or
 * from SQL text (CreateCommandTxt). Parameters are added, mostly through addparam, and the command
 * is run with Fill, ExecuteNonQuery, ExecuteScalar or Update. Failure handling differs by method:
 * some catch exceptions and return null, 0, -1 or the exception message, while others let the
 * exception reach the caller.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using DbEngine;

namespace DbAgent
{
    public partial class CDbAgent
    {
        /// <summary>
        /// Engine shared by every method; the constructor creates it as a CDbEngineMsSql and gives
        /// it its connection string, so it is set before any other member can run.
        /// </summary>
        private CDbEngine m_dbEngine;

        /// <summary>
        /// Builds a SQL Server connection string that logs in with the given login and password
        /// rather than Windows authentication. The four arguments are inserted into the string
        /// exactly as passed.
        /// </summary>
        public CDbAgent(string server,string login,string password,string catalog)
        {
            m_dbEngine = new CDbEngineMsSql();
            m_dbEngine.ConnectionString = 
                                "data source = " + server + ";" +
                                "integrated security = false;" +
                                "user id = " + login + ";" +
                                "password = " + password + ";" +
                                "initial catalog = " + catalog;
        }
#region Private helpers

        /// <summary>
        /// Creates a parameter through the engine, sets its type, name and value, and appends it to
        /// cmd. Most methods use it for input parameters; output parameters and sized string
        /// parameters are built inline instead.
        /// </summary>
        private void addparam(IDbCommand cmd,DbType type,string name,Object Value)
        {
            IDataParameter param = m_dbEngine.CreateParameter();
            param.DbType = type;
            param.ParameterName = name;
            param.Value = Value;
            cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Accepts only a parenthesised, comma-separated list of digit runs, with optional
        /// whitespace around each part. For example "(3, 17,42)" passes, while "()", "(3,)", "3,4"
        /// and null fail. The delete methods rely on this check because they paste the list
        /// straight into their SQL.
        /// </summary>
        private bool isIdList(string list)
        {
            return list != null && Regex.IsMatch(list,@"^\s*\(\s*\d+(\s*,\s*\d+)*\s*\)\s*$");
        }
#endregion
        /// <summary>
        /// Runs the system procedure sp_attach_db with a data file and a log file. The method
        /// returns the fixed text whenever ExecuteNonQuery returns without throwing.
        /// </summary>
        public string AttachedDB(string dbName,string dbPath,string logPath)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("sp_attach_db");
            addparam(cmd,DbType.String,"@dbname",dbName);
            addparam(cmd,DbType.String,"@filename1",dbPath);
            addparam(cmd,DbType.String,"@filename2",logPath);
            int	retValue = m_dbEngine.ExecuteNonQuery(cmd);
            return "Successful";
        }

        /// <summary>
        /// Runs sp_attach_single_file_db with only the data file path. Like the three-argument
        /// overload, it returns "Successful" once ExecuteNonQuery returns.
        /// </summary>
        public string AttachedDB(string dbName,string dbPath)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("sp_attach_single_file_db");
            addparam(cmd,DbType.String,"@dbname",dbName);
            addparam(cmd,DbType.String,"@physname",dbPath);
            int	retValue = m_dbEngine.ExecuteNonQuery(cmd);
            return "Successful";
        }

        /// <summary>
        /// Runs sp_detach_db on the named database and returns "Successful" once ExecuteNonQuery
        /// returns.
        /// </summary>
        public string DetachedDB(string dbName)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("sp_detach_db");
            addparam(cmd,DbType.String,"@dbname",dbName);
            // Passing "true" for @skipchecks tells sp_detach_db to skip updating statistics before
            // it detaches.
            addparam(cmd,DbType.String,"@skipchecks","true");
            int	retValue = m_dbEngine.ExecuteNonQuery(cmd);
            return "Successful";
        }

        /// <summary>
        /// Returns the physician's display name, or "" when the query yields no row or more than
        /// one row. The name is built in SQL from the trimmed Initial, FirstName and LastName
        /// joined by single spaces, so the values "Dr.", "A" and "B" give "Dr. A B".
        /// </summary>
        public string Get_PhysicianName(int Physician_id)
        {
            DataSet DS;
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select  Physician_id," +
                                        " CONCAT(TRIM(Initial),' ',TRIM(FirstName),' ',TRIM(LastName)) as PhysicianName" +
                                        " from Physician where Physician_id="+Physician_id.ToString() );
            // A null first argument means no caller DataSet is supplied; the method reads its
            // result from Tables[0] of whatever DataSet the engine returns.
            DS = m_dbEngine.Fill(null,"Physician",cmd);
            if(DS.Tables[0].Rows.Count == 1)
                return DS.Tables[0].Rows[0]["PhysicianName"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Lists physicians whose bHideList is 0 or NULL, so a NULL flag counts as not hidden. Each
        /// row holds the id, the joined display name under "Physician", and the trimmed Login.
        /// </summary>
        public DataSet Get_PhysicianUnHideList()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select  Physician_id," +
                                        " CONCAT(TRIM(Initial),' ',TRIM(FirstName),' ',TRIM(LastName)) as Physician,"+
                                        "TRIM(Login) as Login"+
                                        " from Physician where bHideList=0 or bHideList is null");
            return m_dbEngine.Fill(null,"Physician",cmd);
        }
        /// <summary>
        /// Runs the same query as Get_PhysicianUnHideList. The only difference is that the result
        /// is stored under the table name "PhysicianAssistant", so it can be told apart from the
        /// physician list in a DataSet.
        /// </summary>
        public DataSet Get_PhysicianAssistantUnHideList()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select  Physician_id," +
                                                        " CONCAT(TRIM(Initial),' ',TRIM(FirstName),' ',TRIM(LastName)) as Physician,"+
                                                        "TRIM(Login) as Login"+
                                                        " from Physician where bHideList=0 or bHideList is null");
            return m_dbEngine.Fill(null,"PhysicianAssistant",cmd);
        }
        /// <summary>
        /// Loads every physician row, password included. The Initial, FirstName, LastName, Login
        /// and Password columns are trimmed and aliased back to their own names, so the column
        /// names match the SourceColumn bindings that Update_Physician uses.
        /// </summary>
        public DataSet Get_Physician()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select Physician_id,bAdmin,bHideProcess,bHideList," +
                                                        "TRIM(Initial) as Initial," +
                                                        "TRIM(FirstName) as FirstName," +
                                                        "TRIM(LastName) as LastName," +
                                                        "PositionDes," +
                                                        "TRIM(Login) as Login," +
                                                        "HomeAddr," +
                                                        "HomeTel," +
                                                        "MobileTel," +
                                                        "OfficeTel," +
                                                        "Email," +
                                                        "AuthorizeCode," +
                                                        "TRIM(Password) as Password" +
                                                        " from Physician");
            return m_dbEngine.Fill(null,"Physician",cmd);
        }
        /// <summary>
        /// Lookup list of initials in ascending InitialID order, stored as table "Initial".
        /// </summary>
        public DataSet Get_Initial()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select InitialID,TRIM(Initial) as Initial" +
                                                        " from Initial order by InitialID asc");
            return m_dbEngine.Fill(null,"Initial",cmd);
        }
        /// <summary>
        /// Lookup list of patient initials from InitialPatient, ordered by InitialID ascending.
        /// </summary>
        public DataSet Get_InitialPatient()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select InitialID,TRIM(Initial) as Initial" +
                                                        " from InitialPatient order by InitialID asc");
            return m_dbEngine.Fill(null,"InitialPatient",cmd);
        }
        /// <summary>
        /// Lookup list of sex values from SexPatient, ordered by SexID ascending.
        /// </summary>
        public DataSet Get_SexPatient()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select SexID,TRIM(Sex) as Sex" +
                                                        " from SexPatient order by SexID asc");
            return m_dbEngine.Fill(null,"SexPatient",cmd);
        }
#region Physician
        /// <summary>
        /// Saves the changes in ds's "Physician" table through the engine's Update. Added rows go
        /// to Add_Physician, modified rows to Update_Physician, and deleted rows to
        /// Delete_Physician. Each parameter takes its value from the row column named in its
        /// SourceColumn, so renaming a column in Get_Physician or here breaks that binding. Returns
        /// whatever the engine's Update returns.
        /// </summary>
        public int Update_Physician(DataSet ds)
        {
            // The insert command sends every editable column but no Physician_id, because the id
            // is not supplied from the row on insert.
            IDbCommand insertCmd = m_dbEngine.CreateCommand("Add_Physician");
            IDataParameter param;
        
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Initial";
            param.SourceColumn = "Initial";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@FirstName";
            param.SourceColumn = "FirstName";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@LastName";
            param.SourceColumn = "LastName";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@PositionDes";
            param.SourceColumn = "PositionDes";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bAdmin";
            param.SourceColumn = "bAdmin";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bHideProcess";
            param.SourceColumn = "bHideProcess";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Login";
            param.SourceColumn = "Login";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Password";
            param.SourceColumn = "Password";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@AuthorizeCode";
            param.SourceColumn = "AuthorizeCode";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@HomeAddr";
            param.SourceColumn = "HomeAddr";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@HomeTel";
            param.SourceColumn = "HomeTel";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@MobileTel";
            param.SourceColumn = "MobileTel";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@OfficeTel";
            param.SourceColumn = "OfficeTel";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Email";
            param.SourceColumn = "Email";
            insertCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bHideList";
            param.SourceColumn = "bHideList";
            insertCmd.Parameters.Add(param);
            
            // The update command sends the same columns as the insert, with @Physician_id added
            // first to identify the row.
            IDbCommand updateCmd = m_dbEngine.CreateCommand("Update_Physician");
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Physician_id";
            param.SourceColumn = "Physician_Id";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Initial";
            param.SourceColumn = "Initial";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@FirstName";
            param.SourceColumn = "FirstName";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@LastName";
            param.SourceColumn = "LastName";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@PositionDes";
            param.SourceColumn = "PositionDes";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bAdmin";
            param.SourceColumn = "bAdmin";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bHideProcess";
            param.SourceColumn = "bHideProcess";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Login";
            param.SourceColumn = "Login";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Password";
            param.SourceColumn = "Password";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@AuthorizeCode";
            param.SourceColumn = "AuthorizeCode";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@HomeAddr";
            param.SourceColumn = "HomeAddr";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@HomeTel";
            param.SourceColumn = "HomeTel";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@MobileTel";
            param.SourceColumn = "MobileTel";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@OfficeTel";
            param.SourceColumn = "OfficeTel";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Email";
            param.SourceColumn = "Email";
            updateCmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@bHideList";
            param.SourceColumn = "bHideList";
            updateCmd.Parameters.Add(param);

            // The delete command needs only the row's Physician_id.
            IDbCommand deleteCmd = m_dbEngine.CreateCommand("Delete_Physician");
            param = m_dbEngine.CreateParameter();
            param.ParameterName = "@Physician_id";
            param.SourceColumn = "Physician_id";
            deleteCmd.Parameters.Add(param);
            return	m_dbEngine.Update(ds,"Physician",insertCmd,updateCmd,deleteCmd);
        }
#endregion
        /// <summary>
        /// Fills the caller's DataSet with the physician's patient log under the table name
        /// "Patient_log", using the Get_PatientLog procedure.
        /// </summary>
        public void Get_PatientLog(int Physician_id,ref DataSet ds)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Get_PatientLog");
            addparam(cmd,DbType.Int32,"@Physician_Id",Physician_id);
            m_dbEngine.Fill(ds,"Patient_log",cmd);
        }
        /// <summary>
        /// Returns the Get_PhysicianLog result as table "Physicianlog". Any exception is swallowed
        /// and null is returned, so callers must check for null.
        /// </summary>
        public DataSet Get_PhysicianLog()
        {
            try
            {
                IDbCommand cmd = m_dbEngine.CreateCommand("Get_PhysicianLog");
                DataSet ds = m_dbEngine.Fill(null,"Physicianlog",cmd);
                return ds;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Same pattern for one physician's log details: a DataSet holding "PhysicianlogDetail", or
        /// null if anything throws.
        /// </summary>
        public DataSet Get_PhysicianLogDetail(int Physician_id)
        {
            try
            {
                IDbCommand cmd = m_dbEngine.CreateCommand("Get_PhysicianLogDetail");
                addparam(cmd,DbType.Int32,"@Physician_Id",Physician_id);
                DataSet ds = m_dbEngine.Fill(null,"PhysicianlogDetail",cmd);
                return ds;
            }
            catch
            {
                return null;
            }
        }
#region Remider
        /// <summary>
        /// Loads two tables into the caller's DataSet in sequence: the physician's reminders as
        /// "Reminder_log", then the output of the Get_Status procedure as "Status". The command
        /// variable is reused for the second call.
        /// </summary>
        public void Get_ReminderLog(int Physician_id,ref DataSet ds)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Get_ReminderLog");
            addparam(cmd,DbType.Int32,"@Physician_Id",Physician_id);
            m_dbEngine.Fill(ds,"Reminder_log",cmd);
            cmd = m_dbEngine.CreateCommand("Get_Status");
            m_dbEngine.Fill(ds,"Status",cmd);
        }
        /// <summary>
        /// Sets a reminder's status through Update_ReminderStatus and returns the engine's result.
        /// Any exception returns 0, so a caller cannot tell a failure from a zero result.
        /// </summary>
        public int Update_RemiderStatus(int ReminderLog_id,int Status_id)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Update_ReminderStatus");
            addparam(cmd,DbType.Int32,"@ReminderLog_id",ReminderLog_id);
            addparam(cmd,DbType.Int32,"@Status_id",Status_id);
            try
            {
                int retVal = m_dbEngine.ExecuteNonQuery(cmd);
                return retVal;
            }
            catch
            {
                return 0;
            }
        }
#endregion
        /// <summary>
        /// Fills the caller's DataSet with two tables from two procedures: "Patient" from
        /// Get_Patient, then "AllPatientLog" from Get_AllPatientLog.
        /// </summary>
        public void Get_RegisterPatient(ref DataSet ds)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Get_Patient");
            m_dbEngine.Fill(ds,"Patient",cmd);
            cmd = m_dbEngine.CreateCommand("Get_AllPatientLog");
            m_dbEngine.Fill(ds,"AllPatientLog",cmd);
        }

        /// <summary>
        /// Creates a patient and links it to a physician in one call to Add_NewPatientInAccount. It
        /// returns "OK" on success, or the exception's Message text if ExecuteNonQuery throws, so
        /// callers compare the result against "OK".
        /// </summary>
        public string Add_NewPatientInAccount(int physician_id,string firstName,string lastName,
            string initial,string sex,DateTime birthDate,string hn,string idcard)
        {
            string    retMsg;
            IDbCommand cmd = m_dbEngine.CreateCommand("Add_NewPatientInAccount");
            // @Patient_id is always sent as 1, whatever the arguments are.
            int	patient_id = 1;
            addparam(cmd,DbType.Int32,"@Physician_id",physician_id);
            addparam(cmd,DbType.String,"@FirstName",firstName);
            addparam(cmd,DbType.String,"@LastName",lastName);
            addparam(cmd,DbType.String,"@Initial",initial);
            addparam(cmd,DbType.String,"@Sex",sex);
            addparam(cmd,DbType.DateTime,"@BirthDate",birthDate);
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            addparam(cmd,DbType.String,"@HN",hn);
            addparam(cmd,DbType.String,"@IdCard",idcard);
            retMsg = "OK";
            try
            {
                m_dbEngine.ExecuteNonQuery(cmd);
            }
            catch(Exception e)
            {
                retMsg = e.Message;
            }
            return retMsg;
        }

        /// <summary>
        /// Inserts a Patient row with plain SQL rather than a procedure, and returns the engine's
        /// ExecuteNonQuery result. Exceptions are not caught here.
        /// </summary>
        public int Add_NewPatient(string firstName,string lastName,
            string initial,string sex,string birthDate,string hn,string idcard)
        {
            // "set dateformat dmy" runs in the same batch as the insert, so the BirthDate string
            // is converted with the day first, then the month, then the year.
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("set dateformat dmy insert into Patient(FirstName,LastName,Initial,BirthDate,Sex,HN,IdCard)"+
                "values (@FirstName,@LastName,@Initial,@BirthDate,@Sex,@HN,@IdCard)");
            // Each null argument is replaced with "", so no parameter value is ever null; the SQL
            // receives empty strings instead.
            addparam(cmd,DbType.String,"@FirstName",firstName ?? "");
            addparam(cmd,DbType.String,"@LastName",lastName ?? "");
            addparam(cmd,DbType.String,"@Initial",initial ?? "");
            addparam(cmd,DbType.String,"@BirthDate",birthDate ?? "");
            addparam(cmd,DbType.String,"@Sex",sex ?? "");
            addparam(cmd,DbType.String,"@HN",hn ?? "");
            addparam(cmd,DbType.String,"@IdCard",idcard ?? "");
            return m_dbEngine.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Links an existing patient to a physician. Any exception returns 0.
        /// </summary>
        public int Add_PatientInAccount(int physician_id,int patient_id)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Add_PatientInAccount");
            addparam(cmd,DbType.Int32,"@Physician_id",physician_id);
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            try
            {
                int	retVal = m_dbEngine.ExecuteNonQuery(cmd);
                return retVal;
            }
            catch(System.Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Creates a physician login record and returns the new PhysicianLog_id, which the
        /// procedure passes back through an output parameter. The result is -1 when the output
        /// value is null or when anything throws. A DBNull output also ends as -1, because the
        /// (int) cast then throws inside the try.
        /// </summary>
        public int Add_PhysicianLog(int physician_id,DateTime logInDate)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Add_PhysicianLog");
            addparam(cmd,DbType.Int32,"@Physician_id",physician_id);
            addparam(cmd,DbType.DateTime,"@LogInDate",logInDate);
            // Built inline rather than with addparam because it needs Direction set to Output. The
            // local variable is kept so its Value can be read after execution.
            IDataParameter param = m_dbEngine.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = "@PhysicianLog_id";
            param.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(param);
            try
            {
                m_dbEngine.ExecuteNonQuery(cmd);
                if(param.Value!=null)
                    return	(int)param.Value;
                else
                    return -1;
            }
            catch(System.Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Records the logout time for the log entry returned by Add_PhysicianLog. Any exception
        /// returns 0.
        /// </summary>
        public int Update_PhysicianLogOut(int physicianLog_id,DateTime logOutDate)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Update_PhysicianLogOut");
            addparam(cmd,DbType.Int32,"@PhysicianLog_id",physicianLog_id);
            addparam(cmd,DbType.DateTime,"@LogOutDate",logOutDate);
            try
            {
                int	retVal = m_dbEngine.ExecuteNonQuery(cmd);
                return retVal;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds an Int32 parameter to cmd, using the command's own CreateParameter rather than the
        /// engine's, and returns the parameter to the caller. The value -1 is sent as DBNull, and
        /// any other value as itself: -1 becomes NULL, while 5 stays 5.
        /// </summary>
        static public IDbDataParameter AddNullableIntParameter(IDbCommand cmd,
			string name, int value)
		{
			IDbDataParameter param  = cmd.CreateParameter();
			param.DbType	= DbType.Int32;
			param.ParameterName	= name;
			param.Value	= value == -1 ? DBNull.Value : (Object)value;
			cmd.Parameters.Add(param);
			return param;
		}

        /// <summary>
        /// Adds one detail row under a physician log entry and returns the new detail id from the
        /// output parameter. It returns -1 on a null output or on any exception, with the same cast
        /// behaviour as Add_PhysicianLog.
        /// </summary>
        public int Add_PhysicianLogDetail(int physicianLog_id,int patient_id,
            byte logStatus,string VisitDate,string ActionTime)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Add_PhysicianLogDetail");
            addparam(cmd,DbType.Int32,"@PhysicianLog_id",physicianLog_id);
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            addparam(cmd,DbType.Byte,"@LogStatus",logStatus);
            // VisitDate and ActionTime are sent as fixed-length ANSI strings of sizes 30 and 10,
            // and are passed through unparsed in whatever text form the caller supplies.
            IDataParameter param = m_dbEngine.CreateParameter();
            param.DbType = DbType.AnsiStringFixedLength;
            ((IDbDataParameter)param).Size = 30;
            param.ParameterName = "@VisitDate";
            param.Value = VisitDate;
            cmd.Parameters.Add(param);
            param = m_dbEngine.CreateParameter();
            param.DbType = DbType.AnsiStringFixedLength;
            ((IDbDataParameter)param).Size = 10;
            param.ParameterName = "@ActionTime";
            param.Value = ActionTime;
            cmd.Parameters.Add(param);
            // param is reassigned one last time so that, after execution, it refers to the output
            // parameter whose Value is read.
            param = m_dbEngine.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = "@PhysicianLogDetail_id";
            param.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(param);
            try
            {
                m_dbEngine.ExecuteNonQuery(cmd);
                if(param.Value!=null)
                    return	(int)param.Value;
                else
                    return -1;					
            }
            catch(System.Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Updates every patient field through the Update_Patient procedure. Exceptions propagate
        /// to the caller; if none occurs the method returns "OK", and the engine's result is not
        /// returned.
        /// </summary>
        public string Update_Patient(int patient_id,string firstName,string lastName,
            string initial,string sex,DateTime birthDate,string hn,string idcard)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Update_Patient");
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            addparam(cmd,DbType.String,"@FirstName",firstName);
            addparam(cmd,DbType.String,"@LastName",lastName);
            addparam(cmd,DbType.String,"@Initial",initial);
            addparam(cmd,DbType.String,"@Sex",sex);
            addparam(cmd,DbType.DateTime,"@BirthDate",birthDate);
            addparam(cmd,DbType.String,"@HN",hn);
            addparam(cmd,DbType.String,"@IdCard",idcard);
            string	retMsg ="OK";
            
            m_dbEngine.ExecuteNonQuery(cmd);
            return retMsg;
        }
        /// <summary>
        /// Deletes a patient through a procedure and returns the engine's result. Exceptions
        /// propagate.
        /// </summary>
        public int Delete_Patient(int patient_id)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Delete_Patient");
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            return m_dbEngine.ExecuteNonQuery(cmd);
        }
        /// <summary>
        /// Deletes by physician id through the Delete_PhysicianLog procedure. The string overload
        /// below instead deletes by log-entry ids.
        /// </summary>
        public int Delete_PhysicianLog(int physician_id)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Delete_PhysicianLog");
            addparam(cmd,DbType.Int32,"@Physician_id",physician_id);
            return m_dbEngine.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Deletes PhysicianLogDetail rows whose ids appear in a list such as "(4,9)". That list
        /// produces "delete PhysicianLogDetail where PhysicianLogDetail_id in (4,9)". Input that
        /// fails isIdList returns 0 without contacting the database.
        /// </summary>
        public int Delete_PhysicianLogDetail(string inDelList)
        {
            IDbCommand cmd;
            if(!isIdList(inDelList))
                return 0;
            cmd = m_dbEngine.CreateCommandTxt("delete PhysicianLogDetail where PhysicianLogDetail_id in "+inDelList);
            // Convert.ToInt16 narrows the engine's result, so a value above 32767 throws
            // OverflowException.
            return Convert.ToInt16(m_dbEngine.ExecuteNonQuery(cmd));
        }
        /// <summary>
        /// Same list check and SQL pattern as Delete_PhysicianLogDetail, applied to
        /// PhysicianLog_id. The result is also narrowed through Convert.ToInt16.
        /// </summary>
        public int Delete_PhysicianLog(string inDelList)
        {
            IDbCommand cmd;
            if(!isIdList(inDelList))
                return 0;
            cmd = m_dbEngine.CreateCommandTxt("delete PhysicianLog where PhysicianLog_id in "+inDelList);
            return Convert.ToInt16(m_dbEngine.ExecuteNonQuery(cmd));
        }
        /// <summary>
        /// Returns one patient's visit details as table "PatientLogDetail" through a procedure. The
        /// other two overloads read the same table with plain SQL.
        /// </summary>
        public DataSet Get_PatientLogDetail(int patient_id)
        {
            IDbCommand cmd = m_dbEngine.CreateCommand("Get_PatientLogDetail");
            addparam(cmd,DbType.Int32,"@Patient_id",patient_id);
            return m_dbEngine.Fill(null,"PatientLogDetail",cmd);
        }
        /// <summary>
        /// Counts patients other than patient_id that have the same IdCard; a result above 0 means
        /// the card number is already used. patient_id travels as a string parameter, and a null
        /// argument becomes "". The count is narrowed with Convert.ToInt16.
        /// </summary>
        public int Check_IdCard(string idcard,string patient_id)
        {
            string strSQl = "select COUNT(*) from Patient where IdCard = @IdCard "+
                "and Patient_id != @Patient_id" ;
            IDbCommand cmd = m_dbEngine.CreateCommandTxt(strSQl);
            addparam(cmd,DbType.String,"@IdCard",idcard ?? "");
            addparam(cmd,DbType.String,"@Patient_id",patient_id ?? "");
            return Convert.ToInt16(m_dbEngine.ExecuteScalar(cmd));
        }
        /// <summary>
        /// Same duplicate check as Check_IdCard, but for the HN column.
        /// </summary>
        public int Check_Hn(string hn,string patient_id)
        {
            string strSQl = "select COUNT(*) from Patient where HN = @HN "+
                "and Patient_id != @Patient_id";
            IDbCommand cmd = m_dbEngine.CreateCommandTxt(strSQl);
            addparam(cmd,DbType.String,"@HN",hn ?? "");
            addparam(cmd,DbType.String,"@Patient_id",patient_id ?? "");
            return Convert.ToInt16(m_dbEngine.ExecuteScalar(cmd));
        }
#region Analysis
        /// <summary>
        /// Returns the earliest visitDateTime as text. On an empty table, MIN yields NULL, and the
        /// text is whatever ToString gives for the engine's scalar result.
        /// </summary>
        public string Get_minDateVisit()
        {
            string strSQl = "select min(visitDateTime) from patientlogdetail";
            IDbCommand cmd = m_dbEngine.CreateCommandTxt(strSQl);
            return m_dbEngine.ExecuteScalar(cmd).ToString();
        }
        /// <summary>
        /// Latest visitDateTime as text, following the same pattern as Get_minDateVisit.
        /// </summary>
        public string Get_maxDateVisit()
        {
            string strSQl = "select max(visitDateTime) from patientlogdetail";
            IDbCommand cmd = m_dbEngine.CreateCommandTxt(strSQl);
            return m_dbEngine.ExecuteScalar(cmd).ToString();
        }
        /// <summary>
        /// Loads visit details from the first day of the start month up to, but not including, the
        /// first day of the end month. A month of "3" becomes the string "3/1/" followed by the
        /// year, which the server converts using the session's date format.
        /// </summary>
        public DataSet Get_PatientLogDetail(string startMonth,string startYear,
                                            string endMonth,string endYear)
        {
            string strSQl = "select * from patientlogdetail where "+
                "visitdatetime >= @StartDate and "+
                "visitdatetime < @EndDate";
            IDbCommand cmd = m_dbEngine.CreateCommandTxt(strSQl);
            addparam(cmd,DbType.String,"@StartDate",startMonth+"/1/"+startYear);
            addparam(cmd,DbType.String,"@EndDate",endMonth+"/1/"+endYear);
            return m_dbEngine.Fill(null,"PatientLogDetail",cmd);
        }
        /// <summary>
        /// Loads every patientlogdetail row with no filter.
        /// </summary>
        public DataSet Get_PatientLogDetail()
        {
            IDbCommand cmd = m_dbEngine.CreateCommandTxt("select * from patientlogdetail");
            return m_dbEngine.Fill(null,"PatientLogDetail",cmd);
        }
#endregion

    }
}
