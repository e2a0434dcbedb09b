-- Colposcopy database: tables, views, stored procedures and first-start rows,
-- in the newest shape the program's data code (002_DbAgent) calls.
-- Plain T-SQL in GO-separated batches. Run it on an empty database named Colposcopy:
--   sqlcmd -S SERVER -U sa -P PASSWORD -d Colposcopy -i Colposcopy.sql
-- A fresh database made from it needs no upgrade step: every CheckVersion* probe finds its mark
-- (PatientLogDetail.bHpvDna/PartnerSmoker/CesareanSection, Physician.bHideList, tables Initial and
-- InitialPatient), images are varbinary(max), the DICOM columns are there, and
-- InstallOrganize.version holds the program's version.

-- ---------------------------------------------------------------- installation
CREATE TABLE [dbo].[InstallOrganize](
	[InstallOrganize_id] [int] IDENTITY(1,1) NOT NULL,
	[OrganizeName] [char](100) NULL,
	[Addr] [char](200) NULL,
	[ReportLine1] [char](100) NULL,
	[Logo] [varbinary](max) NULL,
	[version] [char](50) NULL,
 CONSTRAINT [PK_InstallOrganize] PRIMARY KEY ([InstallOrganize_id])
)
GO
CREATE TABLE [dbo].[InstallSite](
	[InstallSite_id] [int] IDENTITY(1,1) NOT NULL,
	[InstallOrganize_id] [int] NOT NULL,
	[SiteName] [char](100) NULL,
	[SiteAddr] [char](200) NULL,
	[ReportLine2] [char](100) NULL,
 CONSTRAINT [PK_InstallSite] PRIMARY KEY ([InstallSite_id])
)
GO
CREATE TABLE [dbo].[InstallUnit](
	[InstallUnit_id] [int] IDENTITY(1,1) NOT NULL,
	[InstallSite_id] [int] NOT NULL,
	[UnitName] [char](100) NULL,
	[Location] [char](100) NULL,
 CONSTRAINT [PK_InstallUnit] PRIMARY KEY ([InstallUnit_id])
)
GO

-- ---------------------------------------------------------------- physicians, patients
CREATE TABLE [dbo].[Physician](
	[Physician_id] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NULL,
	[FirstName] [char](50) NOT NULL,
	[LastName] [char](50) NOT NULL,
	[PositionDes] [char](50) NULL,
	[bAdmin] [bit] NULL DEFAULT 0,
	[bHideProcess] [bit] NULL DEFAULT 0,
	[Login] [char](20) NULL,
	[Password] [char](10) NULL,
	[AuthorizeCode] [char](10) NULL,
	[HomeAddr] [char](50) NULL,
	[HomeTel] [char](20) NULL,
	[MobileTel] [char](20) NULL,
	[OfficeTel] [char](20) NULL,
	[Email] [char](50) NULL,
	[bHideList] [bit] NULL DEFAULT 0,
 CONSTRAINT [PK_Physician] PRIMARY KEY ([Physician_id]),
 CONSTRAINT [IX_Physician_1] UNIQUE ([Login]),
 CONSTRAINT [IX_Physician_2] UNIQUE ([FirstName], [LastName])
)
GO
CREATE TABLE [dbo].[Patient](
	[Patient_id] [int] IDENTITY(1,1) NOT NULL,
	[FirstName] [char](50) NOT NULL,
	[LastName] [char](50) NOT NULL,
	[Initial] [char](10) NULL,
	[BirthDate] [smalldatetime] NULL,
	[Sex] [char](10) NULL,
	[HN] [char](20) NULL,
	[IdCard] [char](20) NULL,
 CONSTRAINT [PK_Patient] PRIMARY KEY ([Patient_id]),
 CONSTRAINT [IX_Patient] UNIQUE ([FirstName], [LastName])
)
GO
CREATE TABLE [dbo].[PatientLog](
	[PatientLog_id] [int] IDENTITY(1,1) NOT NULL,
	[Physician_id] [int] NOT NULL,
	[Patient_id] [int] NOT NULL,
	[bEnableAuthCode] [bit] NULL DEFAULT 0,
 CONSTRAINT [PK_PatientLog] PRIMARY KEY ([PatientLog_id])
)
GO
CREATE TABLE [dbo].[Status](
	[Status_id] [int] IDENTITY(1,1) NOT NULL,
	[StatusDes] [char](50) NULL,
 CONSTRAINT [PK_Status] PRIMARY KEY ([Status_id])
)
GO

-- ---------------------------------------------------------------- visits
CREATE TABLE [dbo].[PatientLogDetail](
	[PatientLogDetail_id] [int] IDENTITY(1,1) NOT NULL,
	[PatientLog_id] [int] NULL,
	[InstallUnit_id] [int] NULL,
	[VisitDateTime] [smalldatetime] NULL,
	[ReferBy] [char](100) NULL,
	[ReasonForVisit] [char](100) NULL,
	[ProblemArea] [char](100) NULL,
	[LastMenStrualDate] [smalldatetime] NULL,
	[bUnknowLastMenDate] [bit] NULL,
	[MenoPause] [tinyint] NULL,
	[CesareanSection] [smallint] NULL,
	[PregnantWeek] [smallint] NULL,
	[VaginalDelivery] [smallint] NULL,
	[Contraception] [char](100) NULL,
	[Chlamydia] [tinyint] NULL,
	[CondylomaAcuminate] [tinyint] NULL,
	[Gononhea] [tinyint] NULL,
	[Herpes] [tinyint] NULL,
	[HIV] [tinyint] NULL,
	[HPV] [tinyint] NULL,
	[Syphilis] [tinyint] NULL,
	[Trichomoniasis] [tinyint] NULL,
	[othersStd] [char](100) NULL,
	[Previoustreatment] [char](100) NULL,
	[SpecialAlert] [char](100) NULL,
	[Smoke] [tinyint] NULL,
	[PartnerSmoker] [tinyint] NULL,
	[HisGenitalWart] [tinyint] NULL,
	[PartnerWart] [tinyint] NULL,
	[VisibleWart] [tinyint] NULL,
	[SexualActive] [tinyint] NULL,
	[NewPartner3month] [tinyint] NULL,
	[HisSexAbuse] [tinyint] NULL,
	[PriorDESfetal] [tinyint] NULL,
	[SexualPartner] [tinyint] NULL,
	[FirstSexAge] [tinyint] NULL,
	[PersonHisCancer] [tinyint] NULL,
	[PersonHisCancerNote] [char](100) NULL,
	[FamilyHisCancer] [tinyint] NULL,
	[FamilyHisCancerNote] [char](100) NULL,
	[bPapSmearRepeat] [bit] NULL,
	[bEndocervicalDone] [bit] NULL,
	[bBiopsyTaken] [bit] NULL,
	[bCultureTaken] [bit] NULL,
	[bEntireLesionSeen] [bit] NULL,
	[bEntireSquamo] [bit] NULL,
	[bHPVstudy] [bit] NULL,
	[Impression] [char](500) NULL,
	[Cytology] [char](100) NULL,
	[Histology] [char](100) NULL,
	[PathologyComment] [char](500) NULL,
	[bRepeatScreen] [bit] NULL,
	[bRepeatColposcopy] [bit] NULL,
	[bLeep] [bit] NULL,
	[bLaserAblation] [bit] NULL,
	[bCryoAblation] [bit] NULL,
	[bLaserConization] [bit] NULL,
	[bKnifeConization] [bit] NULL,
	[bHyterectomy] [bit] NULL,
	[Recommend] [char](500) NULL,
	[Comment] [char](500) NULL,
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
	[ImpOthersRemark] [char](100) NULL,
	[PhysicianAssistID] [int] NULL,
	[StudyInstanceUID] [varchar](64) NULL,
	[AccessionNumber] [varchar](16) NULL,
 CONSTRAINT [PK_PatientLogDetail] PRIMARY KEY ([PatientLogDetail_id])
)
GO

