/*
 * Schema migrations and raw T-SQL helpers for the database behind this agent. Each migration
 * method builds one command from a T-SQL batch that alters a stored procedure or table and runs it
 * through m_dbEngine.ExecuteNonQuery. It reports the outcome as a string instead of throwing: a
 * fixed success message, or "Error: " followed by the exception message. The two
 * Update_PatientLogDetail revisions replace the same procedure, so whichever ran last defines its
 * parameter list. The ColpoAssessment procedure revisions read and write bEntireLesionSeen and
 * bEntireSquamo, so those columns must exist, as Add_new2CollumnToColpoAssessment creates them,
 * before either procedure runs.
 */
using DbEngine;
using System;
using System.Data;
using System.Data.Common;

namespace DbAgent
{
    public partial class CDbAgent
    {
        public string RevisedV9014_UpdatePatientLogDetail()
        {
            // ALTER PROCEDURE only replaces an existing procedure, so on a database without
            // Update_PatientLogDetail this batch fails and the catch below returns the error text.
            IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
    @"
	ALTER PROCEDURE [dbo].[Update_PatientLogDetail]
	(
		@PatientLogDetail_id int = null,
		@PatientLog_id int = null,
		@InstallUnit_id int = null,
		@VisitDateTime smalldatetime = null,
		@ReferBy char(100) = null,
		@ReasonForVisit char(100) = null,
		@ProblemArea char (100)=null,
		@LastMenStrualDate smalldatetime= NULL ,
		@bUnknowLastMenDate bit = null ,
		@MenoPause tinyint = null ,
		@CesareanSection smallint = null ,
		@PregnantWeek  smallint = NULL ,
		@VaginalDelivery smallint = NULL ,
		@Contraception char (100) =  NULL ,
		@Chlamydia tinyint = NULL ,
		@CondylomaAcuminate tinyint = NULL ,
		@Gononhea tinyint = NULL ,
		@Herpes tinyint= NULL ,
		@HIV tinyint= NULL ,
		@HPV tinyint = NULL ,
		@Syphilis tinyint = NULL ,
		@Trichomoniasis tinyint = NULL ,
		@othersStd  char(100)  = NULL ,
		@Previoustreatment char(100) = NULL ,
		@SpecialAlert char(100)  = NULL ,
		@Smoke tinyint = NULL ,
        @PartnerSmoker tinyint = NULL ,
		@HisGenitalWart tinyint = NULL ,
		@PartnerWart tinyint = NULL ,
		@VisibleWart tinyint = NULL ,
		@SexualActive tinyint = NULL ,
		@NewPartner3month tinyint = NULL ,
		@HisSexAbuse tinyint = NULL ,
		@PriorDESfetal tinyint = NULL ,
		@SexualPartner tinyint = NULL ,
		@FirstSexAge tinyint= NULL ,
		@PersonHisCancer tinyint = NULL ,
		@PersonHisCancerNote char (100) = NULL ,
		@FamilyHisCancer tinyint = NULL ,
		@FamilyHisCancerNote char (100) = NULL ,
		@bPapSmearRepeat bit = NULL ,
		@bEndocervicalDone bit =  NULL ,
		@bBiopsyTaken bit = NULL ,
		@bCultureTaken bit = NULL ,
		@bEntireLesionSeen bit= NULL ,
		@bEntireSquamo bit=NULL,
		@bHPVstudy bit = NULL ,
		@Impression char (500) = NULL ,
		@Cytology char (100) = NULL ,
		@Histology char (100) = NULL ,
		@PathologyComment char (500)  = NULL ,
		@bRepeatScreen bit = NULL ,
		@bRepeatColposcopy bit= NULL ,
		@bLeep bit = NULL ,
		@bLaserAblation bit = NULL ,
		@bCryoAblation bit =NULL ,
		@bLaserConization bit =NULL ,
		@bKnifeConization bit = NULL ,
		@bHyterectomy bit = NULL ,
		@Recommend char (500) = NULL ,
		@Comment char (500)=null ,
		
		@bHpvDna bit = NULL,
		@bHpv16 bit = NULL,
		@bHpv18 bit = NULL,
		@bHpvOthersHighRisk bit= NULL,
		@OthersHighRiskRemark char(50)= NULL,
		@bHpvLowRisk bit= NULL,
		@HistoryOfHpvVaccine tinyint= NULL,
		@BiopsyTakenPcs tinyint= NULL,
		@BiopsyTakenAt char(50)= NULL,
		@bEndometrialBiopsyTaken bit= NULL,
		@bProcedureLeep bit= NULL,
		@bImpNormalColpoFind bit= NULL,
		@bImpLowGradeLesion bit= NULL,
		@bImpHighGradeLesion bit= NULL,
		@bImpInvasiveLesion bit= NULL,
		@bImpPolyp bit= NULL,
		@bImpCervicitis bit= NULL,
		@bImpCondyloma bit= NULL,
		@bImpInadequateColpoFind bit= NULL,
		@bImpOthers bit= NULL,
		@ImpOthersRemark char(100)= NULL
		
	)
AS
	UPDATE PatientLogDetail
	SET
	
		PatientLog_id = @PatientLog_id,
		InstallUnit_id = @InstallUnit_id,
		VisitDateTime = @VisitDateTime,
		ReferBy = @ReferBy,
		ReasonForVisit =@ReasonForVisit,
		ProblemArea =@ProblemArea,
		LastMenStrualDate =@LastMenStrualDate,
		bUnknowLastMenDate = @bUnknowLastMenDate ,
		MenoPause = @MenoPause,
		CesareanSection =@CesareanSection,
		PregnantWeek = @PregnantWeek,
		VaginalDelivery =@VaginalDelivery,
		Contraception  =@Contraception,
		Chlamydia =@Chlamydia,
		CondylomaAcuminate =@CondylomaAcuminate,
		Gononhea  =@Gononhea,
		Herpes =@Herpes,
		HIV =@HIV,
		HPV =@HPV,
		Syphilis =@Syphilis,
		Trichomoniasis =@Trichomoniasis,
		othersStd  =@othersStd,
		Previoustreatment =@Previoustreatment,
		SpecialAlert =@SpecialAlert,
		Smoke =@Smoke,
        PartnerSmoker = @PartnerSmoker,
		HisGenitalWart =@HisGenitalWart,
		PartnerWart =@PartnerWart,
		VisibleWart =@VisibleWart,
		SexualActive =@SexualActive,
		NewPartner3month =@NewPartner3month,
		HisSexAbuse =@HisSexAbuse,
		PriorDESfetal =@PriorDESfetal,
		SexualPartner =@SexualPartner,
		FirstSexAge =@FirstSexAge,
		PersonHisCancer =@PersonHisCancer,
		PersonHisCancerNote =@PersonHisCancerNote,
		FamilyHisCancer =@FamilyHisCancer,
		FamilyHisCancerNote =@FamilyHisCancerNote,
		bPapSmearRepeat =@bPapSmearRepeat,
		bEndocervicalDone =@bEndocervicalDone,
		bBiopsyTaken =@bBiopsyTaken,
		bCultureTaken =@bCultureTaken,
		bEntireLesionSeen =@bEntireLesionSeen,
		bEntireSquamo =@bEntireSquamo,
		bHPVstudy =@bHPVstudy,
		Impression =@Impression,
		Cytology =@Cytology,
		Histology =@Histology,
		PathologyComment =@PathologyComment,
		bRepeatScreen =@bRepeatScreen,
		bRepeatColposcopy =@bRepeatColposcopy,
		bLeep =@bLeep,
		bLaserAblation =@bLaserAblation,
		bCryoAblation =@bCryoAblation,
		bLaserConization =@bLaserConization,
		bKnifeConization =@bKnifeConization,
		bHyterectomy =@bHyterectomy,
		Recommend =@Recommend,
		Comment =@Comment,
		
		bHpvDna =@bHpvDna ,
		bHpv16=@bHpv16,
		bHpv18=@bHpv18 ,
		bHpvOthersHighRisk=@bHpvOthersHighRisk ,
		OthersHighRiskRemark=@OthersHighRiskRemark ,
		bHpvLowRisk=@bHpvLowRisk ,
		HistoryOfHpvVaccine=@HistoryOfHpvVaccine ,
		BiopsyTakenPcs=@BiopsyTakenPcs ,
		BiopsyTakenAt=@BiopsyTakenAt ,
		bEndometrialBiopsyTaken=@bEndometrialBiopsyTaken,
		bProcedureLeep=@bProcedureLeep ,
		bImpNormalColpoFind=@bImpNormalColpoFind ,
		bImpLowGradeLesion =@bImpLowGradeLesion,
		bImpHighGradeLesion =@bImpHighGradeLesion,
		bImpInvasiveLesion =@bImpInvasiveLesion,
		bImpPolyp =@bImpPolyp,
		bImpCervicitis =@bImpCervicitis,
		bImpCondyloma =@bImpCondyloma,
		bImpInadequateColpoFind =@bImpInadequateColpoFind,
		bImpOthers =@bImpOthers ,
		ImpOthersRemark =@ImpOthersRemark
	
	WHERE 
		PatientLogDetail_id = @PatientLogDetail_id");
                // Failures are turned into a return value, so the caller learns of them only by
                // checking whether the string starts with "Error: ".
                try
                {
                    m_dbEngine.ExecuteNonQuery(dbCmd);
                    return "Revised for V9.0.14 store procedure Update_PatientLogDetail successfully.";
                }
                catch (Exception err)
                {
                    // The exception is swallowed here; only its message survives, without type or
                    // stack.
                    return "Error: " + err.Message;
                }
        }
        public string RevisedV1010_UpdatePatientLogDetail()
        {
            IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
    @"
	ALTER PROCEDURE [dbo].[Update_PatientLogDetail]
	(
		@PatientLogDetail_id int = null,
		@PatientLog_id int = null,
		@InstallUnit_id int = null,
		@VisitDateTime smalldatetime = null,
		@ReferBy char(100) = null,
		@ReasonForVisit char(100) = null,
		@ProblemArea char (100)=null,
		@LastMenStrualDate smalldatetime= NULL ,
		@bUnknowLastMenDate bit = null ,
		@MenoPause tinyint = null ,
		@CesareanSection smallint = null ,
		@PregnantWeek  smallint = NULL ,
		@VaginalDelivery smallint = NULL ,
		@Contraception char (100) =  NULL ,
		@Chlamydia tinyint = NULL ,
		@CondylomaAcuminate tinyint = NULL ,
		@Gononhea tinyint = NULL ,
		@Herpes tinyint= NULL ,
		@HIV tinyint= NULL ,
		@HPV tinyint = NULL ,
		@Syphilis tinyint = NULL ,
		@Trichomoniasis tinyint = NULL ,
		@othersStd  char(100)  = NULL ,
		@Previoustreatment char(100) = NULL ,
		@SpecialAlert char(100)  = NULL ,
		@Smoke tinyint = NULL ,
        @PartnerSmoker tinyint = NULL ,
		@HisGenitalWart tinyint = NULL ,
		@PartnerWart tinyint = NULL ,
		@VisibleWart tinyint = NULL ,
		@SexualActive tinyint = NULL ,
		@NewPartner3month tinyint = NULL ,
		@HisSexAbuse tinyint = NULL ,
		@PriorDESfetal tinyint = NULL ,
		@SexualPartner tinyint = NULL ,
		@FirstSexAge tinyint= NULL ,
		@PersonHisCancer tinyint = NULL ,
		@PersonHisCancerNote char (100) = NULL ,
		@FamilyHisCancer tinyint = NULL ,
		@FamilyHisCancerNote char (100) = NULL ,
		@bPapSmearRepeat bit = NULL ,
		@bEndocervicalDone bit =  NULL ,
		@bBiopsyTaken bit = NULL ,
		@bCultureTaken bit = NULL ,
		@bEntireLesionSeen bit= NULL ,
		@bEntireSquamo bit=NULL,
		@bHPVstudy bit = NULL ,
		@Impression char (500) = NULL ,
		@Cytology char (100) = NULL ,
		@Histology char (100) = NULL ,
		@PathologyComment char (500)  = NULL ,
		@bRepeatScreen bit = NULL ,
		@bRepeatColposcopy bit= NULL ,
		@bLeep bit = NULL ,
		@bLaserAblation bit = NULL ,
		@bCryoAblation bit =NULL ,
		@bLaserConization bit =NULL ,
		@bKnifeConization bit = NULL ,
		@bHyterectomy bit = NULL ,
		@Recommend char (500) = NULL ,
		@Comment char (500)=null ,
		
		@bHpvDna bit = NULL,
		@bHpv16 bit = NULL,
		@bHpv18 bit = NULL,
		@bHpvOthersHighRisk bit= NULL,
		@OthersHighRiskRemark char(50)= NULL,
		@bHpvLowRisk bit= NULL,
		@HistoryOfHpvVaccine tinyint= NULL,
		@BiopsyTakenPcs tinyint= NULL,
		@BiopsyTakenAt char(50)= NULL,
		@bEndometrialBiopsyTaken bit= NULL,
		@bProcedureLeep bit= NULL,
		@bImpNormalColpoFind bit= NULL,
		@bImpLowGradeLesion bit= NULL,
		@bImpHighGradeLesion bit= NULL,
		@bImpInvasiveLesion bit= NULL,
		@bImpPolyp bit= NULL,
		@bImpCervicitis bit= NULL,
		@bImpCondyloma bit= NULL,
		@bImpInadequateColpoFind bit= NULL,
		@bImpOthers bit= NULL,
		@ImpOthersRemark char(100)= NULL,

		@PhysicianAssistID int=NULL
		
	)
AS
	UPDATE PatientLogDetail
	SET
	
		PatientLog_id = @PatientLog_id,
		InstallUnit_id = @InstallUnit_id,
		VisitDateTime = @VisitDateTime,
		ReferBy = @ReferBy,
		ReasonForVisit =@ReasonForVisit,
		ProblemArea =@ProblemArea,
		LastMenStrualDate =@LastMenStrualDate,
		bUnknowLastMenDate = @bUnknowLastMenDate ,
		MenoPause = @MenoPause,
		CesareanSection =@CesareanSection,
		PregnantWeek = @PregnantWeek,
		VaginalDelivery =@VaginalDelivery,
		Contraception  =@Contraception,
		Chlamydia =@Chlamydia,
		CondylomaAcuminate =@CondylomaAcuminate,
		Gononhea  =@Gononhea,
		Herpes =@Herpes,
		HIV =@HIV,
		HPV =@HPV,
		Syphilis =@Syphilis,
		Trichomoniasis =@Trichomoniasis,
		othersStd  =@othersStd,
		Previoustreatment =@Previoustreatment,
		SpecialAlert =@SpecialAlert,
		Smoke =@Smoke,
        PartnerSmoker = @PartnerSmoker,
		HisGenitalWart =@HisGenitalWart,
		PartnerWart =@PartnerWart,
		VisibleWart =@VisibleWart,
		SexualActive =@SexualActive,
		NewPartner3month =@NewPartner3month,
		HisSexAbuse =@HisSexAbuse,
		PriorDESfetal =@PriorDESfetal,
		SexualPartner =@SexualPartner,
		FirstSexAge =@FirstSexAge,
		PersonHisCancer =@PersonHisCancer,
		PersonHisCancerNote =@PersonHisCancerNote,
		FamilyHisCancer =@FamilyHisCancer,
		FamilyHisCancerNote =@FamilyHisCancerNote,
		bPapSmearRepeat =@bPapSmearRepeat,
		bEndocervicalDone =@bEndocervicalDone,
		bBiopsyTaken =@bBiopsyTaken,
		bCultureTaken =@bCultureTaken,
		bEntireLesionSeen =@bEntireLesionSeen,
		bEntireSquamo =@bEntireSquamo,
		bHPVstudy =@bHPVstudy,
		Impression =@Impression,
		Cytology =@Cytology,
		Histology =@Histology,
		PathologyComment =@PathologyComment,
		bRepeatScreen =@bRepeatScreen,
		bRepeatColposcopy =@bRepeatColposcopy,
		bLeep =@bLeep,
		bLaserAblation =@bLaserAblation,
		bCryoAblation =@bCryoAblation,
		bLaserConization =@bLaserConization,
		bKnifeConization =@bKnifeConization,
		bHyterectomy =@bHyterectomy,
		Recommend =@Recommend,
		Comment =@Comment,
		
		bHpvDna =@bHpvDna ,
		bHpv16=@bHpv16,
		bHpv18=@bHpv18 ,
		bHpvOthersHighRisk=@bHpvOthersHighRisk ,
		OthersHighRiskRemark=@OthersHighRiskRemark ,
		bHpvLowRisk=@bHpvLowRisk ,
		HistoryOfHpvVaccine=@HistoryOfHpvVaccine ,
		BiopsyTakenPcs=@BiopsyTakenPcs ,
		BiopsyTakenAt=@BiopsyTakenAt ,
		bEndometrialBiopsyTaken=@bEndometrialBiopsyTaken,
		bProcedureLeep=@bProcedureLeep ,
		bImpNormalColpoFind=@bImpNormalColpoFind ,
		bImpLowGradeLesion =@bImpLowGradeLesion,
		bImpHighGradeLesion =@bImpHighGradeLesion,
		bImpInvasiveLesion =@bImpInvasiveLesion,
		bImpPolyp =@bImpPolyp,
		bImpCervicitis =@bImpCervicitis,
		bImpCondyloma =@bImpCondyloma,
		bImpInadequateColpoFind =@bImpInadequateColpoFind,
		bImpOthers =@bImpOthers ,
		ImpOthersRemark =@ImpOthersRemark,
		PhysicianAssistID=@PhysicianAssistID
	
	WHERE 
		PatientLogDetail_id = @PatientLogDetail_id");
            // Same error contract as the other migrations: no exception escapes, and success or
            // failure is encoded in the returned text.
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCmd);
                return "Revised for V10.1.0 store procedure Update_PatientLogDetail successfully.";
            }
            catch (Exception err)
            {
                return "Error: " + err.Message;
            }
        }
        /// <summary>
        /// Adds two nullable bit columns, so existing ColpoAssessment rows get NULL for both. There
        /// is no existence check, so a second run fails because the columns are already there. That
        /// failure comes back as an "Error: " string rather than an exception, so rerunning is
        /// harmless but reports an error.
        /// </summary>
        public string Add_new2CollumnToColpoAssessment()
            {
                IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
                @"
	ALTER TABLE dbo.ColpoAssessment ADD
	[bEntireLesionSeen] [bit] NULL,
	[bEntireSquamo] [bit] NULL");
                // Run this before the RevisedV7 ColpoAssessment procedures are used, because their
                // INSERT and UPDATE name the columns added here.
                try
                {
                    m_dbEngine.ExecuteNonQuery(dbCmd);
                    return "Add new 2 columns to ColpoAssessment table successfully.";
                }
                catch (Exception err)
                {
                    return "Error: " + err.Message;
                }
            }
        public string RevisedV7_Add_ColpoAssessment()
        {
            IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
                @"
	ALTER PROCEDURE [dbo].[Add_ColpoAssessment]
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
		@MarginSeen char(200),
		@ColourSeen char(200),
		@VesselsSeen char(200),
		@IodineSeen char(200),
		@tZoneType_id int,
        @bEntireLesionSeen bit,
        @bEntireSquamo bit,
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
		Pic2 ,
		MarginSeen,
		ColourSeen,
		VesselsSeen,
		IodineSeen,
		tZoneType_id,
        bEntireLesionSeen,
        bEntireSquamo
		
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
		@Pic2,
		@MarginSeen,
		@ColourSeen,
		@VesselsSeen,
		@IodineSeen,
		@tZoneType_id,
        @bEntireLesionSeen,
        @bEntireSquamo 
	)
	SET @ColpoAssessment_id = SCOPE_IDENTITY()");
            // ExecuteNonQuery only alters the procedure definition here; no ColpoAssessment rows
            // are touched until the procedure is later called.
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCmd);
                return "Revised store procedure Add_ColpoAssessment successfully.";
            }
            catch (Exception err)
            {
                return "Error: " + err.Message;
            }
        }


		/// <summary>
		/// Redefines Update_ColpoAssessment to overwrite every column of the row whose
		/// ColpoAssessment_id matches, Pic1 and Pic2 included. Passing NULL for a picture therefore
		/// clears the stored image rather than keeping it. None of the parameters has a default, so
		/// callers must pass all of them, the two new bit flags included.
		/// </summary>
		public string RevisedV7_Update_ColpoAssessment()
        {
            IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
                @"
	ALTER PROCEDURE [dbo].[Update_ColpoAssessment]
	(
		@ColpoAssessment_id int ,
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
		@MarginSeen char(200),
		@ColourSeen char(200),
		@VesselsSeen char(200),
		@IodineSeen char(200),
		@tZoneType_id int,
        @bEntireLesionSeen bit,
        @bEntireSquamo bit
	)
AS
	UPDATE ColpoAssessment
	SET

		PatientLogDetail_id =@PatientLogDetail_id ,
		Anatomy_id = @Anatomy_id ,
		Adequaty  = @Adequaty ,
		Impression =@Impression  ,
		Margin_id =@Margin_id ,
		Colour_id =@Colour_id ,
		Vessels_id =@Vessels_id ,
		Iodine_id =@Iodine_id ,
		SurfaceContour =@SurfaceContour ,
		LesionSize =@LesionSize ,
		Note =@Note ,
		Pic1 =@Pic1 ,
		Pic2 =@Pic2,
		MarginSeen = @MarginSeen,
		ColourSeen = @ColourSeen,
		VesselsSeen = @VesselsSeen,
		IodineSeen = @IodineSeen,
		tZoneType_id = @tZoneType_id,
        bEntireLesionSeen= @bEntireLesionSeen,
        bEntireSquamo= @bEntireSquamo 

	WHERE ColpoAssessment_id = @ColpoAssessment_id"
            );
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCmd);
                return "Revised store procedure Update_ColpoAssessment successfully.";
            }
            catch (Exception err)
            {
                return "Error: " + err.Message;
            }
        }


        #region Execute any tsql text  
        /// <summary>
        /// Runs caller-supplied SQL text as-is, with no parameters, and returns the single value
        /// m_dbEngine.ExecuteScalar yields. The using block disposes the command once the value has
        /// been read.
        /// </summary>
        public object ExecuteScalar(string tsql)
        {
            using (IDbCommand dbCmd = m_dbEngine.CreateCommand(tsql))
            {
                dbCmd.CommandType = CommandType.Text;
                return m_dbEngine.ExecuteScalar(dbCmd);
            }
        }
        /// <summary>
        /// Same pattern as ExecuteScalar but discards any result; the command is disposed after
        /// execution.
        /// </summary>
        public void ExecuteNonQuery(string tsql)
        {
            using (IDbCommand dbCmd = m_dbEngine.CreateCommand(tsql))
            {
                dbCmd.CommandType = CommandType.Text;
                m_dbEngine.ExecuteNonQuery(dbCmd);
            }
        }
        /// <summary>
        /// The command is deliberately not wrapped in using, because the returned reader still
        /// needs it while rows are read. The caller owns the reader and must dispose it.
        /// </summary>
        public IDataReader ExecuteReader(string tsql)
        {
            IDbCommand dbCmd = m_dbEngine.CreateCommand(tsql);

            dbCmd.CommandType = CommandType.Text;
            return m_dbEngine.ExecuteReader(dbCmd);
        }
        /// <summary>
        /// DataTable.Load pulls every row and the schema into memory before the using block
        /// disposes the reader. The returned table therefore stays usable after the reader is
        /// closed.
        /// </summary>
        public DataTable GetDataTable(string sql)
        {
            DataTable dt = new DataTable();
            using (IDataReader reader = ExecuteReader(sql))
            {
                dt.Load(reader);
            }
            return dt;
        }

        /// <summary>
        /// Reports whether a column with the given name exists on any table with the given name.
        /// The lookup uses INFORMATION_SCHEMA.COLUMNS filtered only by table and column name, not
        /// by schema. A same-named table in another schema therefore also yields true.
        /// </summary>
        public bool ColumnExists(string tableName, string columnName)
        {
            string tsql = @"
        SELECT 1
        FROM INFORMATION_SCHEMA.COLUMNS
        WHERE TABLE_NAME = @table
          AND COLUMN_NAME = @column";

            // The names are bound as parameters rather than concatenated into the text, so quotes
            // or brackets in tableName or columnName cannot alter the query.
            IDbCommand dbCmd = m_dbEngine.CreateCommand(tsql);
            dbCmd.CommandType = CommandType.Text;

            // 建立參數
            var pTable = dbCmd.CreateParameter();
            // The parameter names must match the @table and @column placeholders in the query text
            // exactly.
            pTable.ParameterName = "@table";
            pTable.Value = tableName;
            dbCmd.Parameters.Add(pTable);

            var pColumn = dbCmd.CreateParameter();
            pColumn.ParameterName = "@column";
            pColumn.Value = columnName;
            dbCmd.Parameters.Add(pColumn);

            // ExecuteScalar 回傳第一個欄位的值
            object result = m_dbEngine.ExecuteScalar(dbCmd);

            // The query selects the constant 1 when a row matches. The method relies on
            // m_dbEngine.ExecuteScalar returning null when no row matches, so a missing column
            // gives false and an existing one gives true.
            return result != null;
        }

        #endregion
        /// <summary>
        /// Adds varbinary(max) picture columns: PicBin to ImageList, and Pic1Bin and Pic2Bin to
        /// ColpoAssessment. Each ALTER is guarded by a sys.columns lookup on the column name and
        /// Object_ID of the table, so rerunning the method skips columns already present instead of
        /// failing. The success messages are appended regardless of whether a column was actually
        /// added or skipped.
        /// </summary>
        public string Add_VarBinIntoImage()
        {
            IDbCommand dbCmd = m_dbEngine.CreateCommandTxt(
    @"
	IF NOT EXISTS (SELECT * FROM sys.columns 
               WHERE Name = 'PicBin' AND Object_ID = Object_ID('ImageList'))
BEGIN
    ALTER TABLE ImageList ADD PicBin varbinary(max) NULL;
END");


            // The two ColpoAssessment columns are checked and added independently within this
            // batch. If only one of them exists, the other is still added.
            IDbCommand dbCmd2 = m_dbEngine.CreateCommandTxt(
    @"
	IF NOT EXISTS (
    SELECT * FROM sys.columns 
    WHERE Name = 'Pic1Bin' 
      AND Object_ID = Object_ID('ColpoAssessment')
)
BEGIN
    ALTER TABLE ColpoAssessment
    ADD Pic1Bin varbinary(max) NULL;
END

IF NOT EXISTS (
    SELECT * FROM sys.columns 
    WHERE Name = 'Pic2Bin' 
      AND Object_ID = Object_ID('ColpoAssessment')
)
BEGIN
    ALTER TABLE ColpoAssessment
    ADD Pic2Bin varbinary(max) NULL;
END");
            // Progress messages build up here, so an error reply also shows which steps completed
            // before the failure.
            string result = "";
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCmd);
                result += "Add new columns PicBin into ImageList table successfully.\n";
                // dbCmd2 runs only after dbCmd succeeds; if the ImageList step throws, the
                // ColpoAssessment columns are not attempted.
                m_dbEngine.ExecuteNonQuery(dbCmd2);
                result += "Add new columns Pic1Bin,Pic2Bin into ColpoAssessment table successfully.\n";
                return result;
            }
            catch (Exception err)
            {
                // Example: if dbCmd succeeds and dbCmd2 throws, the reply is "Error:
                // <message>\n\n" followed by the ImageList success line. If dbCmd throws, the
                // reply is the error alone, because result is still empty.
                return "Error: " + err.Message + "\n\n" + result;
            }
        }
    }
}
