/*
 * Upgrades an existing SQL Server database in place by sending fixed T-SQL text through
 * m_dbEngine. It makes the patient procedures and view carry IdCard, adds columns to
 * PatientLogDetail, creates four lookup tables with their get, add, update and delete procedures
 * and seed rows, and rebuilds VIEW_PatientLogDetail. Each upgrade method builds one command with
 * CreateCommandTxt, runs it with ExecuteNonQuery, and reports the outcome as a message string
 * instead of throwing, so a caller must read the text to tell success from failure. The
 * CheckVersion methods look in the catalog for one marker column and return true when it is there
 * or when the lookup itself fails. No statement tests whether its target already exists, so the
 * call order matters: tables before their seed rows, new columns before the view refresh, and each
 * step run only once.
 */
using System;
using System.Data;
using DbEngine;

namespace DbAgent
{
	/// <summary>
	/// Summary description for CDbAgent.
	/// </summary>
	public partial class CDbAgent
	{
		
		//ALTER PATIENT TABLE for display LP_ID (IdCard) Where : change card login to IDCard
		public string Add_IdCard_UpdatePatient()
		{

			// Every column is assigned from a parameter, and all parameters but @BirthDate default
			// to NULL, so a caller that leaves one out clears that column instead of keeping it. A
			// NULL @Patient_id matches no row and updates nothing. ALTER PROCEDURE fails if
			// Update_Patient does not exist yet.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER PROCEDURE Update_Patient
	(
		@Patient_id int = null,
		@FirstName char(50) = null,
		@LastName char(50) = null ,
		@Initial char(10) = null , 
		@BirthDate smalldatetime,
		@Sex char(10) = null,
		@HN char(20) = null,
        @IdCard char(20) = null
	)
AS

	UPDATE Patient
	 SET
		FirstName = @FirstName ,
		LastName = @LastName , 
		Initial = @Initial ,
		BirthDate = @BirthDate , 
		Sex = @Sex ,
		HN = @HN ,
        IdCard = @IdCard

	WHERE Patient_id = @Patient_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Update store procedure Update_Patient for field IdCard successfully.";
			}
			catch (Exception e)
			{
				// Any failure, such as a missing procedure or a lost connection, comes back as
				// text starting with "Error: " instead of an exception.
				return "Error: "+e.Message;
			}		
		}