-- ---------------------------------------------------------------- assessment look-up lists
CREATE TABLE [dbo].[Anatomy](
	[Anatomy_id] [int] IDENTITY(1,1) NOT NULL,
	[AnatomyName] [char](50) NULL,
 CONSTRAINT [PK_Anatomy] PRIMARY KEY ([Anatomy_id])
)
GO
CREATE TABLE [dbo].[Margin](
	[Margin_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NULL,
	[Score] [int] NULL,
 CONSTRAINT [PK_Margin] PRIMARY KEY ([Margin_id])
)
GO
CREATE TABLE [dbo].[Colour](
	[Colour_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NULL,
	[Score] [int] NULL,
 CONSTRAINT [PK_Colour] PRIMARY KEY ([Colour_id])
)
GO
CREATE TABLE [dbo].[Vessels](
	[Vessels_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NULL,
	[Score] [int] NULL,
 CONSTRAINT [PK_Vessels] PRIMARY KEY ([Vessels_id])
)
GO
CREATE TABLE [dbo].[Iodine](
	[Iodine_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NULL,
	[Score] [int] NULL,
 CONSTRAINT [PK_Iodine] PRIMARY KEY ([Iodine_id])
)
GO
CREATE TABLE [dbo].[TzoneType](
	[tZoneType_id] [int] IDENTITY(1,1) NOT NULL,
	[Des] [char](200) NOT NULL,
 CONSTRAINT [PK_TzoneType] PRIMARY KEY ([tZoneType_id])
)
GO

-- ---------------------------------------------------------------- assessment, images, clips
CREATE TABLE [dbo].[ColpoAssessment](
	[ColpoAssessment_id] [int] IDENTITY(1,1) NOT NULL,
	[PatientLogDetail_id] [int] NOT NULL,
	[Anatomy_id] [int] NULL,
	[Adequaty] [char](20) NULL,
	[Impression] [char](20) NULL,
	[Margin_id] [int] NULL,
	[Colour_id] [int] NULL,
	[Vessels_id] [int] NULL,
	[Iodine_id] [int] NULL,
	[SurfaceContour] [char](20) NULL,
	[LesionSize] [char](20) NULL,
	[Note] [char](500) NULL,
	[Pic1] [varbinary](max) NULL,
	[Pic2] [varbinary](max) NULL,
	[MarginSeen] [char](200) NULL,
	[ColourSeen] [char](200) NULL,
	[VesselsSeen] [char](200) NULL,
	[IodineSeen] [char](200) NULL,
	[tZoneType_id] [int] NULL,
	[bEntireLesionSeen] [bit] NULL,
	[bEntireSquamo] [bit] NULL,
 CONSTRAINT [PK_ColpoAssessment] PRIMARY KEY ([ColpoAssessment_id]),
 CONSTRAINT [FK_ColpoAssessment_PatientLogDetail] FOREIGN KEY ([PatientLogDetail_id])
	REFERENCES [dbo].[PatientLogDetail] ([PatientLogDetail_id]) ON DELETE CASCADE ON UPDATE CASCADE,
 CONSTRAINT [FK_ColpoAssessment_TzoneType] FOREIGN KEY ([tZoneType_id])
	REFERENCES [dbo].[TzoneType] ([tZoneType_id])
)
GO
CREATE TABLE [dbo].[ImageList](
	[ImageList_id] [int] IDENTITY(1,1) NOT NULL,
	[PatientLogDetail_id] [int] NOT NULL,
	[SetDefault] [bit] NULL,
	[Caption] [char](50) NULL,
	[Comment] [char](250) NULL,
	[Picture] [varbinary](max) NULL,
 CONSTRAINT [PK_ImageList] PRIMARY KEY ([ImageList_id])
)
GO
CREATE TABLE [dbo].[ClipList](
	[ClipList_ID] [int] IDENTITY(1,1) NOT NULL,
	[PatientLogDetail_ID] [int] NOT NULL,
	[ClipFileName] [varchar](255) NULL,
	[Comment] [char](250) NULL,
 CONSTRAINT [PK_ClipList] PRIMARY KEY ([ClipList_ID]),
 CONSTRAINT [FK_ClipList_PatientLogDetail] FOREIGN KEY ([PatientLogDetail_ID])
	REFERENCES [dbo].[PatientLogDetail] ([PatientLogDetail_id]) ON DELETE CASCADE ON UPDATE CASCADE
)
GO

-- ---------------------------------------------------------------- reminders
CREATE TABLE [dbo].[ReminderLog](
	[ReminderLog_id] [int] IDENTITY(1,1) NOT NULL,
	[PatientLog_id] [int] NOT NULL,
	[NoteDateTime] [smalldatetime] NULL,
	[DueDateTime] [smalldatetime] NULL,
	[Note] [char](500) NULL,
	[Status_id] [int] NULL,
 CONSTRAINT [PK_ReminderLog] PRIMARY KEY ([ReminderLog_id]),
 CONSTRAINT [FK_ReminderLog_PatientLog] FOREIGN KEY ([PatientLog_id])
	REFERENCES [dbo].[PatientLog] ([PatientLog_id]) ON DELETE CASCADE ON UPDATE CASCADE,
 CONSTRAINT [FK_ReminderLog_Status] FOREIGN KEY ([Status_id])
	REFERENCES [dbo].[Status] ([Status_id])
)
GO

-- ---------------------------------------------------------------- visit look-up lists
CREATE TABLE [dbo].[Cytology](
	[Cytology_Id] [int] IDENTITY(1,1) NOT NULL,
	[CytologyItems] [char](50) NULL,
 CONSTRAINT [PK_Cytology] PRIMARY KEY ([Cytology_Id])
)
GO
CREATE TABLE [dbo].[Contraception](
	[Contraception_Id] [int] IDENTITY(1,1) NOT NULL,
	[ContraceptionItems] [char](50) NOT NULL,
 CONSTRAINT [PK_Contraception] PRIMARY KEY ([Contraception_Id])
)
GO
CREATE TABLE [dbo].[Gynecologic](
	[Gynecologic_Id] [int] IDENTITY(1,1) NOT NULL,
	[GynecologicItems] [char](50) NULL,
 CONSTRAINT [PK_Gynecologic] PRIMARY KEY ([Gynecologic_Id])
)
GO
CREATE TABLE [dbo].[Histology](
	[Histology_Id] [int] IDENTITY(1,1) NOT NULL,
	[HistologyItems] [char](50) NULL,
 CONSTRAINT [PK_Histology] PRIMARY KEY ([Histology_Id])
)
GO

-- ---------------------------------------------------------------- titles and sex
CREATE TABLE [dbo].[Initial](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_Initial] PRIMARY KEY ([Initial])
)
GO
CREATE TABLE [dbo].[InitialPatient](
	[InitialID] [int] IDENTITY(1,1) NOT NULL,
	[Initial] [char](30) NOT NULL,
 CONSTRAINT [PK_InitialPatient] PRIMARY KEY ([Initial])
)
GO
CREATE TABLE [dbo].[SexPatient](
	[SexId] [int] IDENTITY(1,1) NOT NULL,
	[Sex] [char](30) NOT NULL,
 CONSTRAINT [PK_SexPatient] PRIMARY KEY ([Sex])
)
GO

-- ---------------------------------------------------------------- physician log
CREATE TABLE [dbo].[PhysicianLog](
	[PhysicianLog_id] [int] IDENTITY(1,1) NOT NULL,
	[Physician_id] [int] NOT NULL,
	[LogInDate] [datetime] NOT NULL,
	[LogOutDate] [datetime] NULL,
 CONSTRAINT [PK_PhysicianLog] PRIMARY KEY ([PhysicianLog_id]),
 CONSTRAINT [FK_PhysicianLog_Physician] FOREIGN KEY ([Physician_id])
	REFERENCES [dbo].[Physician] ([Physician_id]) ON UPDATE CASCADE ON DELETE CASCADE
)
GO
CREATE TABLE [dbo].[LogStatus](
	[LogStatus_Id] [tinyint] NOT NULL,
	[Description] [char](30) NULL,
 CONSTRAINT [PK_LogStatus] PRIMARY KEY ([LogStatus_Id])
)
GO
CREATE TABLE [dbo].[PhysicianLogDetail](
	[PhysicianLogDetail_id] [int] IDENTITY(1,1) NOT NULL,
	[PhysicianLog_id] [int] NOT NULL,
	[Patient_id] [int] NOT NULL,
	[LogStatus] [tinyint] NOT NULL,
	[VisitDate] [char](30) NULL,
	[ActionTime] [char](30) NULL,
 CONSTRAINT [PK_PhysicianLogDetail] PRIMARY KEY ([PhysicianLogDetail_id]),
 CONSTRAINT [FK_PhysicianLogDetail_LogStatus] FOREIGN KEY ([LogStatus])
	REFERENCES [dbo].[LogStatus] ([LogStatus_Id]),
 CONSTRAINT [FK_PhysicianLogDetail_Patient] FOREIGN KEY ([Patient_id])
	REFERENCES [dbo].[Patient] ([Patient_id]),
 CONSTRAINT [FK_PhysicianLogDetail_PhysicianLog] FOREIGN KEY ([PhysicianLog_id])
	REFERENCES [dbo].[PhysicianLog] ([PhysicianLog_id])
)
GO

-- ================================================================ views
-- Visits per patient: count and latest visit date (read by VIEW_PatientLog).
CREATE VIEW [dbo].[VIEW_NumvisitDate]
AS
SELECT dbo.PatientLog.Patient_id, COUNT(dbo.PatientLogDetail.PatientLogDetail_id) AS NumVisit, MAX(dbo.PatientLogDetail.VisitDateTime) AS LastVisit
FROM dbo.PatientLog INNER JOIN
	dbo.PatientLogDetail ON dbo.PatientLog.PatientLog_id = dbo.PatientLogDetail.PatientLog_id
GROUP BY dbo.PatientLog.Patient_id
GO
CREATE VIEW dbo.VIEW_PatientLog
AS
SELECT     dbo.PatientLog.Patient_id, dbo.PatientLog.bEnableAuthCode, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate,
                      dbo.Patient.Sex, dbo.PatientLog.Physician_id, dbo.PatientLog.PatientLog_id, dbo.VIEW_NumvisitDate.NumVisit, dbo.VIEW_NumvisitDate.LastVisit,
                      dbo.Patient.HN,dbo.Patient.IdCard
FROM         dbo.VIEW_NumvisitDate RIGHT OUTER JOIN
                      dbo.Patient ON dbo.VIEW_NumvisitDate.Patient_id = dbo.Patient.Patient_id RIGHT OUTER JOIN
                      dbo.PatientLog ON dbo.Patient.Patient_id = dbo.PatientLog.Patient_id
GO
CREATE VIEW dbo.VIEW_AllPatientLog
AS
SELECT     TOP 100 PERCENT dbo.PatientLog.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex,
                      dbo.Physician.FirstName AS DfirstName, dbo.Physician.LastName AS DlastName, dbo.PatientLog.Physician_id, dbo.Patient.HN ,  dbo.Patient.IdCard
FROM         dbo.PatientLog INNER JOIN
                      dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id LEFT OUTER JOIN
                      dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id
ORDER BY dbo.Patient.Initial, dbo.Patient.FirstName, dbo.Patient.LastName
GO
CREATE VIEW [dbo].[VIEW_PatientLogDetail]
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
GO
CREATE VIEW dbo.VIEW_ClipList
AS
SELECT     dbo.PatientLog.Patient_id, dbo.PatientLogDetail.PatientLogDetail_id, dbo.PatientLogDetail.VisitDateTime, dbo.ClipList.ClipList_ID,
                      dbo.ClipList.ClipFileName
FROM         dbo.PatientLogDetail INNER JOIN
                      dbo.ClipList ON dbo.PatientLogDetail.PatientLogDetail_id = dbo.ClipList.PatientLogDetail_ID INNER JOIN
                      dbo.PatientLog ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id
GO
CREATE VIEW [dbo].[View_ImageList]
AS
SELECT TOP (100) PERCENT dbo.ImageList.ImageList_id, dbo.ImageList.PatientLogDetail_id, dbo.ImageList.SetDefault, dbo.Patient.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName,
               dbo.Patient.LastName, dbo.Patient.BirthDate, dbo.Patient.Sex, dbo.Patient.HN, dbo.Patient.IdCard, dbo.PatientLogDetail.VisitDateTime, dbo.ImageList.Caption, dbo.ImageList.Comment,
               dbo.ImageList.Picture
FROM  dbo.PatientLog INNER JOIN
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id INNER JOIN
               dbo.PatientLogDetail ON dbo.PatientLog.PatientLog_id = dbo.PatientLogDetail.PatientLog_id INNER JOIN
               dbo.ImageList ON dbo.PatientLogDetail.PatientLogDetail_id = dbo.ImageList.PatientLogDetail_id
GO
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
GO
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
               dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id
GO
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
               dbo.Vessels ON dbo.ColpoAssessment.Vessels_id = dbo.Vessels.Vessels_id ON dbo.Margin.Margin_id = dbo.ColpoAssessment.Margin_id
GO
-- One row a visit, with its patient (p...) and physician (d...), for the visit statistics report.
CREATE VIEW [dbo].[VIEW_VisitStatisticReport]
AS
SELECT dbo.PatientLog.Physician_id, dbo.PatientLog.Patient_id, dbo.PatientLog.PatientLog_id, dbo.PatientLogDetail.PatientLogDetail_id,
	dbo.Patient.Initial AS pInitial, dbo.Patient.FirstName AS pFirstName, dbo.Patient.LastName AS pLastName, dbo.Patient.BirthDate, dbo.Patient.Sex,
	dbo.Patient.HN, dbo.Patient.IdCard,
	dbo.Physician.Initial AS dInitial, dbo.Physician.FirstName AS dFirstName, dbo.Physician.LastName AS dLastName,
	dbo.PatientLogDetail.VisitDateTime, dbo.PatientLogDetail.ReferBy, dbo.PatientLogDetail.ReasonForVisit, dbo.PatientLogDetail.ProblemArea,
	dbo.PatientLogDetail.Impression, dbo.PatientLogDetail.Cytology, dbo.PatientLogDetail.Histology, dbo.PatientLogDetail.Recommend
FROM dbo.PatientLogDetail INNER JOIN
	dbo.PatientLog ON dbo.PatientLogDetail.PatientLog_id = dbo.PatientLog.PatientLog_id INNER JOIN
	dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id INNER JOIN
	dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id
GO
-- One row a reminder, with its patient (p...), physician (d...) and status, for the reminder report.
CREATE VIEW [dbo].[View_ReminderReport]
AS
SELECT dbo.ReminderLog.ReminderLog_id, dbo.ReminderLog.PatientLog_id, dbo.PatientLog.Patient_id, dbo.PatientLog.Physician_id, dbo.ReminderLog.Status_id,
	dbo.Patient.Initial AS pInitial, dbo.Patient.FirstName AS pFirstName, dbo.Patient.LastName AS pLastName, dbo.Patient.HN, dbo.Patient.IdCard,
	dbo.Physician.Initial AS dInitial, dbo.Physician.FirstName AS dFirstName, dbo.Physician.LastName AS dLastName,
	dbo.ReminderLog.NoteDateTime, dbo.ReminderLog.DueDateTime, dbo.ReminderLog.Note, dbo.Status.StatusDes
FROM dbo.ReminderLog INNER JOIN
	dbo.PatientLog ON dbo.ReminderLog.PatientLog_id = dbo.PatientLog.PatientLog_id INNER JOIN
	dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id INNER JOIN
	dbo.Physician ON dbo.PatientLog.Physician_id = dbo.Physician.Physician_id LEFT OUTER JOIN
	dbo.Status ON dbo.ReminderLog.Status_id = dbo.Status.Status_id
GO

-- ================================================================ procedures: physicians
CREATE PROCEDURE [dbo].[Add_Physician]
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
GO
CREATE PROCEDURE [dbo].[Update_Physician]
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
GO
CREATE PROCEDURE [dbo].[Delete_Physician]
	(
		@Physician_id int
	)
AS
	DELETE FROM Physician WHERE Physician_id = @Physician_id
GO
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
GO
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
GO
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
GO
CREATE PROCEDURE [dbo].[Get_PhysicianLog]

AS
	select physician_id,TRIM(Initial) as Initial,TRIM(FirstName) as FirstName,TRIM(LastName) as LastName,count(ActionTime) as ActionTimes from view_physicianLogDetail group by Physician_id,Initial,FirstName,LastName order by FirstName asc
GO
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
GO
CREATE PROCEDURE [dbo].[Get_PhysicianLogDetail]
(
		@Physician_id int
)

AS
select PhysicianLogDetail_id,PhysicianLog_id, LogInDate,LogOutDate,ISNULL(m.Description,'No ActionTime,Not Read Visit') as Description,Trim(ActionTime) as ActionTime,TRIM(PatientFirstName) as FirstName,TRIM(PatientLastName) as LastName,TRIM(HN) as HN,TRIM(VisitDate) as VisitDate from view_physicianLogDetail t Left outer join LogStatus m on t.LogStatus=m.LogStatus_id  where physician_id=@Physician_id order by LogInDate desc
GO

-- ================================================================ procedures: patients
CREATE PROCEDURE Add_NewPatientInAccount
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

	COMMIT TRANSACTION
GO
CREATE PROCEDURE [dbo].[Add_PatientInAccount]
	(
		@Physician_id int,
		@Patient_id int
	)
AS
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
GO
CREATE PROCEDURE Update_Patient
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

	WHERE Patient_id = @Patient_id
GO
-- Removes the patient with every visit, image, clip, assessment, reminder and log row of it.
CREATE PROCEDURE [dbo].[Delete_Patient]
	(
		@Patient_id int
	)
AS
	DELETE FROM ImageList WHERE PatientLogDetail_id IN
		(SELECT PatientLogDetail_id FROM PatientLogDetail WHERE PatientLog_id IN
			(SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @Patient_id))
	DELETE FROM ColpoAssessment WHERE PatientLogDetail_id IN
		(SELECT PatientLogDetail_id FROM PatientLogDetail WHERE PatientLog_id IN
			(SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @Patient_id))
	DELETE FROM ClipList WHERE PatientLogDetail_ID IN
		(SELECT PatientLogDetail_id FROM PatientLogDetail WHERE PatientLog_id IN
			(SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @Patient_id))
	DELETE FROM PatientLogDetail WHERE PatientLog_id IN
		(SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @Patient_id)
	DELETE FROM ReminderLog WHERE PatientLog_id IN
		(SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @Patient_id)
	DELETE FROM PhysicianLogDetail WHERE Patient_id = @Patient_id
	DELETE FROM PatientLog WHERE Patient_id = @Patient_id
	DELETE FROM Patient WHERE Patient_id = @Patient_id
GO
CREATE PROCEDURE [dbo].[Get_PatientLog]
	(
		@Physician_Id int
	)
AS
	SELECT * FROM VIEW_PatientLog
	WHERE Physician_id = @Physician_Id
	ORDER BY FirstName, LastName
GO
CREATE PROCEDURE [dbo].[Get_Patient]
AS
	SELECT * FROM Patient ORDER BY FirstName, LastName
GO
CREATE PROCEDURE [dbo].[Get_AllPatientLog]
AS
	SELECT * FROM VIEW_AllPatientLog
GO

-- ================================================================ procedures: visits
CREATE PROCEDURE [dbo].[Add_PatientLogDetail]
	(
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
		@PhysicianAssistID int=NULL,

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
		bUnknowLastMenDate ,
		MenoPause ,
		CesareanSection ,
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
		ImpOthersRemark ,
		PhysicianAssistID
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
		@bUnknowLastMenDate ,
		@MenoPause ,
		@CesareanSection ,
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
		@ImpOthersRemark ,
		@PhysicianAssistID

	)
	SET @PatientLogDetail_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_PatientLogDetail]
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
		PatientLogDetail_id = @PatientLogDetail_id
GO
CREATE PROCEDURE [dbo].[Delete_PatientLogDetail]
	(
		@PatientLogDetail_id int
	)
AS
	DELETE FROM ImageList WHERE PatientLogDetail_id = @PatientLogDetail_id
	DELETE FROM ColpoAssessment WHERE PatientLogDetail_id = @PatientLogDetail_id
	DELETE FROM ClipList WHERE PatientLogDetail_ID = @PatientLogDetail_id
	DELETE FROM PatientLogDetail WHERE PatientLogDetail_id = @PatientLogDetail_id
GO
CREATE PROCEDURE [dbo].[Get_PatientLogDetail]
	(
		@Patient_id int
	)
AS
	SELECT * FROM VIEW_PatientLogDetail
	WHERE Patient_id = @Patient_id
	ORDER BY VisitDateTime
GO
CREATE PROCEDURE [dbo].[Get_ComboReason]

AS
	SELECT distinct ReasonForVisit FROM VIEW_PatientLogDetail order by ReasonForVisit

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboContrace]

AS
	SELECT distinct Contraception FROM VIEW_PatientLogDetail order by Contraception

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboCytology]

