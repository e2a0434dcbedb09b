/*
 * Applies one-off schema changes to the application database and returns a text message for each
 * change. Most methods build a fixed T-SQL batch with m_dbEngine.CreateCommandTxt, run it with
 * m_dbEngine.ExecuteNonQuery, and turn an exception raised while it runs into an "Error: " string.
 * AlterCharToNvarchar instead opens its own SqlConnection from the engine's connection string, so
 * that PRINT output and server errors can be gathered into the log it returns. Several steps
 * depend on earlier ones: the TzoneType table and the new ColpoAssessment columns must exist
 * before the foreign key is added, and the bHideList and IdCard columns must exist before the
 * procedures and view that use them. A CREATE step run a second time reports an error, because the
 * object then already exists.
 */
using DbEngine;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DbAgent
{
	public partial class CDbAgent
	{
        /// <summary>
        /// Converts every char column of the base tables to nvarchar of the same length, then trims
        /// the stored values, and returns the running log of the whole batch. Columns that take
        /// part in any index are only reported and left unchanged, and the tables Patient, Initial
        /// and InitialPatient are excluded by name.
        /// </summary>
        public string AlterCharToNvarchar()
        {
            // Holds PRINT lines, server errors and any exception text, in the order they arrive.
            var log = new StringBuilder();

            // A dedicated SqlConnection is opened so the InfoMessage handler below can be attached
            // to it. The connection is disposed when this using block ends.
            using (var conn = new SqlConnection(m_dbEngine.ConnectionString))
            {
            // Each PRINT in the batch, and each error routed here by the setting below, raises
            // this event, so the log follows the progress of the cursor loop line by line.
            conn.InfoMessage += (sender, e) =>
            {
                log.AppendLine(e.Message);
            };
            // With this flag set, errors of severity 16 or lower arrive as InfoMessage events
            // instead of exceptions, so a failing ALTER or UPDATE for one column leaves its text
            // in the log rather than ending ExecuteNonQuery with a SqlException.
            conn.FireInfoMessageEventOnUserErrors = true; // เพิ่มการแสดง log ผ่าน InfoMessage
            // Open sits outside the try block, so a failure to connect reaches the caller as an
            // exception and is not written to the log.
            conn.Open();
            // The cursor walks the char columns in table then column order. Example: Code char(10)
            // NOT NULL in table T yields ALTER TABLE [T] ALTER COLUMN [Code] NVARCHAR(10) NOT
            // NULL, followed by UPDATE [T] SET [Code] = TRIM([Code]). COLUMNPROPERTY carries
            // nullability over, because ALTER COLUMN without NOT NULL would make the column
            // nullable. The UPDATE is needed because char values keep their padding after
            // conversion: 'AB' in char(5) is stored as 'AB   ' and stays five characters long
            // until it is trimmed. TRIM also strips leading spaces. Indexed columns are skipped
            // because ALTER COLUMN is refused on them.
            using (var cmd = new SqlCommand(@"
SET NOCOUNT ON;

DECLARE 
    @table SYSNAME,
    @column SYSNAME,
    @len INT,
    @sql NVARCHAR(MAX);

DECLARE cur CURSOR FOR
SELECT c.TABLE_NAME, c.COLUMN_NAME, c.CHARACTER_MAXIMUM_LENGTH
FROM INFORMATION_SCHEMA.COLUMNS c
JOIN INFORMATION_SCHEMA.TABLES t
    ON c.TABLE_NAME = t.TABLE_NAME
WHERE c.DATA_TYPE = 'char'
  AND t.TABLE_TYPE = 'BASE TABLE'
  AND c.TABLE_NAME NOT IN ('Patient', 'Initial', 'InitialPatient')
ORDER BY c.TABLE_NAME, c.COLUMN_NAME;

OPEN cur;
FETCH NEXT FROM cur INTO @table, @column, @len;

WHILE @@FETCH_STATUS = 0
BEGIN
    PRINT 'Checking ' + QUOTENAME(@table) + '.' + QUOTENAME(@column);

    -- ข้าม column ที่มี index
    IF EXISTS (
        SELECT 1
        FROM sys.index_columns ic
        JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id
        WHERE ic.object_id = OBJECT_ID(@table)
          AND c.name = @column
    )
    BEGIN
        PRINT 'Skip ' + QUOTENAME(@table) + '.' + QUOTENAME(@column) + ' (has index)';
        FETCH NEXT FROM cur INTO @table, @column, @len;
        CONTINUE;
    END

    -- ALTER CHAR → NVARCHAR
    SET @sql = 
        'ALTER TABLE ' + QUOTENAME(@table) +
        ' ALTER COLUMN ' + QUOTENAME(@column) +
        ' NVARCHAR(' + CAST(@len AS VARCHAR(10)) + ')' +
        CASE WHEN COLUMNPROPERTY(OBJECT_ID(@table), @column, 'AllowsNull') = 0 THEN ' NOT NULL' ELSE '' END + ';';

    PRINT @sql;
    EXEC(@sql);

    -- ⭐ AutoTrim: rewrite row ใหม่ให้หาย ghost-padding
    SET @sql = 
        'UPDATE ' + QUOTENAME(@table) +
        ' SET ' + QUOTENAME(@column) + ' = TRIM(' + QUOTENAME(@column) + ');';

    PRINT @sql;
    EXEC(@sql);

    FETCH NEXT FROM cur INTO @table, @column, @len;
END

CLOSE cur;
DEALLOCATE cur;

PRINT 'Completed CHAR to NVARCHAR migration with AutoTrim.';
", conn))
            {
                // The catch only sees errors that are not routed to InfoMessage, such as errors
                // above severity 16. It appends them so the partial log is still returned.
                try
                {
                    // Every row of each table is rewritten, so no command timeout applies.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.AppendLine("ERROR: " + ex.Message);
                }
            }
            }
            // Returns whatever was collected, including the PRINT lines of columns that were
            // already converted before a failure.
            return log.ToString();
        }
        /// <summary>
        /// Redefines VIEW_AllPatientLog. The INNER JOIN runs first, so log rows with no matching
        /// physician are dropped. The FULL OUTER JOIN then keeps patients that have no log, with
        /// null physician columns. TOP (100) PERCENT is what allows ORDER BY inside a view
        /// definition. A query on the view is not ordered by it unless that query adds its own
        /// ORDER BY.
        /// </summary>
        public string AlterView_AllPatientLog()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER VIEW [dbo].[VIEW_AllPatientLog]
AS
SELECT     TOP (100) PERCENT dbo.Patient.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex, 
                      dbo.Physician.FirstName AS DfirstName, dbo.Physician.LastName AS DlastName, dbo.Physician.Physician_id, dbo.Patient.HN
FROM         dbo.PatientLog INNER JOIN
                      dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id FULL OUTER JOIN
                      dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id
ORDER BY dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName
");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter VIEW_AllPatientLog successfully be fixed.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Creates TzoneType with an identity key that starts at 1 and steps by 1, and a
        /// fixed-width Des column. If the table already exists, the error message is returned.
        /// </summary>
        public string Create_tZoneTypeTable()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	CREATE TABLE [dbo].[TzoneType](
	[tZoneType_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NOT NULL,
 CONSTRAINT [PK_TzoneType] PRIMARY KEY CLUSTERED 
(
	[tZoneType_id] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY]

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Create tZoneType table successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Adds the four Seen text columns and tZoneType_id to ColpoAssessment in one ALTER TABLE.
        /// If any of these columns already exists, the statement fails and none of them is added.
        /// This must run before the foreign key methods and before the altered ColpoAssessment
        /// procedures that name these columns.
        /// </summary>
        public string Add_SeenColumnToAssessment()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ColpoAssessment]
ADD MarginSeen CHAR(200) NULL, ColourSeen CHAR(200) NULL, VesselsSeen CHAR(200) NULL,IodineSeen CHAR(200), tZoneType_id int NULL ;

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add Margin,Colour,Vessels,IoDine,tZoneType Seen into ColpoAssessment table successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Adds the foreign key from ColpoAssessment.tZoneType_id to TzoneType. WITH CHECK
        /// validates existing rows: any non-null tZoneType_id without a matching TzoneType row
        /// makes the statement fail. Rows where the new column is still NULL pass the check.
        /// </summary>
        public string Add_tZoneTypeConstain1()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE [dbo].[ColpoAssessment]  WITH CHECK ADD  CONSTRAINT [FK_ColpoAssessment_TzoneType] FOREIGN KEY([tZoneType_id])
REFERENCES [dbo].[TzoneType] ([tZoneType_id])
");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add WITH CHECK ADD CONSTRAINT [FK_ColpoAssessment_TzoneType] successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Enables FK_ColpoAssessment_TzoneType for future inserts and updates. It fails if the
        /// constraint has not been created by Add_tZoneTypeConstain1.
        /// </summary>
        public string Add_tZoneTypeConstain2()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER TABLE [dbo].[ColpoAssessment] CHECK CONSTRAINT [FK_ColpoAssessment_TzoneType]
");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add CHECK CONSTRAINT [FK_ColpoAssessment_TzoneType] successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Creates Add_TzoneType, which inserts one description and returns the new key through the
        /// output parameter. SCOPE_IDENTITY gives the identity produced in this procedure's own
        /// scope, so identities generated by triggers do not replace it.
        /// </summary>
        public string Add_tZoneTypeAddStoreProcedure()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	CREATE PROCEDURE [dbo].[Add_TzoneType]
	(
		@Des char(200),
		@TzoneType_Id int  out 

	)
AS
    	INSERT INTO TzoneType
	(
		Des
	)
	VALUES
	(
		@Des
	)
	SELECT @TzoneType_Id = SCOPE_IDENTITY()


");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add Add_TzoneType Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Creates Delete_TzoneType. Once the foreign key exists, deleting a type that some
        /// ColpoAssessment row still references is refused by the server.
        /// </summary>
        public string Add_tZoneTypeDeleteStoreProcedure()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Delete_TzoneType]
	(
		@TzoneType_id int 
	)
AS
	Delete TzoneType where tZoneType_id = @TzoneType_id


");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add Delete_TzoneType Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Creates Update_TzoneType. An id that matches no row updates nothing and raises no error.
        /// </summary>
        public string Add_tZoneTypeUpdateStoreProcedure()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Update_TzoneType]
	(
		@tZoneType_id int ,
		@Des char(200) 
	)
AS
	UPDATE TzoneType
	SET
	
		Des = @Des
	
	WHERE tZoneType_id = @tZoneType_id
");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add Update_TzoneType Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Creates Get_TzoneType, which returns every TzoneType row. ExecuteNonQuery here only
        /// defines the procedure and reads no rows.
        /// </summary>
        public string Add_tZoneTypeGetStoreProcedure()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
CREATE PROCEDURE [dbo].[Get_TzoneType]
AS
	SELECT * FROM TzoneType
	RETURN

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add Get_TzoneType Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines Add_ColpoAssessment to accept and store the Seen columns and tZoneType_id,
        /// keeping image-typed picture parameters. It shares the procedure name with
        /// Alter_Add_ColpoAssessmentUseVarBin, so whichever of the two runs last decides the
        /// procedure's parameter list.
        /// </summary>
        public string Alter_Add_ColpoAssessment()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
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
		tZoneType_id
		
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
		@tZoneType_id
	)
	SET @ColpoAssessment_id = SCOPE_IDENTITY()

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Add_ColpoAssessment Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines Add_ColpoAssessment with varbinary(max) pictures and two extra bit parameters.
        /// Callers of the procedure must then pass bEntireLesionSeen and bEntireSquamo, and the
        /// table must have those columns.
        /// </summary>
        public string Alter_Add_ColpoAssessmentUseVarBin()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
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
		@Pic1 varbinary(max) ,
		@Pic2 varbinary(max),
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
	SET @ColpoAssessment_id = SCOPE_IDENTITY()

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Add_ColpoAssessment Store Procedure successfully.Use varbinary(max)";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines Add_Image to take the picture as varbinary(max) and return the new
        /// ImageList_id through the output parameter.
        /// </summary>
        public string Alter_Add_ImageUseVarBin()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER PROCEDURE [dbo].[Add_Image]
(
    @PatientLogDetail_id int,
    @SetDefault bit,
    @Caption char(50),
    @Comment char(250),
    @Picture varbinary(max),
    @ImageList_id int out
)
AS
INSERT INTO ImageList
(
    PatientLogDetail_id,
    SetDefault,
    Caption,
    Comment,
    Picture
)
VALUES
(
    @PatientLogDetail_id,
    @SetDefault,
    @Caption,
    @Comment,
    @Picture
)
SET @ImageList_id = SCOPE_IDENTITY()

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Add_Image Store Procedure successfully. Using varbinary(max)";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines Update_Image with a varbinary(max) picture. Every column of the matched row is
        /// overwritten, so callers pass the full set of values.
        /// </summary>
        public string Alter_Update_ImageUseVarBin()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER PROCEDURE [dbo].[Update_Image]
(
    @ImageList_id int,
    @PatientLogDetail_id int,
    @SetDefault bit,
    @Caption char(50),
    @Comment char(250),
    @Picture varbinary(max)
)
AS
UPDATE ImageList
SET
    PatientLogDetail_id = @PatientLogDetail_id,
    SetDefault = @SetDefault,
    Caption = @Caption,
    Comment = @Comment,
    Picture = @Picture
WHERE ImageList_id = @ImageList_id

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Update_Image Store Procedure successfully. Using varbinary(max)";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Adds the nullable bHideList column to Physician and then sets it to 0 wherever it is
        /// NULL, so existing physicians start with a defined value.
        /// </summary>
        public string Alter_TablePhysicianAddBhideList()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"ALTER TABLE dbo.Physician ADD bHideList bit NULL");
            try
            {
                // If the ADD fails, for example because the column already exists, the backfill is
                // skipped and the error text is returned. If only the backfill fails, the column
                // stays added.
                m_dbEngine.ExecuteNonQuery(dbCommand);
                dbCommand = m_dbEngine.CreateCommandTxt(@"update Physician set bHideList=0 where bHideList is null");
                m_dbEngine.ExecuteNonQuery(dbCommand);
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
            return "Add collumn bHideList into Table Physician successfully.";
        }
        /// <summary>
        /// Redefines Update_Physician to also write bHideList. It needs the column from
        /// Alter_TablePhysicianAddBhideList. Each listed column of the row is replaced, including
        /// Password, so callers must supply current values for fields they do not change.
        /// </summary>
        public string Alter_Update_Physician1006()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER PROCEDURE [dbo].[Update_Physician]
	(
		@Physician_id int ,
		@Initial char(10),
		@FirstName char(50) ,
		@LastName char(50) ,
		@PositionDes char(50) ,
		@bAdmin bit ,
		@bHideProcess bit ,
		@Login char(20) ,
		@Password char(10) , 
		@AuthorizeCode char (10) ,
		@HomeAddr char(50) ,
		@HomeTel char(20) , 
		@MobileTel char(20) ,
		@OfficeTel char(20) ,
		@Email char(50),
		@bHideList bit
	)
AS
	UPDATE Physician
	SET
		Initial = @Initial ,
		FirstName = @FirstName ,
		LastName = @LastName ,
		PositionDes = @PositionDes ,
		bAdmin = @bAdmin ,
		bHideProcess = @bHideProcess ,
		Login = @Login  ,
		[Password] = @Password  , 
		AuthorizeCode = @AuthorizeCode  ,
		HomeAddr = @HomeAddr  ,
		HomeTel = @HomeTel , 
		MobileTel = @MobileTel ,
		OfficeTel = @OfficeTel  ,
		Email = @Email ,
		bHideList = @bHideList

	WHERE Physician_id = @Physician_id

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Update_Physician Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }

        /// <summary>
        /// Redefines Add_Physician to insert bHideList along with the other fields. It needs the
        /// bHideList column to exist, and it returns no new id.
        /// </summary>
        public string Alter_Add_Physician1006()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