        //ALTER VIEW_ALLPATIENT for display LP_ID (IdCard) Where : change card login to IDCard
		public string Add_IdCard_ViewAllPatientLog()
		{

			// Physician uses an INNER JOIN, so a log row whose Physician_id matches no physician
			// drops out. Patient uses a LEFT OUTER JOIN, so a log row with no matching patient
			// still appears, with NULL patient columns including IdCard. IdCard is added last, so
			// the earlier columns keep their positions.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER VIEW dbo.VIEW_AllPatientLog
AS
SELECT     TOP 100 PERCENT dbo.PatientLog.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex, 
                      dbo.Physician.FirstName AS DfirstName, dbo.Physician.LastName AS DlastName, dbo.PatientLog.Physician_id, dbo.Patient.HN ,  dbo.Patient.IdCard
FROM         dbo.PatientLog INNER JOIN
                      dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id LEFT OUTER JOIN
                      dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id
ORDER BY dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Update View_AllPatientLog for field IdCard successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

        //ALTER SP_ADD_NEWPATIENTACCOUNT for add LP_ID (IdCard) Where : change card login to IDCard
		public string Add_IdCard_AddNewPatientAccount()
		{

			// The patient insert and the log insert share one transaction, and XACT_ABORT rolls it
			// back when either fails, so a new patient is committed only with its PatientLog row.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER PROCEDURE Add_NewPatientInAccount
	(
		@Physician_id int ,
		@FirstName nvarchar(50) ,
		@LastName nvarchar(50) ,
		@Initial nvarchar(10) ,
		@Sex nvarchar(10),
		@BirthDate smalldatetime,
		@HN nvarchar(20),
        @IdCard nvarchar(20),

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
		HN ,
        IdCard
	)
	VALUES
	(
		@FirstName,
		@LastName,
		@Initial,
		@BirthDate,
		@Sex ,
		@HN ,
        @IdCard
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

			// Inside the procedure, @Patient_id takes the identity of the new Patient row and is
			// then written into PatientLog, which links the log entry to that patient. Because
			// this is an ALTER, running it again only rewrites the same definition.
			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Update Add_NewPatientAccount for field IdCard successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}


		//ALTER patientlogdetail for add HPV


		public bool CheckVersion7schema()
		{
			try
			{
				// Counts columns named bHpvDna in any table named PatientLogDetail. A present
				// column gives 1, so true; an absent one gives 0, so false. bHpvDna is one of the
				// columns Add_new12CollumnToPatientLogDetail adds.
				IDbCommand cmd = m_dbEngine.CreateCommandTxt
					(@"
            SELECT COUNT(*)
            FROM sys.columns c
            JOIN sys.tables t
                ON c.object_id = t.object_id
            WHERE t.name = 'PatientLogDetail'
            AND c.name = 'bHpvDna'");

				return Convert.ToInt32(m_dbEngine.ExecuteScalar(cmd)) > 0;
			}
			catch
			{
				// Any failure of the query, such as a closed connection, also returns true, which
				// reads the same as the column being present.
				return true;
			}
		}

		/// <summary>
		/// Runs the same catalog lookup as CheckVersion7schema, but for the bHideList column of
		/// Physician.
		/// </summary>
		public bool CheckVersion1006schema()
		{
			try
			{
				IDbCommand cmd = m_dbEngine.CreateCommandTxt
					(@"
            SELECT COUNT(*)
            FROM sys.columns c
            JOIN sys.tables t
                ON c.object_id = t.object_id
            WHERE t.name = 'Physician'
            AND c.name = 'bHideList'");

				// ExecuteScalar returns the single COUNT(*) value as an object, and
				// Convert.ToInt32 turns it into an int before the > 0 test.
				return Convert.ToInt32(m_dbEngine.ExecuteScalar(cmd)) > 0;
			}
			catch
			{
				return true;
			}
		}

        /// <summary>
        /// Looks for CesareanSection, one of the three columns that
        /// Add_V9014FieldToPatientLogDetail adds in a single ALTER. After that method runs, either
        /// all three columns exist or none do.
        /// </summary>
        public bool CheckVersion9014schema()
        {
            try
            {
                IDbCommand cmd = m_dbEngine.CreateCommandTxt
                    (@"
            SELECT COUNT(*)
            FROM sys.columns c
            JOIN sys.tables t
                ON c.object_id = t.object_id
            WHERE t.name = 'PatientLogDetail'
            AND c.name = 'CesareanSection'");

                return Convert.ToInt32(m_dbEngine.ExecuteScalar(cmd)) > 0;
            }
            catch
            {
                return true;
            }
        }
        public string Add_V9014FieldToPatientLogDetail()
        {

            // All three columns are nullable, so existing PatientLogDetail rows get NULL and no
            // default is needed. If any of the names already exists, the whole statement fails and
            // none of them is added.
            IDbCommand cmd = m_dbEngine.CreateCommandTxt
                (@"
	ALTER TABLE dbo.PatientLogDetail ADD
	[bUnknowLastMenDate] [bit] NULL,
	[MenoPause] [tinyint] NULL,
	[CesareanSection] [smallint] NULL");

            try
            {
                m_dbEngine.ExecuteNonQuery(cmd);
                return "Add bUnKnowLastMenDate,MenoPause,CesareanSection columns to PatientLogDetail table successfully.";
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

		//30-03-2017 - 3.3.8.3 Clost with 3.3.5.8
		public bool CheckVersion720schema()
		{
			try
			{
				// Looks for PartnerSmoker, the single column added by
				// Add_PartnerSmokerCollumnToPatientLogDetail. Like the other lookups, it returns
				// true on any exception.
				IDbCommand cmd = m_dbEngine.CreateCommandTxt
					(@"
            SELECT COUNT(*)
            FROM sys.columns c
            JOIN sys.tables t
                ON c.object_id = t.object_id
            WHERE t.name = 'PatientLogDetail'
            AND c.name = 'PartnerSmoker'");

				return Convert.ToInt32(m_dbEngine.ExecuteScalar(cmd)) > 0;
			}
			catch
			{
				return true;
			}
		}
		public string Add_new12CollumnToPatientLogDetail()
		{
			
			// Adds 21 nullable columns in one ALTER TABLE, which matches the count in the success
			// message. The bit columns hold flags, the tinyint columns hold values from 0 to 255,
			// and the char columns hold fixed-width text padded with spaces.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER TABLE dbo.PatientLogDetail ADD
	[bHpvDna] [bit] NULL,
	[bHpv16] [bit] NULL,
	[bHpv18] [bit] NULL,
	[bHpvOthersHighRisk] [bit] NULL,
	[OthersHighRiskRemark] [char](50) NULL,
	[bHpvLowRisk] [bit] NULL,
	[HistoryOfHpvVaccine] [tinyint] NULL,
	[BiopsyTakenPcs] [tinyint] NULL,
	[BiopsyTakenAt] [char](50) NULL,
	[bEndometrialBiopsyTaken] [bit] NULL,
	[bProcedureLeep] [bit] NULL,
	[bImpNormalColpoFind] [bit] NULL,
	[bImpLowGradeLesion] [bit] NULL,
	[bImpHighGradeLesion] [bit] NULL,
	[bImpInvasiveLesion] [bit] NULL,
	[bImpPolyp] [bit] NULL,
	[bImpCervicitis] [bit] NULL,
	[bImpCondyloma] [bit] NULL,
	[bImpInadequateColpoFind] [bit] NULL,
	[bImpOthers] [bit] NULL,
	[ImpOthersRemark] [char](100) NULL");

			try
			{
				// CheckVersion7schema looks for bHpvDna, the first of these columns, so a true
				// result from it means this step can be skipped.
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add new 21 columns to PatientLogDetail table successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
		public string Add_PartnerSmokerCollumnToPatientLogDetail()
		{
			
			// Adds one nullable tinyint column, the marker that CheckVersion720schema looks for.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER TABLE dbo.PatientLogDetail ADD
	[PartnerSmoker] [tinyint] NULL");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add PartnerSmoker columns to PatientLogDetail table successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add newtablecytology
		public string Add_tableCytology()
		{

			// Cytology_Id starts at 1, goes up by 1 with each insert, and is the clustered primary
			// key. CytologyItems is 50 fixed characters and may be NULL. The four lookup tables
			// here share this shape, and CREATE TABLE fails if the table already exists.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE TABLE [dbo].[Cytology](
	[Cytology_Id] [int] IDENTITY(1,1) NOT NULL,
	[CytologyItems] [char](50) NULL,
 CONSTRAINT [PK_Cytology] PRIMARY KEY CLUSTERED 
(
	[Cytology_Id] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY]");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add table Cytology successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add newtablecontraception
    
		public string Add_tableContraception()
		{

			// Unlike the other three lookup tables, ContraceptionItems is NOT NULL, so a row
			// inserted without an item fails.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE TABLE [dbo].[Contraception](
	[Contraception_Id] [int] IDENTITY(1,1) NOT NULL,
	[ContraceptionItems] [char](50) NOT NULL,
 CONSTRAINT [PK_Contraception] PRIMARY KEY CLUSTERED 
(
	[Contraception_Id] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY]");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add table Contraception successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
	
		//Add newtablePrivious 
    
		public string Add_tableGynecologic()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE TABLE [dbo].[Gynecologic](
	[Gynecologic_Id] [int] IDENTITY(1,1) NOT NULL,
	[GynecologicItems] [char](50) NULL,
 CONSTRAINT [PK_Gynecologic] PRIMARY KEY CLUSTERED 
(
	[Gynecologic_Id] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY]");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add table Gynecologic successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add newtablehistology
    
		public string Add_tableHistrology()
		{

			// Histology_Id numbering is separate from the other lookup tables, so the same id can
			// appear in different lists.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE TABLE [dbo].[Histology](
	[Histology_Id] [int] IDENTITY(1,1) NOT NULL,
	[HistologyItems] [char](50) NULL,
 CONSTRAINT [PK_Histology] PRIMARY KEY CLUSTERED 
(
	[Histology_Id] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY]");

			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add table Histology successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//sp get cytol
		public string Add_StoreGet_Cytology()
		{

			// CREATE PROCEDURE must be the only statement in its batch, which is why each
			// procedure is sent as its own command. SELECT * returns every column, so callers get
			// both the id and the item text.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Get_Cytology]
AS
	SELECT * FROM Cytology
	RETURN");


			// A second run fails because the procedure already exists, and that failure comes back
			// as an "Error: " message.
			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Get_Cytology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
        
		//sp get contraception
		public string Add_StoreGet_Contraception()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Get_Contraception]
AS
	SELECT * FROM Contraception
	RETURN");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Get_Contraception store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
        
		//sp get gynecologic
		public string Add_StoreGet_Gynecologic()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Get_Gynecologic]
AS
	SELECT * FROM Gynecologic
	RETURN");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Get_Gynecologic store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
        
		//sp get histology
		public string Add_StoreGet_Histology()
		{

			// There is no ORDER BY, so rows come back in whatever order the server chooses.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Get_Histology]
AS
	SELECT * FROM Histology
	RETURN");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Get_Histology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp add_cytology
		public string Add_StoreAdd_Cytology()
		{

			// SCOPE_IDENTITY gives the identity created by this insert in this procedure's scope,
			// and it is returned through the @Cytology_Id output parameter. An item longer than 50
			// characters is cut to fit char(50).
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Add_Cytology]
	(
		@CytologyItems char(50),
		@Cytology_Id int  out 

	)
AS
    	INSERT INTO Cytology
	(
		CytologyItems
	)
	VALUES
	(
		@CytologyItems
	)
	SELECT @Cytology_Id = SCOPE_IDENTITY()");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Add_Cytology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp add_contraception
		public string Add_StoreAdd_Contraception()
		{

			// Because ContraceptionItems is NOT NULL, a NULL @ContraceptionItems makes the INSERT
			// fail, and @Contraception_Id is not set.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Add_Contraception]
	(
		@ContraceptionItems char(50),
		@Contraception_Id int  out 

	)
AS
    	INSERT INTO Contraception
	(
		ContraceptionItems
	)
	VALUES
	(
		@ContraceptionItems
	)
	SELECT @Contraception_Id = SCOPE_IDENTITY()");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Add_Contraception store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
		//excute sp add_Gynecologic
		public string Add_StoreAdd_Gynecologic()
		{

			// Follows the same insert-and-return-id pattern as Add_Cytology, using the Gynecologic
			// table and its own identity.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Add_Gynecologic]
	(
		@GynecologicItems char(50),
		@Gynecologic_Id int  out 

	)
AS
    	INSERT INTO Gynecologic
	(
		GynecologicItems
	)
	VALUES
	(
		@GynecologicItems
	)
	SELECT @Gynecologic_Id = SCOPE_IDENTITY()");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Add_Gynecologic store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
		//excute sp add_Histology
		public string Add_StoreAdd_Histology()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Add_Histology]
	(
		@HistologyItems char(50),
		@Histology_Id int  out 

	)
AS
    	INSERT INTO Histology
	(
		HistologyItems
	)
	VALUES
	(
		@HistologyItems
	)
	SELECT @Histology_Id = SCOPE_IDENTITY()");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Add_Histology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp update_cytology
		public string Add_StoreUpdate_Cytology()
		{

			// Only the item text changes; the id stays fixed. An id that matches no row affects
			// zero rows and raises no error.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Update_Cytology]
	(
		@Cytology_id int ,
		@CytologyItems char(50) 
	)
AS
	UPDATE Cytology
	SET
	
		CytologyItems = @CytologyItems

	
	WHERE Cytology_Id = @Cytology_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Update_Cytology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp Update_Contraception
		public string Add_StoreUpdate_Contraception()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Update_Contraception]
	(
		@Contraception_id int ,
		@ContraceptionItems char(50) 
	)
AS
	UPDATE Contraception
	SET
	
		ContraceptionItems = @ContraceptionItems

	
	WHERE Contraception_id = @Contraception_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Update_Contraception store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
		//excute sp Update_Genecologic
		public string Add_StoreUpdate_Genecologic()
		{

			// Replaces GynecologicItems for one id. An unknown id changes nothing.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Update_Gynecologic]
	(
		@Gynecologic_id int ,
		@GynecologicItems char(50) 
	)
AS
	UPDATE Gynecologic
	SET
	
		GynecologicItems = @GynecologicItems

	
	WHERE Gynecologic_id = @Gynecologic_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Update_Gynecologic store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp Update_Histology
		public string Add_StoreUpdate_Histology()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Update_Histology]
	(
		@Histology_id int ,
		@HistologyItems char(50) 
	)
AS
	UPDATE Histology
	SET
	
		HistologyItems = @HistologyItems

	
	WHERE Histology_id = @Histology_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Update_Histology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}


		//excute sp Delete_cytology
		public string Add_StoreDelete_Cytology()
		{

			// Cytology_Id is the primary key, so this removes at most one row. A missing id
			// deletes nothing and raises no error.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Delete_Cytology]
	(
		@Cytology_id int 
	)
AS
	Delete Cytology where Cytology_Id = @Cytology_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Delete_Cytology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp Delete_Contracption
		public string Add_StoreDelete_Contraception()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Delete_Contraception]
	(
		@Contraception_id int 
	)
AS
	Delete Contraception where Contraception_id = @Contraception_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Delete_Contraception store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp Delete_Genecologic
		public string Add_StoreDelete_Gynecologic()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Delete_Gynecologic]
	(
		@Gynecologic_id int 
	)
AS
	Delete Gynecologic where Gynecologic_id = @Gynecologic_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Delete_Gynecologic store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//excute sp Delete_histology
		public string Add_StoreDelete_Histology()
		{

			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	CREATE PROCEDURE [dbo].[Delete_Histology]
	(
		@Histology_id int 
	)
AS
	Delete Histology where Histology_id = @Histology_id");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add Delete_Histology store procedure successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add default list to cytology
		public string Add_Default_Cytology()
		{

			// Seeds ten items in one multi-row INSERT, so either all ten go in or none do. On a
			// never-used table their ids are 1 to 10. Nothing checks for existing rows, so a
			// second run adds a second copy of every item.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	insert into Cytology(CytologyItems) values ('NILM'),('ASCUS'),('ASC-H'),('LSIL'),('HSIL'),('SCCA'),('AGC-NOS'),('AGC-FN'),('AIS'),('Repeat Colposcopy/Follow up')");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add default lists for Cytology successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add default list to Contraception
		public string Add_Default_Contraception()
		{

			// Ten items again. 'DMPA,progestin implantation' is a single item, because its comma
			// is inside the quotes. The NOT NULL column is satisfied by every value here.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	insert into Contraception(ContraceptionItems) values ('None'),('CONDOM'),('OCPs'),('DMPA,progestin implantation'),('IUD'),('Levonorgestrel IUD'),('Tubal Sterilization'),('Vasectomy at partner'),('Vaginal hormone therapy'),('Systemic hormone therapy')");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add default lists for Contraception successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add default list to Gynecologic
		public string Add_Default_Gynecologic()
		{

			// Seeds five items. It fails with an "Error: " message if Add_tableGynecologic has not
			// run first.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	insert into Gynecologic(GynecologicItems) values ('Hysterectomy'),('LEEP'),('Lasor abrasion'),('Cryo abrasion'),('Pelvic RT')");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add default lists for previous gynecologic operation successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//Add default list to Histology
		public string Add_Default_Histology()
		{

			// Seeds fourteen items, each well under the 50-character limit of HistologyItems.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	insert into Histology(HistologyItems) values ('Normal'),('Ractive change'),('Cervicitis'),('Condyloma'),('Polyp'),('LSIL'),('HSIL'),('CIN1,Koilocytic change'),('CIN2'),('CIN3'),('CIS'),('SCCA'),('AIS'),('Adenocarcinoma')");


			try
			{
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Add default lists for Histology finding successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}

		//ALTER view_PatientlogDetail For Refresh all columns
		public string Refresh_AlterView_PatientLogDetail()
		{

			// PatientLogDetail.* is expanded into a fixed column list when the view is defined.
			// Columns added to PatientLogDetail later stay out of the view until it is altered
			// again, so this must run after the column-adding methods. The RIGHT OUTER JOIN keeps
			// every detail row that has a log and a physician, even when its InstallUnit_id
			// matches no unit; those rows get NULL organization, site and unit fields.
			IDbCommand cmd = m_dbEngine.CreateCommandTxt
				(@"
	ALTER VIEW [dbo].[VIEW_PatientLogDetail]
AS
SELECT TOP (100) PERCENT dbo.PatientLog.Patient_id, dbo.Physician.Initial, dbo.Physician.FirstName, dbo.Physician.LastName, dbo.InstallOrganize.OrganizeName, dbo.InstallSite.SiteName, 
               dbo.InstallUnit.UnitName, dbo.InstallOrganize.ReportLine1, dbo.InstallSite.ReportLine2, dbo.InstallOrganize.Logo, dbo.PatientLogDetail.*
FROM  dbo.InstallSite INNER JOIN
               dbo.InstallOrganize ON dbo.InstallSite.InstallOrganize_id = dbo.InstallOrganize.InstallOrganize_id INNER JOIN
               dbo.InstallUnit ON dbo.InstallSite.InstallSite_id = dbo.InstallUnit.InstallSite_id RIGHT OUTER JOIN
               dbo.PatientLogDetail INNER JOIN
               dbo.PatientLog ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id INNER JOIN
               dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id ON dbo.InstallUnit.InstallUnit_id = dbo.PatientLogDetail.InstallUnit_id
ORDER BY dbo.PatientLogDetail.VisitDateTime
");


			try
			{
				// Rows in the view are ordered by the visit time in PatientLogDetail.
				m_dbEngine.ExecuteNonQuery(cmd);
				return "Alter View_PatientLogDetail (*Refresh all columns) successfully.";
			}
			catch (Exception e)
			{
				return "Error: "+e.Message;
			}		
		}
    }
}