AS
	SELECT distinct Cytology FROM VIEW_PatientLogDetail order by Cytology

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboHistology]

AS
	SELECT distinct Histology FROM VIEW_PatientLogDetail order by Histology

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboProblem]

AS
	SELECT distinct ProblemArea FROM VIEW_PatientLogDetail order by ProblemArea

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboPreviousTreat]

AS
	SELECT distinct PreviousTreatment FROM VIEW_PatientLogDetail order by PreviousTreatment

	RETURN
GO
CREATE PROCEDURE [dbo].[Get_ComboReferBy]

AS
	select distinct referby from VIEW_PatientLogDetail order by referby

	RETURN
GO

-- ================================================================ procedures: reminders, status
CREATE PROCEDURE [dbo].[Get_ReminderLog]
	(
		@Physician_Id int
	)
AS
	SELECT dbo.ReminderLog.ReminderLog_id, dbo.ReminderLog.PatientLog_id, dbo.PatientLog.Patient_id, dbo.Patient.Initial, dbo.Patient.FirstName,
		dbo.Patient.LastName, dbo.Patient.HN, dbo.Patient.IdCard, dbo.ReminderLog.NoteDateTime, dbo.ReminderLog.DueDateTime, dbo.ReminderLog.Note,
		dbo.ReminderLog.Status_id, dbo.Status.StatusDes
	FROM dbo.ReminderLog INNER JOIN
		dbo.PatientLog ON dbo.ReminderLog.PatientLog_id = dbo.PatientLog.PatientLog_id INNER JOIN
		dbo.Patient ON dbo.PatientLog.Patient_id = dbo.Patient.Patient_id LEFT OUTER JOIN
		dbo.Status ON dbo.ReminderLog.Status_id = dbo.Status.Status_id
	WHERE dbo.PatientLog.Physician_id = @Physician_Id
	ORDER BY dbo.ReminderLog.DueDateTime
