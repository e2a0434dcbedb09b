/*
 * Moves the image data in ImageList and ColpoAssessment through a copy-and-switch migration, and
 * also adds or alters database views and runs data fixes used in schema upgrades.
 * Copy_ImageIntoVariableBinary fills PicBin, Pic1Bin and Pic2Bin from the current picture columns.
 * Recheck_ImageVsVarBinForImagelistAndColoAsses then counts rows still not copied.
 * RenameColumnsToVarBin swaps the copies into the original names and keeps the originals as *_Old,
 * DeleteOldImageColumns drops those originals, and RenameColumnsToImage reverses the swap while
 * the *_Old columns still exist. The state checks and GetSamplingImages read column presence and
 * the Picture data type to tell which step the database has reached, while the remaining methods
 * each send one fixed SQL batch and report the outcome as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using DbEngine;
using System.Security.Permissions;
using System.Data.SqlTypes;

namespace DbAgent
{
    public partial class CDbAgent
    {

        /// <summary>
        /// Copies the old picture data into the Bin columns and returns a log of the steps that
        /// finished. It only touches rows whose Bin column is still NULL and whose source is not
        /// NULL. A second run after a full copy changes nothing, and a run that stopped part way
        /// picks up the remaining rows.
        /// </summary>
        public string Copy_ImageIntoVariableBinary()
        {
            IDbCommand cmdInsertNewImageList = m_dbEngine.CreateCommandTxt
            (
@"
	UPDATE ImageList
SET PicBin = Picture
WHERE PicBin IS NULL AND Picture IS NOT NULL;"
            );

            IDbCommand cmdInsertNewColpo = m_dbEngine.CreateCommandTxt
           (
@"
	UPDATE ColpoAssessment
SET Pic1Bin = pic1
WHERE Pic1Bin IS NULL AND pic1 IS NOT NULL;

UPDATE ColpoAssessment
SET Pic2Bin = pic2
WHERE Pic2Bin IS NULL AND pic2 IS NOT NULL;"
           );

            string log="";

            // The two updates run in order. If the ImageList update throws, the ColpoAssessment
            // update never runs and the returned text holds only the error. If the second update
            // fails, the error is followed by the ImageList success line.
            try
            {
                m_dbEngine.ExecuteNonQuery(cmdInsertNewImageList);
                log += "Copy Picture into new columns PicBin for ImageList table successfully.\n";

                m_dbEngine.ExecuteNonQuery(cmdInsertNewColpo);
                log += "Copy Pic1 and Pic2 into new columns Pic1Bin,Pic2Bin for ColpoAssessment table successfully.\n";

                return log;
            }
            catch (Exception ee) { return "Error: " + ee.Message + "\n\n"+log; }

        }

        /// <summary>
        /// Returns a one-row table with three counts of rows whose picture is set but whose Bin
        /// copy is still NULL. Each cross-joined subquery yields exactly one row, so the result
        /// always has one row. All three counts at zero means every row has been copied. The NOLOCK
        /// hints read without waiting on locks, so counts taken while updates run can include
        /// uncommitted changes.
        /// </summary>
        public DataTable Recheck_ImageVsVarBinForImagelistAndColoAsses()
        {
            string tsql = @"
SELECT 
    A.MissingImageList,
    B.MissingPic1,
    C.MissingPic2
FROM
    (SELECT COUNT(*) AS MissingImageList
     FROM ImageList WITH (NOLOCK)
     WHERE Picture IS NOT NULL AND PicBin IS NULL) A
CROSS JOIN
    (SELECT COUNT(*) AS MissingPic1
     FROM ColpoAssessment WITH (NOLOCK)
     WHERE Pic1 IS NOT NULL AND Pic1Bin IS NULL) B
CROSS JOIN
    (SELECT COUNT(*) AS MissingPic2
     FROM ColpoAssessment WITH (NOLOCK)
     WHERE Pic2 IS NOT NULL AND Pic2Bin IS NULL) C;

";
            return GetDataTable(tsql);
        }

        /// <summary>
        /// Lists every column of each table named ImageList, in any schema, and reports whether one
        /// of them is named PicBin. The match is an exact, case-sensitive string comparison, and an
        /// empty column list gives false.
        /// </summary>
        public bool CheckPicBinExists()
        {
            string tsql = @"
        SELECT COLUMN_NAME
        FROM INFORMATION_SCHEMA.COLUMNS
        WHERE TABLE_NAME = 'ImageList'
    ";

            DataTable dt = GetDataTable(tsql);

            bool colExists = false;

            // The loop has no break, so it reads every row even after a match; the result is the
            // same either way.
            foreach (DataRow row in dt.Rows)
            {
                if (row["COLUMN_NAME"].ToString() == "PicBin")
                    colExists = true;
            }
            return colExists;
        }

        // ✅ ตรวจว่าตาราง ImageList/ColpoAssessment มี column กลางที่เป็น Varbinary แล้วหรือยัง
        public bool HasVarBinColumns()
        {
            // Uses OR, so any one of the three Bin columns is enough to return true, even when the
            // other two are missing.
            return ColumnExists("ImageList", "PicBin")
                || ColumnExists("ColpoAssessment", "Pic1Bin")
                || ColumnExists("ColpoAssessment", "Pic2Bin");
        }

        // ✅ ตรวจว่า migration เดิมเสร็จแล้วหรือยัง
        // สังเกตจาก column เก่าที่เก็บไว้
        public bool HasOldImageColumns()
        {
            // Returns true as soon as any one *_Old column exists, so a switch that stopped part
            // way still counts as renamed. GetSamplingImages and DeleteOldImageColumns both branch
            // on this result.
            return ColumnExists("ImageList", "Picture_Old")
                || ColumnExists("ColpoAssessment", "Pic1_Old")
                || ColumnExists("ColpoAssessment", "Pic2_Old");
        }

        // ✅ เช็คสถานะ migration
        // Completed = column กลาง (PicBin/Pic1Bin/Pic2Bin) เป็น VARBINARY แล้ว
        public bool VarBinMigrationCompleted()
        {
            // Uses AND, so all three Bin columns must exist. RenameColumnsToVarBin renames them to
            // Picture, Pic1 and Pic2, and after that this check returns false.
            return ColumnExists("ImageList", "PicBin")
                && ColumnExists("ColpoAssessment", "Pic1Bin")
                && ColumnExists("ColpoAssessment", "Pic2Bin");
        }

        // ✅ BACKUP / SAFE SWITCH
        // เปลี่ยนจาก column ที่ใช้งานจริง เช่น PicBin
        // ให้กลายเป็น Picture_Old
        //
        // จากนั้น rename PicBin -> Picture
        public void RenameColumnsToVarBin()
        {
            // Each column pair takes two guarded renames, and their order matters. The original is
            // first moved to *_Old, which frees its name, so the next NOT EXISTS test passes and
            // the Bin column can take that name. A rename is skipped when its source is missing or
            // its target name is taken, so calling this again after a full switch does nothing.
            // Example: with Picture and PicBin present and no Picture_Old, Picture becomes
            // Picture_Old and then PicBin becomes Picture. If Picture_Old already exists, both
            // steps are skipped.
            ExecuteNonQuery(@"
        -- ImageList.Picture → Picture_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Picture' AND Object_ID = Object_ID('ImageList'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Picture_Old' AND Object_ID = Object_ID('ImageList'))
        BEGIN
            EXEC sp_rename 'ImageList.Picture', 'Picture_Old', 'COLUMN';
        END

        -- ImageList.PicBin → Picture
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'PicBin' AND Object_ID = Object_ID('ImageList'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Picture' AND Object_ID = Object_ID('ImageList'))
        BEGIN
            EXEC sp_rename 'ImageList.PicBin', 'Picture', 'COLUMN';
        END

        -- ColpoAssessment.Pic1 → Pic1_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic1' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic1_Old' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic1', 'Pic1_Old', 'COLUMN';
        END

        -- ColpoAssessment.Pic1Bin → Pic1
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic1Bin' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic1' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic1Bin', 'Pic1', 'COLUMN';
        END

        -- ColpoAssessment.Pic2 → Pic2_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic2' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic2_Old' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic2', 'Pic2_Old', 'COLUMN';
        END

        -- ColpoAssessment.Pic2Bin → Pic2
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic2Bin' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic2' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic2Bin', 'Pic2', 'COLUMN';
        END
    ");
        }

        // ✅ ROLLBACK
        // คืนค่าจาก *_Old กลับไป
        public void RenameColumnsToImage()
        {
            // Runs the switch backwards. The live column is first renamed back to its Bin name,
            // which frees the original name for the *_Old column. If the *_Old columns were
            // already dropped, the first rename of each pair still happens and the second finds
            // nothing. That leaves ImageList without a Picture column and ColpoAssessment without
            // Pic1 and Pic2.
            ExecuteNonQuery(@"
        -- ImageList.Picture → PicBin
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Picture' AND Object_ID = Object_ID('ImageList'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'PicBin' AND Object_ID = Object_ID('ImageList'))
        BEGIN
            EXEC sp_rename 'ImageList.Picture', 'PicBin', 'COLUMN';
        END

        -- ImageList.Picture_Old → Picture
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Picture_Old' AND Object_ID = Object_ID('ImageList'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Picture' AND Object_ID = Object_ID('ImageList'))
        BEGIN
            EXEC sp_rename 'ImageList.Picture_Old', 'Picture', 'COLUMN';
        END

        -- ColpoAssessment.Pic1 → Pic1Bin
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic1' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic1Bin' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic1', 'Pic1Bin', 'COLUMN';
        END

        -- ColpoAssessment.Pic1_Old → Pic1
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic1_Old' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic1' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic1_Old', 'Pic1', 'COLUMN';
        END

        -- ColpoAssessment.Pic2 → Pic2Bin
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic2' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic2Bin' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic2', 'Pic2Bin', 'COLUMN';
        END

        -- ColpoAssessment.Pic2_Old → Pic2
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic2_Old' AND Object_ID = Object_ID('ColpoAssessment'))
           AND NOT EXISTS (SELECT * FROM sys.columns 
                           WHERE Name = 'Pic2' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            EXEC sp_rename 'ColpoAssessment.Pic2_Old', 'Pic2', 'COLUMN';
        END
    ");
        }

        /// <summary>
        /// Queries the database on every read to check whether ImageList.Picture has the varbinary
        /// data type. A DATA_TYPE of image gives false and varbinary gives true, and lowering the
        /// case first makes the match case-insensitive.
        /// </summary>
        public bool IsUsingVarBinary
        {
            get
            {
                string sql = @"
            SELECT DATA_TYPE
            FROM INFORMATION_SCHEMA.COLUMNS
            WHERE TABLE_NAME = 'ImageList'
              AND COLUMN_NAME = 'Picture'
        ";

                object result = ExecuteScalar(sql);

                // A null result from ExecuteScalar is treated as not using varbinary.
                if (result == null)
                    return false;

                return result.ToString().ToLower().Contains("varbinary");
            }
        }



        /// <summary>
        /// Drops the three *_Old columns, after which the original picture data is gone and
        /// RenameColumnsToImage can no longer restore it. When no *_Old column is found, it returns
        /// a notice without changing the database. Each drop is guarded on its own, so any subset
        /// of the columns is handled. An exception from ExecuteNonQuery propagates out of the
        /// method, so the success text is returned only when the batch call returns normally.
        /// </summary>
        public string DeleteOldImageColumns()
        {
            if (!HasOldImageColumns()) {
                return "ไม่พบคอลัมน์ Picture_Old / Pic1_Old / Pic2_Old\nคอลัมน์เก่าอาจถูกลบไปแล้ว";
            }


            ExecuteNonQuery(@"
        -- ImageList.Picture_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Picture_Old' AND Object_ID = Object_ID('ImageList'))
        BEGIN
            ALTER TABLE ImageList DROP COLUMN Picture_Old;
        END

        -- ColpoAssessment.Pic1_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic1_Old' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            ALTER TABLE ColpoAssessment DROP COLUMN Pic1_Old;
        END

        -- ColpoAssessment.Pic2_Old
        IF EXISTS (SELECT * FROM sys.columns 
                   WHERE Name = 'Pic2_Old' AND Object_ID = Object_ID('ColpoAssessment'))
        BEGIN
            ALTER TABLE ColpoAssessment DROP COLUMN Pic2_Old;
        END
    ");
            return "ลบคอลัมน์ Picture_Old / Pic1_Old / Pic2_Old เรียบร้อยแล้ว";

        }

        /// <summary>
        /// Returns up to count ImageList rows that pair the original picture bytes with their copy,
        /// so the two can be compared. count is inserted into the TOP clause as text, and ORDER BY
        /// NEWID() picks a different random set on each call.
        /// </summary>
        public List<SamplingImageItem> GetSamplingImages(int count)
        {
            // Reads the state after the switch, when Picture_Old holds the original and Picture
            // holds what used to be PicBin.
            string tsql_beforeRename = $@"
        SELECT TOP {count}
            ImageList_ID,
			Caption,
            Picture_Old,
            Picture
        FROM ImageList
        WHERE Picture_Old IS NOT NULL
          AND Picture IS NOT NULL
        ORDER BY NEWID()
    ";

            // Reads the state before the switch: the untouched Picture is the original and PicBin
            // is the copy. Aliasing them to Picture_Old and Picture gives the mapping loop the
            // same column names for both queries.
            string tsql_afterRename = $@"
        SELECT TOP {count}
            ImageList_ID,
			Caption,
            Picture as Picture_Old,
            PicBin as Picture
        FROM ImageList
        WHERE PicBin IS NOT NULL
          AND Picture IS NOT NULL
        ORDER BY NEWID()
    ";

            bool hasRenamed = HasOldImageColumns();

            DataTable dt;
            // The pre-switch query is chosen when Picture is not yet varbinary and no *_Old
            // column exists, the post-switch one while a *_Old column exists. Once Picture is
            // varbinary and the old columns are dropped there is no original left, so no sample.
            if (IsUsingVarBinary ==false && hasRenamed == false)
            {
                dt = GetDataTable(tsql_afterRename);//กำลียงใช้ Picture อันเก่า อยู่
            }
            else if (hasRenamed) { 
                dt = GetDataTable(tsql_beforeRename);
            }
            else {
                // An empty table makes the method return an empty list rather than null.
                dt = new DataTable();
            }



            List<SamplingImageItem> list = new List<SamplingImageItem>();

            foreach (DataRow row in dt.Rows)
            {
                // Both queries exclude NULL pictures, so Original and Copy are filled for every
                // returned row. The as cast yields null instead of throwing for a value that is
                // not byte[]. A DBNull Caption becomes an empty string.
                list.Add(new SamplingImageItem
                {
                    ImageList_ID = Convert.ToInt32(row["ImageList_ID"]),
                    Caption=row["Caption"].ToString(),
                    Original = row["Picture_Old"] as byte[],
                    Copy = row["Picture"] as byte[]
                });
            }

            return list;
        }



        /// <summary>
        /// Runs whatever SQL text it is given and returns the results in a new DataSet, filled
        /// under the table name BackResultSet. The command type is set to Text after CreateCommand.
        /// </summary>
        public System.Data.DataSet QueryString(String tsql)
        {
            System.Data.IDbCommand command_QS = m_dbEngine.CreateCommand(tsql);
            command_QS.CommandType	=	System.Data.CommandType.Text;
			DataSet dataSet_Route		=	new DataSet();
			m_dbEngine.Fill(dataSet_Route,"BackResultSet", command_QS);
			return dataSet_Route;
        }
        
		/// <summary>
		/// Creates a view that joins each PatientLogDetail row to its PatientLog and Patient with
		/// inner joins, so detail rows missing either parent are left out. CREATE VIEW fails when
		/// the view already exists. The error is caught and returned as text starting with Error:,
		/// so callers must check the string rather than expect an exception.
		/// </summary>
		public string Add_View_ExcelPatientLogDetail()
        {
			IDbCommand cmd_e = m_dbEngine.CreateCommandTxt
(@"
	CREATE VIEW [dbo].[View_ExcelPatientLogDetail]
AS
SELECT dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.IdCard, dbo.Patient.HN, dbo.PatientLogDetail.VisitDateTime, dbo.PatientLogDetail.ReferBy, 
               dbo.PatientLogDetail.Cytology, dbo.PatientLogDetail.bHpvDna, dbo.PatientLogDetail.bHpv16, dbo.PatientLogDetail.bHpv18, dbo.PatientLogDetail.bHpvOthersHighRisk, 
               dbo.PatientLogDetail.OthersHighRiskRemark, dbo.PatientLogDetail.bHpvLowRisk, dbo.PatientLogDetail.LastMenStrualDate, dbo.PatientLogDetail.PregnantWeek, 
               dbo.PatientLogDetail.VaginalDelivery, dbo.PatientLogDetail.Contraception, dbo.PatientLogDetail.Chlamydia, dbo.PatientLogDetail.CondylomaAcuminate, dbo.PatientLogDetail.Gononhea, 
               dbo.PatientLogDetail.Herpes, dbo.PatientLogDetail.HIV, dbo.PatientLogDetail.HPV, dbo.PatientLogDetail.Syphilis, dbo.PatientLogDetail.Trichomoniasis, dbo.PatientLogDetail.othersStd, 
               dbo.PatientLogDetail.Previoustreatment, dbo.PatientLogDetail.SpecialAlert, dbo.PatientLogDetail.Smoke, dbo.PatientLogDetail.HisGenitalWart, dbo.PatientLogDetail.PartnerWart, 
               dbo.PatientLogDetail.VisibleWart, dbo.PatientLogDetail.SexualActive, dbo.PatientLogDetail.NewPartner3month, dbo.PatientLogDetail.HisSexAbuse, dbo.PatientLogDetail.SexualPartner, 
               dbo.PatientLogDetail.FirstSexAge, dbo.PatientLogDetail.HistoryOfHpvVaccine, dbo.PatientLogDetail.PersonHisCancer, dbo.PatientLogDetail.PersonHisCancerNote, 
               dbo.PatientLogDetail.FamilyHisCancer, dbo.PatientLogDetail.FamilyHisCancerNote, dbo.PatientLogDetail.bPapSmearRepeat, dbo.PatientLogDetail.bEndocervicalDone, 
               dbo.PatientLogDetail.bBiopsyTaken, dbo.PatientLogDetail.BiopsyTakenPcs, dbo.PatientLogDetail.BiopsyTakenAt, dbo.PatientLogDetail.bEndometrialBiopsyTaken, 
               dbo.PatientLogDetail.bCultureTaken, dbo.PatientLogDetail.bHPVstudy, dbo.PatientLogDetail.bProcedureLeep, dbo.PatientLogDetail.bImpNormalColpoFind, 
               dbo.PatientLogDetail.bImpLowGradeLesion, dbo.PatientLogDetail.bImpHighGradeLesion, dbo.PatientLogDetail.bImpInvasiveLesion, dbo.PatientLogDetail.bImpPolyp, 
               dbo.PatientLogDetail.bImpCervicitis, dbo.PatientLogDetail.bImpCondyloma, dbo.PatientLogDetail.bImpInadequateColpoFind, dbo.PatientLogDetail.bImpOthers, 
               dbo.PatientLogDetail.ImpOthersRemark, dbo.PatientLogDetail.Histology, dbo.PatientLogDetail.PathologyComment, dbo.PatientLogDetail.bRepeatScreen, 
               dbo.PatientLogDetail.bRepeatColposcopy, dbo.PatientLogDetail.bLeep, dbo.PatientLogDetail.bLaserAblation, dbo.PatientLogDetail.bCryoAblation, dbo.PatientLogDetail.bLaserConization, 
               dbo.PatientLogDetail.bKnifeConization, dbo.PatientLogDetail.bHyterectomy, dbo.PatientLogDetail.Recommend, dbo.PatientLogDetail.Comment
FROM  dbo.PatientLogDetail INNER JOIN
               dbo.PatientLog ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id INNER JOIN
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id");

		    try
            {
                m_dbEngine.ExecuteNonQuery(cmd_e);
                return "Add View_ExcelPatientLogDetail successfully.";
            }
            catch (Exception ee) { return "Error: " + ee.Message; }
            
        }


		/// <summary>
		/// Replaces the definition of View_ExcelColpoAssessment, and returns error text if the view
		/// does not exist. Add_View_ExcelColpoAssessment sends the same SELECT, so any change to
		/// the view must be made in both. ColpoAssessment is inner-joined to Anatomy,
		/// PatientLogDetail, PatientLog and Patient, while Margin, TzoneType, Colour, Iodine and
		/// Vessels are outer-joined. An assessment without a matching lookup row therefore still
		/// appears, with NULL describe and score columns.
		/// </summary>
		public string Alter_View_ExcelColpoAssessment()
		{
			IDbCommand cmd_c = m_dbEngine.CreateCommandTxt
(@"
	ALTER VIEW [dbo].[View_ExcelColpoAssessment]
AS
SELECT TOP (100) PERCENT dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.IdCard, dbo.Patient.HN, dbo.PatientLogDetail.VisitDateTime, dbo.Anatomy.AnatomyName, 
               dbo.ColpoAssessment.bEntireLesionSeen, dbo.ColpoAssessment.bEntireSquamo, dbo.TzoneType.Des AS tZoneDescribe, dbo.ColpoAssessment.Adequaty, 
               dbo.ColpoAssessment.SurfaceContour, dbo.ColpoAssessment.LesionSize, dbo.Margin.Des AS MarginDescribe, dbo.Margin.Score AS MarginScore, dbo.ColpoAssessment.MarginSeen, 
               dbo.Colour.Des AS ColourDescribe, dbo.Colour.Score AS ColourScore, dbo.ColpoAssessment.ColourSeen, dbo.Vessels.Des AS VesselDescribe, dbo.Vessels.Score AS VesselScore, 
               dbo.ColpoAssessment.VesselsSeen, dbo.Iodine.Des AS IodineDescribe, dbo.Iodine.Score AS IodineScore, dbo.ColpoAssessment.IodineSeen, dbo.ColpoAssessment.Impression, 
               dbo.ColpoAssessment.Note
FROM  dbo.Margin RIGHT OUTER JOIN
               dbo.TzoneType RIGHT OUTER JOIN
               dbo.ColpoAssessment INNER JOIN
               dbo.Anatomy ON dbo.ColpoAssessment.Anatomy_id = dbo.Anatomy.Anatomy_id INNER JOIN
               dbo.PatientLogDetail ON dbo.ColpoAssessment.PatientLogDetail_id = dbo.PatientLogDetail.PatientLogDetail_id INNER JOIN
               dbo.PatientLog INNER JOIN
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id LEFT OUTER JOIN
               dbo.Colour ON dbo.ColpoAssessment.Colour_id = dbo.Colour.Colour_id ON dbo.TzoneType.tZoneType_id = dbo.ColpoAssessment.tZoneType_id LEFT OUTER JOIN
               dbo.Iodine ON dbo.ColpoAssessment.Iodine_id = dbo.Iodine.Iodine_id LEFT OUTER JOIN
               dbo.Vessels ON dbo.ColpoAssessment.Vessels_id = dbo.Vessels.Vessels_id ON dbo.Margin.Margin_id = dbo.ColpoAssessment.Margin_id");
			try
			{
				m_dbEngine.ExecuteNonQuery(cmd_c);
				return "Alter View_ExcelColpoAssessment successfully.";
			}
			catch (Exception ee) { return "Error: " + ee.Message; }
		}

        /// <summary>
        /// Creates the view with the same body as the ALTER above. Calling it when the view already
        /// exists returns an Error: string from the failed CREATE.
        /// </summary>
        public string Add_View_ExcelColpoAssessment()
        {
            IDbCommand cmd_c = m_dbEngine.CreateCommandTxt
(@"
	CREATE VIEW [dbo].[View_ExcelColpoAssessment]
AS
SELECT TOP (100) PERCENT dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.IdCard, dbo.Patient.HN, dbo.PatientLogDetail.VisitDateTime, dbo.Anatomy.AnatomyName, 
               dbo.ColpoAssessment.bEntireLesionSeen, dbo.ColpoAssessment.bEntireSquamo, dbo.TzoneType.Des AS tZoneDescribe, dbo.ColpoAssessment.Adequaty, 
               dbo.ColpoAssessment.SurfaceContour, dbo.ColpoAssessment.LesionSize, dbo.Margin.Des AS MarginDescribe, dbo.Margin.Score AS MarginScore, dbo.ColpoAssessment.MarginSeen, 
               dbo.Colour.Des AS ColourDescribe, dbo.Colour.Score AS ColourScore, dbo.ColpoAssessment.ColourSeen, dbo.Vessels.Des AS VesselDescribe, dbo.Vessels.Score AS VesselScore, 
               dbo.ColpoAssessment.VesselsSeen, dbo.Iodine.Des AS IodineDescribe, dbo.Iodine.Score AS IodineScore, dbo.ColpoAssessment.IodineSeen, dbo.ColpoAssessment.Impression, 
               dbo.ColpoAssessment.Note
FROM  dbo.Margin RIGHT OUTER JOIN
               dbo.TzoneType RIGHT OUTER JOIN
               dbo.ColpoAssessment INNER JOIN
               dbo.Anatomy ON dbo.ColpoAssessment.Anatomy_id = dbo.Anatomy.Anatomy_id INNER JOIN
               dbo.PatientLogDetail ON dbo.ColpoAssessment.PatientLogDetail_id = dbo.PatientLogDetail.PatientLogDetail_id INNER JOIN
               dbo.PatientLog INNER JOIN
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id LEFT OUTER JOIN
               dbo.Colour ON dbo.ColpoAssessment.Colour_id = dbo.Colour.Colour_id ON dbo.TzoneType.tZoneType_id = dbo.ColpoAssessment.tZoneType_id LEFT OUTER JOIN
               dbo.Iodine ON dbo.ColpoAssessment.Iodine_id = dbo.Iodine.Iodine_id LEFT OUTER JOIN
               dbo.Vessels ON dbo.ColpoAssessment.Vessels_id = dbo.Vessels.Vessels_id ON dbo.Margin.Margin_id = dbo.ColpoAssessment.Margin_id");
            try
            {
                m_dbEngine.ExecuteNonQuery(cmd_c);
                return "Add View_ExcelColpoAssessment successfully.";
            }
            catch (Exception ee) { return "Error: " + ee.Message; }
        }



        /// <summary>
        /// Copies bEntireLesionSeen and bEntireSquamo from PatientLogDetail into every
        /// ColpoAssessment row with the same PatientLogDetail_id. There is no filter on current
        /// values, so each call overwrites both columns again, and assessments without a matching
        /// detail row are left unchanged.
        /// </summary>
        public string Update_NewRemove2FieldFromPatientLogDetail()
        {
            IDbCommand cmd_r = m_dbEngine.CreateCommandTxt
(@"
	update ca set ca.bEntireLesionSeen = j.bEntireLesionSeen, 
ca.bEntireSquamo = j.bEntireSquamo 
from ColpoAssessment ca inner join PatientLogDetail j 
on ca.PatientLogDetail_id=j.PatientLogDetail_id"
			);
			try
			{
				m_dbEngine.ExecuteNonQuery(cmd_r);
				return "Update bEntireLesionSeen and bEntireSquamo in ColpoAssessment successfully.";
			}
			catch (Exception ee) { return "Error: " + ee.Message; }
		}

        //Revised for version 7.3
        public string RevisedV73_CreatView_ImageList()
        {
			// Creates View_ImageList, joining each image to its visit and patient with inner
			// joins, so images without the full chain are left out. The view selects
			// ImageList.Picture, which is the column name RenameColumnsToVarBin reassigns.
			IDbCommand cmd_v = m_dbEngine.CreateCommandTxt
(@"
	CREATE VIEW [dbo].[View_ImageList]
AS
SELECT TOP (100) PERCENT dbo.ImageList.ImageList_id, dbo.ImageList.PatientLogDetail_id, dbo.ImageList.SetDefault, dbo.Patient.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName, 
               dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex, dbo.Patient.HN, dbo.Patient.IdCard, dbo.PatientLogDetail.VisitDateTime, dbo.ImageList.Caption, dbo.ImageList.Comment, 
               dbo.ImageList.Picture
FROM  dbo.PatientLog INNER JOIN
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id INNER JOIN
               dbo.PatientLogDetail ON dbo.PatientLog.PatientLog_id = dbo.PatientLogDetail.PatientLog_id INNER JOIN
               dbo.ImageList ON dbo.PatientLogDetail.PatientLogDetail_id = dbo.ImageList.PatientLogDetail_id
"
			);
			try
			{
				m_dbEngine.ExecuteNonQuery(cmd_v);
				return "Create View_ImageList successfully.";
			}
			catch (Exception ee) { return "Error: " + ee.Message; }
		}


        /// <summary>
        /// Returns true when sys.tables in the current database lists a table named initial in any
        /// schema. Any exception also gives true, so false means only that the query ran and
        /// counted zero.
        /// </summary>
        public bool CheckVersion101schema()
        {
            try
            {
                IDbCommand command = m_dbEngine.CreateCommandTxt
                (@"
            SELECT COUNT(*)
            FROM sys.tables
            WHERE name = 'initial'");

                return Convert.ToInt32(m_dbEngine.ExecuteScalar(command)) > 0;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the same check for a table named initialPatient: a count of 1 or more gives true, 0
        /// gives false, and any exception gives true.
        /// </summary>
        public bool CheckVersion1104schema()
        {
            try
            {
                IDbCommand command = m_dbEngine.CreateCommandTxt
                (@"
            SELECT COUNT(*)
            FROM sys.tables
            WHERE name = 'initialPatient'");

                return Convert.ToInt32(m_dbEngine.ExecuteScalar(command)) > 0;
            }
            catch
            {
                return true;
            }
        }

    }
}
