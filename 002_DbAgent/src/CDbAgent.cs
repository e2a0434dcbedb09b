/*
 * Schema-upgrade and lookup routines for the database behind m_dbEngine. The table-creation
 * methods build fixed T-SQL batches and run them in a set order, each step in its own try/catch,
 * joining numbered success lines or exception messages into a returned report so a partial failure
 * is reported rather than thrown. Order matters inside these methods because foreign keys and the
 * view need the tables they name to exist. GetOrCreateVisitDicomInfo reads and lazily fills the
 * DICOM columns that Add_DicomColumns_PatientLogDetail adds to PatientLogDetail, so those columns
 * must exist first. Refresh_View_PatientLogDetail brings a view's metadata up to date after such
 * schema changes.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DbEngine;

namespace DbAgent
{
    public partial class CDbAgent
    {
        /// <summary>
        /// Rebuilds the physician login log schema by building every T-SQL batch first and then
        /// running them one at a time, each in its own try/catch. A failing step, such as one whose
        /// object already exists, appends its exception message and later steps still run. Success
        /// lines carry step numbers; error lines carry only the message.
        /// </summary>
        public string RevisedV1104_CreatePhysicianLogAndLogDetailTable()
        {
            // Each of the ten executed steps appends exactly one line: its numbered success text
            // or the bare exception message.
            string message = "";
            
            // Drops and recreates PhysicianLog, so any existing session rows are discarded. ON
            // DELETE CASCADE removes a physician's sessions when the Physician row is deleted, and
            // ON UPDATE CASCADE follows changes to Physician_id. WITH NOCHECK skips validating
            // existing rows when the key is added, and the later CHECK CONSTRAINT turns
            // enforcement on for future writes.
            IDbCommand commandAlter= m_dbEngine.CreateCommandTxt(@"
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
            
            // Opens a session with LogOutDate left NULL and returns the new identity through the
            // OUTPUT parameter. SCOPE_IDENTITY reads the value generated in this procedure's own
            // scope. CREATE PROCEDURE must start its own batch, which is why every procedure here
            // is a separate command.
            IDbCommand commandCreateAddProcedure = m_dbEngine.CreateCommandTxt(@"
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

            // Removes a physician's detail rows before their sessions.
            // FK_PhysicianLogDetail_PhysicianLog has no cascade, so deleting a PhysicianLog row
            // that still has detail rows would be rejected.
            IDbCommand commandCreateDeleteProcedure = m_dbEngine.CreateCommandTxt(@"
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

            // Closes a session by id. LogOutDate is the only column set, and an id with no
            // matching row updates zero rows without raising an error.
            IDbCommand commandCreateUpdateLogOutProcedure= m_dbEngine.CreateCommandTxt(@"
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

            // Summarises the view per physician. The view's outer join returns a session with no
            // detail rows as one row with NULL detail columns, and COUNT(ActionTime) skips those
            // NULLs. Example: a physician with two sessions, one holding three detail rows, has
            // four view rows and gets ActionTimes = 3. Physicians with no PhysicianLog row never
            // appear.
            IDbCommand commandCreateGetProcedure = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Get_PhysicianLog]

AS
	select physician_id,TRIM(Initial) as Initial,TRIM(FirstName) as FirstName,TRIM(LastName) as LastName,count(ActionTime) as ActionTimes from view_physicianLogDetail group by Physician_id,Initial,FirstName,LastName order by FirstName asc

");

            // Detail rows reference LogStatus, Patient and PhysicianLog through three foreign
            // keys, so all three tables must exist before this runs. VisitDate and ActionTime are
            // char(30) and come back space-padded, which is why the read procedures TRIM them.
            // This batch has no DROP, so running it again fails once the table exists.
            IDbCommand commandPhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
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

            // The inner joins pair each detail row with its patient and status. The RIGHT OUTER
            // JOIN then keeps every PhysicianLog session joined to its Physician, even one with no
            // detail row, and fills the detail, patient and status columns with NULL. CREATE VIEW
            // must also be alone in its batch.
            IDbCommand commandViewPhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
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
            // Status codes are fixed ids 0 to 3, inserted along with the table. LogStatus_Id is
            // tinyint to match PhysicianLogDetail.LogStatus. Its primary key makes a repeated
            // insert fail on duplicates.
            IDbCommand commandCreateLogStatus= m_dbEngine.CreateCommandTxt(@"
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


            // Inserts one detail row under a session and returns its identity through the OUTPUT
            // parameter, in the same way as Add_PhysicianLog.
            IDbCommand commandCreateAddProcedurePhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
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

            // Lists one physician's sessions, newest login first. The LEFT OUTER JOIN to LogStatus
            // together with ISNULL supplies fixed text when a session has no detail row. The other
            // text columns are trimmed of char padding.
            IDbCommand commandCreateGetProcedurePhysicianLogDetail = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Get_PhysicianLogDetail]
(
		@Physician_id int
)

AS
select PhysicianLogDetail_id,PhysicianLog_id, LogInDate,LogOutDate,ISNULL(m.Description,'No ActionTime,Not Read Visit') as Description,Trim(ActionTime) as ActionTime,TRIM(PatientFirstName) as FirstName,TRIM(PatientLastName) as LastName,TRIM(HN) as HN,TRIM(VisitDate) as VisitDate from view_physicianLogDetail t Left outer join LogStatus m on t.LogStatus=m.LogStatus_id  where physician_id=@Physician_id order by LogInDate desc
	

");
            // The PhysicianLog rebuild runs first because both the detail table's foreign key and
            // the view reference PhysicianLog.
            try
            {
                m_dbEngine.ExecuteNonQuery(commandAlter);
                message += "1.Table PhysicianLog was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            
            // LogStatus is created before PhysicianLogDetail because
            // FK_PhysicianLogDetail_LogStatus references it.
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateLogStatus);
                message += "2.Table LogStatus and default data was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            // สร้าง PhysicianLogDetail ก่อนสำหรับ view_physicianLogDetail
            try
            {
                m_dbEngine.ExecuteNonQuery(commandPhysicianLogDetail);
                message += "3.Table PhysicianLogDetail was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            // สร้าง view ต่อทันที เมื่อ Patient + PhysicianLogDetail + LogStatus พร้อม
            try
            {
                m_dbEngine.ExecuteNonQuery(commandViewPhysicianLogDetail);
                message += "4.View_PhysicianLogDetail was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            // Procedures are created after the tables and view. Get_PhysicianLog and
            // Get_PhysicianLogDetail read from View_PhysicianLogDetail.
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateAddProcedure);
                message += "5.StoreProcedure Add_PhysicianLog was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateDeleteProcedure);
                message += "6.StoreProcedure Delete_PhysicianLog was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateUpdateLogOutProcedure);
                message += "7.StoreProcedure Update_PhysicianLogOut was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateGetProcedure);
                message += "8.StoreProcedure Get_PhysicianLog was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateGetProcedurePhysicianLogDetail);
                message += "9.StoreProcedure Get_PhysicianLogDetail was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandCreateAddProcedurePhysicianLogDetail);
                message += "10.StoreProcedure Add_PhysicianLogDetail was created succeeded.\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            // The caller gets the whole multi-line report; no exception escapes this method from
            // the ten steps.
            return message;
        }

        /// <summary>
        /// Seeds the Initial table with three titles only when it has no rows, so repeated calls
        /// add nothing. Any failure, including a missing Initial table, returns the full exception
        /// text with its stack trace instead of the success message.
        /// </summary>
        public string AddDefaultInitial()
        {
            try
            {
                IDbCommand commandPatient = m_dbEngine.CreateCommandTxt(@"
SELECT COUNT(*) FROM Initial;
");
                // COUNT(*) always yields one row, so the scalar converts to a number and is 0 for
                // an empty table.
                int countPatient = Convert.ToInt32(m_dbEngine.ExecuteScalar(commandPatient));

                if (countPatient == 0)
                {
                    IDbCommand commandInital = m_dbEngine.CreateCommandTxt(@"
        INSERT INTO Initial (Initial)
        VALUES (N'นพ.'), (N'พญ.'), (N'Dr.');
    ");
                    m_dbEngine.ExecuteNonQuery(commandInital);
                }


            }
            catch(Exception e)
            {
                return e.ToString();
            }
            return "Add Default Initial Successfull.";
        }
        /// <summary>
        /// Creates the InitialPatient lookup in five steps: table, seed rows, then add, update and
        /// delete procedures. Each step's error is appended to the returned report.
        /// </summary>
        public string RevisedV1104_CreatInitialPatientTable()
        {
            string message = "";
            // The clustered primary key is the Initial text, not the identity InitialID, so
            // duplicate titles are rejected while the update and delete procedures address rows by
            // InitialID. Stored values are padded to 30 characters because the column is char(30).
            IDbCommand commandTablePatient = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[InitialPatient](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_InitialPatient] PRIMARY KEY CLUSTERED 
(
	[Initial] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            // After a first successful run, repeating this insert fails on the primary key; the
            // whole multi-row insert is rejected and only the error message is reported.
            IDbCommand commandDefaultPatientData = m_dbEngine.CreateCommandTxt(@"
insert into InitialPatient (Initial) values (N'นาง'),(N'นางสาว'),(N'Miss.'),(N'Mrs.');
");
            IDbCommand commandAddPatientProcedure = m_dbEngine.CreateCommandTxt(@"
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
            // Renaming a row to a title that is already present violates the primary key and
            // fails.
            IDbCommand commandEditPatientProcedure = m_dbEngine.CreateCommandTxt(@"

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
            IDbCommand commandDeletePatientProcedure = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_InitialPatient]
	(
		@InitialID int
	)
AS
    DELETE FROM InitialPatient WHERE InitialID = @InitialID

");

            try
            {
                m_dbEngine.ExecuteNonQuery(commandTablePatient);
                message += "1.Table InitialPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDefaultPatientData);
                message += "2.Default Data for InitialPatient table was added Succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandAddPatientProcedure);
                message += "3.StoreProcedure Add_InitialPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandEditPatientProcedure);
                message += "4.StoreProcedure Update_InitialPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDeletePatientProcedure);
                message += "5.StoreProcedure Delete_InitialPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            return message;
        }
        /// <summary>
        /// Follows the same five steps as the InitialPatient method, but for SexPatient, appending
        /// each step's result or error to the report.
        /// </summary>
        public string RevisedV1104_CreatSexPatientTable()
        {
            string message = "";
            // Sex is the clustered primary key, so each value can appear only once. SexId is an
            // identity used only by the update and delete procedures.
            IDbCommand commandTablePatient = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[SexPatient](
	[SexId] [int] IDENTITY(1,1) NOT NULL,
	[Sex] [char](30) NOT NULL,
 CONSTRAINT [PK_SexPatient] PRIMARY KEY CLUSTERED 
(
	[Sex] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            IDbCommand commandDefaultPatientData = m_dbEngine.CreateCommandTxt(@"
insert into SexPatient (Sex) values (N'หญิง'),(N'Female'),(N'LGBTQ');
");
            IDbCommand commandAddPatientProcedure = m_dbEngine.CreateCommandTxt(@"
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
            IDbCommand commandEditPatientProcedure = m_dbEngine.CreateCommandTxt(@"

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
            IDbCommand commandDeletePatientProcedure = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_SexPatient]
	(
		@SexID int
	)
AS
    DELETE FROM SexPatient WHERE SexID = @SexID

");

            try
            {
                m_dbEngine.ExecuteNonQuery(commandTablePatient);
                message += "1.Table SexPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDefaultPatientData);
                message += "2.Default Data for SexPatient table was added Succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandAddPatientProcedure);
                message += "3.StoreProcedure Add_SexPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandEditPatientProcedure);
                message += "4.StoreProcedure Update_SexPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDeletePatientProcedure);
                message += "5.StoreProcedure Delete_SexPatient was created succeeded\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            return message;
        }



        
        /// <summary>
        /// Creates the Initial lookup used for physician titles with the same step pattern, plus a
        /// sixth step that sets bHideList on the Admin physician.
        /// </summary>
        public string RevisedV101_CreatInitialTable()
        {
            string message = "";
            IDbCommand commandInitail = m_dbEngine.CreateCommandTxt(@"
CREATE TABLE [dbo].[Initial](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_Initial] PRIMARY KEY CLUSTERED 
(
	[Initial] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
");
            IDbCommand commandDefaultInitialData = m_dbEngine.CreateCommandTxt(@"
insert into Initial (Initial) values (N'นพ.'),(N'พญ.'),(N'Dr.');
");
            IDbCommand commandAddInitialProcedure = m_dbEngine.CreateCommandTxt(@"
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
            IDbCommand commandEditInitialProcedure = m_dbEngine.CreateCommandTxt(@"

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
            IDbCommand commandDeleteInitialProcedure = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_Initial]
	(
		@InitialID int
	)
AS
    DELETE FROM Initial WHERE InitialID = @InitialID

");
            // Sets bHideList to 1 on every Physician row whose FirstName is exactly 'Admin'. When
            // nothing matches, zero rows are updated and the step still reports success.
            IDbCommand commandUpdate = m_dbEngine.CreateCommandTxt(@"
update Physician set bHideList = 1 where FirstName='Admin'

");
            try
            {
                m_dbEngine.ExecuteNonQuery(commandInitail);
                message += "1.Table Initial Created Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDefaultInitialData);
                message += "2.Default Data for Initial table was added Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandAddInitialProcedure);
                message += "3.StoreProcedure Add_Initial Created Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }

            try
            {
                m_dbEngine.ExecuteNonQuery(commandEditInitialProcedure);
                message += "4.StoreProcedure Update_Initial Created Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandDeleteInitialProcedure);
                message += "5.StoreProcedure Delete_Initial Created Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            try
            {
                m_dbEngine.ExecuteNonQuery(commandUpdate);
                message += "6.Update bHideList=1 to Login Admin Success\n";
            }
            catch (Exception ex)
            {
                message += (ex.Message + "\n");
            }
            return message;
        }
        /// <summary>
        /// Widens Physician.Initial to nullable char(30) and then rewrites two older title
        /// spellings to the forms seeded into Initial. Both commands share one try, so if the ALTER
        /// fails the rewrite is skipped and only that error is returned.
        /// </summary>
        public string RevisedV101_AlterInitialSize()
        {
            IDbCommand commandInitail = m_dbEngine.CreateCommandTxt(@"
	Alter TABLE [dbo].[Physician]
Alter COLUMN [Initial] [char](30) NULL
");
            IDbCommand commandEditInitail = m_dbEngine.CreateCommandTxt(@"
update Physician set Initial=N'นพ.' where Initial=N'น.พ.';
update Physician set Initial=N'พญ.' where Initial=N'พ.ญ.'");
            
            try
            {
                m_dbEngine.ExecuteNonQuery(commandInitail);
                m_dbEngine.ExecuteNonQuery(commandEditInitail);
                return "Alter Initial Length to be char(30) in Table Physicial successfully.";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Adds each DICOM column only when sys.columns shows it missing, so repeated calls leave
        /// the table unchanged. This must run before GetOrCreateVisitDicomInfo, whose queries name
        /// these columns.
        /// </summary>
        public string Add_DicomColumns_PatientLogDetail()
        {
            try
            {
                // The 16-character AccessionNumber width matches the cut made in
                // GetOrCreateVisitDicomInfo. A generated StudyInstanceUID from a GUID is 32
                // characters, well inside 64.
                ExecuteNonQuery(@"
            IF NOT EXISTS (
                SELECT 1 FROM sys.columns
                WHERE Name = 'StudyInstanceUID' AND Object_ID = Object_ID('PatientLogDetail')
            )
            BEGIN
                ALTER TABLE dbo.PatientLogDetail ADD StudyInstanceUID varchar(64) NULL;
            END

            IF NOT EXISTS (
                SELECT 1 FROM sys.columns
                WHERE Name = 'AccessionNumber' AND Object_ID = Object_ID('PatientLogDetail')
            )
            BEGIN
                ALTER TABLE dbo.PatientLogDetail ADD AccessionNumber varchar(16) NULL;
            END");

                return "Add StudyInstanceUID and AccessionNumber to PatientLogDetail successfully.";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

        public class SamplingImageItem
        {
            public int ImageList_ID { get; set; }
            public string Caption { get; set; }
            public byte[] Original { get; set; }
            public byte[] Copy { get; set; }
        }

        /// <summary>
        /// Holds the pair of identifiers returned by GetOrCreateVisitDicomInfo for one
        /// PatientLogDetail row.
        /// </summary>
        public class VisitDicomInfo
        {
            public string StudyInstanceUid { get; set; }
            public string AccessionNumber { get; set; }
        }

        /// <summary>
        /// Returns the stored study UID and accession number for a visit, filling in whichever is
        /// blank and writing the result back. Values already stored are kept, so later calls for
        /// the same id return the same pair.
        /// </summary>
        public VisitDicomInfo GetOrCreateVisitDicomInfo(int patientLogDetailId, Func<string> generateStudyUidFunc, string preferredAccession = null)
        {
            string selSql = @"
        SELECT StudyInstanceUID, AccessionNumber
        FROM dbo.PatientLogDetail
        WHERE PatientLogDetail_id = @id";
            IDbCommand sel = m_dbEngine.CreateCommandTxt(selSql);
            // The id is passed as a typed parameter instead of being formatted into the SQL text.
            addparam(sel, DbType.Int32, "@id", patientLogDetailId);

            DataSet ds = m_dbEngine.Fill(null, "VisitDicom", sel);

            string studyUid = null, accession = null;
            // When no row matches, both values stay null and both are generated below.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow r = ds.Tables[0].Rows[0];
                // DBNull becomes null, and trimming makes a whitespace-only value count as blank
                // in the checks that follow.
                studyUid = (r["StudyInstanceUID"] == DBNull.Value) ? null : r["StudyInstanceUID"].ToString().Trim();
                accession = (r["AccessionNumber"] == DBNull.Value) ? null : r["AccessionNumber"].ToString().Trim();
            }

            bool needUpdate = false;
            if (string.IsNullOrWhiteSpace(studyUid))
            {
                // Without a generator, a GUID in "N" format is used: 32 hex digits with no dashes.
                studyUid = (generateStudyUidFunc != null) ? generateStudyUidFunc().Trim() : Guid.NewGuid().ToString("N");
                needUpdate = true;
            }
            if (string.IsNullOrWhiteSpace(accession))
            {
                // Example: id 123 with no preferred value gives "CP123". A 20-character preferred
                // value keeps only its first 16 characters, to fit varchar(16).
                string cand = !string.IsNullOrWhiteSpace(preferredAccession) ? preferredAccession.Trim() : ("CP" + patientLogDetailId);
                accession = (cand.Length > 16) ? cand.Substring(0, 16) : cand;
                needUpdate = true;
            }

            // The UPDATE writes both columns even when only one was blank; the other is rewritten
            // with its trimmed existing value. If no row has that id, zero rows change and the
            // generated pair is returned without being stored.
            if (needUpdate)
            {
                string updSql = @"
            UPDATE dbo.PatientLogDetail
            SET StudyInstanceUID = @studyUid,
                AccessionNumber = @accessionNo
            WHERE PatientLogDetail_id = @id";
                IDbCommand upd = m_dbEngine.CreateCommandTxt(updSql);
                addparam(upd, DbType.String, "@studyUid", studyUid);
                addparam(upd, DbType.String, "@accessionNo", accession);
                addparam(upd, DbType.Int32, "@id", patientLogDetailId);
                m_dbEngine.ExecuteNonQuery(upd);
            }

            return new VisitDicomInfo { StudyInstanceUid = studyUid, AccessionNumber = accession };
        }

        /// <summary>
        /// Runs sp_refreshview so the view's stored column metadata matches the current definitions
        /// of the tables it reads. Call it after an underlying table's columns change. Errors come
        /// back as text instead of being thrown.
        /// </summary>
        public string Refresh_View_PatientLogDetail()
        {
            try
            {
                ExecuteNonQuery(@"EXEC sp_refreshview 'dbo.VIEW_PatientLogDetail';");
                return "Refreshed VIEW_PatientLogDetail successfully.";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

    }
   
}