GO
CREATE PROCEDURE [dbo].[Get_ReminderLogDetail]
	(
		@PatientLog_Id int
	)
AS
	SELECT ReminderLog_id, PatientLog_id, NoteDateTime, DueDateTime, Note, Status_id
	FROM ReminderLog
	WHERE PatientLog_id = @PatientLog_Id
	ORDER BY DueDateTime
GO
CREATE PROCEDURE [dbo].[Add_ReminderLog]
	(
		@PatientLog_id int,
		@NoteDateTime smalldatetime,
		@DueDateTime smalldatetime,
		@Note char(500),
		@Status_id int
	)
AS
	INSERT INTO ReminderLog
	(
		PatientLog_id,
		NoteDateTime,
		DueDateTime,
		Note,
		Status_id
	)
	VALUES
	(
		@PatientLog_id,
		@NoteDateTime,
		@DueDateTime,
		@Note,
		@Status_id
	)
GO
CREATE PROCEDURE [dbo].[Update_ReminderLog]
	(
		@ReminderLog_id int,
		@PatientLog_id int,
		@NoteDateTime smalldatetime,
		@DueDateTime smalldatetime,
		@Note char(500),
		@Status_id int
	)
AS
	UPDATE ReminderLog
	SET
		PatientLog_id = @PatientLog_id,
		NoteDateTime = @NoteDateTime,
		DueDateTime = @DueDateTime,
		Note = @Note,
		Status_id = @Status_id
	WHERE ReminderLog_id = @ReminderLog_id