ALTER PROCEDURE [dbo].[Add_Physician]
	(

		@Initial char(10),
		@FirstName char(50) ,
		@LastName char(50) ,
		@PositionDes char(50) ,
		@bAdmin bit ,
		@bHideProcess bit ,
		@Login char(20) ,
		@Password char(10) , 
		@AuthorizeCode char (10) ,
		@HomeAddr char(50) ,
		@HomeTel char(20) , 
		@MobileTel char(20) ,
		@OfficeTel char(20) ,
		@Email char(50),
		@bHideList bit
	)
AS
	INSERT INTO Physician
	(
		Initial ,
		FirstName ,
		LastName ,
		PositionDes ,
		bAdmin ,
		bHideProcess ,
		Login  ,
		[Password]  , 
		AuthorizeCode  ,
		HomeAddr  ,
		HomeTel , 
		MobileTel ,
		OfficeTel  ,
		Email ,
		bHideList

	)
	VALUES
	(
		@Initial ,
		@FirstName ,
		@LastName ,
		@PositionDes ,
		@bAdmin ,
		@bHideProcess ,
		 @Login  ,
		@Password  , 
		@AuthorizeCode  ,
		@HomeAddr  ,
		@HomeTel , 
		 @MobileTel ,
		@OfficeTel  ,
		 @Email ,
		 @bHideList
	)

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Add_Physician Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }


        /// <summary>
        /// Redefines Update_ColpoAssessment to write the Seen columns and tZoneType_id, with
        /// image-typed pictures. It shares the procedure with
        /// Alter_Update_ColpoAssessmentUseVarBin, so whichever runs last wins.
        /// </summary>
        public string Alter_Update_ColpoAssessment()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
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
		@tZoneType_id int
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
		tZoneType_id = @tZoneType_id

	WHERE ColpoAssessment_id = @ColpoAssessment_id

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Update_ColpoAssessment Store Procedure successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines Update_ColpoAssessment with varbinary(max) pictures and the two bit flags.
        /// After this, every call to the procedure must supply bEntireLesionSeen and bEntireSquamo.
        /// </summary>
        public string Alter_Update_ColpoAssessmentUseVarBin()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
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
		@Pic1 varbinary(max) ,
		@Pic2 varbinary(max),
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

	WHERE ColpoAssessment_id = @ColpoAssessment_id

