/*
 * Replaces the definitions of two SQL Server stored procedures, one that inserts a
 * PatientLogDetail row and one that updates such a row, by running ALTER PROCEDURE scripts through
 * the shared m_dbEngine. Each method builds a text command from a fixed script, runs it once, and
 * reports the outcome as a string instead of throwing. The two scripts take the same list of
 * clinical parameters, so a parameter added to one generally needs a matching parameter, column
 * and value in the other. ALTER only changes a procedure that already exists, so the procedures
 * must be created before either method is called.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using DbEngine;

namespace DbAgent
{
	public partial class CDbAgent
	{
		#region Core

		public string RevisedV7_Add_PatientLogDetail()
		{
			// The column list and the VALUES list in the script are matched by position, not by
			// name. Adding or moving an entry in one list without the same change in the other
			// puts values into the wrong columns, or makes the ALTER fail when the two lists have
			// different lengths.
			IDbCommand myCommand = this.m_dbEngine.CreateCommandTxt(
				@"
	ALTER PROCEDURE [dbo].[Add_PatientLogDetail]
	(
		@PatientLog_id int = null,
		@InstallUnit_id int = null,
		@VisitDateTime smalldatetime = null,
		@ReferBy char(100) = null,
		@ReasonForVisit char(100) = null,
		@ProblemArea char (100)=null,
		@LastMenStrualDate smalldatetime= NULL ,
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
		
		@PatientLogDetail_id int OUT
		
	)
AS
	INSERT INTO PatientLogDetail
	(
		PatientLog_id,
		InstallUnit_id,
		VisitDateTime,
		ReferBy,
		ReasonForVisit,
		ProblemArea,
		LastMenStrualDate,
		PregnantWeek,
		VaginalDelivery,
		Contraception ,
		Chlamydia ,
		CondylomaAcuminate ,
		Gononhea ,
		Herpes ,
		HIV ,
		HPV ,
		Syphilis ,
		Trichomoniasis ,
		othersStd  ,
		Previoustreatment ,
		SpecialAlert ,
		Smoke ,
		HisGenitalWart ,
		PartnerWart ,
		VisibleWart ,
		SexualActive ,
		NewPartner3month ,
		HisSexAbuse ,
		PriorDESfetal ,
		SexualPartner ,
		FirstSexAge ,
		PersonHisCancer ,
		PersonHisCancerNote ,
		FamilyHisCancer ,
		FamilyHisCancerNote ,
		bPapSmearRepeat ,
		bEndocervicalDone ,
		bBiopsyTaken ,
		bCultureTaken ,
		bEntireLesionSeen ,
		bEntireSquamo ,
		bHPVstudy ,
		Impression ,
		Cytology ,
		Histology ,
		PathologyComment ,
		bRepeatScreen ,
		bRepeatColposcopy ,
		bLeep ,
		bLaserAblation ,
		bCryoAblation ,
		bLaserConization ,
		bKnifeConization ,
		bHyterectomy ,
		Recommend ,
		Comment ,
				
		bHpvDna ,
		bHpv16 ,
		bHpv18 ,
		bHpvOthersHighRisk ,
		OthersHighRiskRemark ,
		bHpvLowRisk ,
		HistoryOfHpvVaccine ,
		BiopsyTakenPcs ,
		BiopsyTakenAt ,
		bEndometrialBiopsyTaken,
		bProcedureLeep ,
		bImpNormalColpoFind ,
		bImpLowGradeLesion ,
		bImpHighGradeLesion ,
		bImpInvasiveLesion ,
		bImpPolyp ,
		bImpCervicitis ,
		bImpCondyloma ,
		bImpInadequateColpoFind ,
		bImpOthers ,
		ImpOthersRemark 
	)
	VALUES
	(
		@PatientLog_id ,
		@InstallUnit_id,
		@VisitDateTime ,
		@ReferBy,
		@ReasonForVisit ,
		@ProblemArea ,
		@LastMenStrualDate ,
		@PregnantWeek  ,
		@VaginalDelivery ,
		@Contraception ,
		@Chlamydia ,
		@CondylomaAcuminate ,
		@Gononhea ,
		@Herpes ,
		@HIV ,
		@HPV ,
		@Syphilis ,
		@Trichomoniasis ,
		@othersStd  ,
		@Previoustreatment ,
		@SpecialAlert ,
		@Smoke ,
		@HisGenitalWart ,
		@PartnerWart ,
		@VisibleWart ,
		@SexualActive ,
		@NewPartner3month ,
		@HisSexAbuse ,
		@PriorDESfetal ,
		@SexualPartner ,
		@FirstSexAge ,
		@PersonHisCancer ,
		@PersonHisCancerNote ,
		@FamilyHisCancer ,
		@FamilyHisCancerNote ,
		@bPapSmearRepeat ,
		@bEndocervicalDone ,
		@bBiopsyTaken ,
		@bCultureTaken ,
		@bEntireLesionSeen ,
		@bEntireSquamo ,
		@bHPVstudy ,
		@Impression ,
		@Cytology ,
		@Histology ,
		@PathologyComment ,
		@bRepeatScreen ,
		@bRepeatColposcopy ,
		@bLeep ,
		@bLaserAblation ,
		@bCryoAblation ,
		@bLaserConization ,
		@bKnifeConization ,
		@bHyterectomy ,
		@Recommend ,
		@Comment ,
		@bHpvDna ,
		@bHpv16 ,
		@bHpv18 ,
		@bHpvOthersHighRisk ,
		@OthersHighRiskRemark ,
		@bHpvLowRisk ,
		@HistoryOfHpvVaccine ,
		@BiopsyTakenPcs ,
		@BiopsyTakenAt ,
		@bEndometrialBiopsyTaken,
		@bProcedureLeep ,
		@bImpNormalColpoFind ,
		@bImpLowGradeLesion ,
		@bImpHighGradeLesion ,
		@bImpInvasiveLesion ,
		@bImpPolyp ,
		@bImpCervicitis ,
		@bImpCondyloma ,
		@bImpInadequateColpoFind ,
		@bImpOthers ,
		@ImpOthersRemark 
		
	)
	SET @PatientLogDetail_id = SCOPE_IDENTITY()"
			);

			// Running the ALTER replaces the stored definition. Calling the method again with the
			// same script leaves the procedure as it was, so repeating the call causes no harm.
			try
			{
				// SCOPE_IDENTITY() in the script returns the identity value made by this INSERT in
				// the procedure's own scope. An identity created by a trigger on PatientLogDetail
				// therefore does not replace the key given back to the caller.
				this.m_dbEngine.ExecuteNonQuery(myCommand);

				// Success is reported only as this fixed message, so callers that need to check
				// the result must compare the text or look for the "Error: " prefix used below.
				return "Revised store procedure Add_patientLogDetail successfully.";
			}
			catch (Exception ex)
			{
				// Any exception is turned into a string and not rethrown. A missing procedure, a
				// missing column, a missing permission or a lost connection all come back as
				// "Error: " plus the provider's message, and nothing is raised to the caller.
				return "Error: " + ex.Message;
			}
		}
		public string RevisedV7_UpdatePatientLogDetail()
		{
			// The parameter list here matches the insert procedure with the key added as an input,
			// and the SET list pairs each column with its parameter by name. A column added to the
			// table must be added to both scripts to be written on insert and on update.
			IDbCommand myCommand = this.m_dbEngine.CreateCommandTxt(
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
		PatientLogDetail_id = @PatientLogDetail_id"
			);

			// If @PatientLogDetail_id is NULL or matches no row, the UPDATE changes nothing and
			// raises no error, because a comparison with NULL matches no row under the default
			// ANSI_NULLS setting. Callers cannot tell an update that did nothing from one that
			// changed a row.
			try
			{
				// This statement redefines the procedure but does not run it. No PatientLogDetail
				// rows are read or changed when this method is called.
				this.m_dbEngine.ExecuteNonQuery(myCommand);

				// The message follows the same form as the insert method, so callers can handle
				// both results the same way.
				return "Revised store procedure Update_PatientLogDetail successfully.";
			}
			catch (Exception ex)
			{
				// Failures are reported exactly as in the insert method. The text after "Error: "
				// is the provider's exception message, which for a SQL Server error describes the
				// statement that failed.
				return "Error: " + ex.Message;
			}
		}


		#endregion
	}
}