GO
CREATE PROCEDURE [dbo].[Delete_ReminderLog]
	(
		@ReminderLog_id int
	)
AS
	DELETE FROM ReminderLog WHERE ReminderLog_id = @ReminderLog_id
GO
CREATE PROCEDURE [dbo].[Update_ReminderStatus]
	(
		@ReminderLog_id int,
		@Status_id int
	)
AS
	UPDATE ReminderLog SET Status_id = @Status_id WHERE ReminderLog_id = @ReminderLog_id
GO
-- Each filter left out (NULL) matches every row.
CREATE PROCEDURE [dbo].[Get_ReminderReport]
	(
		@Patient_id int = NULL,
		@Physician_id int = NULL,
		@Status_id int = NULL
	)
AS
	SELECT * FROM View_ReminderReport
	WHERE (@Patient_id IS NULL OR Patient_id = @Patient_id)
		AND (@Physician_id IS NULL OR Physician_id = @Physician_id)
		AND (@Status_id IS NULL OR Status_id = @Status_id)
	ORDER BY DueDateTime
GO
CREATE PROCEDURE [dbo].[Get_Status]
AS
	SELECT Status_id, StatusDes FROM Status ORDER BY Status_id
GO
CREATE PROCEDURE [dbo].[Add_Status]
	(
		@StatusDes char(50),
		@Status_id int OUT
	)
