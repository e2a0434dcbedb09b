/*
 * Runs fixed schema changes and version lookups against the database through m_dbEngine. Most
 * methods build a text command with CreateCommandTxt, execute it with ExecuteNonQuery and turn the
 * outcome into a status string instead of throwing, so a caller can run them in sequence and
 * collect the messages. The drop and add foreign-key methods pair up under the same constraint
 * names. The HN methods add a column to Patient and then rewrite a view and procedures that
 * reference it, so Add_HN_patient must succeed before those ALTERs can compile. Get_version and
 * Update_version read and overwrite the InstallOrganize version and let exceptions propagate,
 * while FullCharToNvarcharMigration opens its own SqlConnection and returns the server's messages
 * as a log.
 */
using System;
using DbEngine;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Text;

namespace DbAgent
{
	public partial class CDbAgent
		
	{
		// alter  add colpoassessment procedure

		public string AlterAdd_ColpoAssessment ()
		{
			// ALTER PROCEDURE only succeeds if Add_ColpoAssessment already exists; the new body
			// inserts one ColpoAssessment row and hands back its key through @ColpoAssessment_id.
			// SCOPE_IDENTITY limits the value to this procedure's own insert, so an identity
			// generated by a trigger does not replace it.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
ALTER PROCEDURE Add_ColpoAssessment
	(
		@PatientLogDetail_id int ,
		@Anatomy_id int ,
		@Adequaty char(20) ,
		@Impression char(20) ,
		@Margin_id int ,
		@Colour_id int ,
		@Vessels_id int ,
		@Iodine_id int ,
		@SurfaceContour char(20) ,
		@LesionSize char(20) ,
		@Note char(500) ,
		@Pic1 image ,
		@Pic2 image,
		@ColpoAssessment_id int out 
	)
AS
	INSERT INTO ColpoAssessment
	(
		PatientLogDetail_id  ,
		Anatomy_id  ,
		Adequaty  ,
		Impression  ,
		Margin_id  ,
		Colour_id  ,
		Vessels_id  ,
		Iodine_id  ,
		SurfaceContour  ,
		LesionSize  ,
		Note  ,
		Pic1 ,
		Pic2 
	)
	VALUES
	(
		@PatientLogDetail_id  ,
		@Anatomy_id  ,
		@Adequaty  ,
		@Impression  ,
		@Margin_id  ,
		@Colour_id  ,
		@Vessels_id  ,
		@Iodine_id  ,
		@SurfaceContour  ,
		@LesionSize  ,
		@Note  ,
		@Pic1  ,
		@Pic2
	)
	SET @ColpoAssessment_id = SCOPE_IDENTITY()
");
			
			string str;
			// Only execution sits inside the try, so a failure in CreateCommandTxt above still
			// reaches the caller as an exception, while any server rejection of the ALTER becomes
			// the returned text.
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Alter Add_ColpoAssessment successfully be fixed.";
			}
			catch ( Exception  ex)
			{
				// Only ex.Message is kept; the exception type and stack trace are not part of the
				// result, so callers tell success from failure by the "Error: " prefix.
				str = "Error: "+ex.Message ;
			}

			return  str;

		}


		// ข้อที่ 1 แก้การลบ ACcount ProviderName ไม่ถูก ERROR เพราะ Foreign Key นสำหรับ SQL 2008

