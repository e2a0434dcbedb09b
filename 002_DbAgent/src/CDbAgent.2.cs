/*
 * Writes the pending changes of the PatientLogDetail table in a caller's DataSet through three
 * stored-procedure commands: insert, update and delete. Each command is built fresh on every call
 * and handed, with the DataSet, to the Update method of the m_dbEngine object, so no command or
 * parameter state carries from one call to the next. The insert and update commands get one named
 * parameter for each row column, linked to that column through SourceColumn. The delete command
 * carries only the row key. After Update returns, the value left in the insert command's output
 * key parameter becomes the method's result.
 */
using System;
using System.Data;

namespace DbAgent
{
    /// <summary>
    /// Database Agent class ¡GCDbAgent
    /// </summary>
    public partial class CDbAgent
    {
        /// <summary>
        /// Builds the insert, update and delete commands for the "PatientLogDetail" table, passes
        /// them with ds to m_dbEngine.Update, and returns the key the insert procedure reported, or
        /// 0 when none was left in the output parameter. The caller's ds is expected to hold a
        /// table of that name whose columns match every SourceColumn set below. The commands exist
        /// only inside this call, so building and using them are never split across calls.
        /// </summary>
        public int Update_PatientLogDetail(DataSet ds)
        {
            // Result holder that starts at 0 and is replaced only when the insert key parameter
            // has a non-null Value after Update, so 0 is what a caller sees when no id came back,
            // for example when ds held no added rows.
            int i=0;

            // #1 creates a insert command ("Add_PatientLogDetail")
            //    and assigns the parameters for the command
            IDbCommand insertCommand = m_dbEngine.CreateCommand("Add_PatientLogDetail");

				// Key parameter of the insert command, and the only parameter in this method whose
				// Direction and DbType are set. It is kept in a named local, not just added to the
				// collection, because its Value is read again after Update to produce the return
				// value.
				IDataParameter insertPatientLogDetailParam = m_dbEngine.CreateParameter();
				insertPatientLogDetailParam.ParameterName = "@PatientLogDetail_id";
				// SourceColumn ties the parameter to the row's PatientLogDetail_Id column. For an
				// output parameter this link is what lets an ADO.NET adapter copy the value the
				// procedure returns back into that column of the inserted row.
				insertPatientLogDetailParam.SourceColumn  = "PatientLogDetail_Id";
				// Declaring Int32 matters for the end of the method: the (int) cast there unboxes
				// Value, which succeeds only when Value holds a boxed Int32.
				insertPatientLogDetailParam.DbType	  = DbType.Int32;
				// Output direction means the value is produced by the Add_PatientLogDetail
				// procedure, not taken from the row, so whatever the row holds in
				// PatientLogDetail_Id before the insert is not what the procedure receives as an
				// input.
				insertPatientLogDetailParam.Direction = ParameterDirection.Output;
				// Parameters are added in the order they are built. With providers that bind by
				// name the order does not matter; with providers that bind by position it must
				// follow the procedure's own parameter order.
				insertCommand.Parameters.Add(insertPatientLogDetailParam);

				// From here on the insert parameters set only ParameterName and SourceColumn, so
				// Direction and DbType stay at whatever m_dbEngine.CreateParameter gives them. For
				// ADO.NET parameters the default Direction is Input, so each of these carries the
				// row's current cell value into the procedure.
				IDataParameter insertPatientLogParam = m_dbEngine.CreateParameter();
				insertPatientLogParam.ParameterName = "@PatientLog_id";
				insertPatientLogParam.SourceColumn  = "PatientLog_Id";
				// The row's PatientLog_Id value is sent as an ordinary input, so the row must
				// already carry that id before Update runs; nothing in this method fills it.
				insertCommand.Parameters.Add(insertPatientLogParam);

				// In the update command the InstallUnit_id and PatientLog_id parameters are added
				// in the opposite order to here. That is harmless while parameters bind by name,
				// but any change to position-based binding would need both lists checked.
				IDataParameter insertInstallUnitParam = m_dbEngine.CreateParameter();
				insertInstallUnitParam.ParameterName = "@InstallUnit_id";
				insertInstallUnitParam.SourceColumn  = "InstallUnit_id";
				insertCommand.Parameters.Add(insertInstallUnitParam);

				// No DbType is declared for the date column, so the parameter's type comes from
				// the provider's handling of the row value rather than from this code.
				IDataParameter insertVisitDateTimeParam = m_dbEngine.CreateParameter();
				insertVisitDateTimeParam.ParameterName = "@VisitDateTime";
				insertVisitDateTimeParam.SourceColumn  = "VisitDateTime";
				insertCommand.Parameters.Add(insertVisitDateTimeParam);

				IDataParameter insertReferByParam = m_dbEngine.CreateParameter();
				insertReferByParam.ParameterName = "@ReferBy";
				insertReferByParam.SourceColumn  = "ReferBy";
				insertCommand.Parameters.Add(insertReferByParam);

				IDataParameter insertReasonForVisitParam = m_dbEngine.CreateParameter();
				insertReasonForVisitParam.ParameterName = "@ReasonForVisit";
				insertReasonForVisitParam.SourceColumn  = "ReasonForVisit";
				insertCommand.Parameters.Add(insertReasonForVisitParam);

				IDataParameter insertProblemAreaParam = m_dbEngine.CreateParameter();
				insertProblemAreaParam.ParameterName = "@ProblemArea";
				insertProblemAreaParam.SourceColumn  = "ProblemArea";
				insertCommand.Parameters.Add(insertProblemAreaParam);

				// The date column and the bUnknowLastMenDate flag that follows are mapped
				// independently. Both are sent on every insert exactly as the row holds them, and
				// nothing here clears one when the other is set.
				IDataParameter insertLastMenStrualDateParam = m_dbEngine.CreateParameter();
				insertLastMenStrualDateParam.ParameterName = "@LastMenStrualDate";
				insertLastMenStrualDateParam.SourceColumn  = "LastMenStrualDate";
				insertCommand.Parameters.Add(insertLastMenStrualDateParam);

				IDataParameter insertbUnknowLastMenDateParam = m_dbEngine.CreateParameter();
				insertbUnknowLastMenDateParam.ParameterName = "@bUnknowLastMenDate";
				insertbUnknowLastMenDateParam.SourceColumn  = "bUnknowLastMenDate";
				insertCommand.Parameters.Add(insertbUnknowLastMenDateParam);

				// Each block below repeats the same four steps: create, name, link to the
				// same-named column, add. A new column needs a block here, a matching block in the
				// update list and a matching parameter in both procedures.
				IDataParameter insertMenoPauseParam = m_dbEngine.CreateParameter();
				insertMenoPauseParam.ParameterName = "@MenoPause";
				insertMenoPauseParam.SourceColumn  = "MenoPause";
				insertCommand.Parameters.Add(insertMenoPauseParam);

				IDataParameter insertCesareanSectionParam = m_dbEngine.CreateParameter();
				insertCesareanSectionParam.ParameterName = "@CesareanSection";
				insertCesareanSectionParam.SourceColumn  = "CesareanSection";
				insertCommand.Parameters.Add(insertCesareanSectionParam);

				IDataParameter insertPregnantWeekParam = m_dbEngine.CreateParameter();
				insertPregnantWeekParam.ParameterName = "@PregnantWeek";
				insertPregnantWeekParam.SourceColumn  = "PregnantWeek";
				insertCommand.Parameters.Add(insertPregnantWeekParam);

				IDataParameter insertVaginalDeliveryParam = m_dbEngine.CreateParameter();
				insertVaginalDeliveryParam.ParameterName = "@VaginalDelivery";
				insertVaginalDeliveryParam.SourceColumn  = "VaginalDelivery";
				insertCommand.Parameters.Add(insertVaginalDeliveryParam);

				IDataParameter insertContraceptionParam = m_dbEngine.CreateParameter();
				insertContraceptionParam.ParameterName = "@Contraception";
				insertContraceptionParam.SourceColumn  = "Contraception";
				insertCommand.Parameters.Add(insertContraceptionParam);

				// The run of per-condition columns starting here is copied from the row one to
				// one. This code does not read or check any of these values; it only names where
				// each one comes from.
				IDataParameter insertChlamydiaParam = m_dbEngine.CreateParameter();
				insertChlamydiaParam.ParameterName = "@Chlamydia";
				insertChlamydiaParam.SourceColumn  = "Chlamydia";
				insertCommand.Parameters.Add(insertChlamydiaParam);

				IDataParameter insertCondylomaAcuminateParam = m_dbEngine.CreateParameter();
				insertCondylomaAcuminateParam.ParameterName = "@CondylomaAcuminate";
				insertCondylomaAcuminateParam.SourceColumn  = "CondylomaAcuminate";
				insertCommand.Parameters.Add(insertCondylomaAcuminateParam);

				IDataParameter insertGononheaParam = m_dbEngine.CreateParameter();
				insertGononheaParam.ParameterName = "@Gononhea";
				insertGononheaParam.SourceColumn  = "Gononhea";
				insertCommand.Parameters.Add(insertGononheaParam);

				IDataParameter insertHerpesParam = m_dbEngine.CreateParameter();
				insertHerpesParam.ParameterName = "@Herpes";
				insertHerpesParam.SourceColumn  = "Herpes";
				insertCommand.Parameters.Add(insertHerpesParam);

				IDataParameter insertHIVParam = m_dbEngine.CreateParameter();
				insertHIVParam.ParameterName = "@HIV";
				insertHIVParam.SourceColumn  = "HIV";
				insertCommand.Parameters.Add(insertHIVParam);

				IDataParameter insertHPVParam = m_dbEngine.CreateParameter();
				insertHPVParam.ParameterName = "@HPV";
				insertHPVParam.SourceColumn  = "HPV";
				insertCommand.Parameters.Add(insertHPVParam);

				IDataParameter insertSyphilisParam = m_dbEngine.CreateParameter();
				insertSyphilisParam.ParameterName = "@Syphilis";
				insertSyphilisParam.SourceColumn  = "Syphilis";
				insertCommand.Parameters.Add(insertSyphilisParam);

				IDataParameter insertTrichomoniasisParam = m_dbEngine.CreateParameter();
				insertTrichomoniasisParam.ParameterName = "@Trichomoniasis";
				insertTrichomoniasisParam.SourceColumn  = "Trichomoniasis";
				insertCommand.Parameters.Add(insertTrichomoniasisParam);

				// ParameterName and SourceColumn use the same spelling, lowercase first letter
				// included. Renaming the column in the DataSet or the parameter in the procedure
				// means editing the matching string here and in the update block as well.
				IDataParameter insertOthersStdParam = m_dbEngine.CreateParameter();
				insertOthersStdParam.ParameterName = "@othersStd";
				insertOthersStdParam.SourceColumn  = "othersStd";
				insertCommand.Parameters.Add(insertOthersStdParam);

				// Free-text and flag columns are treated alike: with no DbType set, the provider
				// decides how each value is sent from its runtime type.
				IDataParameter insertPrevioustreatmentParam = m_dbEngine.CreateParameter();
				insertPrevioustreatmentParam.ParameterName = "@Previoustreatment";
				insertPrevioustreatmentParam.SourceColumn  = "Previoustreatment";
				insertCommand.Parameters.Add(insertPrevioustreatmentParam);

				IDataParameter insertSpecialAlertParam = m_dbEngine.CreateParameter();
				insertSpecialAlertParam.ParameterName = "@SpecialAlert";
				insertSpecialAlertParam.SourceColumn  = "SpecialAlert";
				insertCommand.Parameters.Add(insertSpecialAlertParam);

				// Smoking and partner-related columns follow. Like every other input here, they
				// take no default value from this code, so an empty cell reaches the procedure as
				// whatever the row holds.
				IDataParameter insertSmokeParam = m_dbEngine.CreateParameter();
				insertSmokeParam.ParameterName = "@Smoke";
				insertSmokeParam.SourceColumn  = "Smoke";
				insertCommand.Parameters.Add(insertSmokeParam);

				IDataParameter insertPartnerSmokerParam = m_dbEngine.CreateParameter();
				insertPartnerSmokerParam.ParameterName = "@PartnerSmoker";
				insertPartnerSmokerParam.SourceColumn  = "PartnerSmoker";
				insertCommand.Parameters.Add(insertPartnerSmokerParam);

				IDataParameter insertHisGenitalWartParam = m_dbEngine.CreateParameter();
				insertHisGenitalWartParam.ParameterName = "@HisGenitalWart";
				insertHisGenitalWartParam.SourceColumn  = "HisGenitalWart";
				insertCommand.Parameters.Add(insertHisGenitalWartParam);

				IDataParameter insertPartnerWartParam = m_dbEngine.CreateParameter();
				insertPartnerWartParam.ParameterName = "@PartnerWart";
				insertPartnerWartParam.SourceColumn  = "PartnerWart";
				insertCommand.Parameters.Add(insertPartnerWartParam);

				IDataParameter insertVisibleWartParam = m_dbEngine.CreateParameter();
				insertVisibleWartParam.ParameterName = "@VisibleWart";
				insertVisibleWartParam.SourceColumn  = "VisibleWart";
				insertCommand.Parameters.Add(insertVisibleWartParam);

				// Parameters are matched to columns only through the SourceColumn strings, so a
				// misspelled string here is not caught when the code compiles. It surfaces only at
				// run time, when the rows are written.
				IDataParameter insertSexualActiveParam = m_dbEngine.CreateParameter();
				insertSexualActiveParam.ParameterName = "@SexualActive";
				insertSexualActiveParam.SourceColumn  = "SexualActive";
				insertCommand.Parameters.Add(insertSexualActiveParam);

				IDataParameter insertNewPartner3monthParam = m_dbEngine.CreateParameter();
				insertNewPartner3monthParam.ParameterName = "@NewPartner3month";
				insertNewPartner3monthParam.SourceColumn  = "NewPartner3month";
				insertCommand.Parameters.Add(insertNewPartner3monthParam);

				IDataParameter insertHisSexAbuseParam = m_dbEngine.CreateParameter();
				insertHisSexAbuseParam.ParameterName = "@HisSexAbuse";
				insertHisSexAbuseParam.SourceColumn  = "HisSexAbuse";
				insertCommand.Parameters.Add(insertHisSexAbuseParam);

				IDataParameter insertPriorDESfetalParam = m_dbEngine.CreateParameter();
				insertPriorDESfetalParam.ParameterName = "@PriorDESfetal";
				insertPriorDESfetalParam.SourceColumn  = "PriorDESfetal";
				insertCommand.Parameters.Add(insertPriorDESfetalParam);

				IDataParameter insertSexualPartnerParam = m_dbEngine.CreateParameter();
				insertSexualPartnerParam.ParameterName = "@SexualPartner";
				insertSexualPartnerParam.SourceColumn  = "SexualPartner";
				insertCommand.Parameters.Add(insertSexualPartnerParam);

				IDataParameter insertFirstSexAgeParam = m_dbEngine.CreateParameter();
				insertFirstSexAgeParam.ParameterName = "@FirstSexAge";
				insertFirstSexAgeParam.SourceColumn  = "FirstSexAge";
				insertCommand.Parameters.Add(insertFirstSexAgeParam);

				// This flag column and the note column after it are independent parameters.
				// Nothing in this mapping requires the note to be empty when the flag is unset, or
				// the reverse.
				IDataParameter insertPersonHisCancerParam = m_dbEngine.CreateParameter();
				insertPersonHisCancerParam.ParameterName = "@PersonHisCancer";
				insertPersonHisCancerParam.SourceColumn  = "PersonHisCancer";
				insertCommand.Parameters.Add(insertPersonHisCancerParam);

				IDataParameter insertPersonHisCancerNoteParam = m_dbEngine.CreateParameter();
				insertPersonHisCancerNoteParam.ParameterName = "@PersonHisCancerNote";
				insertPersonHisCancerNoteParam.SourceColumn  = "PersonHisCancerNote";
				insertCommand.Parameters.Add(insertPersonHisCancerNoteParam);

				// The family flag and note pair is handled the same way as the personal pair
				// above, each value copied from its own column.
				IDataParameter insertFamilyHisCancerParam = m_dbEngine.CreateParameter();
				insertFamilyHisCancerParam.ParameterName = "@FamilyHisCancer";
				insertFamilyHisCancerParam.SourceColumn  = "FamilyHisCancer";
				insertCommand.Parameters.Add(insertFamilyHisCancerParam);

				IDataParameter insertFamilyHisCancerNoteParam = m_dbEngine.CreateParameter();
				insertFamilyHisCancerNoteParam.ParameterName = "@FamilyHisCancerNote";
				insertFamilyHisCancerNoteParam.SourceColumn  = "FamilyHisCancerNote";
				insertCommand.Parameters.Add(insertFamilyHisCancerNoteParam);

				// The b-prefixed columns in this stretch are mapped exactly like the text columns.
				// Their type on the wire is left to the provider and the row's DataColumn type.
				IDataParameter insertbPapSmearRepeatParam = m_dbEngine.CreateParameter();
				insertbPapSmearRepeatParam.ParameterName = "@bPapSmearRepeat";
				insertbPapSmearRepeatParam.SourceColumn  = "bPapSmearRepeat";
				insertCommand.Parameters.Add(insertbPapSmearRepeatParam);

				IDataParameter insertbEndocervicalDoneParam = m_dbEngine.CreateParameter();
				insertbEndocervicalDoneParam.ParameterName = "@bEndocervicalDone";
				insertbEndocervicalDoneParam.SourceColumn  = "bEndocervicalDone";
				insertCommand.Parameters.Add(insertbEndocervicalDoneParam);

				IDataParameter insertbBiopsyTakenParam = m_dbEngine.CreateParameter();
				insertbBiopsyTakenParam.ParameterName = "@bBiopsyTaken";
				insertbBiopsyTakenParam.SourceColumn  = "bBiopsyTaken";
				insertCommand.Parameters.Add(insertbBiopsyTakenParam);

				IDataParameter insertbCultureTakenParam = m_dbEngine.CreateParameter();
				insertbCultureTakenParam.ParameterName = "@bCultureTaken";
				insertbCultureTakenParam.SourceColumn  = "bCultureTaken";
				insertCommand.Parameters.Add(insertbCultureTakenParam);

				IDataParameter insertbEntireLesionSeenParam = m_dbEngine.CreateParameter();
				insertbEntireLesionSeenParam.ParameterName = "@bEntireLesionSeen";
				insertbEntireLesionSeenParam.SourceColumn  = "bEntireLesionSeen";
				insertCommand.Parameters.Add(insertbEntireLesionSeenParam);

				IDataParameter insertbEntireSquamoParam = m_dbEngine.CreateParameter();
				insertbEntireSquamoParam.ParameterName = "@bEntireSquamo";
				insertbEntireSquamoParam.SourceColumn  = "bEntireSquamo";
				insertCommand.Parameters.Add(insertbEntireSquamoParam);

				IDataParameter insertbHPVstudyParam = m_dbEngine.CreateParameter();
				insertbHPVstudyParam.ParameterName = "@bHPVstudy";
				insertbHPVstudyParam.SourceColumn  = "bHPVstudy";
				insertCommand.Parameters.Add(insertbHPVstudyParam);

				// Impression, Cytology and Histology are sent as they stand in the row; any coding
				// or length rules for these values are not enforced in this method.
				IDataParameter insertImpressionParam = m_dbEngine.CreateParameter();
				insertImpressionParam.ParameterName = "@Impression";
				insertImpressionParam.SourceColumn  = "Impression";
				insertCommand.Parameters.Add(insertImpressionParam);

				IDataParameter insertCytologyParam = m_dbEngine.CreateParameter();
				insertCytologyParam.ParameterName = "@Cytology";
				insertCytologyParam.SourceColumn  = "Cytology";
				insertCommand.Parameters.Add(insertCytologyParam);

				IDataParameter insertHistologyParam = m_dbEngine.CreateParameter();
				insertHistologyParam.ParameterName = "@Histology";
				insertHistologyParam.SourceColumn  = "Histology";
				insertCommand.Parameters.Add(insertHistologyParam);

				IDataParameter insertPathologyCommentParam = m_dbEngine.CreateParameter();
				insertPathologyCommentParam.ParameterName = "@PathologyComment";
				insertPathologyCommentParam.SourceColumn  = "PathologyComment";
				insertCommand.Parameters.Add(insertPathologyCommentParam);

				// The b-prefixed columns from here through bHyterectomy are each an independent
				// input. The code does not make them mutually exclusive, so any combination in the
				// row is passed through.
				IDataParameter insertbRepeatScreenParam = m_dbEngine.CreateParameter();
				insertbRepeatScreenParam.ParameterName = "@bRepeatScreen";
				insertbRepeatScreenParam.SourceColumn  = "bRepeatScreen";
				insertCommand.Parameters.Add(insertbRepeatScreenParam);

				IDataParameter insertbRepeatColposcopyParam = m_dbEngine.CreateParameter();
				insertbRepeatColposcopyParam.ParameterName = "@bRepeatColposcopy";
				insertbRepeatColposcopyParam.SourceColumn  = "bRepeatColposcopy";
				insertCommand.Parameters.Add(insertbRepeatColposcopyParam);

				IDataParameter insertbLeepParam = m_dbEngine.CreateParameter();
				insertbLeepParam.ParameterName = "@bLeep";
				insertbLeepParam.SourceColumn  = "bLeep";
				insertCommand.Parameters.Add(insertbLeepParam);

				IDataParameter insertbLaserAblationParam = m_dbEngine.CreateParameter();
				insertbLaserAblationParam.ParameterName = "@bLaserAblation";
				insertbLaserAblationParam.SourceColumn  = "bLaserAblation";
				insertCommand.Parameters.Add(insertbLaserAblationParam);

				IDataParameter insertbCryoAblationParam = m_dbEngine.CreateParameter();
				insertbCryoAblationParam.ParameterName = "@bCryoAblation";
				insertbCryoAblationParam.SourceColumn  = "bCryoAblation";
				insertCommand.Parameters.Add(insertbCryoAblationParam);

				IDataParameter insertbLaserConizationParam = m_dbEngine.CreateParameter();
				insertbLaserConizationParam.ParameterName = "@bLaserConization";
				insertbLaserConizationParam.SourceColumn  = "bLaserConization";
				insertCommand.Parameters.Add(insertbLaserConizationParam);

				IDataParameter insertbKnifeConizationParam = m_dbEngine.CreateParameter();
				insertbKnifeConizationParam.ParameterName = "@bKnifeConization";
				insertbKnifeConizationParam.SourceColumn  = "bKnifeConization";
				insertCommand.Parameters.Add(insertbKnifeConizationParam);

				IDataParameter insertbHyterectomyParam = m_dbEngine.CreateParameter();
				insertbHyterectomyParam.ParameterName = "@bHyterectomy";
				insertbHyterectomyParam.SourceColumn  = "bHyterectomy";
				insertCommand.Parameters.Add(insertbHyterectomyParam);

				// Recommend and Comment are plain inputs like the rest. Their position in this
				// list must stay the same as in the update list if position-based binding is ever
				// relied on.
				IDataParameter insertRecommendParam = m_dbEngine.CreateParameter();
				insertRecommendParam.ParameterName = "@Recommend";
				insertRecommendParam.SourceColumn  = "Recommend";
				insertCommand.Parameters.Add(insertRecommendParam);

				IDataParameter insertCommentParam = m_dbEngine.CreateParameter();
				insertCommentParam.ParameterName = "@Comment";
				insertCommentParam.SourceColumn  = "Comment";
				insertCommand.Parameters.Add(insertCommentParam);

				// The bHpv columns that follow are sent one per parameter. The separate HPV column
				// mapped earlier and these flags are not cross-checked here.
				IDataParameter insertbHpvDnaParam = m_dbEngine.CreateParameter();
				insertbHpvDnaParam.ParameterName = "@bHpvDna";
				insertbHpvDnaParam.SourceColumn  = "bHpvDna";
				insertCommand.Parameters.Add(insertbHpvDnaParam);

				IDataParameter insertbHpv16Param = m_dbEngine.CreateParameter();
				insertbHpv16Param.ParameterName = "@bHpv16";
				insertbHpv16Param.SourceColumn  = "bHpv16";
				insertCommand.Parameters.Add(insertbHpv16Param);

				IDataParameter insertbHpv18Param = m_dbEngine.CreateParameter();
				insertbHpv18Param.ParameterName = "@bHpv18";
				insertbHpv18Param.SourceColumn  = "bHpv18";
				insertCommand.Parameters.Add(insertbHpv18Param);

				IDataParameter insertbHpvOthersHighRiskParam = m_dbEngine.CreateParameter();
				insertbHpvOthersHighRiskParam.ParameterName = "@bHpvOthersHighRisk";
				insertbHpvOthersHighRiskParam.SourceColumn  = "bHpvOthersHighRisk";
				insertCommand.Parameters.Add(insertbHpvOthersHighRiskParam);

				// The remark column is sent even when bHpvOthersHighRisk is unset in the row. No
				// condition in this method skips a parameter based on another value.
				IDataParameter insertOthersHighRiskRemarkParam = m_dbEngine.CreateParameter();
				insertOthersHighRiskRemarkParam.ParameterName = "@OthersHighRiskRemark";
				insertOthersHighRiskRemarkParam.SourceColumn  = "OthersHighRiskRemark";
				insertCommand.Parameters.Add(insertOthersHighRiskRemarkParam);

				IDataParameter insertbHpvLowRiskParam = m_dbEngine.CreateParameter();
				insertbHpvLowRiskParam.ParameterName = "@bHpvLowRisk";
				insertbHpvLowRiskParam.SourceColumn  = "bHpvLowRisk";
				insertCommand.Parameters.Add(insertbHpvLowRiskParam);

				IDataParameter insertHistoryOfHpvVaccineParam = m_dbEngine.CreateParameter();
				insertHistoryOfHpvVaccineParam.ParameterName = "@HistoryOfHpvVaccine";
				insertHistoryOfHpvVaccineParam.SourceColumn  = "HistoryOfHpvVaccine";
				insertCommand.Parameters.Add(insertHistoryOfHpvVaccineParam);

				// BiopsyTakenPcs and BiopsyTakenAt are separate from the bBiopsyTaken flag mapped
				// earlier. All three reach the procedure regardless of each other's values.
				IDataParameter insertBiopsyTakenPcsParam = m_dbEngine.CreateParameter();
				insertBiopsyTakenPcsParam.ParameterName = "@BiopsyTakenPcs";
				insertBiopsyTakenPcsParam.SourceColumn  = "BiopsyTakenPcs";
				insertCommand.Parameters.Add(insertBiopsyTakenPcsParam);

				IDataParameter insertBiopsyTakenAtParam = m_dbEngine.CreateParameter();
				insertBiopsyTakenAtParam.ParameterName = "@BiopsyTakenAt";
				insertBiopsyTakenAtParam.SourceColumn  = "BiopsyTakenAt";
				insertCommand.Parameters.Add(insertBiopsyTakenAtParam);

				IDataParameter insertbEndometrialBiopsyTakenParam = m_dbEngine.CreateParameter();
				insertbEndometrialBiopsyTakenParam.ParameterName = "@bEndometrialBiopsyTaken";
				insertbEndometrialBiopsyTakenParam.SourceColumn  = "bEndometrialBiopsyTaken";
				insertCommand.Parameters.Add(insertbEndometrialBiopsyTakenParam);

				IDataParameter insertbProcedureLeepParam = m_dbEngine.CreateParameter();
				insertbProcedureLeepParam.ParameterName = "@bProcedureLeep";
				insertbProcedureLeepParam.SourceColumn  = "bProcedureLeep";
				insertCommand.Parameters.Add(insertbProcedureLeepParam);

				// The bImp flag group runs through bImpOthers and is followed by its free-text
				// ImpOthersRemark; as elsewhere, flag and remark are mapped without any link
				// between them.
				IDataParameter insertbImpNormalColpoFindParam = m_dbEngine.CreateParameter();
				insertbImpNormalColpoFindParam.ParameterName = "@bImpNormalColpoFind";
				insertbImpNormalColpoFindParam.SourceColumn  = "bImpNormalColpoFind";
				insertCommand.Parameters.Add(insertbImpNormalColpoFindParam);

				IDataParameter insertbImpLowGradeLesionParam = m_dbEngine.CreateParameter();
				insertbImpLowGradeLesionParam.ParameterName = "@bImpLowGradeLesion";
				insertbImpLowGradeLesionParam.SourceColumn  = "bImpLowGradeLesion";
				insertCommand.Parameters.Add(insertbImpLowGradeLesionParam);

				IDataParameter insertbImpHighGradeLesionParam = m_dbEngine.CreateParameter();
				insertbImpHighGradeLesionParam.ParameterName = "@bImpHighGradeLesion";
				insertbImpHighGradeLesionParam.SourceColumn  = "bImpHighGradeLesion";
				insertCommand.Parameters.Add(insertbImpHighGradeLesionParam);

				IDataParameter insertbImpInvasiveLesionParam = m_dbEngine.CreateParameter();
				insertbImpInvasiveLesionParam.ParameterName = "@bImpInvasiveLesion";
				insertbImpInvasiveLesionParam.SourceColumn  = "bImpInvasiveLesion";
				insertCommand.Parameters.Add(insertbImpInvasiveLesionParam);

				IDataParameter insertbImpPolypParam = m_dbEngine.CreateParameter();
				insertbImpPolypParam.ParameterName = "@bImpPolyp";
				insertbImpPolypParam.SourceColumn  = "bImpPolyp";
				insertCommand.Parameters.Add(insertbImpPolypParam);

				IDataParameter insertbImpCervicitisParam = m_dbEngine.CreateParameter();
				insertbImpCervicitisParam.ParameterName = "@bImpCervicitis";
				insertbImpCervicitisParam.SourceColumn  = "bImpCervicitis";
				insertCommand.Parameters.Add(insertbImpCervicitisParam);

				IDataParameter insertbImpCondylomaParam = m_dbEngine.CreateParameter();
				insertbImpCondylomaParam.ParameterName = "@bImpCondyloma";
				insertbImpCondylomaParam.SourceColumn  = "bImpCondyloma";
				insertCommand.Parameters.Add(insertbImpCondylomaParam);

				IDataParameter insertbImpInadequateColpoFindParam = m_dbEngine.CreateParameter();
				insertbImpInadequateColpoFindParam.ParameterName = "@bImpInadequateColpoFind";
				insertbImpInadequateColpoFindParam.SourceColumn  = "bImpInadequateColpoFind";
				insertCommand.Parameters.Add(insertbImpInadequateColpoFindParam);

				IDataParameter insertbImpOthersParam = m_dbEngine.CreateParameter();
				insertbImpOthersParam.ParameterName = "@bImpOthers";
				insertbImpOthersParam.SourceColumn  = "bImpOthers";
				insertCommand.Parameters.Add(insertbImpOthersParam);

				IDataParameter insertImpOthersRemarkParam = m_dbEngine.CreateParameter();
				insertImpOthersRemarkParam.ParameterName = "@ImpOthersRemark";
				insertImpOthersRemarkParam.SourceColumn  = "ImpOthersRemark";
				insertCommand.Parameters.Add(insertImpOthersRemarkParam);

				// Last insert parameter. New columns added after it should also be added after the
				// last update parameter, so that the two lists keep the same shape apart from the
				// order of the two id parameters at the top.
				IDataParameter insertPhysicianAssistIDParam = m_dbEngine.CreateParameter();
				insertPhysicianAssistIDParam.ParameterName = "@PhysicianAssistID";
				insertPhysicianAssistIDParam.SourceColumn  = "PhysicianAssistID";
				insertCommand.Parameters.Add(insertPhysicianAssistIDParam);

				// #2 creates a update command ("Update_PatientLogDetail")
				//   and assigns the parameters for the command
				IDbCommand updateCommand = m_dbEngine.CreateCommand("Update_PatientLogDetail");

				// Update key parameter. Unlike its insert counterpart it sets no Direction, so it
				// is an input taken from the row's PatientLogDetail_Id, and the update procedure
				// cannot hand back a changed key through it.
				IDataParameter updatePatientLogDetailParam = m_dbEngine.CreateParameter();	
				updatePatientLogDetailParam.ParameterName = "@PatientLogDetail_id";	
				// The row being updated must already hold its key, normally the value written back
				// from an earlier insert, so that the procedure can find the matching record.
				updatePatientLogDetailParam.SourceColumn  = "PatientLogDetail_Id";	
				updateCommand.Parameters.Add(updatePatientLogDetailParam);

				// InstallUnit_id comes before PatientLog_id here, the reverse of the insert list;
				// named binding makes this order irrelevant, positional binding would not.
				IDataParameter updateInstallUnitParam = m_dbEngine.CreateParameter();	
				updateInstallUnitParam.ParameterName = "@InstallUnit_id";	
				updateInstallUnitParam.SourceColumn  = "InstallUnit_id";
				updateCommand.Parameters.Add(updateInstallUnitParam);

				IDataParameter updatePatientLogParam = m_dbEngine.CreateParameter();	
				updatePatientLogParam.ParameterName = "@PatientLog_id";	
				updatePatientLogParam.SourceColumn  = "PatientLog_Id";	
				updateCommand.Parameters.Add(updatePatientLogParam);

				// From VisitDateTime on, the update list mirrors the insert list one for one, with
				// the same names, the same columns and no DbType, so the procedure receives every
				// column on every update, changed or not.
				IDataParameter updateVisitDateTimeParam = m_dbEngine.CreateParameter();	
				updateVisitDateTimeParam.ParameterName = "@VisitDateTime";	
				updateVisitDateTimeParam.SourceColumn  = "VisitDateTime";	
				updateCommand.Parameters.Add(updateVisitDateTimeParam);

				IDataParameter updateReferByParam = m_dbEngine.CreateParameter();	
				updateReferByParam.ParameterName = "@ReferBy";	
				updateReferByParam.SourceColumn  = "ReferBy";	
				updateCommand.Parameters.Add(updateReferByParam);

				IDataParameter updateReasonForVisitParam = m_dbEngine.CreateParameter();	
				updateReasonForVisitParam.ParameterName = "@ReasonForVisit";	
				updateReasonForVisitParam.SourceColumn  = "ReasonForVisit";	
				updateCommand.Parameters.Add(updateReasonForVisitParam);

				IDataParameter updateProblemAreaParam = m_dbEngine.CreateParameter();	
				updateProblemAreaParam.ParameterName = "@ProblemArea";	
				updateProblemAreaParam.SourceColumn  = "ProblemArea";	
				updateCommand.Parameters.Add(updateProblemAreaParam);

				IDataParameter updateLastMenStrualDateParam = m_dbEngine.CreateParameter();	
				updateLastMenStrualDateParam.ParameterName = "@LastMenStrualDate";	
				updateLastMenStrualDateParam.SourceColumn  = "LastMenStrualDate";	
				updateCommand.Parameters.Add(updateLastMenStrualDateParam);

				// As in the insert command, the date and its unknown flag are sent together and
				// neither overrides the other in this code.
				IDataParameter updatebUnknowLastMenDateParam = m_dbEngine.CreateParameter();	
				updatebUnknowLastMenDateParam.ParameterName = "@bUnknowLastMenDate";	
				updatebUnknowLastMenDateParam.SourceColumn  = "bUnknowLastMenDate";	
				updateCommand.Parameters.Add(updatebUnknowLastMenDateParam);

				IDataParameter updateMenoPauseParam = m_dbEngine.CreateParameter();	
				updateMenoPauseParam.ParameterName = "@MenoPause";	
				updateMenoPauseParam.SourceColumn  = "MenoPause";	
				updateCommand.Parameters.Add(updateMenoPauseParam);

				IDataParameter updateCesareanSectionParam = m_dbEngine.CreateParameter();	
				updateCesareanSectionParam.ParameterName = "@CesareanSection";	
				updateCesareanSectionParam.SourceColumn  = "CesareanSection";	
				updateCommand.Parameters.Add(updateCesareanSectionParam);

				IDataParameter updatePregnantWeekParam = m_dbEngine.CreateParameter();	
				updatePregnantWeekParam.ParameterName = "@PregnantWeek";	
				updatePregnantWeekParam.SourceColumn  = "PregnantWeek";	
				updateCommand.Parameters.Add(updatePregnantWeekParam);

				IDataParameter updateVaginalDeliveryParam = m_dbEngine.CreateParameter();	
				updateVaginalDeliveryParam.ParameterName = "@VaginalDelivery";	
				updateVaginalDeliveryParam.SourceColumn  = "VaginalDelivery";	
				updateCommand.Parameters.Add(updateVaginalDeliveryParam);

				IDataParameter updateContraceptionParam = m_dbEngine.CreateParameter();	
				updateContraceptionParam.ParameterName = "@Contraception";	
				updateContraceptionParam.SourceColumn  = "Contraception";	
				updateCommand.Parameters.Add(updateContraceptionParam);

				IDataParameter updateChlamydiaParam = m_dbEngine.CreateParameter();	
				updateChlamydiaParam.ParameterName = "@Chlamydia";	
				updateChlamydiaParam.SourceColumn  = "Chlamydia";	
				updateCommand.Parameters.Add(updateChlamydiaParam);

				IDataParameter updateCondylomaAcuminateParam = m_dbEngine.CreateParameter();	
				updateCondylomaAcuminateParam.ParameterName = "@CondylomaAcuminate";	
				updateCondylomaAcuminateParam.SourceColumn  = "CondylomaAcuminate";	
				updateCommand.Parameters.Add(updateCondylomaAcuminateParam);

				IDataParameter updateGononheaParam = m_dbEngine.CreateParameter();	
				updateGononheaParam.ParameterName = "@Gononhea";	
				updateGononheaParam.SourceColumn  = "Gononhea";	
				updateCommand.Parameters.Add(updateGononheaParam);

				IDataParameter updateHerpesParam = m_dbEngine.CreateParameter();	
				updateHerpesParam.ParameterName = "@Herpes";	
				updateHerpesParam.SourceColumn  = "Herpes";	
				updateCommand.Parameters.Add(updateHerpesParam);

				IDataParameter updateHIVParam = m_dbEngine.CreateParameter();	
				updateHIVParam.ParameterName = "@HIV";	
				updateHIVParam.SourceColumn  = "HIV";	
				updateCommand.Parameters.Add(updateHIVParam);

				IDataParameter updateHPVParam = m_dbEngine.CreateParameter();	
				updateHPVParam.ParameterName = "@HPV";	
				updateHPVParam.SourceColumn  = "HPV";	
				updateCommand.Parameters.Add(updateHPVParam);

				IDataParameter updateSyphilisParam = m_dbEngine.CreateParameter();	
				updateSyphilisParam.ParameterName = "@Syphilis";	
				updateSyphilisParam.SourceColumn  = "Syphilis";	
				updateCommand.Parameters.Add(updateSyphilisParam);

				IDataParameter updateTrichomoniasisParam = m_dbEngine.CreateParameter();	
				updateTrichomoniasisParam.ParameterName = "@Trichomoniasis";	
				updateTrichomoniasisParam.SourceColumn  = "Trichomoniasis";	
				updateCommand.Parameters.Add(updateTrichomoniasisParam);

				// Same lowercase spelling as the insert block; the update procedure must declare a
				// parameter with this name as well.
				IDataParameter updateOthersStdParam = m_dbEngine.CreateParameter();	
				updateOthersStdParam.ParameterName = "@othersStd";	
				updateOthersStdParam.SourceColumn  = "othersStd";	
				updateCommand.Parameters.Add(updateOthersStdParam);

				IDataParameter updatePrevioustreatmentParam = m_dbEngine.CreateParameter();	
				updatePrevioustreatmentParam.ParameterName = "@Previoustreatment";	
				updatePrevioustreatmentParam.SourceColumn  = "Previoustreatment";	
				updateCommand.Parameters.Add(updatePrevioustreatmentParam);

				IDataParameter updateSpecialAlertParam = m_dbEngine.CreateParameter();	
				updateSpecialAlertParam.ParameterName = "@SpecialAlert";	
				updateSpecialAlertParam.SourceColumn  = "SpecialAlert";	
				updateCommand.Parameters.Add(updateSpecialAlertParam);

				IDataParameter updateSmokeParam = m_dbEngine.CreateParameter();	
				updateSmokeParam.ParameterName = "@Smoke";	
				updateSmokeParam.SourceColumn  = "Smoke";	
				updateCommand.Parameters.Add(updateSmokeParam);

				IDataParameter updatePartnerSmokerParam = m_dbEngine.CreateParameter();	
				updatePartnerSmokerParam.ParameterName = "@PartnerSmoker";	
				updatePartnerSmokerParam.SourceColumn  = "PartnerSmoker";	
				updateCommand.Parameters.Add(updatePartnerSmokerParam);

				IDataParameter updateHisGenitalWartParam = m_dbEngine.CreateParameter();	
				updateHisGenitalWartParam.ParameterName = "@HisGenitalWart";	
				updateHisGenitalWartParam.SourceColumn  = "HisGenitalWart";	
				updateCommand.Parameters.Add(updateHisGenitalWartParam);

				IDataParameter updatePartnerWartParam = m_dbEngine.CreateParameter();	
				updatePartnerWartParam.ParameterName = "@PartnerWart";	
				updatePartnerWartParam.SourceColumn  = "PartnerWart";	
				updateCommand.Parameters.Add(updatePartnerWartParam);

				IDataParameter updateVisibleWartParam = m_dbEngine.CreateParameter();	
				updateVisibleWartParam.ParameterName = "@VisibleWart";	
				updateVisibleWartParam.SourceColumn  = "VisibleWart";	
				updateCommand.Parameters.Add(updateVisibleWartParam);

				IDataParameter updateSexualActiveParam = m_dbEngine.CreateParameter();	
				updateSexualActiveParam.ParameterName = "@SexualActive";	
				updateSexualActiveParam.SourceColumn  = "SexualActive";	
				updateCommand.Parameters.Add(updateSexualActiveParam);

				IDataParameter updateNewPartner3monthParam = m_dbEngine.CreateParameter();	
				updateNewPartner3monthParam.ParameterName = "@NewPartner3month";	
				updateNewPartner3monthParam.SourceColumn  = "NewPartner3month";	
				updateCommand.Parameters.Add(updateNewPartner3monthParam);

				IDataParameter updateHisSexAbuseParam = m_dbEngine.CreateParameter();	
				updateHisSexAbuseParam.ParameterName = "@HisSexAbuse";	
				updateHisSexAbuseParam.SourceColumn  = "HisSexAbuse";	
				updateCommand.Parameters.Add(updateHisSexAbuseParam);

				IDataParameter updatePriorDESfetalParam = m_dbEngine.CreateParameter();	
				updatePriorDESfetalParam.ParameterName = "@PriorDESfetal";	
				updatePriorDESfetalParam.SourceColumn  = "PriorDESfetal";	
				updateCommand.Parameters.Add(updatePriorDESfetalParam);

				IDataParameter updateSexualPartnerParam = m_dbEngine.CreateParameter();	
				updateSexualPartnerParam.ParameterName = "@SexualPartner";	
				updateSexualPartnerParam.SourceColumn  = "SexualPartner";	
				updateCommand.Parameters.Add(updateSexualPartnerParam);

				IDataParameter updateFirstSexAgeParam = m_dbEngine.CreateParameter();	
				updateFirstSexAgeParam.ParameterName = "@FirstSexAge";	
				updateFirstSexAgeParam.SourceColumn  = "FirstSexAge";	
				updateCommand.Parameters.Add(updateFirstSexAgeParam);

				IDataParameter updatePersonHisCancerParam = m_dbEngine.CreateParameter();	
				updatePersonHisCancerParam.ParameterName = "@PersonHisCancer";	
				updatePersonHisCancerParam.SourceColumn  = "PersonHisCancer";	
				updateCommand.Parameters.Add(updatePersonHisCancerParam);

				// The note columns are updated together with their flags, so a row that changes
				// only the flag still sends the current note unchanged.
				IDataParameter updatePersonHisCancerNoteParam = m_dbEngine.CreateParameter();	
				updatePersonHisCancerNoteParam.ParameterName = "@PersonHisCancerNote";	
				updatePersonHisCancerNoteParam.SourceColumn  = "PersonHisCancerNote";	
				updateCommand.Parameters.Add(updatePersonHisCancerNoteParam);

				IDataParameter updateFamilyHisCancerParam = m_dbEngine.CreateParameter();	
				updateFamilyHisCancerParam.ParameterName = "@FamilyHisCancer";	
				updateFamilyHisCancerParam.SourceColumn  = "FamilyHisCancer";	
				updateCommand.Parameters.Add(updateFamilyHisCancerParam);

				IDataParameter updateFamilyHisCancerNoteParam = m_dbEngine.CreateParameter();	
				updateFamilyHisCancerNoteParam.ParameterName = "@FamilyHisCancerNote";	
				updateFamilyHisCancerNoteParam.SourceColumn  = "FamilyHisCancerNote";	
				updateCommand.Parameters.Add(updateFamilyHisCancerNoteParam);

				IDataParameter updatebPapSmearRepeatParam = m_dbEngine.CreateParameter();	
				updatebPapSmearRepeatParam.ParameterName = "@bPapSmearRepeat";	
				updatebPapSmearRepeatParam.SourceColumn  = "bPapSmearRepeat";	
				updateCommand.Parameters.Add(updatebPapSmearRepeatParam);

				IDataParameter updatebEndocervicalDoneParam = m_dbEngine.CreateParameter();	
				updatebEndocervicalDoneParam.ParameterName = "@bEndocervicalDone";	
				updatebEndocervicalDoneParam.SourceColumn  = "bEndocervicalDone";	
				updateCommand.Parameters.Add(updatebEndocervicalDoneParam);

				IDataParameter updatebBiopsyTakenParam = m_dbEngine.CreateParameter();	
				updatebBiopsyTakenParam.ParameterName = "@bBiopsyTaken";	
				updatebBiopsyTakenParam.SourceColumn  = "bBiopsyTaken";	
				updateCommand.Parameters.Add(updatebBiopsyTakenParam);

				IDataParameter updatebCultureTakenParam = m_dbEngine.CreateParameter();	
				updatebCultureTakenParam.ParameterName = "@bCultureTaken";	
				updatebCultureTakenParam.SourceColumn  = "bCultureTaken";	
				updateCommand.Parameters.Add(updatebCultureTakenParam);

				IDataParameter updatebEntireLesionSeenParam = m_dbEngine.CreateParameter();	
				updatebEntireLesionSeenParam.ParameterName = "@bEntireLesionSeen";	
				updatebEntireLesionSeenParam.SourceColumn  = "bEntireLesionSeen";	
				updateCommand.Parameters.Add(updatebEntireLesionSeenParam);

				IDataParameter updatebEntireSquamoParam = m_dbEngine.CreateParameter();	
				updatebEntireSquamoParam.ParameterName = "@bEntireSquamo";	
				updatebEntireSquamoParam.SourceColumn  = "bEntireSquamo";	
				updateCommand.Parameters.Add(updatebEntireSquamoParam);

				IDataParameter updatebHPVstudyParam = m_dbEngine.CreateParameter();	
				updatebHPVstudyParam.ParameterName = "@bHPVstudy";	
				updatebHPVstudyParam.SourceColumn  = "bHPVstudy";	
				updateCommand.Parameters.Add(updatebHPVstudyParam);

				IDataParameter updateImpressionParam = m_dbEngine.CreateParameter();	
				updateImpressionParam.ParameterName = "@Impression";	
				updateImpressionParam.SourceColumn  = "Impression";	
				updateCommand.Parameters.Add(updateImpressionParam);

				IDataParameter updateCytologyParam = m_dbEngine.CreateParameter();	
				updateCytologyParam.ParameterName = "@Cytology";	
				updateCytologyParam.SourceColumn  = "Cytology";	
				updateCommand.Parameters.Add(updateCytologyParam);

				IDataParameter updateHistologyParam = m_dbEngine.CreateParameter();	
				updateHistologyParam.ParameterName = "@Histology";	
				updateHistologyParam.SourceColumn  = "Histology";	
				updateCommand.Parameters.Add(updateHistologyParam);

				IDataParameter updatePathologyCommentParam = m_dbEngine.CreateParameter();	
				updatePathologyCommentParam.ParameterName = "@PathologyComment";	
				updatePathologyCommentParam.SourceColumn  = "PathologyComment";	
				updateCommand.Parameters.Add(updatePathologyCommentParam);

				// The treatment flags in the update command take the row's current values. This
				// method does not compare them with earlier values before sending them.
				IDataParameter updatebRepeatScreenParam = m_dbEngine.CreateParameter();	
				updatebRepeatScreenParam.ParameterName = "@bRepeatScreen";	
				updatebRepeatScreenParam.SourceColumn  = "bRepeatScreen";	
				updateCommand.Parameters.Add(updatebRepeatScreenParam);

				IDataParameter updatebRepeatColposcopyParam = m_dbEngine.CreateParameter();	
				updatebRepeatColposcopyParam.ParameterName = "@bRepeatColposcopy";	
				updatebRepeatColposcopyParam.SourceColumn  = "bRepeatColposcopy";	
				updateCommand.Parameters.Add(updatebRepeatColposcopyParam);

				IDataParameter updatebLeepParam = m_dbEngine.CreateParameter();	
				updatebLeepParam.ParameterName = "@bLeep";	
				updatebLeepParam.SourceColumn  = "bLeep";	
				updateCommand.Parameters.Add(updatebLeepParam);

				IDataParameter updatebLaserAblationParam = m_dbEngine.CreateParameter();	
				updatebLaserAblationParam.ParameterName = "@bLaserAblation";	
				updatebLaserAblationParam.SourceColumn  = "bLaserAblation";	
				updateCommand.Parameters.Add(updatebLaserAblationParam);

				IDataParameter updatebCryoAblationParam = m_dbEngine.CreateParameter();	
				updatebCryoAblationParam.ParameterName = "@bCryoAblation";	
				updatebCryoAblationParam.SourceColumn  = "bCryoAblation";	
				updateCommand.Parameters.Add(updatebCryoAblationParam);

				IDataParameter updatebLaserConizationParam = m_dbEngine.CreateParameter();	
				updatebLaserConizationParam.ParameterName = "@bLaserConization";	
				updatebLaserConizationParam.SourceColumn  = "bLaserConization";	
				updateCommand.Parameters.Add(updatebLaserConizationParam);

				IDataParameter updatebKnifeConizationParam = m_dbEngine.CreateParameter();	
				updatebKnifeConizationParam.ParameterName = "@bKnifeConization";	
				updatebKnifeConizationParam.SourceColumn  = "bKnifeConization";	
				updateCommand.Parameters.Add(updatebKnifeConizationParam);

				IDataParameter updatebHyterectomyParam = m_dbEngine.CreateParameter();	
				updatebHyterectomyParam.ParameterName = "@bHyterectomy";	
				updatebHyterectomyParam.SourceColumn  = "bHyterectomy";	
				updateCommand.Parameters.Add(updatebHyterectomyParam);

				IDataParameter updateRecommendParam = m_dbEngine.CreateParameter();	
				updateRecommendParam.ParameterName = "@Recommend";	
				updateRecommendParam.SourceColumn  = "Recommend";	
				updateCommand.Parameters.Add(updateRecommendParam);

				IDataParameter updateCommentParam = m_dbEngine.CreateParameter();	
				updateCommentParam.ParameterName = "@Comment";	
				updateCommentParam.SourceColumn  = "Comment";	
				updateCommand.Parameters.Add(updateCommentParam);

				IDataParameter updatebHpvDnaParam = m_dbEngine.CreateParameter();	
				updatebHpvDnaParam.ParameterName = "@bHpvDna";	
				updatebHpvDnaParam.SourceColumn  = "bHpvDna";	
				updateCommand.Parameters.Add(updatebHpvDnaParam);

				IDataParameter updatebHpv16Param = m_dbEngine.CreateParameter();	
				updatebHpv16Param.ParameterName = "@bHpv16";	
				updatebHpv16Param.SourceColumn  = "bHpv16";	
				updateCommand.Parameters.Add(updatebHpv16Param);

				IDataParameter updatebHpv18Param = m_dbEngine.CreateParameter();	
				updatebHpv18Param.ParameterName = "@bHpv18";	
				updatebHpv18Param.SourceColumn  = "bHpv18";	
				updateCommand.Parameters.Add(updatebHpv18Param);

				IDataParameter updatebHpvOthersHighRiskParam = m_dbEngine.CreateParameter();	
				updatebHpvOthersHighRiskParam.ParameterName = "@bHpvOthersHighRisk";	
				updatebHpvOthersHighRiskParam.SourceColumn  = "bHpvOthersHighRisk";	
				updateCommand.Parameters.Add(updatebHpvOthersHighRiskParam);

				// The remark is always sent alongside the high-risk flag, even when the row leaves
				// it empty.
				IDataParameter updateOthersHighRiskRemarkParam = m_dbEngine.CreateParameter();	
				updateOthersHighRiskRemarkParam.ParameterName = "@OthersHighRiskRemark";	
				updateOthersHighRiskRemarkParam.SourceColumn  = "OthersHighRiskRemark";	
				updateCommand.Parameters.Add(updateOthersHighRiskRemarkParam);

				IDataParameter updatebHpvLowRiskParam = m_dbEngine.CreateParameter();	
				updatebHpvLowRiskParam.ParameterName = "@bHpvLowRisk";	
				updatebHpvLowRiskParam.SourceColumn  = "bHpvLowRisk";	
				updateCommand.Parameters.Add(updatebHpvLowRiskParam);

				IDataParameter updateHistoryOfHpvVaccineParam = m_dbEngine.CreateParameter();	
				updateHistoryOfHpvVaccineParam.ParameterName = "@HistoryOfHpvVaccine";	
				updateHistoryOfHpvVaccineParam.SourceColumn  = "HistoryOfHpvVaccine";	
				updateCommand.Parameters.Add(updateHistoryOfHpvVaccineParam);

				IDataParameter updateBiopsyTakenPcsParam = m_dbEngine.CreateParameter();	
				updateBiopsyTakenPcsParam.ParameterName = "@BiopsyTakenPcs";	
				updateBiopsyTakenPcsParam.SourceColumn  = "BiopsyTakenPcs";	
				updateCommand.Parameters.Add(updateBiopsyTakenPcsParam);

				IDataParameter updateBiopsyTakenAtParam = m_dbEngine.CreateParameter();	
				updateBiopsyTakenAtParam.ParameterName = "@BiopsyTakenAt";	
				updateBiopsyTakenAtParam.SourceColumn  = "BiopsyTakenAt";	
				updateCommand.Parameters.Add(updateBiopsyTakenAtParam);

				IDataParameter updatebEndometrialBiopsyTakenParam = m_dbEngine.CreateParameter();	
				updatebEndometrialBiopsyTakenParam.ParameterName = "@bEndometrialBiopsyTaken";	
				updatebEndometrialBiopsyTakenParam.SourceColumn  = "bEndometrialBiopsyTaken";	
				updateCommand.Parameters.Add(updatebEndometrialBiopsyTakenParam);

				IDataParameter updatebProcedureLeepParam = m_dbEngine.CreateParameter();	
				updatebProcedureLeepParam.ParameterName = "@bProcedureLeep";	
				updatebProcedureLeepParam.SourceColumn  = "bProcedureLeep";	
				updateCommand.Parameters.Add(updatebProcedureLeepParam);

				IDataParameter updatebImpNormalColpoFindParam = m_dbEngine.CreateParameter();	
				updatebImpNormalColpoFindParam.ParameterName = "@bImpNormalColpoFind";	
				updatebImpNormalColpoFindParam.SourceColumn  = "bImpNormalColpoFind";	
				updateCommand.Parameters.Add(updatebImpNormalColpoFindParam);

				IDataParameter updatebImpLowGradeLesionParam = m_dbEngine.CreateParameter();	
				updatebImpLowGradeLesionParam.ParameterName = "@bImpLowGradeLesion";	
				updatebImpLowGradeLesionParam.SourceColumn  = "bImpLowGradeLesion";	
				updateCommand.Parameters.Add(updatebImpLowGradeLesionParam);

				IDataParameter updatebImpHighGradeLesionParam = m_dbEngine.CreateParameter();	
				updatebImpHighGradeLesionParam.ParameterName = "@bImpHighGradeLesion";	
				updatebImpHighGradeLesionParam.SourceColumn  = "bImpHighGradeLesion";	
				updateCommand.Parameters.Add(updatebImpHighGradeLesionParam);

				IDataParameter updatebImpInvasiveLesionParam = m_dbEngine.CreateParameter();	
				updatebImpInvasiveLesionParam.ParameterName = "@bImpInvasiveLesion";	
				updatebImpInvasiveLesionParam.SourceColumn  = "bImpInvasiveLesion";	
				updateCommand.Parameters.Add(updatebImpInvasiveLesionParam);

				IDataParameter updatebImpPolypParam = m_dbEngine.CreateParameter();	
				updatebImpPolypParam.ParameterName = "@bImpPolyp";	
				updatebImpPolypParam.SourceColumn  = "bImpPolyp";	
				updateCommand.Parameters.Add(updatebImpPolypParam);

				IDataParameter updatebImpCervicitisParam = m_dbEngine.CreateParameter();	
				updatebImpCervicitisParam.ParameterName = "@bImpCervicitis";	
				updatebImpCervicitisParam.SourceColumn  = "bImpCervicitis";	
				updateCommand.Parameters.Add(updatebImpCervicitisParam);

				IDataParameter updatebImpCondylomaParam = m_dbEngine.CreateParameter();	
				updatebImpCondylomaParam.ParameterName = "@bImpCondyloma";	
				updatebImpCondylomaParam.SourceColumn  = "bImpCondyloma";	
				updateCommand.Parameters.Add(updatebImpCondylomaParam);

				IDataParameter updatebImpInadequateColpoFindParam = m_dbEngine.CreateParameter();	
				updatebImpInadequateColpoFindParam.ParameterName = "@bImpInadequateColpoFind";	
				updatebImpInadequateColpoFindParam.SourceColumn  = "bImpInadequateColpoFind";	
				updateCommand.Parameters.Add(updatebImpInadequateColpoFindParam);

				IDataParameter updatebImpOthersParam = m_dbEngine.CreateParameter();	
				updatebImpOthersParam.ParameterName = "@bImpOthers";	
				updatebImpOthersParam.SourceColumn  = "bImpOthers";	
				updateCommand.Parameters.Add(updatebImpOthersParam);

				// The remark for bImpOthers is updated unconditionally, like every other column in
				// this list.
				IDataParameter updateImpOthersRemarkParam = m_dbEngine.CreateParameter();	
				updateImpOthersRemarkParam.ParameterName = "@ImpOthersRemark";	
				updateImpOthersRemarkParam.SourceColumn  = "ImpOthersRemark";	
				updateCommand.Parameters.Add(updateImpOthersRemarkParam);

				// Last update parameter, matching the last insert parameter. Keeping both lists
				// ending with the same column makes a missing mirror block easy to spot.
				IDataParameter updatePhysicianAssistIDParam = m_dbEngine.CreateParameter();	
				updatePhysicianAssistIDParam.ParameterName = "@PhysicianAssistID";	
				updatePhysicianAssistIDParam.SourceColumn  = "PhysicianAssistID";	
				updateCommand.Parameters.Add(updatePhysicianAssistIDParam);

				// #3 creates a delete command ("Delete_PatientLogDetail")
				//   and assigns the parameters for the command
				IDbCommand deleteCommand = m_dbEngine.CreateCommand("Delete_PatientLogDetail");
				// The delete command needs only the key, so a single parameter variable is
				// declared and filled in the lines below.
				IDataParameter DeleteParam;

				// Like the other inputs, this parameter keeps CreateParameter's default Direction
				// and DbType.
				DeleteParam = m_dbEngine.CreateParameter();			
				DeleteParam.ParameterName = "@PatientLogDetail_id";			
				DeleteParam.SourceColumn  = "PatientLogDetail_id";			
				// With one parameter, the delete procedure receives only the key; no other column
				// of a deleted row reaches it.
				deleteCommand.Parameters.Add(DeleteParam);


            // Hands the DataSet, the table name and the three commands to m_dbEngine. The table
            // name must match a table in ds, and the argument order is insert, update, then
            // delete. No try or catch surrounds the call, so any exception it throws leaves this
            // method without a return value and reaches the caller.
            m_dbEngine.Update(ds,"PatientLogDetail",insertCommand,updateCommand,deleteCommand);

            // Reads back the insert key parameter after all rows are processed. One parameter
            // object serves the whole call, so its Value holds the last value written to it; with
            // several added rows, only one id is returned. A null Value leaves i at 0.
            if( insertPatientLogDetailParam.Value!=null )
                i = (int)insertPatientLogDetailParam.Value;

            // Returns the reported key, or 0 when the output parameter held null after Update.
            return i;
        }
    }
}