AS
	INSERT INTO Status (StatusDes) VALUES (@StatusDes)
	SET @Status_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Status]
	(
		@Status_id int,
		@StatusDes char(50)
	)
AS
	UPDATE Status SET StatusDes = @StatusDes WHERE Status_id = @Status_id
GO
CREATE PROCEDURE [dbo].[Delete_Status]
	(
		@Status_id int
	)
AS
	DELETE FROM Status WHERE Status_id = @Status_id
GO

-- ================================================================ procedures: installation
CREATE PROCEDURE [dbo].[Get_InstallUnit]
AS
	SELECT dbo.InstallUnit.InstallUnit_id, dbo.InstallUnit.InstallSite_id, dbo.InstallUnit.UnitName, dbo.InstallUnit.Location,
		dbo.InstallOrganize.OrganizeName, dbo.InstallSite.SiteName, dbo.InstallOrganize.Addr, dbo.InstallSite.SiteAddr,
		dbo.InstallSite.InstallOrganize_id, dbo.InstallOrganize.ReportLine1, dbo.InstallSite.ReportLine2, dbo.InstallOrganize.Logo
	FROM dbo.InstallUnit INNER JOIN
		dbo.InstallSite ON dbo.InstallUnit.InstallSite_id = dbo.InstallSite.InstallSite_id INNER JOIN
		dbo.InstallOrganize ON dbo.InstallSite.InstallOrganize_id = dbo.InstallOrganize.InstallOrganize_id
	ORDER BY dbo.InstallUnit.InstallUnit_id
GO
CREATE PROCEDURE [dbo].[Get_InstallUnitName]
	(
		@InstallUnit_id int
	)
AS
	SELECT dbo.InstallUnit.InstallUnit_id, dbo.InstallUnit.InstallSite_id, dbo.InstallUnit.UnitName, dbo.InstallUnit.Location,
		dbo.InstallOrganize.OrganizeName, dbo.InstallSite.SiteName, dbo.InstallOrganize.Addr, dbo.InstallSite.SiteAddr,
		dbo.InstallSite.InstallOrganize_id, dbo.InstallOrganize.ReportLine1, dbo.InstallSite.ReportLine2, dbo.InstallOrganize.Logo
	FROM dbo.InstallUnit INNER JOIN
		dbo.InstallSite ON dbo.InstallUnit.InstallSite_id = dbo.InstallSite.InstallSite_id INNER JOIN
		dbo.InstallOrganize ON dbo.InstallSite.InstallOrganize_id = dbo.InstallOrganize.InstallOrganize_id
	WHERE dbo.InstallUnit.InstallUnit_id = @InstallUnit_id
GO
CREATE PROCEDURE [dbo].[Add_InstallUnit]
	(
		@InstallSite_id int,
		@UnitName char(100),
		@Location char(100),
		@InstallUnit_id int OUT
	)
AS
	INSERT INTO InstallUnit (InstallSite_id, UnitName, Location) VALUES (@InstallSite_id, @UnitName, @Location)
	SET @InstallUnit_id = SCOPE_IDENTITY()
GO
-- One row of the unit list holds its unit, site and organisation: all three are written.
CREATE PROCEDURE [dbo].[Update_InstallUnit]
	(
		@InstallUnit_id int,
		@UnitName char(100),
		@Location char(100),
		@OrganizeName char(100),
		@SiteName char(100),
		@Addr char(200),
		@SiteAddr char(200),
		@InstallSite_id int,
		@InstallOrganize_id int,
		@ReportLine1 char(100),
		@ReportLine2 char(100),
		@Logo varbinary(max)
	)
AS
	UPDATE InstallUnit
	SET
		UnitName = @UnitName,
		Location = @Location,
		InstallSite_id = @InstallSite_id
	WHERE InstallUnit_id = @InstallUnit_id

	UPDATE InstallSite
	SET
		SiteName = @SiteName,
		SiteAddr = @SiteAddr,
		ReportLine2 = @ReportLine2,
		InstallOrganize_id = @InstallOrganize_id
	WHERE InstallSite_id = @InstallSite_id

	UPDATE InstallOrganize
	SET
		OrganizeName = @OrganizeName,
		Addr = @Addr,
		ReportLine1 = @ReportLine1,
		Logo = @Logo
	WHERE InstallOrganize_id = @InstallOrganize_id
GO
CREATE PROCEDURE [dbo].[Delete_InstallUnit]
	(
		@InstallUnit_id int
	)
AS
	DELETE FROM InstallUnit WHERE InstallUnit_id = @InstallUnit_id
GO

-- ================================================================ procedures: images, clips
CREATE PROCEDURE [dbo].[Get_Image]
	(
		@PatientLogDetail_id int
	)
AS
	SELECT ImageList_id, PatientLogDetail_id, SetDefault, Caption, Comment, Picture
	FROM ImageList
	WHERE PatientLogDetail_id = @PatientLogDetail_id
	ORDER BY ImageList_id
GO
CREATE PROCEDURE [dbo].[Add_Image]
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
GO
CREATE PROCEDURE [dbo].[Update_Image]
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
GO
CREATE PROCEDURE [dbo].[Delete_Image]
	(
		@ImageList_id int
	)
AS
	DELETE FROM ImageList WHERE ImageList_id = @ImageList_id
GO
CREATE PROCEDURE [dbo].[Get_Clip]
	(
		@PatientLogDetail_id int
	)
AS
	SELECT ClipList_id, PatientLogDetail_id, ClipFileName, Comment
	FROM ClipList
	WHERE PatientLogDetail_ID = @PatientLogDetail_id
	ORDER BY ClipList_ID
GO
CREATE PROCEDURE [dbo].[Add_Clip]
	(
		@PatientLogDetail_id int,
		@ClipFileName varchar(255),
		@Comment char(250)
	)
AS
	INSERT INTO ClipList (PatientLogDetail_ID, ClipFileName, Comment) VALUES (@PatientLogDetail_id, @ClipFileName, @Comment)
GO
CREATE PROCEDURE [dbo].[Update_Clip]
	(
		@ClipList_id int,
		@PatientLogDetail_id int,
		@ClipFileName varchar(255),
		@Comment char(250)
	)
AS
	UPDATE ClipList
	SET
		PatientLogDetail_ID = @PatientLogDetail_id,
		ClipFileName = @ClipFileName,
		Comment = @Comment
	WHERE ClipList_ID = @ClipList_id
GO
CREATE PROCEDURE [dbo].[Delete_Clip]
	(
		@ClipList_id int
	)
AS
	DELETE FROM ClipList WHERE ClipList_ID = @ClipList_id