");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Alter Update_ColpoAssessment Store Procedure successfully.Use varbinary(max)";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Adds a nullable IdCard column to Patient, so existing rows get NULL. This must run
        /// before Add_IdCard_ViewPatientLog.
        /// </summary>
        public string Add_IdCard_patient()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	ALTER TABLE dbo.Patient ADD
	IdCard char(20) NULL");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Add column IdCard char(20) to Patient table successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }
        /// <summary>
        /// Redefines VIEW_PatientLog to expose Patient.IdCard. The view's output rows come from
        /// PatientLog through the last RIGHT OUTER JOIN. Patient fields are null for a log row
        /// whose patient is missing, and NumVisit and LastVisit are null when VIEW_NumvisitDate has
        /// no row for that patient. ALTER VIEW checks the referenced columns, so it fails until
        /// IdCard exists.
        /// </summary>
        public string Add_IdCard_ViewPatientLog()
        {
            IDbCommand dbCommand = m_dbEngine.CreateCommandTxt(@"
	ALTER VIEW dbo.VIEW_PatientLog
AS
SELECT     dbo.PatientLog.Patient_id, dbo.PatientLog.bEnableAuthCode, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, 
                      dbo.Patient.Sex, dbo.PatientLog.Physician_id, dbo.PatientLog.PatientLog_id, dbo.VIEW_NumvisitDate.NumVisit, dbo.VIEW_NumvisitDate.LastVisit, 
                      dbo.Patient.HN,dbo.Patient.IdCard
FROM         dbo.VIEW_NumvisitDate RIGHT OUTER JOIN
                      dbo.Patient ON dbo.VIEW_NumvisitDate.Patient_id = dbo.Patient.Patient_id RIGHT OUTER JOIN
                      dbo.PatientLog ON dbo.Patient.Patient_id = dbo.PatientLog.Patient_id");
            try
            {
                m_dbEngine.ExecuteNonQuery(dbCommand);
                return "Update View_PatientLog for field IdCard successfully.";
            }
            catch (Exception exp)
            {
                return "Error: " + exp.Message;
            }
        }



    }
}
