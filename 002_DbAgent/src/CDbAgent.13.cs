/*
 * Builds and runs SQL Server schema upgrades: physician login logging, lookup tables of name
 * prefixes (Initial) for physicians and patients, and a patient sex lookup, plus a small image
 * holder type. Each upgrade method first builds every SQL batch as a command through m_dbEngine
 * and only then runs them. Each command runs in its own try block, so a failing step adds its
 * exception message to the returned text and the later steps still run. The returned string is a
 * newline-separated report, numbered in execution order. That order, not the order the commands
 * are built, is what must respect dependencies between the batches.
 */
using System;

using System.Data;
using System.Data.SqlClient;



using DbEngine;
namespace DbAgent
{
    public partial class CDbAgent
    {
        /// <summary>
        /// Recreates PhysicianLog and adds LogStatus, PhysicianLogDetail, View_PhysicianLogDetail
        /// and five procedures for recording logins, logouts and per-patient actions. Step 1 drops
        /// PhysicianLog before recreating it, so any rows it held are gone once that drop succeeds.
        /// </summary>
        public string RevisedV1104_CreatePhysicianLogAndLogDetailTable()
        {
            // Collects one line per step: either the success text or the exception message.
            string ret = "";
            // The batch drops the existing foreign key and table first, so it expects PhysicianLog
            // and FK_PhysicianLog_Physician to exist. LogOutDate is nullable because a row is
            // written at login and completed later by Update_PhysicianLogOut. The foreign key
            // cascades, so updating or deleting a Physician updates or removes that physician's
            // log rows.
            System.Data.IDbCommand dbCommandWriteCreatePhysicianLog = m_dbEngine.CreateCommandTxt(@"
ALTER TABLE [dbo].[PhysicianLog] DROP CONSTRAINT [FK_PhysicianLog_Physician];

DROP TABLE [dbo].[PhysicianLog];

CREATE TABLE [dbo].[PhysicianLog](
	[PhysicianLog_id] [int] IDENTITY(1,1) NOT NULL,
	[Physician_id] [int] NOT NULL,
	[LogInDate] [datetime] NOT NULL,
	[LogOutDate] [datetime] NULL,
 CONSTRAINT [PK_PhysicianLog] PRIMARY KEY CLUSTERED 
(
	[PhysicianLog_id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY];

ALTER TABLE [dbo].[PhysicianLog]  WITH NOCHECK ADD  CONSTRAINT [FK_PhysicianLog_Physician] FOREIGN KEY([Physician_id])
REFERENCES [dbo].[Physician] ([Physician_id])
ON UPDATE CASCADE
ON DELETE CASCADE;

ALTER TABLE [dbo].[PhysicianLog] CHECK CONSTRAINT [FK_PhysicianLog_Physician];

");
            // Only the login side is inserted. SCOPE_IDENTITY hands the new PhysicianLog_id back
            // through the output parameter, and that id is the key Update_PhysicianLogOut and
            // Add_PhysicianLogDetail take.
            System.Data.IDbCommand dbCommandWriteAdd_PhysicianLog = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Add_PhysicianLog]
	(
		@Physician_id int ,
		@LogInDate dateTime,
		@PhysicianLog_id int out
	)
AS

	INSERT INTO PhysicianLog
	(
		Physician_id,
		LogInDate
	)
	VALUES
	(
		@Physician_id,
		@LogInDate
	)
	Set  @PhysicianLog_id= SCOPE_IDENTITY()
");
            // Detail rows are deleted first because FK_PhysicianLogDetail_PhysicianLog has no
            // cascade. Deleting a referenced PhysicianLog row first would violate that constraint
            // and fail.
            System.Data.IDbCommand dbCommandWriteDelete_PhysicianLog = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_PhysicianLog]
    @Physician_Id INT
AS
BEGIN
    DELETE FROM PhysicianLogDetail
    WHERE PhysicianLog_id IN (
        SELECT PhysicianLog_id FROM PhysicianLog WHERE Physician_id = @Physician_Id
    );

    DELETE FROM PhysicianLog
    WHERE Physician_id = @Physician_Id;
END
");
            // Sets LogOutDate on the one row with the given key. An unknown id updates no rows and
            // raises no error.
            System.Data.IDbCommand dbCommandWriteUpdate_PhysicianLogOut = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Update_PhysicianLogOut]
	(
		@PhysicianLog_id int ,
		@LogOutDate dateTime
	)
AS

	Update PhysicianLog
	set
	
		LogoutDate=@LogOutDate

	where  PhysicianLog_id= @PhysicianLog_id
");
            // Groups the view's rows per physician. Example: a physician with two logins, one
            // having three detail rows and one having none, yields four view rows, the last with
            // NULL ActionTime, so COUNT(ActionTime) gives 3. Physicians with no PhysicianLog row
            // never appear, because the view inner-joins Physician to PhysicianLog. TRIM strips
            // the padding of the char columns.
            System.Data.IDbCommand dbCommandWriteGet_PhysicianLog = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Get_PhysicianLog]

AS
	select physician_id,TRIM(Initial) as Initial,TRIM(FirstName) as FirstName,TRIM(LastName) as LastName,count(ActionTime) as ActionTimes from view_physicianLogDetail group by Physician_id,Initial,FirstName,LastName order by FirstName asc

");
            // The three foreign keys need LogStatus, Patient and PhysicianLog to exist already,
            // which is why this batch runs third. VisitDate and ActionTime are stored as char(30)
            // text, not as dates, and none of the keys cascade.
            System.Data.IDbCommand dbCommandWriteCreatePhysicianLogDetailTable = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[PhysicianLogDetail](
	[PhysicianLogDetail_id] [int] IDENTITY(1,1) NOT NULL,
	[PhysicianLog_id] [int] NOT NULL,
	[Patient_id] [int] NOT NULL,
	[LogStatus] [tinyint] NOT NULL,
	[VisitDate] [char](30) NULL,
	[ActionTime] [char](30) NULL,
 CONSTRAINT [PK_PhysicianLogDetail] PRIMARY KEY CLUSTERED 
(
	[PhysicianLogDetail_id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY];


ALTER TABLE [dbo].[PhysicianLogDetail]  WITH CHECK ADD  CONSTRAINT [FK_PhysicianLogDetail_LogStatus] FOREIGN KEY([LogStatus])
REFERENCES [dbo].[LogStatus] ([LogStatus_Id]);


ALTER TABLE [dbo].[PhysicianLogDetail] CHECK CONSTRAINT [FK_PhysicianLogDetail_LogStatus];


ALTER TABLE [dbo].[PhysicianLogDetail]  WITH CHECK ADD  CONSTRAINT [FK_PhysicianLogDetail_Patient] FOREIGN KEY([Patient_id])
REFERENCES [dbo].[Patient] ([Patient_id]);


ALTER TABLE [dbo].[PhysicianLogDetail] CHECK CONSTRAINT [FK_PhysicianLogDetail_Patient];


ALTER TABLE [dbo].[PhysicianLogDetail]  WITH CHECK ADD  CONSTRAINT [FK_PhysicianLogDetail_PhysicianLog] FOREIGN KEY([PhysicianLog_id])
REFERENCES [dbo].[PhysicianLog] ([PhysicianLog_id]);


ALTER TABLE [dbo].[PhysicianLogDetail] CHECK CONSTRAINT [FK_PhysicianLogDetail_PhysicianLog]

");
            // The detail rows are inner-joined to Patient and LogStatus, and that group is
            // right-outer-joined to Physician joined with PhysicianLog. Every login therefore
            // appears even without details, with the detail, patient and status columns NULL. The
            // view reads five tables, so it runs fourth.
            System.Data.IDbCommand dbCommandWriteCreate_View_PhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
CREATE VIEW [dbo].[View_PhysicianLogDetail]
AS
SELECT dbo.Physician.Initial, dbo.Physician.FirstName, dbo.Physician.LastName, dbo.PhysicianLog.LogInDate, dbo.PhysicianLog.LogOutDate, dbo.PhysicianLogDetail.LogStatus, dbo.LogStatus.Description, dbo.PhysicianLogDetail.VisitDate, 
                  dbo.Patient.Initial AS PatientInitial, dbo.Patient.FirstName AS PatientFirstName, dbo.Patient.LastName AS PatientLastName, dbo.Patient.HN, dbo.PhysicianLog.Physician_id, dbo.PhysicianLogDetail.PhysicianLogDetail_id, 
                  dbo.PhysicianLog.PhysicianLog_id, dbo.PhysicianLogDetail.ActionTime
FROM     dbo.LogStatus INNER JOIN
                  dbo.Patient INNER JOIN
                  dbo.PhysicianLogDetail ON dbo.Patient.Patient_id = dbo.PhysicianLogDetail.Patient_id ON dbo.LogStatus.LogStatus_Id = dbo.PhysicianLogDetail.LogStatus RIGHT OUTER JOIN
                  dbo.Physician INNER JOIN
                  dbo.PhysicianLog ON dbo.Physician.Physician_id = dbo.PhysicianLog.Physician_id ON dbo.PhysicianLogDetail.PhysicianLog_id = dbo.PhysicianLog.PhysicianLog_id

");
            // LogStatus_Id is not an identity, so the seed rows fix ids 0 to 3, which
            // PhysicianLogDetail.LogStatus must match. The tinyint type limits ids to 0–255.
            System.Data.IDbCommand dbCommandWriteCreateLogStatus = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[LogStatus](
	[LogStatus_Id] [tinyint] NOT NULL,
	[Description] [char](30) NULL,
 CONSTRAINT [PK_LogStatus] PRIMARY KEY CLUSTERED 
(
	[LogStatus_Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY];

insert into logstatus (Logstatus_id,description) values(0,'Read Patient Record'),(1,'Add New Visit Date'),(2,'Edit Previous Visit Date'),(3,'Delete Visit Date')

");

            // The new id comes back through SCOPE_IDENTITY, as in Add_PhysicianLog. @ActionTime is
            // char(10), so at most ten characters reach the char(30) column. LogStatus must be an
            // existing LogStatus id, and PhysicianLog_id must be an existing login.
            System.Data.IDbCommand dbCommandWriteAdd_PhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Add_PhysicianLogDetail]
	(
		@PhysicianLog_id int ,
		@Patient_id int,
		@LogStatus tinyint,
		@VisitDate char(30),
		@ActionTime char(10),
		@PhysicianLogDetail_id int out
	)
AS

	INSERT INTO PhysicianLogDetail
	(
		PhysicianLog_id,
		Patient_id,
		LogStatus,
		VisitDate,
		ActionTime
	)
	VALUES
	(
		@PhysicianLog_id,
		@Patient_id,
		@LogStatus,
		@VisitDate,
		@ActionTime
	)
	Set  @PhysicianLogDetail_id= SCOPE_IDENTITY()


");
            // Returns one physician's logins with their detail rows, newest login first. A login
            // without details reaches this query with a NULL LogStatus, the left join to LogStatus
            // then finds nothing, and ISNULL substitutes the fallback text.
            System.Data.IDbCommand dbCommandWriteGet_PhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Get_PhysicianLogDetail]
(
		@Physician_id int
)

AS
select PhysicianLogDetail_id,PhysicianLog_id, LogInDate,LogOutDate,ISNULL(m.Description,'No ActionTime,Not Read Visit') as Description,Trim(ActionTime) as ActionTime,TRIM(PatientFirstName) as FirstName,TRIM(PatientLastName) as LastName,TRIM(HN) as HN,TRIM(VisitDate) as VisitDate from view_physicianLogDetail t Left outer join LogStatus m on t.LogStatus=m.LogStatus_id  where physician_id=@Physician_id order by LogInDate desc
	

");
            // Runs the tables in the order PhysicianLog, LogStatus, PhysicianLogDetail, then the
            // view, then the procedures. Each step is guarded separately, so one failure does not
            // stop the rest.
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWriteCreatePhysicianLog);
                ret = ret + "1.Table PhysicianLog was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                // Only e.Message is kept, and execution continues with the next step.
                ret = ret + e.Message + "\n";
            }
            try
            {
                // LogStatus has to exist before step 3 adds the foreign key to it.
                m_dbEngine.ExecuteNonQuery(dbCommandWriteCreateLogStatus);
                ret = ret + "2.Table LogStatus and default data was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                // This step fails if step 1 or 2 failed and left a referenced table missing.
                m_dbEngine.ExecuteNonQuery(dbCommandWriteCreatePhysicianLogDetailTable);
                ret = ret + "3.Table PhysicianLogDetail was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                // Runs after all five tables it reads are in place.
                m_dbEngine.ExecuteNonQuery(dbCommandWriteCreate_View_PhysicianLogDetail);
                ret = ret + "4.View_PhysicianLogDetail was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWriteAdd_PhysicianLog);
                ret = ret + "5.StoreProcedure Add_PhysicianLog was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                // The procedure body refers to PhysicianLogDetail, which step 3 created.
                m_dbEngine.ExecuteNonQuery(dbCommandWriteDelete_PhysicianLog);
                ret = ret + "6.StoreProcedure Delete_PhysicianLog was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWriteUpdate_PhysicianLogOut);
                ret = ret + "7.StoreProcedure Update_PhysicianLogOut was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                // Get_PhysicianLog reads the view created in step 4.
                m_dbEngine.ExecuteNonQuery(dbCommandWriteGet_PhysicianLog);
                ret = ret + "8.StoreProcedure Get_PhysicianLog was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWriteGet_PhysicianLogDetail);
                ret = ret + "9.StoreProcedure Get_PhysicianLogDetail was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWriteAdd_PhysicianLogDetail);
                ret = ret + "10.StoreProcedure Add_PhysicianLogDetail was created succeeded." + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            // The report always has ten newline-terminated lines, one per step, whether each step
            // succeeded or failed.
            return ret;
        }