GO
CREATE PROCEDURE Get_PatientClipList
	(
		@Patient_id int = null
	)
AS
	SELECT * FROM View_ClipList
	WHERE
	(Patient_id = @Patient_id)
	RETURN
GO

-- ================================================================ procedures: assessment and its look-up lists
CREATE PROCEDURE [dbo].[Get_ColpoAssessment]
	(
		@PatientLogDetail_id int
	)
AS
	SELECT ColpoAssessment_id, PatientLogDetail_id, Anatomy_id, Adequaty, Impression, Margin_id, Colour_id, Vessels_id, Iodine_id,
		SurfaceContour, LesionSize, Note, Pic1, Pic2, MarginSeen, ColourSeen, VesselsSeen, IodineSeen, tZoneType_id,
		bEntireLesionSeen, bEntireSquamo
	FROM ColpoAssessment
	WHERE PatientLogDetail_id = @PatientLogDetail_id
	ORDER BY ColpoAssessment_id
GO
CREATE PROCEDURE [dbo].[Add_ColpoAssessment]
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
GO
CREATE PROCEDURE [dbo].[Update_ColpoAssessment]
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
GO
-- The caller sends the visit's id: every assessment of that visit goes.
CREATE PROCEDURE [dbo].[Delete_ColpoAssessment]
	(
		@PatientLogDetail_id int
	)
AS
	DELETE FROM ColpoAssessment WHERE PatientLogDetail_id = @PatientLogDetail_id
GO
CREATE PROCEDURE [dbo].[Get_Anatomy]
AS
	SELECT Anatomy_id, AnatomyName FROM Anatomy ORDER BY Anatomy_id
GO
CREATE PROCEDURE [dbo].[Add_Anatomy]
	(
		@AnatomyName char(50),
		@Anatomy_id int OUT
	)
AS
	INSERT INTO Anatomy (AnatomyName) VALUES (@AnatomyName)
	SET @Anatomy_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Anatomy]
	(
		@Anatomy_id int,
		@AnatomyName char(50)
	)
AS
	UPDATE Anatomy SET AnatomyName = @AnatomyName WHERE Anatomy_id = @Anatomy_id
GO
CREATE PROCEDURE [dbo].[Delete_Anatomy]
	(
		@Anatomy_id int
	)
AS
	DELETE FROM Anatomy WHERE Anatomy_id = @Anatomy_id
GO
CREATE PROCEDURE [dbo].[Get_Margin]
AS
	SELECT Margin_id, Des, Score FROM Margin ORDER BY Margin_id
GO
CREATE PROCEDURE [dbo].[Add_Margin]
	(
		@Des char(200),
		@Score int,
		@Margin_id int OUT
	)
AS
	INSERT INTO Margin (Des, Score) VALUES (@Des, @Score)
	SET @Margin_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Margin]
	(
		@Margin_id int,
		@Des char(200),
		@Score int
	)
AS
	UPDATE Margin SET Des = @Des, Score = @Score WHERE Margin_id = @Margin_id
GO
CREATE PROCEDURE [dbo].[Delete_Margin]
	(
		@Margin_id int
	)
AS
	DELETE FROM Margin WHERE Margin_id = @Margin_id
GO
CREATE PROCEDURE [dbo].[Get_Colour]
AS
	SELECT Colour_id, Des, Score FROM Colour ORDER BY Colour_id
GO
CREATE PROCEDURE [dbo].[Add_Colour]
	(
		@Des char(200),
		@Score int,
		@Colour_id int OUT
	)
AS
	INSERT INTO Colour (Des, Score) VALUES (@Des, @Score)
	SET @Colour_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Colour]
	(
		@Colour_id int,
		@Des char(200),
		@Score int
	)
AS
	UPDATE Colour SET Des = @Des, Score = @Score WHERE Colour_id = @Colour_id
GO
CREATE PROCEDURE [dbo].[Delete_Colour]
	(
		@Colour_id int
	)
AS
	DELETE FROM Colour WHERE Colour_id = @Colour_id
GO
CREATE PROCEDURE [dbo].[Get_Vessels]
AS
	SELECT Vessels_id, Des, Score FROM Vessels ORDER BY Vessels_id
GO
CREATE PROCEDURE [dbo].[Add_Vessels]
	(
		@Des char(200),
		@Score int,
		@Vessels_id int OUT
	)
AS
	INSERT INTO Vessels (Des, Score) VALUES (@Des, @Score)
	SET @Vessels_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Vessels]
	(
		@Vessels_id int,
		@Des char(200),
		@Score int
	)
AS
	UPDATE Vessels SET Des = @Des, Score = @Score WHERE Vessels_id = @Vessels_id
GO
CREATE PROCEDURE [dbo].[Delete_Vessels]
	(
		@Vessels_id int
	)
AS
	DELETE FROM Vessels WHERE Vessels_id = @Vessels_id
GO
CREATE PROCEDURE [dbo].[Get_Iodine]
AS
	SELECT Iodine_id, Des, Score FROM Iodine ORDER BY Iodine_id
GO
CREATE PROCEDURE [dbo].[Add_Iodine]
	(
		@Des char(200),
		@Score int,
		@Iodine_id int OUT
	)
AS
	INSERT INTO Iodine (Des, Score) VALUES (@Des, @Score)
	SET @Iodine_id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Iodine]
	(
		@Iodine_id int,
		@Des char(200),
		@Score int
	)
AS
	UPDATE Iodine SET Des = @Des, Score = @Score WHERE Iodine_id = @Iodine_id
GO
CREATE PROCEDURE [dbo].[Delete_Iodine]
	(
		@Iodine_id int
	)
AS
	DELETE FROM Iodine WHERE Iodine_id = @Iodine_id
GO
CREATE PROCEDURE [dbo].[Get_TzoneType]
AS
	SELECT * FROM TzoneType
	RETURN
GO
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
GO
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
GO
CREATE PROCEDURE [dbo].[Delete_TzoneType]
	(
		@TzoneType_id int
	)
AS
	Delete TzoneType where tZoneType_id = @TzoneType_id
GO

-- ================================================================ procedures: visit look-up lists
CREATE PROCEDURE [dbo].[Get_Cytology]
AS
	SELECT * FROM Cytology
	RETURN
GO
CREATE PROCEDURE [dbo].[Get_Contraception]
AS
	SELECT * FROM Contraception
	RETURN
GO
CREATE PROCEDURE [dbo].[Get_Gynecologic]
AS
	SELECT * FROM Gynecologic
	RETURN
GO
CREATE PROCEDURE [dbo].[Get_Histology]
AS
	SELECT * FROM Histology
	RETURN
GO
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
	SELECT @Cytology_Id = SCOPE_IDENTITY()
GO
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
	SELECT @Contraception_Id = SCOPE_IDENTITY()