		public string DropFK_ColAss_PatLog()
		{
			// While this constraint is absent, the server neither checks
			// ColpoAssessment.PatientLogDetail_id against PatientLogDetail nor cascades deletes to
			// it. A second call fails because the name no longer exists, and that failure comes
			// back as an error string.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ColpoAssessment] DROP 	
	CONSTRAINT [FK_ColpoAssessment_PatientLogDetail]");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Drop FK_ColpoAssessment_PatientLogDetail successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		public string DropFK_CliLis_PatLog()
		{
			// Same pattern for ClipList; AddFK_CliLis_PatLog recreates the constraint under the
			// same name, so dropping and then adding restores it.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ClipList] DROP
	CONSTRAINT [FK_ClipList_PatientLogDetail]");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Drop FK_ClipList_PatientLogDetail successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}


		public string DropFK_RemLog_PatLog_Sta()
		{
			// Both constraints are dropped in a single ALTER TABLE statement, which the server
			// applies as a whole: if either name is missing, the statement fails and neither
			// constraint is removed.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ReminderLog] DROP
	CONSTRAINT [FK_ReminderLog_PatientLog],
	CONSTRAINT [FK_ReminderLog_Status]");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Drop FK_ReminderLog_PatientLog & FK_ReminderLog_Status successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		public string AddFK_ColAss_PatLog()
		{
			// ON DELETE CASCADE makes deleting a PatientLogDetail row also delete its
			// ColpoAssessment rows, and ON UPDATE CASCADE carries a changed key into them.
			// Creating the constraint checks existing rows, so any ColpoAssessment row whose
			// PatientLogDetail_id has no match makes the ALTER fail.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ColpoAssessment] ADD
	CONSTRAINT [FK_ColpoAssessment_PatientLogDetail] FOREIGN KEY 
	(
		[PatientLogDetail_id]
	) REFERENCES [dbo].[PatientLogDetail] (
		[PatientLogDetail_id]
	) ON DELETE CASCADE  ON UPDATE CASCADE ");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="ADD FK_ColpoAssessment_PatientLogDetail successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		public string AddFK_CliLis_PatLog()
		{
			// The local column is spelled PatientLogDetail_ID; SQL Server matches the name as
			// written against the table's collation, as in the other ALTERs here.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ClipList] ADD 
	CONSTRAINT [FK_ClipList_PatientLogDetail] FOREIGN KEY 
	(
		[PatientLogDetail_ID]
	) REFERENCES [dbo].[PatientLogDetail] (
		[PatientLogDetail_id]
	) ON DELETE CASCADE  ON UPDATE CASCADE ");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="ADD FK_ClipList_PatientLogDetail successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		public string AddFK_RemLog_PatLog_Sta()
		{
			// Only the PatientLog key cascades. FK_ReminderLog_Status has no ON DELETE clause, so
			// the server refuses to delete a Status row that ReminderLog rows still reference.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ReminderLog] ADD 
	CONSTRAINT [FK_ReminderLog_PatientLog] FOREIGN KEY 
	(
		[PatientLog_id]
	) REFERENCES [dbo].[PatientLog] (
		[PatientLog_id]
	) ON DELETE CASCADE  ON UPDATE CASCADE ,
	CONSTRAINT [FK_ReminderLog_Status] FOREIGN KEY 
	(
		[Status_id]
	) REFERENCES [dbo].[Status] (
		[Status_id]
	)");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="ADD FK_ReminderLog_PatientLog & FK_ReminderLog_Status successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

	public string AddIX_Physician_2()
	{
		// The UNIQUE constraint makes the server reject a second physician with the same FirstName
		// and LastName pair, and adding it fails if existing rows already repeat a pair.
		// FullCharToNvarcharMigration drops a constraint with this name and recreates the same
		// rule as UQ_Physician_FullName.
		IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[Physician] ADD 
	
	CONSTRAINT [IX_Physician_2] UNIQUE  NONCLUSTERED 
	(
		[FirstName],
		[LastName]
	)  ON [PRIMARY] ");

		string str;
		try
		{
			m_dbEngine.ExecuteNonQuery(dbCmd);
			str ="ADD IX_Physician_2 successfully.";
		}
		catch ( Exception  ex)
		{
			str = "Error: "+ex.Message ;
		}

		return  str;
	}


// Migrate โปรแกรม ให้รองรับ HN 10-03-2558


// 1) alter table patient

		public string Add_HN_patient()
		{
			// HN is nullable, so existing Patient rows get NULL and no default is needed; running
			// this twice fails because the column already exists.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE dbo.Patient ADD
	HN char(20) NULL");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Add column HN char(20) to Patient table successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}


// 2) alter table PatientLogDetail

		public string Add_PhysicianAssistID_PatientLogDetail()
		{
			// Nullable int, so existing PatientLogDetail rows stay valid with no value supplied.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE dbo.PatientLogDetail ADD
	PhysicianAssistID int NULL");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Add column PhysicianAssitID to PatientLogDetail table successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		
// 3) Alter View_PatientLog

		public string Add_HN_ViewPatientLog()
		{
			// The chained RIGHT OUTER JOINs keep PatientLog as the preserved side: every
			// PatientLog row appears, with NULL patient or visit columns where no matching Patient
			// or VIEW_NumvisitDate row exists. HN is the last column in the select list.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER VIEW dbo.VIEW_PatientLog
AS
SELECT     dbo.PatientLog.Patient_id, dbo.PatientLog.bEnableAuthCode, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, 
                      dbo.Patient.Sex, dbo.PatientLog.Physician_id, dbo.PatientLog.PatientLog_id, dbo.VIEW_NumvisitDate.NumVisit, dbo.VIEW_NumvisitDate.LastVisit, 
                      dbo.Patient.HN
FROM         dbo.VIEW_NumvisitDate RIGHT OUTER JOIN
                      dbo.Patient ON dbo.VIEW_NumvisitDate.Patient_id = dbo.Patient.Patient_id RIGHT OUTER JOIN
                      dbo.PatientLog ON dbo.Patient.Patient_id = dbo.PatientLog.Patient_id");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Update View_PatientLog for field HN successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

// 3) Alter stored Update_Patient

		public string Add_HN_UpdatePatient()
		{
			// Every column in the SET list is overwritten, so a caller that omits @HN (default
			// null) clears that patient's HN. @BirthDate has no default and must always be
			// supplied; with @Patient_id left null, the WHERE clause matches no row and nothing
			// changes.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER PROCEDURE Update_Patient
	(
		@Patient_id int = null,
		@FirstName char(50) = null,
		@LastName char(50) = null ,
		@Initial char(10) = null , 
		@BirthDate smalldatetime,
		@Sex char(10) = null,
		@HN char(20) = null
	)
AS

	UPDATE Patient
	 SET
		FirstName = @FirstName ,
		LastName = @LastName , 
		Initial = @Initial ,
		BirthDate = @BirthDate , 
		Sex = @Sex ,
		HN = @HN

	WHERE Patient_id = @Patient_id");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Update store procedure Update_Patient for field HN successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

// 4) Alter view View_AllPatientLog

		public string Add_HN_ViewAllPatientLog()
		{
			// The INNER JOIN to Physician drops any PatientLog row whose Physician_id has no
			// Physician, while the LEFT JOIN keeps rows without a Patient. TOP 100 PERCENT lets
			// the view carry an ORDER BY, but SQL Server does not guarantee that order to queries
			// that select from the view.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER VIEW dbo.VIEW_AllPatientLog
AS
SELECT     TOP 100 PERCENT dbo.PatientLog.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex, 
                      dbo.Physician.FirstName AS DfirstName, dbo.Physician.LastName AS DlastName, dbo.PatientLog.Physician_id, dbo.Patient.HN
FROM         dbo.PatientLog INNER JOIN
                      dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id LEFT OUTER JOIN
                      dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id
ORDER BY dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Update View_AllPatientLog for field HN successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

// 5) Alter store procedure Add_NewPatientInAccount

		public string Add_HN_AddNewPatientAccount()
		{
			// Both inserts run inside one transaction, and XACT_ABORT rolls it back when either
			// fails, so the patient and its PatientLog link are created together or not at all.
			// @@Identity returns the last identity value in the
			// session, so an insert made by a trigger on Patient would change the value returned
			// in @Patient_id.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER PROCEDURE Add_NewPatientInAccount
	(
		@Physician_id int ,
		@FirstName nvarchar(50) ,
		@LastName nvarchar(50) ,
		@Initial nvarchar(10) ,
		@Sex nvarchar(10),
		@BirthDate smalldatetime,
		@HN nvarchar(20),

		@Patient_id int output
	)
AS
	SET XACT_ABORT ON
	BEGIN TRANSACTION
	INSERT INTO Patient
	(
		FirstName,
		LastName,
		Initial,
		BirthDate,
		Sex ,
		HN
	)
	VALUES
	(
		@FirstName,
		@LastName,
		@Initial,
		@BirthDate,
		@Sex ,
		@HN
	)
	SELECT @Patient_id = @@Identity
	
	INSERT INTO PatientLog
	(
		Physician_id,
		Patient_id
	)	
	VALUES
	(
		@Physician_id,
		@Patient_id
	)

	COMMIT TRANSACTION");

			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Update Add_NewPatientAccount for field HN successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

	

		
		public string Add_VersionCollum_InstallOrganize ()
		{
			// Adds the version column that Get_version and Update_version read and write; fails if
			// it already exists. Change_VersionCollumSize_InstallOrganize alters an existing
			// version column to char(50) NULL.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE dbo.InstallOrganize ADD
	version char(50) NULL");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Add column version char(50) to InstallOrganize table successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}


		public string Change_VersionCollumSize_InstallOrganize ()
		{
			// ALTER COLUMN restates the whole definition, so NULL keeps the column nullable; the
			// change fails if stored values do not fit the new size.
			IDbCommand  	dbCmd = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE dbo.InstallOrganize Alter Column version 
	char(50) NULL");
			
			string str;
			try
			{
				m_dbEngine.ExecuteNonQuery(dbCmd);
				str ="Change column size version  char(50) to InstallOrganize table successfully.";
			}
			catch ( Exception  ex)
			{
				str = "Error: "+ex.Message ;
			}

			return  str;
		}

		public string Get_version()
		{
			// With no ORDER BY, TOP 1 returns an arbitrary row if InstallOrganize holds more than
			// one. An empty table (null) and a NULL version (DBNull) both give the empty string.
			IDbCommand dbcmd =m_dbEngine.CreateCommandTxt("select top 1 version from installOrganize");

			// There is no try block here, so a missing table or column reaches the caller as an
			// exception rather than an error string.
			return Convert.ToString(m_dbEngine.ExecuteScalar(dbcmd));
		}

		public int Update_version( string ver  )
		{
			// With no WHERE clause, every InstallOrganize row receives the same version; on an
			// empty table nothing is written, since UPDATE never inserts.
			IDbCommand dbcmd =m_dbEngine.CreateCommandTxt("update installorganize set version=@ver");
			IDbDataParameter verParam = dbcmd.CreateParameter();
			verParam.ParameterName = "@ver";
			// A null ver is written as an empty string, so the column does not become NULL through
			// this method.
			verParam.Value = ver ?? string.Empty;
			dbcmd.Parameters.Add(verParam);

			return m_dbEngine.ExecuteNonQuery(dbcmd);
		}

        /// <summary>
        /// Migration: FullChar -> NvarChar
        /// </summary>
        public string FullCharToNvarcharMigration()
		{


		// Gathers every message the server sends during the batch, plus any exception text, and
		// becomes the method's return value.
		StringBuilder log = new StringBuilder();

		// A SqlConnection of its own is needed because InfoMessage and
		// FireInfoMessageEventOnUserErrors are SqlConnection members; the using block closes it
		// even if execution throws.
		using (var conn = new SqlConnection(m_dbEngine.ConnectionString))
		{
			// 👉 จับทุก PRINT + SELECT message
			conn.InfoMessage += (s, e) =>
			{
				// Each message becomes one log line, in the order the server sends them, so the
				// log reads as the trace of the script's PRINT statements and errors.
				log.AppendLine(e.Message);
			};

			// 👉 บังคับให้ SQL ส่ง PRINT/SELECT message เสมอ (แม้มี ERROR)
			conn.FireInfoMessageEventOnUserErrors = true;

			// Open is outside the try below, so a failure to connect propagates as an exception
			// instead of being written to the log.
			conn.Open();

			// The batch runs in one call without a transaction, so statements that finished before
			// an error stay applied. The cursor converts each char column of every base table
			// except Patient, Initial and InitialPatient, skipping columns that belong to any
			// index, because the server refuses to change the type of an indexed column;
			// SexPatient is not excluded, but its key column is indexed and so is handled later.
			// Example: a nullable char(20) column Note becomes "ALTER TABLE [dbo].[T] ALTER COLUMN
			// [Note] NVARCHAR(20);", then TRIM removes the padding that char stored.
			using (var cmd = new SqlCommand(@"
SET NOCOUNT ON;

------------------------------------------------------------
-- 0) Auto-scan CHAR → NVARCHAR (ยกเว้น Patient, Initial, InitialPatient)
------------------------------------------------------------
DECLARE 
    @schema SYSNAME,
    @table  SYSNAME,
    @column SYSNAME,
    @len    INT,
    @sql    NVARCHAR(MAX);

DECLARE cur CURSOR FOR
SELECT c.TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME, c.CHARACTER_MAXIMUM_LENGTH
FROM INFORMATION_SCHEMA.COLUMNS c
JOIN INFORMATION_SCHEMA.TABLES t
    ON c.TABLE_SCHEMA = t.TABLE_SCHEMA
   AND c.TABLE_NAME   = t.TABLE_NAME
WHERE c.DATA_TYPE = 'char'
  AND t.TABLE_TYPE = 'BASE TABLE'
  AND c.TABLE_NAME NOT IN ('Patient', 'Initial', 'InitialPatient')
ORDER BY c.TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME;

OPEN cur;
FETCH NEXT FROM cur INTO @schema, @table, @column, @len;

WHILE @@FETCH_STATUS = 0
BEGIN
    DECLARE @fullTable SYSNAME = QUOTENAME(@schema) + '.' + QUOTENAME(@table);

    PRINT 'Checking ' + @fullTable + '.' + QUOTENAME(@column);

    -- ข้าม column ที่มี index
    IF EXISTS (
        SELECT 1
        FROM sys.index_columns ic
        JOIN sys.columns c 
          ON ic.object_id = c.object_id 
         AND ic.column_id = c.column_id
        WHERE ic.object_id = OBJECT_ID(@fullTable)
          AND c.name = @column
    )
    BEGIN
        PRINT 'Skip ' + @fullTable + '.' + QUOTENAME(@column) + ' (has index)';
        FETCH NEXT FROM cur INTO @schema, @table, @column, @len;
        CONTINUE;
    END

    -- ALTER CHAR → NVARCHAR
    SET @sql = 
        'ALTER TABLE ' + @fullTable +
        ' ALTER COLUMN ' + QUOTENAME(@column) +
        ' NVARCHAR(' + CAST(@len AS VARCHAR(10)) + ')' +
        CASE WHEN COLUMNPROPERTY(OBJECT_ID(@fullTable), @column, 'AllowsNull') = 0 THEN ' NOT NULL' ELSE '' END + ';';

    PRINT @sql;
    EXEC(@sql);

    -- AutoTrim
    SET @sql = 
        'UPDATE ' + @fullTable +
        ' SET ' + QUOTENAME(@column) + ' = TRIM(' + QUOTENAME(@column) + ');';

    PRINT @sql;
    EXEC(@sql);

    FETCH NEXT FROM cur INTO @schema, @table, @column, @len;
END

CLOSE cur;
DEALLOCATE cur;

PRINT 'Auto-scan CHAR → NVARCHAR completed for non-indexed columns (excluding Patient, Initial, InitialPatient).';


------------------------------------------------------------
-- 2) Initial: DROP PK → ALTER → CREATE PK ใหม่
------------------------------------------------------------
PRINT 'Processing Initial table...';

DECLARE @PK_Initial SYSNAME;

SELECT @PK_Initial = kc.name
FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID('dbo.Initial')
  AND kc.type = 'PK';

IF @PK_Initial IS NOT NULL
BEGIN
    EXEC('ALTER TABLE dbo.Initial DROP CONSTRAINT ' + @PK_Initial);
    PRINT 'Dropped PK on Initial: ' + @PK_Initial;
END
ELSE
BEGIN
    PRINT 'No PK found on Initial';
END

ALTER TABLE dbo.Initial ALTER COLUMN Initial NVARCHAR(30) NOT NULL;

ALTER TABLE dbo.Initial
ADD CONSTRAINT PK_Initial PRIMARY KEY (Initial);

PRINT 'Completed Initial migration.';


------------------------------------------------------------
-- 3) InitialPatient: DROP PK → ALTER → CREATE PK ใหม่
------------------------------------------------------------
PRINT 'Processing InitialPatient table...';

DECLARE @PK_InitialPatient SYSNAME;

SELECT @PK_InitialPatient = kc.name
FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID('dbo.InitialPatient')
  AND kc.type = 'PK';

IF @PK_InitialPatient IS NOT NULL
BEGIN
    EXEC('ALTER TABLE dbo.InitialPatient DROP CONSTRAINT ' + @PK_InitialPatient);
    PRINT 'Dropped PK on InitialPatient: ' + @PK_InitialPatient;
END
ELSE
BEGIN
    PRINT 'No PK found on InitialPatient';
END

ALTER TABLE dbo.InitialPatient ALTER COLUMN Initial NVARCHAR(30) NOT NULL;

ALTER TABLE dbo.InitialPatient
ADD CONSTRAINT PK_InitialPatient PRIMARY KEY (Initial);

PRINT 'Completed InitialPatient migration.';



------------------------------------------------------------
-- SexPatient: DROP PK → ALTER → CREATE PK ใหม่
------------------------------------------------------------
PRINT 'Processing SexPatient table...';

DECLARE @PK_SexPatient SYSNAME;

SELECT @PK_SexPatient = kc.name
FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID('dbo.SexPatient')
  AND kc.type = 'PK';

IF @PK_SexPatient IS NOT NULL
BEGIN
    EXEC('ALTER TABLE dbo.SexPatient DROP CONSTRAINT ' + @PK_SexPatient);
    PRINT 'Dropped PK on SexPatient: ' + @PK_SexPatient;
END

ALTER TABLE dbo.SexPatient ALTER COLUMN Sex NVARCHAR(30) NOT NULL;

ALTER TABLE dbo.SexPatient
ADD CONSTRAINT PK_SexPatient PRIMARY KEY (Sex);

UPDATE dbo.SexPatient
SET Sex = TRIM(Sex);

PRINT 'Completed SexPatient migration.';

------------------------------------------------------------
-- Patient: DROP UNIQUE → ALTER CHAR → NVARCHAR → RESTORE UNIQUE
------------------------------------------------------------
PRINT 'Processing Patient table...';

------------------------------------------------------------
-- 1) DROP UNIQUE CONSTRAINT เดิม (IX_Patient)
------------------------------------------------------------
DECLARE @ConstraintName_Patient SYSNAME;

SELECT @ConstraintName_Patient = kc.name
FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID('dbo.Patient')
  AND kc.type = 'UQ';   -- UNIQUE KEY

IF @ConstraintName_Patient IS NOT NULL
BEGIN
    DECLARE @dropUQ_Patient NVARCHAR(MAX);
    SET @dropUQ_Patient = 'ALTER TABLE dbo.Patient DROP CONSTRAINT ' 
                          + QUOTENAME(@ConstraintName_Patient) + ';';
    PRINT @dropUQ_Patient;
    EXEC(@dropUQ_Patient);
END
ELSE
BEGIN
    PRINT 'No UNIQUE CONSTRAINT found on Patient';
END


------------------------------------------------------------
-- 2) ALTER CHAR → NVARCHAR
------------------------------------------------------------
PRINT 'Migrating Patient CHAR → NVARCHAR...';

ALTER TABLE dbo.Patient ALTER COLUMN FirstName NVARCHAR(50);
ALTER TABLE dbo.Patient ALTER COLUMN LastName NVARCHAR(50);
ALTER TABLE dbo.Patient ALTER COLUMN Initial NVARCHAR(10);
ALTER TABLE dbo.Patient ALTER COLUMN Sex NVARCHAR(10);
ALTER TABLE dbo.Patient ALTER COLUMN HN NVARCHAR(20);
ALTER TABLE dbo.Patient ALTER COLUMN IdCard NVARCHAR(20);

UPDATE dbo.Patient
SET FirstName = TRIM(FirstName),
    LastName  = TRIM(LastName),
    Initial   = TRIM(Initial),
    Sex       = TRIM(Sex),
    HN        = TRIM(HN),
    IdCard    = TRIM(IdCard);

PRINT 'Completed Patient migration.';


------------------------------------------------------------
-- 3) RESTORE UNIQUE (เหมือน IX_Patient เดิม)
------------------------------------------------------------
PRINT 'Restoring UNIQUE constraint on Patient...';

ALTER TABLE dbo.Patient
ADD CONSTRAINT UQ_Patient_FullName UNIQUE (FirstName, LastName);

PRINT 'Created UNIQUE constraint: UQ_Patient_FullName';

PRINT 'Patient UNIQUE constraint restored successfully.';


------------------------------------------------------------
-- Physician: DROP ONLY CHAR-DEPENDENT UNIQUE → ALTER → RESTORE
------------------------------------------------------------
PRINT 'Processing Physician table...';

------------------------------------------------------------
-- 1) DROP UNIQUE constraints ที่ผูกกับ CHAR (IX_Physician_1, IX_Physician_2)
------------------------------------------------------------
DECLARE @PhysicianUQ SYSNAME;

DECLARE PhysicianUQCur CURSOR FOR
SELECT kc.name
FROM sys.key_constraints kc
WHERE kc.parent_object_id = OBJECT_ID('dbo.Physician')
  AND kc.type = 'UQ'
  AND kc.name IN ('IX_Physician_1', 'IX_Physician_2');  -- DROP เฉพาะ 2 ตัวนี้

OPEN PhysicianUQCur;
FETCH NEXT FROM PhysicianUQCur INTO @PhysicianUQ;

WHILE @@FETCH_STATUS = 0
BEGIN
    DECLARE @dropUQ_Physician NVARCHAR(MAX);
    SET @dropUQ_Physician = 'ALTER TABLE dbo.Physician DROP CONSTRAINT '
                            + QUOTENAME(@PhysicianUQ) + ';';
    PRINT @dropUQ_Physician;
    EXEC(@dropUQ_Physician);

    FETCH NEXT FROM PhysicianUQCur INTO @PhysicianUQ;
END

CLOSE PhysicianUQCur;
DEALLOCATE PhysicianUQCur;


------------------------------------------------------------
-- 2) ALTER CHAR → NVARCHAR
------------------------------------------------------------
PRINT 'Migrating Physician CHAR → NVARCHAR...';

ALTER TABLE dbo.Physician ALTER COLUMN FirstName NVARCHAR(50) NOT NULL;
ALTER TABLE dbo.Physician ALTER COLUMN LastName NVARCHAR(50) NOT NULL;
ALTER TABLE dbo.Physician ALTER COLUMN Login NVARCHAR(20) NOT NULL;

UPDATE dbo.Physician
SET FirstName = TRIM(FirstName),
    LastName  = TRIM(LastName),
    Login     = TRIM(Login);

PRINT 'Completed Physician migration.';


------------------------------------------------------------
-- 3) RESTORE UNIQUE (คืนตามของเดิม)
------------------------------------------------------------
PRINT 'Restoring UNIQUE constraints on Physician...';

-- UNIQUE(Login)
ALTER TABLE dbo.Physician
ADD CONSTRAINT UQ_Physician_Login UNIQUE (Login);

-- UNIQUE(FirstName, LastName)
ALTER TABLE dbo.Physician
ADD CONSTRAINT UQ_Physician_FullName UNIQUE (FirstName, LastName);

PRINT 'Physician UNIQUE constraints restored successfully.';



------------------------------------------------------------
PRINT '*** FULL CHAR → NVARCHAR MIGRATION COMPLETED SUCCESSFULLY ***';
------------------------------------------------------------
", conn))
			{
				try
				{
					// The step order inside the script matters. Each key or unique constraint is
					// dropped before its column is altered, because SQL Server refuses to alter a
					// column that a constraint depends on. The constraint is then recreated under
					// the new name. The batch rewrites every row of each table, so it runs without
					// the 30-second default command timeout.
					cmd.CommandTimeout = 0;
					// FireInfoMessageEventOnUserErrors routes errors of severity 16 or lower to
					// InfoMessage instead of raising a SqlException, so most failing statements
					// appear only as log lines, and only more severe errors or connection problems
					// reach the catch.
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					// The catch turns the exception into a log line, so once Open succeeds the
					// method returns text in every case; callers must search the result for error
					// messages rather than rely on an exception.
					log.AppendLine("ERROR: " + ex.Message);
				}
			}
		}




			// The closing PRINT runs whenever execution reaches the end of the batch, so its
			// success line can appear even after earlier statements reported errors; the whole log
			// has to be read to judge the outcome.
			return log.ToString();

	}



}
}
