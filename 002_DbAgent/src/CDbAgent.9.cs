/*
 * Redefines two SQL Server stored procedures, the one that inserts a PatientLogDetail row and the
 * one that updates it, by sending ALTER PROCEDURE text through m_dbEngine. Each method builds a
 * command from its SQL, executes it, and turns the outcome into a message: a success sentence, or
 * "Error: " followed by the exception text. Both procedures carry the same optional parameters
 * over the same columns, so a column added to one normally has to be added to the other as well.
 * The methods are independent, and calling either again replaces the procedure body with identical
 * text.
 */
using System;
using System.Data;
using DbEngine;


namespace DbAgent
{
  public partial class CDbAgent
  {

    /// <summary>
    /// Returns a status string instead of throwing, so a caller must check whether the result
    /// starts with "Error: " to detect failure. ALTER PROCEDURE only replaces an existing
    /// procedure; if Add_PatientLogDetail does not exist yet, the server raises an error, which
    /// comes back as that "Error: " string.
    /// </summary>
    public string RevisedV720_Add_PatientLogDetail()
    {
      // The parameter list, the INSERT column list and the VALUES list line up by position, so a
      // new field needs three matching edits. A name missing from one list, or a different order,
      // either fails the ALTER or writes values into the wrong columns. Every input parameter
      // defaults to NULL, so a caller that omits one stores NULL in that column. The char(n)
      // parameters are fixed length: a short value is padded with spaces, and a longer one is
      // silently cut to n characters when it is passed to the procedure, so a 120-character
      // ReferBy is stored as its first 100. The smalldatetime values keep only minutes, for
      // example 10:15:29 becomes 10:15 and 10:15:30 becomes 10:16. SCOPE_IDENTITY returns the
      // identity created by this INSERT in this scope, so rows inserted by a trigger do not change
      // @PatientLogDetail_id.
      IDbCommand cmd = m_dbEngine.CreateCommandTxt(@"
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
        PartnerSmoker ,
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
        @PartnerSmoker ,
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
	SET @PatientLogDetail_id = SCOPE_IDENTITY()");


      // Only execution is guarded here. An exception while the command is being built above is not
      // caught and reaches the caller.
      try
      { 
        // Running the batch changes only the procedure definition and touches no table data. A
        // successful run has no result worth reading, so the return value is ignored.
        m_dbEngine.ExecuteNonQuery(cmd);
        // The success text is fixed and does not depend on the database, so identical text means
        // the ALTER ran without an exception.
        return "Revised for V7.2.0 store procedure Add_patientLogDetail successfully.";
      }
      catch(Exception exc) 
      {
        // Errors of every kind, such as a missing procedure, missing permission or a lost
        // connection, are flattened into this one message format, and the exception type and stack
        // are dropped.
        return "Error: " + exc.Message;
      }

    }


    public string RevisedV720_UpdatePatientLogDetail()
    {
      // The UPDATE assigns every column on each call, so a caller that leaves out a parameter
      // resets that column to NULL instead of keeping its old value. Callers therefore have to
      // send the full row, not only the fields that changed. If @PatientLogDetail_id is left at
      // its NULL default, the WHERE comparison with NULL matches no row under ANSI_NULLS, so
      // nothing is changed and no error is raised. The procedure returns neither a row count nor
      // an output value, so a caller cannot tell from it whether the id matched. The char(n)
      // truncation and smalldatetime rounding described for the insert apply here as well.
      IDbCommand cmd = m_dbEngine.CreateCommandTxt(@"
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


      // As in the insert revision, only execution is inside the try block. A failure while the
      // command is built goes to the caller as an exception.
      try
      { 
        // The batch replaces only the procedure definition. No PatientLogDetail rows are read or
        // changed at this point.
        m_dbEngine.ExecuteNonQuery(cmd);
        // A fixed success message, returned only when ExecuteNonQuery completes without throwing.
        return "Revised for V7.2.0 store procedure Update_PatientLogDetail successfully.";
      }
      catch(Exception exc) 
      {
        // The same "Error: " prefix as the insert revision, so one check on the caller's side
        // covers both methods.
        return "Error: " + exc.Message;
      }
    }




  }// class end

}// namespace end