GO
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
	SELECT @Gynecologic_Id = SCOPE_IDENTITY()
GO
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
	SELECT @Histology_Id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[Update_Cytology]
	(
		@Cytology_id int ,
		@CytologyItems char(50)
	)
AS
	UPDATE Cytology
	SET

		CytologyItems = @CytologyItems


	WHERE Cytology_Id = @Cytology_id
GO
CREATE PROCEDURE [dbo].[Update_Contraception]
	(
		@Contraception_id int ,
		@ContraceptionItems char(50)
	)
AS
	UPDATE Contraception
	SET

		ContraceptionItems = @ContraceptionItems


	WHERE Contraception_id = @Contraception_id
GO
CREATE PROCEDURE [dbo].[Update_Gynecologic]
	(
		@Gynecologic_id int ,
		@GynecologicItems char(50)
	)
AS
	UPDATE Gynecologic
	SET

		GynecologicItems = @GynecologicItems


	WHERE Gynecologic_id = @Gynecologic_id
GO
CREATE PROCEDURE [dbo].[Update_Histology]
	(
		@Histology_id int ,
		@HistologyItems char(50)
	)
AS
	UPDATE Histology
	SET

		HistologyItems = @HistologyItems


	WHERE Histology_id = @Histology_id
GO
CREATE PROCEDURE [dbo].[Delete_Cytology]
	(
		@Cytology_id int
	)
AS
	Delete Cytology where Cytology_Id = @Cytology_id
GO
CREATE PROCEDURE [dbo].[Delete_Contraception]
	(
		@Contraception_id int
	)
AS
	Delete Contraception where Contraception_id = @Contraception_id
GO
CREATE PROCEDURE [dbo].[Delete_Gynecologic]
	(
		@Gynecologic_id int
	)
AS
	Delete Gynecologic where Gynecologic_id = @Gynecologic_id
GO
CREATE PROCEDURE [dbo].[Delete_Histology]
	(
		@Histology_id int
	)
AS
	Delete Histology where Histology_id = @Histology_id
GO

-- ================================================================ procedures: titles and sex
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
GO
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
GO
CREATE PROCEDURE [dbo].[Delete_Initial]
	(
		@InitialID int
	)
AS
    DELETE FROM Initial WHERE InitialID = @InitialID
GO
CREATE PROCEDURE [dbo].[Add_InitialPatient]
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
GO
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
GO
CREATE PROCEDURE [dbo].[Delete_InitialPatient]
	(
		@InitialID int
	)
AS
    DELETE FROM InitialPatient WHERE InitialID = @InitialID
GO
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
GO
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
GO
CREATE PROCEDURE [dbo].[Delete_SexPatient]
	(
		@SexID int
	)
AS
    DELETE FROM SexPatient WHERE SexID = @SexID
GO

-- ================================================================ rows a first start needs
-- Installation: one organisation, site and unit 1; version is the program's version.
INSERT INTO InstallOrganize (OrganizeName, Addr, ReportLine1, Logo, version) VALUES ('Organization', '', 'Colposcopy Report', NULL, '12.1.0')
INSERT INTO InstallSite (InstallOrganize_id, SiteName, SiteAddr, ReportLine2) VALUES (1, 'Site', '', '')
INSERT INTO InstallUnit (InstallSite_id, UnitName, Location) VALUES (1, 'Unit 1', '')
GO
-- The administrator: bAdmin set, kept out of the physician lists (bHideList) as the V10.1 step does for FirstName 'Admin'.
INSERT INTO Physician (Initial, FirstName, LastName, PositionDes, bAdmin, bHideProcess, Login, Password, AuthorizeCode, HomeAddr, HomeTel, MobileTel, OfficeTel, Email, bHideList)
VALUES ('', 'Admin', 'Admin', 'Administrator', 1, 0, 'admin', 'admin', '', '', '', '', '', '', 1)
GO
INSERT INTO Status (StatusDes) VALUES ('Waiting')
INSERT INTO Status (StatusDes) VALUES ('Completed')
INSERT INTO Status (StatusDes) VALUES ('Cancelled')
GO
insert into logstatus (Logstatus_id,description) values(0,'Read Patient Record'),(1,'Add New Visit Date'),(2,'Edit Previous Visit Date'),(3,'Delete Visit Date')
GO
insert into Initial (Initial) values (N'นพ.'),(N'พญ.'),(N'Dr.');
GO
insert into InitialPatient (Initial) values (N'นาง'),(N'นางสาว'),(N'Miss.'),(N'Mrs.');
GO
insert into SexPatient (Sex) values (N'หญิง'),(N'Female'),(N'LGBTQ');
GO
insert into Cytology(CytologyItems) values ('NILM'),('ASCUS'),('ASC-H'),('LSIL'),('HSIL'),('SCCA'),('AGC-NOS'),('AGC-FN'),('AIS'),('Repeat Colposcopy/Follow up')
GO
insert into Contraception(ContraceptionItems) values ('None'),('CONDOM'),('OCPs'),('DMPA,progestin implantation'),('IUD'),('Levonorgestrel IUD'),('Tubal Sterilization'),('Vasectomy at partner'),('Vaginal hormone therapy'),('Systemic hormone therapy')
GO
insert into Gynecologic(GynecologicItems) values ('Hysterectomy'),('LEEP'),('Lasor abrasion'),('Cryo abrasion'),('Pelvic RT')
GO
insert into Histology(HistologyItems) values ('Normal'),('Ractive change'),('Cervicitis'),('Condyloma'),('Polyp'),('LSIL'),('HSIL'),('CIN1,Koilocytic change'),('CIN2'),('CIN3'),('CIS'),('SCCA'),('AIS'),('Adenocarcinoma')
GO
INSERT INTO TzoneType (Des) VALUES ('Type 1'), ('Type 2'), ('Type 3')
GO
INSERT INTO Anatomy (AnatomyName) VALUES ('Cervix'), ('Vagina'), ('Vulva')
GO
INSERT INTO Margin (Des, Score) VALUES ('Condylomatous or micropapillary, indistinct or feathered, satellite lesions', 0), ('Regular, smooth, straight outline', 1), ('Rolled, peeling edges; internal borders', 2)
GO
INSERT INTO Colour (Des, Score) VALUES ('Shiny, snow-white or faint, semi-transparent', 0), ('Intermediate shade, grey-white', 1), ('Dull, oyster white', 2)
GO
INSERT INTO Vessels (Des, Score) VALUES ('Fine calibre, closely spaced; no surface vessels', 0), ('Absent vessels', 1), ('Coarse punctation or mosaic, widely spaced', 2)
GO
INSERT INTO Iodine (Des, Score) VALUES ('Positive uptake, mahogany brown', 0), ('Partial uptake, variegated', 1), ('Negative uptake, mustard yellow', 2)
GO