        /// <summary>
        /// The three defaults go into Initial only when Initial is empty. On any error, the full
        /// exception text is returned instead of the success message.
        /// </summary>
        public string AddDefaultInitial()
        {
            try
            {
                System.Data.IDbCommand dbQueryCommand = m_dbEngine.CreateCommandTxt(@"
SELECT COUNT(*) FROM Initial;
");

                // COUNT(*) returns a single integer, which is converted from the object returned
                // by ExecuteScalar.
                int rowCount = Convert.ToInt32(m_dbEngine.ExecuteScalar(dbQueryCommand));

                // Seeding only when the table is empty lets this method be called repeatedly
                // without violating the primary key on the Initial text.
                if (rowCount == 0)
                {
                    System.Data.IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
        INSERT INTO Initial (Initial)
        VALUES (N'นพ.'), (N'พญ.'), (N'Dr.');
    ");
                    m_dbEngine.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
            return "Add Default Initial Successfull.";
        }

        /// <summary>
        /// Creates the InitialPatient lookup table, seeds four values and creates its add, update
        /// and delete procedures, using the same per-step reporting as the method above.
        /// </summary>
        public string RevisedV1104_CreatInitialPatientTable()
        {
            // Gathers one report line per step.
            string ret = "";


            // The primary key is the Initial text, not InitialID, so duplicate texts are rejected.
            // InitialID is an identity value, and the update and delete procedures use it to
            // select rows.
            System.Data.IDbCommand dbCommandWrite_CreateInitialPatientTable = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[InitialPatient](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_InitialPatient] PRIMARY KEY CLUSTERED 
(
	[Initial] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            // The insert is unconditional. On a second run it violates the primary key, the whole
            // multi-row statement fails, and only its error message is reported.
            System.Data.IDbCommand dbCommandWrite_INSERTIntoInitialPatient = m_dbEngine.CreateCommandTxt(@"
insert into InitialPatient (Initial) values (N'นาง'),(N'นางสาว'),(N'Miss.'),(N'Mrs.');
");
            // Inserting a text that is already present fails on the primary key.
            System.Data.IDbCommand dbCommandWrite_CreateSP_Add_InitialPatient = m_dbEngine.CreateCommandTxt(@"
Create PROCEDURE [dbo].[Add_InitialPatient]
	(
		@Initial char(30) 
	)
AS
	INSERT INTO InitialPatient
	(
		Initial
	)
	VALUES
	(
		@Initial
	);

");
            // Changing a row to a text another row already holds fails with a primary key
            // violation. An unknown InitialID changes no rows.
            System.Data.IDbCommand dbCommandWrite_CreateSP_InitialInitialPatient = m_dbEngine.CreateCommandTxt(@"

CREATE PROCEDURE [dbo].[Update_InitialPatient]
	(
		@InitialID int ,
		@Initial char(30)
	)
AS
	UPDATE InitialPatient
	SET
		Initial  = @Initial

	WHERE InitialID = @InitialID

");
            // Deletes by InitialID. An id that matches no row deletes nothing.
            System.Data.IDbCommand dbCommandWrite_CreateSP_Delete_InitialPatient = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_InitialPatient]
	(
		@InitialID int
	)
AS
    DELETE FROM InitialPatient WHERE InitialID = @InitialID

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateInitialPatientTable);
                ret = ret + "1.Table InitialPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                // A rerun reports an "already exists" style message here and still tries the
                // remaining steps.
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_INSERTIntoInitialPatient);
                ret = ret + "2.Default Data for InitialPatient table was added Succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Add_InitialPatient);
                ret = ret + "3.StoreProcedure Add_InitialPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_InitialInitialPatient);
                ret = ret + "4.StoreProcedure Update_InitialPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Delete_InitialPatient);
                ret = ret + "5.StoreProcedure Delete_InitialPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            // Always five lines, one per step.
            return ret;

        }

        /// <summary>
        /// Builds the SexPatient lookup with the same five steps and the same report format as
        /// RevisedV1104_CreatInitialPatientTable, with the Sex text as the primary key.
        /// </summary>
        public string RevisedV1104_CreatSexPatientTable()
        {
            string ret = "";


            // Rows are keyed and ordered by the Sex text. SexId is the identity value the update
            // and delete procedures use.
            System.Data.IDbCommand dbCommandWrite_CreateSexPatientTable = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[SexPatient](
	[SexId] [int] IDENTITY(1,1) NOT NULL,
	[Sex] [char](30) NOT NULL,
 CONSTRAINT [PK_SexPatient] PRIMARY KEY CLUSTERED 
(
	[Sex] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            // This unconditional insert fails as a whole on a rerun, because its texts already
            // exist under the primary key.
            System.Data.IDbCommand dbCommandWrite_INSERTIntoSexPatient = m_dbEngine.CreateCommandTxt(@"
insert into SexPatient (Sex) values (N'หญิง'),(N'Female'),(N'LGBTQ');
");
            System.Data.IDbCommand dbCommandWrite_CreateSP_Add_SexPatient = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Add_SexPatient]
	(
		@Sex char(30) 
	)
AS
	INSERT INTO SexPatient
	(
		Sex
	)
	VALUES
	(
		@Sex
	);

");
            // Updating a row to a text another row already holds fails on the primary key.
            System.Data.IDbCommand dbCommandWrite_CreateSP_InitialSexPatient = m_dbEngine.CreateCommandTxt(@"

CREATE PROCEDURE [dbo].[Update_SexPatient]
	(
		@SexID int ,
		@Sex char(30)
	)
AS
	UPDATE SexPatient
	SET
		Sex  = @Sex

	WHERE SexID = @SexID

");
            // Removes the single row with the given SexID, if there is one.
            System.Data.IDbCommand dbCommandWrite_CreateSP_Delete_SexPatient = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_SexPatient]
	(
		@SexID int
	)
AS
    DELETE FROM SexPatient WHERE SexID = @SexID

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSexPatientTable);
                ret = ret + "1.Table SexPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_INSERTIntoSexPatient);
                ret = ret + "2.Default Data for SexPatient table was added Succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Add_SexPatient);
                ret = ret + "3.StoreProcedure Add_SexPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_InitialSexPatient);
                ret = ret + "4.StoreProcedure Update_SexPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Delete_SexPatient);
                ret = ret + "5.StoreProcedure Delete_SexPatient was created succeeded" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            // Always five lines, one per step.
            return ret;

        }

        /// <summary>
        /// Creates the Initial table that AddDefaultInitial also seeds, along with its procedures.
        /// It inserts the same three default values, but unconditionally, and then marks the
        /// physician named Admin as hidden in lists.
        /// </summary>
        public string RevisedV101_CreatInitialTable()
        {
            string ret = "";
            

            // Keyed on the Initial text, like InitialPatient, so duplicates are rejected.
            System.Data.IDbCommand dbCommandWrite_CreateInitialTable = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[Initial](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_Initial] PRIMARY KEY CLUSTERED 
(
	[Initial] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            // This is the same seed as AddDefaultInitial, but without its empty-table check, so a
            // rerun fails on the primary key.
            System.Data.IDbCommand dbCommandWrite_INSERTIntoInitial = m_dbEngine.CreateCommandTxt(@"
insert into Initial (Initial) values (N'นพ.'),(N'พญ.'),(N'Dr.');
");
            // Adds one value. A duplicate text raises a primary key error to the caller of the
            // procedure.
            System.Data.IDbCommand dbCommandWrite_CreateSP_Add_Initial = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Add_Initial]
	(
		@Initial char(30) 
	)
AS
	INSERT INTO Initial
	(
		Initial
	)
	VALUES
	(
		@Initial
	)

");
            // Renames by InitialID. Renaming to a text that already exists fails on the primary
            // key.
            System.Data.IDbCommand dbCommandWrite_CreateSP_InitialInitial = m_dbEngine.CreateCommandTxt(@"

CREATE PROCEDURE [dbo].[Update_Initial]
	(
		@InitialID int ,
		@Initial char(30)
	)
AS
	UPDATE Initial
	SET
		Initial  = @Initial

	WHERE InitialID = @InitialID

");
            // Removes the single row with the given InitialID, if there is one.
            System.Data.IDbCommand dbCommandWrite_CreateSP_Delete_Initial = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_Initial]
	(
		@InitialID int
	)
AS
    DELETE FROM Initial WHERE InitialID = @InitialID

");
            // Sets bHideList = 1 on every Physician row whose FirstName is exactly 'Admin'. Zero
            // matching rows is not an error.
            System.Data.IDbCommand dbCommandWrite_SaveDataAdminToDisplayInList = m_dbEngine.CreateCommandTxt(@"
update Physician set bHideList = 1 where FirstName='Admin'

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateInitialTable);
                ret = ret + "1.Table Initial Created Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_INSERTIntoInitial);
                ret = ret + "2.Default Data for Initial table was added Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Add_Initial);
                ret = ret + "3.StoreProcedure Add_Initial Created Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_InitialInitial);
                ret = ret + "4.StoreProcedure Update_Initial Created Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_CreateSP_Delete_Initial);
                ret = ret + "5.StoreProcedure Delete_Initial Created Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }
            try
            {
                // Runs even if earlier steps failed, because it touches only the Physician table.
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_SaveDataAdminToDisplayInList);
                ret = ret + "6.Update bHideList=1 to Login Admin Success" + "\n";
            }
            catch (Exception e)
            {
                ret = ret + e.Message + "\n";
            }

            // Always six lines, one per step.
            return ret;

        }

        /// <summary>
        /// Widens Physician.Initial to a nullable char(30), then rewrites two specific stored
        /// Initial values. It returns a single message rather than a per-step report.
        /// </summary>
        public string RevisedV101_AlterInitialSize()
        {
            System.Data.IDbCommand dbCommandWrite_Alter_Initial = m_dbEngine.CreateCommandTxt(@"
	Alter TABLE [dbo].[Physician]
Alter COLUMN [Initial] [char](30) NULL
");
            // Replaces the Initial of rows that equal either of two fixed strings with a fixed
            // replacement. Rows holding other values are left as they are.
            System.Data.IDbCommand dbCommandWrite_Convert_Value_UNICODE_Decode = m_dbEngine.CreateCommandTxt(@"
update Physician set Initial='¹¾.' where Initial='¹.¾.';
update Physician set Initial='¾­.' where Initial='¾.­.'");
            // Both commands share one try block, so if the ALTER fails the update is skipped and
            // only that error is returned.
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_Alter_Initial);
                m_dbEngine.ExecuteNonQuery(dbCommandWrite_Convert_Value_UNICODE_Decode);
                return "Alter Initial Length to be char(30) in Table Physicial successfully.";
            }
            catch (Exception e)
            {
                // The message is prefixed with "Error: " so callers can tell it apart from the
                // success text.
                return "Error: " + e.Message;
            }

        }

        /// <summary>
        /// A plain settable holder for an id, a caption and two byte arrays. It is nested, so
        /// outside code refers to it as CDbAgent.SamplingImageItem. The parameterless constructor
        /// leaves the id at 0 and the string and arrays null.
        /// </summary>
        public class SamplingImageItem
        {
            public Int32 ImageList_ID { get; set; }
            public string Caption { get; set; }
            public Byte[] Original { get; set; }
            public Byte[] Copy { get; set; }
            public SamplingImageItem() { }
        }
    }
}
