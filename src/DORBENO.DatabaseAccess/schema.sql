CREATE TABLE [ATAssigmentType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(32) NULL,
    CONSTRAINT [PK_AtAssigmentType] PRIMARY KEY NONCLUSTERED ([Id])
);
GO


CREATE TABLE [ATBarcodeFont] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATBarcodeFont] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATCode] (
    [EventID] int NOT NULL,
    [ProcessID] int NOT NULL,
    [CodeName] nvarchar(128) NULL,
    [CodePath] nvarchar(256) NULL,
    [CodeArgs] nvarchar(256) NULL
);
GO


CREATE TABLE [ATConnectionType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    [Description] nvarchar(200) NULL,
    CONSTRAINT [PK_ATConnectionType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATD_CFTemplate] (
    [InstanceId] int NULL,
    [DocumentId] int NULL,
    [RevNum] int NULL,
    [RevStatus] varchar(255) NULL,
    [RegId] varchar(50) NULL DEFAULT '',
    [DisasterNo] varchar(50) NULL DEFAULT '',
    [DocType] varchar(50) NULL DEFAULT '',
    [FirstName] varchar(50) NULL DEFAULT '',
    [LastName] varchar(50) NULL DEFAULT '',
    [Address] varchar(100) NULL DEFAULT '',
    [City] varchar(50) NULL DEFAULT '',
    [State] varchar(50) NULL DEFAULT '',
    [Zip] varchar(50) NULL DEFAULT '',
    [RecDate] date NULL
);
GO


CREATE TABLE [ATD_DefaultTemplate] (
    [InstanceID] int NULL,
    [DocumentID] int NULL,
    [RevNum] int NULL,
    [RevStatus] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    [DocDate] datetime NULL
);
GO


CREATE TABLE [ATD_EMARK_DOC_TEMPLATE] (
    [InstanceId] int NULL,
    [DocumentId] int NULL,
    [RevNum] int NULL,
    [RevStatus] varchar(255) NULL,
    [DOC_TYPE_ID] int NULL,
    [DOC_TYPE_NAME] nvarchar(50) NULL,
    [DOC_ID] int NULL,
    [DOC_NUMBER] nvarchar(15) NULL,
    [DOC_DATE] datetime NULL,
    [INSTITUTE_ID] int NULL,
    [INSTITUTE_ABRNAME] nvarchar(15) NULL,
    [ACADEMIC_YEAR_ID] int NULL,
    [ACADEMIC_YEAR_NAME] nvarchar(15) NULL,
    [YEAR_SEMESTER_ID] int NULL,
    [YEAR_SEMESTER_NAME] nvarchar(15) NULL,
    [STUDENT_EDULEVEL_ID] int NULL,
    [STUDENT_EDULEVEL_NAME] nvarchar(25) NULL,
    [STUDENT_GROUP] nvarchar(15) NULL,
    [SUBJECT_ID] int NULL,
    [SUBJECT_NAME] nvarchar(50) NULL,
    [TEACHER_ID] int NULL,
    [TEACHER_NAME] nvarchar(50) NULL,
    [TEACHER_DEPARTMENT_ID] int NULL,
    [TEACHER_DEPARTMENT] nvarchar(50) NULL,
    [TEACHER_USERID] nvarchar(50) NULL,
    [TEACHER_EMAIL] nvarchar(50) NULL,
    [REQUEST_DATE] datetime NULL,
    [SIGNED_DATE] datetime NULL,
    [SIGNATORY_ID] int NULL,
    [SIGNATORY_NAME] nvarchar(50) NULL,
    [SIGNATORY_INSTITUTE_ID] int NULL,
    [SIGNATORY_INSTITUTE] nvarchar(50) NULL,
    [SIGNATORY_USERID] int NULL,
    [SIGNATORY_EMAIL] nvarchar(50) NULL,
    [DOC_COMMENTS] nvarchar(512) NULL
);
GO


CREATE TABLE [ATD_Test_Dates] (
    [InstanceId] int NULL,
    [DocumentId] int NULL,
    [RevNum] int NULL,
    [RevStatus] varchar(255) NULL,
    [MO_DY_YR] datetime NULL,
    [MO_DY_YEAR] datetime NULL,
    [YEAR_MO_DY] datetime NULL,
    [DY_MON_YR] datetime NULL,
    [DY_MON_YEAR] datetime NULL
);
GO


CREATE TABLE [ATD_Test_Integer] (
    [InstanceId] int NULL,
    [DocumentId] int NULL,
    [RevNum] int NULL,
    [RevStatus] varchar(255) NULL,
    [Ten] int NULL,
    [Hundred] int NULL,
    [HundredThousand] int NULL
);
GO


CREATE TABLE [ATD_Test_Mixed] (
    [InstanceId] int NULL,
    [DocumentId] int NULL,
    [RevNum] int NULL,
    [RevStatus] varchar(255) NULL,
    [Date] datetime NULL,
    [Integer] int NULL,
    [String] nvarchar(50) NULL,
    [stringer] nvarchar(50) NULL
);
GO


CREATE TABLE [ATDocumenctReviewStatus] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    CONSTRAINT [PK_ATDocumenctReviewStatus] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATDocumentArc] (
    [DocumentId] int NOT NULL,
    [DocumentName] nvarchar(255) NULL,
    [ContentTypeId] int NULL,
    [WorkItemId] int NOT NULL,
    [DocumentSize] int NOT NULL,
    [Document] text NULL,
    [DocumentLink] nvarchar(255) NULL,
    [UserName] nvarchar(255) NULL,
    [LastModified] datetime NULL,
    CONSTRAINT [PK_ATDocumentArc] PRIMARY KEY NONCLUSTERED ([DocumentId])
);
GO


CREATE TABLE [ATDocumentCabinetFiledType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    CONSTRAINT [PK_ATDocumentCabinetFiledType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATEnterpriseConnection] (
    [ConnectionName] nvarchar(50) NOT NULL,
    [Description] nvarchar(255) NULL,
    [ServerName] nvarchar(50) NULL,
    [UserName] nvarchar(50) NULL,
    [Password] nvarchar(50) NULL,
    CONSTRAINT [PK_ATEnterpriseConnection] PRIMARY KEY NONCLUSTERED ([ConnectionName])
);
GO


CREATE TABLE [ATErrors] (
    [ErrorRecId] int NOT NULL IDENTITY,
    [ErrorDate] datetime NOT NULL,
    [ProcessGroup] nvarchar(255) NULL,
    [ProcessName] nvarchar(255) NULL,
    [WorkItemName] nvarchar(255) NULL,
    [WorkItemId] int NOT NULL,
    [WorkItemReferenceId] int NOT NULL,
    [Event] nvarchar(255) NULL,
    [Message] nvarchar(2000) NULL,
    CONSTRAINT [PK_ATErrors] PRIMARY KEY ([ErrorRecId])
);
GO


CREATE TABLE [ATEventType] (
    [Id] int NOT NULL IDENTITY,
    [Description] nvarchar(255) NULL,
    [ShortName] nvarchar(16) NULL,
    CONSTRAINT [PK_ATEventType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATExportFlagTxt] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATExportFlagTxt] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATExportLocation] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATExportLocation] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATExportType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(100) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATExportType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATExternalTrackingSourceType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    CONSTRAINT [PK_ATExternalTrackingSourceType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATFAQ] (
    [ID] uniqueidentifier NOT NULL,
    [Question] nvarchar(2000) NULL,
    [Answer] nvarchar(4000) NULL,
    [TargetType] int NOT NULL
);
GO


CREATE TABLE [ATHistory] (
    [HistoryID] int NOT NULL,
    CONSTRAINT [PK_ATHistory] PRIMARY KEY NONCLUSTERED ([HistoryID])
);
GO


CREATE TABLE [ATImportDocumentType] (
    [Id] int NOT NULL IDENTITY,
    [TypeName] nvarchar(16) NULL,
    [IsActive] bit NOT NULL DEFAULT CAST(1 AS bit),
    CONSTRAINT [PK_ATImportDocumentType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATImporterConfiguration] (
    [Id] int NOT NULL IDENTITY,
    [DocumentPath] nvarchar(1024) NULL,
    [LogPath] nvarchar(255) NULL,
    [ArchivePath] nvarchar(255) NULL,
    [ErrorPath] nvarchar(255) NULL,
    [LoopPauseMinutes] int NOT NULL DEFAULT 30,
    [CleanArchiveIntervalDays] int NOT NULL DEFAULT 30,
    [LogRetentionDays] int NOT NULL DEFAULT 7,
    [LogFileMaxSizeMB] int NOT NULL DEFAULT 100,
    [CpuUsagePercentLimit] int NOT NULL DEFAULT 80,
    [MaxPDFSizeMB] int NOT NULL DEFAULT 20,
    [IsActive] bit NOT NULL DEFAULT CAST(1 AS bit),
    CONSTRAINT [PK_ATImporterConfiguration] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATLabel] (
    [LabelID] int NOT NULL,
    CONSTRAINT [PK_ATLabel] PRIMARY KEY NONCLUSTERED ([LabelID])
);
GO


CREATE TABLE [ATMaintenance] (
    [Id] int NOT NULL IDENTITY,
    CONSTRAINT [PK_ATMaintenance] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATMergeOrder] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    CONSTRAINT [PK_ATMergeOrder] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATProcessGroup] (
    [ProcessGroupID] int NOT NULL IDENTITY,
    [ProcessGroup] nvarchar(32) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATProcessGroup] PRIMARY KEY NONCLUSTERED ([ProcessGroupID])
);
GO


CREATE TABLE [ATReport] (
    [ReportId] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    [Description] nvarchar(255) NULL,
    [SqlCode] nvarchar(1024) NULL,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_ATReport] PRIMARY KEY ([ReportId])
);
GO


CREATE TABLE [ATRightAllowRight] (
    [Id] int NOT NULL,
    [Name] nvarchar(255) NULL,
    CONSTRAINT [PK_ATRightAllowRight] PRIMARY KEY NONCLUSTERED ([Id])
);
GO


CREATE TABLE [ATRightObjectType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(64) NULL,
    CONSTRAINT [PK_ATRightObjectType] PRIMARY KEY NONCLUSTERED ([Id])
);
GO


CREATE TABLE [ATRule] (
    [EventID] int NOT NULL,
    [ProcessID] int NOT NULL,
    [EventName] nvarchar(255) NULL,
    [Type1] nvarchar(64) NULL,
    [Value1] nvarchar(64) NULL,
    [Compare] nvarchar(64) NULL,
    [Type2] nvarchar(64) NULL,
    [Value2] nvarchar(64) NULL
);
GO


CREATE TABLE [ATRunStatusType] (
    [StatusId] int NOT NULL IDENTITY,
    [StatusName] nvarchar(50) NULL,
    CONSTRAINT [PK_ATRunStatusType] PRIMARY KEY ([StatusId])
);
GO


CREATE TABLE [ATSavedSearch] (
    [Query_ID] int NOT NULL,
    [ATName] nvarchar(128) NULL,
    [UserName] nvarchar(255) NULL,
    [QueryType] smallint NULL,
    [QueryLevel] smallint NULL,
    [GridString] image NULL,
    [ProcessID] int NULL,
    [WorkItemType] int NULL,
    [ShortcutKey] int NULL,
    [ReferenceType] smallint NULL,
    CONSTRAINT [PK_ATSavedSearch] PRIMARY KEY NONCLUSTERED ([Query_ID])
);
GO


CREATE TABLE [ATScheduleInstance-old] (
    [ServerInstance] nvarchar(50) NULL,
    [RunScheduledTasks] int NULL
);
GO


CREATE TABLE [ATScheduleStatusType] (
    [StatusId] int NOT NULL,
    [StatusName] nvarchar(50) NULL,
    CONSTRAINT [PK_ATScheduleStatusType] PRIMARY KEY ([StatusId])
);
GO


CREATE TABLE [ATScheduleType] (
    [ScheduleTypeId] int NOT NULL IDENTITY,
    [ScheduleTypeName] nvarchar(50) NULL,
    CONSTRAINT [PK_ATScheduleType] PRIMARY KEY ([ScheduleTypeId])
);
GO


CREATE TABLE [ATSearchCriterion] (
    [SearchId] int NOT NULL,
    [FieldName] nvarchar(50) NULL,
    [FieldValue] nvarchar(50) NULL,
    [FieldType] int NOT NULL,
    [DataType] int NOT NULL,
    [Compare] int NOT NULL,
    [NestLevel] int NOT NULL,
    [JoinType] int NOT NULL,
    [ItemIndex] int NOT NULL
);
GO


CREATE TABLE [ATSearchParam] (
    [SearchId] int NOT NULL,
    [ParamName] nvarchar(50) NULL,
    [ParamValue] nvarchar(255) NULL
);
GO


CREATE TABLE [ATSearchTypeDefinition] (
    [TypeName] nvarchar(50) NULL
);
GO


CREATE TABLE [ATServer] (
    [HostName] nvarchar(255) NOT NULL,
    [LogLevel] int NULL,
    [LogFile] nvarchar(255) NULL,
    [Limit] int NULL,
    [Interval] int NULL,
    [Status] nvarchar(20) NULL,
    [RunExpired] bit NULL,
    CONSTRAINT [PK_ATServer] PRIMARY KEY NONCLUSTERED ([HostName])
);
GO


CREATE TABLE [ATSetData] (
    [EventID] int NOT NULL,
    [ProcessID] int NOT NULL,
    [EventName] nvarchar(255) NULL,
    [ToType] nvarchar(64) NULL,
    [Variable] nvarchar(64) NULL,
    [FromType] nvarchar(64) NULL,
    [Value] nvarchar(64) NULL
);
GO


CREATE TABLE [ATSystem] (
    [Guid] uniqueidentifier NOT NULL,
    [ApplicationName] nvarchar(255) NULL,
    [TrackingTableName] nvarchar(255) NULL,
    [Link] nvarchar(255) NULL,
    [LinkType] nvarchar(255) NULL
);
GO


CREATE TABLE [ATSystemParameter] (
    [ParamID] int NOT NULL,
    [ParamName] nvarchar(255) NULL,
    [ParamValue] nvarchar(255) NULL,
    CONSTRAINT [PK_ATSystemParameter] PRIMARY KEY NONCLUSTERED ([ParamID])
);
GO


CREATE TABLE [ATTaskActionType] (
    [ActionId] int NOT NULL IDENTITY,
    [ActionName] nvarchar(50) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTaskActionType] PRIMARY KEY ([ActionId])
);
GO


CREATE TABLE [ATTaskType] (
    [TaskTypeId] int NOT NULL IDENTITY,
    [TaskTypeName] nvarchar(50) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTaskType] PRIMARY KEY ([TaskTypeId])
);
GO


CREATE TABLE [ATTemplateType] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTemplateType] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATTrackingRecordArc] (
    [TrackingRecordId] int NOT NULL,
    [TrackingDate] datetime NOT NULL,
    [WorkItemId] int NOT NULL,
    [ProcessId] int NOT NULL,
    [EventId] int NOT NULL,
    [Queue] nvarchar(32) NULL,
    [UserName] nvarchar(255) NULL,
    [LastAction] nvarchar(32) NULL,
    [Message] nvarchar(max) NULL,
    [SystemGuid] uniqueidentifier NULL,
    CONSTRAINT [PK_ATTrackingRecordArc] PRIMARY KEY NONCLUSTERED ([TrackingRecordId])
);
GO


CREATE TABLE [ATTriggerAction] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTriggerAction] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATTriggerHook] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTriggerHook] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATUser] (
    [UserName] nvarchar(255) NOT NULL,
    [DisplayName] nvarchar(255) NULL,
    [UserStore] int NULL,
    [Type] int NULL,
    [Description] nvarchar(255) NULL,
    [Status] int NULL,
    [ObjectId] uniqueidentifier NOT NULL,
    [ADDomain] nvarchar(255) NULL,
    CONSTRAINT [PK_User] PRIMARY KEY NONCLUSTERED ([UserName]),
    CONSTRAINT [AK_ATUser_ObjectId] UNIQUE ([ObjectId])
);
GO


CREATE TABLE [ATUserPropertyDefinition] (
    [PropertyID] int NOT NULL IDENTITY,
    [PropertyName] nvarchar(255) NULL,
    [DefaultValue] nvarchar(255) NULL
);
GO


CREATE TABLE [ATUserReport] (
    [UserObjectID] uniqueidentifier NOT NULL,
    [ReportObjectID] uniqueidentifier NOT NULL
);
GO


CREATE TABLE [ATUserSystemVariable] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(32) NULL,
    CONSTRAINT [PK_AtUserSystemVariable] PRIMARY KEY NONCLUSTERED ([Id])
);
GO


CREATE TABLE [ATVariableDefinition] (
    [VariableID] int NOT NULL,
    [Name] nvarchar(50) NULL,
    [Scope] int NOT NULL,
    [DataType] int NOT NULL,
    [ProcessID] int NULL,
    [Value] text NULL,
    CONSTRAINT [PK_ATVariableDefinition] PRIMARY KEY ([VariableID])
);
GO


CREATE TABLE [ATVariableInstanceBinaryBlob] (
    [InstanceID] int NOT NULL,
    [VariableID] int NOT NULL,
    [Value] image NULL,
    [ReferenceID] int NULL,
    [Name] nvarchar(50) NULL,
    [DataType] int NOT NULL,
    CONSTRAINT [PK_ATVariableInstanceBinaryBlob] PRIMARY KEY ([InstanceID])
);
GO


CREATE TABLE [ATVariableInstanceDate] (
    [InstanceID] int NOT NULL,
    [VariableID] int NOT NULL,
    [Value] datetime NOT NULL,
    [ReferenceID] int NULL,
    [Name] nvarchar(50) NULL,
    [DataType] int NOT NULL,
    CONSTRAINT [PK_ATVariableInstanceDate] PRIMARY KEY ([InstanceID])
);
GO


CREATE TABLE [ATVariableInstanceNumber] (
    [InstanceID] int NOT NULL,
    [VariableID] int NOT NULL,
    [Value] numeric(28,14) NOT NULL,
    [ReferenceID] int NULL,
    [Name] nvarchar(50) NULL,
    [DataType] int NOT NULL,
    CONSTRAINT [PK_ATVariableInstanceNumber] PRIMARY KEY ([InstanceID])
);
GO


CREATE TABLE [ATVariableInstanceString] (
    [InstanceID] int NOT NULL,
    [VariableID] int NOT NULL,
    [Value] nvarchar(255) NULL,
    [ReferenceID] int NULL,
    [Name] nvarchar(50) NULL,
    [DataType] int NOT NULL,
    CONSTRAINT [PK_ATVariableInstanceString] PRIMARY KEY ([InstanceID])
);
GO


CREATE TABLE [ATVariableInstanceTextBlob] (
    [InstanceID] int NOT NULL,
    [VariableID] int NOT NULL,
    [Value] text NULL,
    [ReferenceID] int NULL,
    [Name] nvarchar(50) NULL,
    [DataType] int NOT NULL,
    CONSTRAINT [PK_ATVariableInstanceTextBlob] PRIMARY KEY ([InstanceID])
);
GO


CREATE TABLE [ATWorkItemArc] (
    [WorkItemId] int NOT NULL,
    [WorkItemName] nvarchar(255) NULL,
    [Creator] nvarchar(255) NULL,
    [Created] datetime NULL,
    [Priority] int NOT NULL,
    [DueDate] datetime NULL,
    [ATComment] nvarchar(255) NULL,
    [LockedBy] nvarchar(255) NULL,
    [ProcessID] int NULL,
    [Expired] int NULL,
    [ObjectId] uniqueidentifier NULL,
    CONSTRAINT [PK_WorkItemArc] PRIMARY KEY NONCLUSTERED ([WorkItemId])
);
GO


CREATE TABLE [ATWorkItemReferenceArc] (
    [WorkItemReferenceId] int NOT NULL,
    [WorkItemId] int NOT NULL,
    [Queue] nvarchar(32) NULL,
    [SourceUser] nvarchar(255) NULL,
    [SourceQueue] nvarchar(32) NULL,
    [ArrivalDate] datetime NULL,
    [EventID] int NULL,
    [ExpirationTime] datetime NULL,
    [Expired] int NOT NULL,
    [Successor] int NULL,
    [ServerRequest] int NULL,
    [ServerRequestParam] int NULL,
    [Status] int NOT NULL,
    [AssignedTo] nvarchar(255) NULL,
    [LastAction] nvarchar(255) NULL,
    [PendEventId] int NULL,
    [PendQueue] nvarchar(32) NULL,
    [Draft] int NULL,
    [Priority] int NULL,
    [PendExpirationTime] datetime NULL,
    [DocumentBlob] text NULL,
    [ArchiveSource] nvarchar(255) NULL,
    [LastActionDate] datetime NULL,
    [LastViewDate] datetime NULL,
    CONSTRAINT [PK_WorkItemReferenceArc] PRIMARY KEY NONCLUSTERED ([WorkItemReferenceId])
);
GO


CREATE TABLE [ATWorkItemTransmit] (
    [TransmitId] int NULL,
    [SourceWorkItemId] int NULL,
    [RemoteWorkItemId] int NULL,
    [TransmitStatus] int NULL,
    [TransmittedDate] datetime NULL,
    [RemoteURL] nvarchar(50) NULL,
    [RemoteConnectionName] nvarchar(50) NULL,
    [DestinationProcessName] nvarchar(50) NULL,
    [LoginName] nvarchar(50) NULL,
    [Password] nvarchar(50) NULL,
    [TransmitFields] bit NULL,
    [TransmitDocuments] bit NULL,
    [TransmitForms] bit NULL
);
GO


CREATE TABLE [ATXmlHierarchy] (
    [Id] int NOT NULL IDENTITY,
    [HierarchyName] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATXmlHierarchy] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [POSTXML] (
    [DocUploadId] int NOT NULL,
    [RegId] int NULL,
    [DisasterNo] int NULL,
    [DocumentId] int NULL,
    [WorkItemId] int NULL,
    [DocUploadDate] datetime NULL,
    [DocUploadStatusCd] nvarchar(100) NULL,
    [WorkItemQueue] nvarchar(100) NULL,
    [WorkItemDate] datetime NULL
);
GO


CREATE TABLE [REDIRECT] (
    [RGSN_ID] nvarchar(100) NULL,
    [DSTR_NR] nvarchar(100) NULL,
    [FILE_UPLOAD_ID] nvarchar(100) NULL,
    [DOC_UPLOAD_ID] nvarchar(100) NULL,
    [FILE_UPLOAD_NM] nvarchar(300) NULL,
    [DOC_UPLOAD_DT] nvarchar(200) NULL,
    [UPLOAD_STATUS_CD] nvarchar(200) NULL,
    [VRFN_ITEM_CD] nvarchar(200) NULL,
    [DOC_ID] nvarchar(100) NULL,
    [WORKITEM_ID] nvarchar(100) NULL,
    [WORKITEM_NAME] nvarchar(100) NULL,
    [STATUS] nvarchar(100) NULL
);
GO


CREATE TABLE [ATConnection] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(50) NULL,
    [Type] int NOT NULL,
    [ConnectionString] nvarchar(255) NULL,
    [UserName] nvarchar(50) NULL,
    [Password] nvarchar(50) NULL,
    [Options] nvarchar(50) NULL,
    [Description] nvarchar(255) NULL,
    [DefaultFrom] nvarchar(255) NULL,
    [DefaultReplyTo] nvarchar(255) NULL,
    CONSTRAINT [PK_ATConnection] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATConnection_ATConnectionType] FOREIGN KEY ([Type]) REFERENCES [ATConnectionType] ([Id])
);
GO


CREATE TABLE [ATSearchRegistration] (
    [ObjectGuid] uniqueidentifier NOT NULL,
    [SearchLocation] nvarchar(50) NULL,
    [SearchType] nvarchar(50) NULL,
    [ConnectionName] nvarchar(50) NULL,
    [DatabaseName] nvarchar(50) NULL,
    [TableName] nvarchar(50) NULL,
    [BaseLinkUrl] nvarchar(255) NULL,
    CONSTRAINT [PK_ATSearchRegistration] PRIMARY KEY NONCLUSTERED ([ObjectGuid]),
    CONSTRAINT [ATSearchRegistration_FK1] FOREIGN KEY ([ConnectionName]) REFERENCES [ATEnterpriseConnection] ([ConnectionName])
);
GO


CREATE TABLE [ATHistoryEvent] (
    [HistoryEventID] int NOT NULL,
    [HistoryID] int NOT NULL,
    CONSTRAINT [PK_ATHistoryEvent] PRIMARY KEY NONCLUSTERED ([HistoryEventID]),
    CONSTRAINT [ATHistoryEvent_FK1] FOREIGN KEY ([HistoryID]) REFERENCES [ATHistory] ([HistoryID])
);
GO


CREATE TABLE [ATHistoryParameter] (
    [HistoryParameterID] int NOT NULL,
    [HistoryID] int NOT NULL,
    CONSTRAINT [PK_ATHistoryParameter] PRIMARY KEY NONCLUSTERED ([HistoryParameterID]),
    CONSTRAINT [ATHistoryParameter_FK1] FOREIGN KEY ([HistoryID]) REFERENCES [ATHistory] ([HistoryID])
);
GO


CREATE TABLE [ATConvertDefinition] (
    [Id] int NOT NULL IDENTITY,
    [ProcessID] int NOT NULL,
    [TemplateId] int NOT NULL,
    [SourceDocTypeId] int NULL,
    [ExportDocTypeId] int NULL,
    [MergeOrderId] int NULL,
    [MergeDocs] bit NULL,
    [KeepInMemory] bit NULL,
    [CoverSheet] bit NULL,
    [Barcodes] bit NULL,
    [BarcodesFontId] int NULL,
    [ReplaceDocument] bit NOT NULL,
    CONSTRAINT [PK_ATConvertDefinition] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATExportDefinition_BarcodesFontId] FOREIGN KEY ([BarcodesFontId]) REFERENCES [ATBarcodeFont] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_ExportDocTypeId] FOREIGN KEY ([ExportDocTypeId]) REFERENCES [ATImportDocumentType] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_MergeOrderId] FOREIGN KEY ([MergeOrderId]) REFERENCES [ATMergeOrder] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_SourceDocTypeId] FOREIGN KEY ([SourceDocTypeId]) REFERENCES [ATImportDocumentType] ([Id])
);
GO


CREATE TABLE [ATScheduledItem] (
    [ScheduleId] int NOT NULL IDENTITY,
    [ServerHost] nvarchar(255) NULL,
    [Name] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    [Enabled] bit NOT NULL DEFAULT CAST(1 AS bit),
    [WaitForCompletion] bit NOT NULL,
    [Priority] int NULL DEFAULT 0,
    [ScheduleTypeId] int NOT NULL DEFAULT 1,
    [RecurrenceExpression] nvarchar(255) NULL,
    [StartTime] datetime2 NULL,
    [ExpireTime] datetime2 NULL,
    [StatusId] int NOT NULL DEFAULT 1,
    [LastRunStatusId] int NULL,
    [LastRun] datetime2 NULL,
    [CreatedAt] datetime2 NOT NULL DEFAULT ((getutcdate())),
    [UpdatedAt] datetime2 NOT NULL DEFAULT ((getutcdate())),
    CONSTRAINT [PK_ATScheduledItem] PRIMARY KEY ([ScheduleId]),
    CONSTRAINT [FK_ATScheduledItem_ATRunStatusType] FOREIGN KEY ([LastRunStatusId]) REFERENCES [ATRunStatusType] ([StatusId]),
    CONSTRAINT [FK_ATScheduledItem_ATScheduleStatusType] FOREIGN KEY ([StatusId]) REFERENCES [ATScheduleStatusType] ([StatusId]),
    CONSTRAINT [FK_ATScheduledItem_ATScheduleType] FOREIGN KEY ([ScheduleTypeId]) REFERENCES [ATScheduleType] ([ScheduleTypeId]),
    CONSTRAINT [FK_ATScheduledItem_ATServer] FOREIGN KEY ([ServerHost]) REFERENCES [ATServer] ([HostName])
);
GO


CREATE TABLE [ATRight] (
    [UserGuid] uniqueidentifier NOT NULL,
    [ObjectType] int NOT NULL,
    [AllowRights] int NOT NULL,
    [ObjectGuid] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_ATRight] PRIMARY KEY ([UserGuid], [ObjectType], [AllowRights], [ObjectGuid]),
    CONSTRAINT [FK_ATRight_ATRightAllowRight] FOREIGN KEY ([AllowRights]) REFERENCES [ATRightAllowRight] ([Id]),
    CONSTRAINT [FK_ATRight_ATRightObjectType] FOREIGN KEY ([ObjectType]) REFERENCES [ATRightObjectType] ([Id]),
    CONSTRAINT [FK_ATRight_ATUser] FOREIGN KEY ([UserGuid]) REFERENCES [ATUser] ([ObjectId])
);
GO


CREATE TABLE [ATUserGroup] (
    [ObjectId] uniqueidentifier NOT NULL,
    [ParentId] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_ATUserGroup] PRIMARY KEY ([ObjectId], [ParentId]),
    CONSTRAINT [ATUserGroup_ATUser_Group] FOREIGN KEY ([ParentId]) REFERENCES [ATUser] ([ObjectId]),
    CONSTRAINT [ATUserGroup_ATUser_User] FOREIGN KEY ([ObjectId]) REFERENCES [ATUser] ([ObjectId])
);
GO


CREATE TABLE [ATUserProperty] (
    [UserName] nvarchar(255) NOT NULL,
    [PropertyName] nvarchar(255) NOT NULL,
    [PropertyValue] nvarchar(255) NOT NULL,
    CONSTRAINT [PK_ATUserProperty] PRIMARY KEY ([UserName], [PropertyName], [PropertyValue]),
    CONSTRAINT [FK_ATUserProperty_ATUser] FOREIGN KEY ([UserName]) REFERENCES [ATUser] ([UserName])
);
GO


CREATE TABLE [ATXmlHierarchyDefinition] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    [Level] int NOT NULL,
    [HierarchId] int NULL,
    [ParentId] int NULL,
    CONSTRAINT [PK_ATXmlHierarchyDefinition] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATXmlHierarchyDefinition_HierarchId] FOREIGN KEY ([HierarchId]) REFERENCES [ATXmlHierarchy] ([Id]),
    CONSTRAINT [FK_ATXmlHierarchyDefinition_ParentId] FOREIGN KEY ([ParentId]) REFERENCES [ATXmlHierarchyDefinition] ([Id])
);
GO


CREATE TABLE [ATDocumentCabinet] (
    [CabinetID] int NOT NULL IDENTITY,
    [CabinetName] nvarchar(255) NULL,
    [CabinetDescription] nvarchar(255) NULL,
    [TemplateTypeId] int NOT NULL DEFAULT 1,
    [DbConnectionId] int NULL,
    [DbName] nvarchar(50) NULL,
    [ObjectId] uniqueidentifier NOT NULL DEFAULT ((newid())),
    [CreateDate] datetime NOT NULL DEFAULT ((getdate())),
    [ModifyDate] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_ATDocumentCabinet] PRIMARY KEY ([CabinetID]),
    CONSTRAINT [AK_ATDocumentCabinet_ObjectId] UNIQUE ([ObjectId]),
    CONSTRAINT [FK_ATDocumentCabinet_DbConnectionId] FOREIGN KEY ([DbConnectionId]) REFERENCES [ATConnection] ([Id]),
    CONSTRAINT [FK_ATDocumentCabinet_TemplateTypeId] FOREIGN KEY ([TemplateTypeId]) REFERENCES [ATTemplateType] ([Id])
);
GO


CREATE TABLE [ATSearch] (
    [SearchId] int NOT NULL,
    [Name] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    [Type] int NULL,
    [Owner] nvarchar(255) NULL,
    [LastRun] datetime NULL,
    [SQLString] nvarchar(1024) NULL,
    [PublicSearch] tinyint NULL,
    [SortField] nvarchar(50) NULL,
    [SortDirection] int NULL,
    [ObjectId] uniqueidentifier NULL,
    [SearchRegistrationGuid] uniqueidentifier NULL,
    CONSTRAINT [PK_ATSearch] PRIMARY KEY NONCLUSTERED ([SearchId]),
    CONSTRAINT [ATSearch_FK1] FOREIGN KEY ([SearchRegistrationGuid]) REFERENCES [ATSearchRegistration] ([ObjectGuid])
);
GO


CREATE TABLE [ATSearchDisplayField] (
    [ObjectGuid] uniqueidentifier NOT NULL,
    [SearchRegistrationGuid] uniqueidentifier NOT NULL,
    [FieldName] nvarchar(50) NULL,
    [FieldType] nvarchar(50) NULL,
    [Attribute] int NOT NULL,
    [IsLinkField] int NULL,
    CONSTRAINT [ATSearchDisplayField_FK1] FOREIGN KEY ([SearchRegistrationGuid]) REFERENCES [ATSearchRegistration] ([ObjectGuid])
);
GO


CREATE TABLE [ATScheduledTask] (
    [TaskId] int NOT NULL IDENTITY,
    [ScheduleId] int NOT NULL,
    [TaskName] nvarchar(255) NULL,
    [TaskTypeId] int NOT NULL,
    [CommandText] nvarchar(max) NULL,
    [ExecutablePath] nvarchar(1024) NULL,
    [OnSuccessActionId] int NULL,
    [OnFailureActionId] int NULL,
    [Enabled] bit NOT NULL DEFAULT CAST(1 AS bit),
    [SortOrder] int NOT NULL,
    CONSTRAINT [PK_ATScheduledTask] PRIMARY KEY ([TaskId]),
    CONSTRAINT [FK_ATScheduledTask_ATScheduledItem] FOREIGN KEY ([ScheduleId]) REFERENCES [ATScheduledItem] ([ScheduleId]) ON DELETE CASCADE,
    CONSTRAINT [FK_ATScheduledTask_ATTaskType] FOREIGN KEY ([TaskTypeId]) REFERENCES [ATTaskType] ([TaskTypeId]),
    CONSTRAINT [FK_TaskAction_Failure] FOREIGN KEY ([OnFailureActionId]) REFERENCES [ATTaskActionType] ([ActionId]),
    CONSTRAINT [FK_TaskAction_Success] FOREIGN KEY ([OnSuccessActionId]) REFERENCES [ATTaskActionType] ([ActionId])
);
GO


CREATE TABLE [ATDocumentCabinetDef] (
    [FieldID] int NOT NULL IDENTITY,
    [CabinetID] int NOT NULL,
    [FieldName] nvarchar(255) NULL,
    [FieldDescription] nvarchar(255) NULL,
    [FieldDataType] nvarchar(255) NULL,
    [FieldDataTypeId] int NULL,
    [FieldSize] int NOT NULL,
    [DefaultValue] nvarchar(255) NULL,
    [ObjectId] uniqueidentifier NOT NULL DEFAULT ((newid())),
    [Display] bit NOT NULL DEFAULT CAST(1 AS bit),
    CONSTRAINT [PK_ATDocumentCabinetDef] PRIMARY KEY ([FieldID]),
    CONSTRAINT [FK_ATDocumentCabinetDef_ATDocumentCabinet] FOREIGN KEY ([CabinetID]) REFERENCES [ATDocumentCabinet] ([CabinetID]),
    CONSTRAINT [FK_ATDocumentCabinetDef_ATDocumentCabinetFiledType] FOREIGN KEY ([FieldDataTypeId]) REFERENCES [ATDocumentCabinetFiledType] ([Id])
);
GO


CREATE TABLE [ATButton] (
    [Id] int NOT NULL IDENTITY,
    [ButtonName] nvarchar(255) NULL,
    [ButtonValue] nvarchar(255) NULL,
    [ButtonIndex] int NOT NULL,
    [QueueId] int NOT NULL,
    [HelpText] nvarchar(255) NULL,
    [Tag] nvarchar(255) NULL,
    [ObjectId] uniqueidentifier NOT NULL,
    [EventId] int NOT NULL,
    CONSTRAINT [PK_ATButton] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATConvertEvent] (
    [Id] int NOT NULL IDENTITY,
    [EventId] int NOT NULL,
    [TemplateId] int NOT NULL,
    [Order] int NOT NULL,
    [Description] nvarchar(500) NULL,
    CONSTRAINT [PK_ATConvertEvent] PRIMARY KEY ([Id])
);
GO


CREATE TABLE [ATDocument] (
    [DocumentId] int NOT NULL IDENTITY,
    [DocumentName] nvarchar(255) NULL,
    [ReviewStatusId] int NOT NULL DEFAULT 1,
    [ReviewNumber] int NOT NULL DEFAULT 1,
    [CabinetId] int NOT NULL,
    [WorkItemId] int NOT NULL,
    [DocumentSize] int NOT NULL,
    [DisplayOrder] int NULL,
    [Document] image NULL,
    [DocumentLink] nvarchar(255) NULL,
    [UserName] nvarchar(255) NULL,
    [SignedBy] nvarchar(255) NULL,
    [LastModified] datetime NOT NULL DEFAULT ((getdate())),
    CONSTRAINT [PK_ATDocument] PRIMARY KEY ([DocumentId]),
    CONSTRAINT [ATDocument_FK_Cabinet] FOREIGN KEY ([CabinetId]) REFERENCES [ATDocumentCabinet] ([CabinetID]),
    CONSTRAINT [ATDocument_FK_ReviewStatusId] FOREIGN KEY ([ReviewStatusId]) REFERENCES [ATDocumenctReviewStatus] ([Id])
);
GO


CREATE TABLE [ATEventDefinition] (
    [EventID] int NOT NULL IDENTITY,
    [ProcessID] int NOT NULL,
    [EventName] nvarchar(255) NULL,
    [PositionX] int NULL,
    [PositionY] int NULL,
    [EventTypeID] int NOT NULL,
    [Server] nvarchar(255) NULL,
    [ExpirationInterval] int NULL,
    [JoinEventID] int NULL,
    [ProcessAtServer] int NOT NULL,
    [Script] image NULL,
    [ScriptLanguage] int NULL,
    [ExScript] image NULL,
    [ExpirationInstance] nvarchar(50) NULL,
    [NextEventID] int NULL,
    [Action] nvarchar(64) NULL,
    CONSTRAINT [PK_EventDefinition] PRIMARY KEY NONCLUSTERED ([EventID]),
    CONSTRAINT [ATEventDefinition_ATEventDefinition] FOREIGN KEY ([JoinEventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATEventDefinition_ATEventType] FOREIGN KEY ([EventTypeID]) REFERENCES [ATEventType] ([Id]),
    CONSTRAINT [FK_ATEventDefinition_ATServer] FOREIGN KEY ([Server]) REFERENCES [ATServer] ([HostName])
);
GO


CREATE TABLE [ATProcessDefinition] (
    [ProcessID] int NOT NULL IDENTITY,
    [ProcessName] nvarchar(255) NULL,
    [ProcessVersion] int NOT NULL,
    [Description] nvarchar(255) NULL,
    [Versioning] int NULL,
    [Status] int NOT NULL,
    [Creator] nvarchar(255) NULL,
    [ProcessType] int NOT NULL,
    [ExpirationInterval] int NULL,
    [LockedBy] nvarchar(255) NULL,
    [StopQueue] nvarchar(32) NULL,
    [ProcessGroupID] int NULL,
    [StartEventID] int NULL,
    [Script] image NULL,
    [Synchronous] int NULL,
    [ScriptLanguage] int NULL,
    [ExScript] image NULL,
    [WindowStyle] nvarchar(1024) NULL,
    [ObjectId] uniqueidentifier NOT NULL,
    [Created] datetime NULL,
    [Map] image NULL,
    [DefaultDocTemplate] int NOT NULL DEFAULT 1,
    CONSTRAINT [PK_ProcessDefinition] PRIMARY KEY NONCLUSTERED ([ProcessID]),
    CONSTRAINT [AK_ATProcessDefinition_ObjectId] UNIQUE ([ObjectId]),
    CONSTRAINT [ATProcessDefinition_ATDocumentCabinet] FOREIGN KEY ([DefaultDocTemplate]) REFERENCES [ATDocumentCabinet] ([CabinetID]),
    CONSTRAINT [ATProcessDefinition_Creator] FOREIGN KEY ([Creator]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATProcessDefinition_LockedBy] FOREIGN KEY ([LockedBy]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATProcessDefinition_ProcessGroupID] FOREIGN KEY ([ProcessGroupID]) REFERENCES [ATProcessGroup] ([ProcessGroupID]),
    CONSTRAINT [ATProcessDefinition_StartEventID] FOREIGN KEY ([StartEventID]) REFERENCES [ATEventDefinition] ([EventID])
);
GO


CREATE TABLE [ATTaskDefinition] (
    [TaskID] int NOT NULL,
    [EventID] int NOT NULL,
    [TaskName] nvarchar(255) NULL,
    [Required] int NOT NULL,
    [TaskIndex] int NOT NULL,
    CONSTRAINT [PK_TaskDefinition] PRIMARY KEY NONCLUSTERED ([TaskID]),
    CONSTRAINT [ATTaskDefinition_FK1] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID])
);
GO


CREATE TABLE [ATFieldDefinition] (
    [FieldID] int NOT NULL IDENTITY,
    [ProcessID] int NOT NULL,
    [Index] int NULL,
    [FieldName] nvarchar(64) NULL,
    [Alias] nvarchar(64) NULL,
    [DataType] tinyint NOT NULL DEFAULT CAST(5 AS tinyint),
    [InitialValue] nvarchar(max) NULL,
    [Locked] bit NOT NULL,
    [Display] bit NOT NULL DEFAULT CAST(1 AS bit),
    [ObjectId] uniqueidentifier NOT NULL DEFAULT ((newid())),
    CONSTRAINT [PK_FieldDefinition] PRIMARY KEY NONCLUSTERED ([FieldID]),
    CONSTRAINT [ATFieldDefinition_ProcessDefinition] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATForm] (
    [FormName] nvarchar(128) NOT NULL,
    [ProcessID] int NOT NULL,
    CONSTRAINT [PK_ATForm] PRIMARY KEY NONCLUSTERED ([FormName], [ProcessID]),
    CONSTRAINT [ATForm_FK1] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATLink] (
    [ProcessID] int NOT NULL,
    [FromEventID] int NOT NULL,
    [ToEventID] int NOT NULL,
    CONSTRAINT [PK_Link] PRIMARY KEY NONCLUSTERED ([ProcessID], [FromEventID], [ToEventID]),
    CONSTRAINT [ATLink_FK1] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID]),
    CONSTRAINT [ATLink_FK2] FOREIGN KEY ([FromEventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATLink_FK3] FOREIGN KEY ([ToEventID]) REFERENCES [ATEventDefinition] ([EventID])
);
GO


CREATE TABLE [ATMail] (
    [Id] int NOT NULL IDENTITY,
    [ProcessID] int NOT NULL,
    [EventID] int NOT NULL,
    [ConnectionId] int NULL,
    [Recipient] nvarchar(1024) NULL,
    [From] nvarchar(255) NULL,
    [Reply] nvarchar(255) NULL,
    [CC] nvarchar(1024) NULL,
    [BCC] nvarchar(1024) NULL,
    [Subject] nvarchar(255) NULL,
    [Message] nvarchar(max) NULL,
    [Priority] int NOT NULL,
    [Enable] bit NOT NULL DEFAULT CAST(1 AS bit),
    CONSTRAINT [PK_ATMail] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATMail_ATConnection] FOREIGN KEY ([ConnectionId]) REFERENCES [ATConnection] ([Id]),
    CONSTRAINT [FK_Event] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_Process] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATProcessDocumentTemplateRight] (
    [ProcessObjectId] uniqueidentifier NOT NULL,
    [AllowRights] int NOT NULL,
    [DocumentTemplateObjectid] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_ATProcessDocumentTemplateRight] PRIMARY KEY ([ProcessObjectId], [AllowRights], [DocumentTemplateObjectid]),
    CONSTRAINT [FK_ATProcessDocumentTemplateRights_ATDocumentCabinet] FOREIGN KEY ([DocumentTemplateObjectid]) REFERENCES [ATDocumentCabinet] ([ObjectId]),
    CONSTRAINT [FK_ATProcessDocumentTemplateRights_ATProcessDefinition] FOREIGN KEY ([ProcessObjectId]) REFERENCES [ATProcessDefinition] ([ObjectId]),
    CONSTRAINT [FK_ATProcessDocumentTemplateRights_ATRightAllowRight] FOREIGN KEY ([AllowRights]) REFERENCES [ATRightAllowRight] ([Id])
);
GO


CREATE TABLE [ATProcessImportRule] (
    [Id] int NOT NULL IDENTITY,
    [ProcessId] int NOT NULL,
    [DoNotConvert] nvarchar(128) NULL,
    [MergeDocuments] bit NOT NULL,
    [ConvertToFormatId] int NULL,
    [RenameWhenMerged] bit NOT NULL,
    CONSTRAINT [PK_ATProcessImportRule] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATProcessImportRule_ConvertToFormat] FOREIGN KEY ([ConvertToFormatId]) REFERENCES [ATImportDocumentType] ([Id]),
    CONSTRAINT [FK_ATProcessImportRule_Process] FOREIGN KEY ([ProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATQueue] (
    [Id] int NOT NULL IDENTITY,
    [Queue] nvarchar(32) NULL,
    [EventId] int NOT NULL,
    [ProcessId] int NOT NULL,
    [Description] nvarchar(255) NULL,
    [SortType] int NOT NULL,
    [Type] int NOT NULL,
    [Alias] nvarchar(255) NULL,
    [ObjectId] uniqueidentifier NOT NULL,
    [Signable] bit NOT NULL,
    CONSTRAINT [PK_Queue] PRIMARY KEY NONCLUSTERED ([Id]),
    CONSTRAINT [FK_ATQueue_ATEvent] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATQueue_ATProcessDefinition] FOREIGN KEY ([ProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATScript] (
    [ScriptModuleName] nvarchar(255) NULL,
    [ProcessID] int NULL,
    [EventID] int NULL,
    [ModuleType] int NULL,
    [CODE] image NULL,
    [FRX] image NULL,
    CONSTRAINT [Atscript_FK1] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID]),
    CONSTRAINT [Atscript_FK2] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID])
);
GO


CREATE TABLE [ATTemplates] (
    [Id] int NOT NULL IDENTITY,
    [Name] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    [ProcessId] int NULL,
    [DocumentCabinetId] int NULL,
    [TemplateTypeId] int NOT NULL,
    [DbConnectionId] int NULL,
    [DbName] nvarchar(50) NULL,
    [ObjectId] uniqueidentifier NOT NULL DEFAULT ((newid())),
    [CreateDate] datetime NOT NULL DEFAULT ((getdate())),
    [ModifyDate] datetime NOT NULL DEFAULT ((getdate())),
    [HierarchyId] int NULL,
    CONSTRAINT [PK_ATTemplates] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATTemplates_DbConnectionId] FOREIGN KEY ([DbConnectionId]) REFERENCES [ATConnection] ([Id]),
    CONSTRAINT [FK_ATTemplates_DocumentCabinetId] FOREIGN KEY ([DocumentCabinetId]) REFERENCES [ATDocumentCabinet] ([CabinetID]),
    CONSTRAINT [FK_ATTemplates_HierarchyId] FOREIGN KEY ([HierarchyId]) REFERENCES [ATXmlHierarchy] ([Id]),
    CONSTRAINT [FK_ATTemplates_ProcessId] FOREIGN KEY ([ProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID]),
    CONSTRAINT [FK_ATTemplates_TemplateTypeId] FOREIGN KEY ([TemplateTypeId]) REFERENCES [ATTemplateType] ([Id])
);
GO


CREATE TABLE [ATTimer] (
    [Id] int NOT NULL IDENTITY,
    [EventID] int NOT NULL,
    [ProcessID] int NOT NULL,
    [TimeValue] int NOT NULL,
    [ValueType] nvarchar(20) NULL,
    CONSTRAINT [PK_ATTimer] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATTimer_EventID] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATTimer_ProcessID] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATTrackingDefinition] (
    [Id] int NOT NULL IDENTITY,
    [ProcessId] int NOT NULL,
    [EventId] int NOT NULL,
    [EventName] nvarchar(255) NULL,
    [Enable] nvarchar(1) NULL,
    [EnableExternal] bit NOT NULL,
    [Description] nvarchar(255) NULL,
    [Action] nvarchar(255) NULL,
    [User] nvarchar(255) NULL,
    [Message] nvarchar(max) NULL,
    CONSTRAINT [PK_ATTrackingDefinition] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATTrackingDefinition_ATEventDefinition] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATTrackingDefinition_ATProcessDefinition] FOREIGN KEY ([ProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATWorkItem] (
    [WorkItemId] int NOT NULL IDENTITY,
    [WorkItemName] nvarchar(255) NULL,
    [Creator] nvarchar(255) NULL,
    [Created] datetime NOT NULL DEFAULT ((getdate())),
    [Priority] int NOT NULL,
    [DueDate] datetime NULL,
    [ATComment] nvarchar(255) NULL,
    [LockedBy] nvarchar(255) NULL,
    [ProcessID] int NOT NULL,
    [Expired] int NULL,
    [ObjectId] uniqueidentifier NULL,
    CONSTRAINT [PK_WorkItem] PRIMARY KEY NONCLUSTERED ([WorkItemId]),
    CONSTRAINT [ATWorkItem_Creator] FOREIGN KEY ([Creator]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATWorkItem_LockedByUser] FOREIGN KEY ([LockedBy]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATWorkItem_Process] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATInboxEvent] (
    [Id] int NOT NULL IDENTITY,
    [EventID] int NOT NULL,
    [AssignmentTypeId] int NOT NULL,
    [InboxAssignment] nvarchar(255) NULL,
    [InboxId] int NULL,
    CONSTRAINT [PK_ATInboxEvent] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATInboxEvent_ATAssignmentType] FOREIGN KEY ([AssignmentTypeId]) REFERENCES [ATAssigmentType] ([Id]),
    CONSTRAINT [FK_ATInboxEvent_ATEventDefinition] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATInboxEvent_ATQueue] FOREIGN KEY ([InboxId]) REFERENCES [ATQueue] ([Id])
);
GO


CREATE TABLE [ATEventTriggerDefinition] (
    [Id] int NOT NULL IDENTITY,
    [ProcessId] int NOT NULL,
    [TemplateId] int NOT NULL,
    [TriggerName] nvarchar(255) NULL,
    [HookId] int NOT NULL,
    [ActionId] int NOT NULL,
    [Description] nvarchar(255) NULL,
    [TriggerAction] nvarchar(max) NULL,
    CONSTRAINT [PK_ATEventTriggerDefinition] PRIMARY KEY NONCLUSTERED ([Id]),
    CONSTRAINT [ATEventTrigger_Action] FOREIGN KEY ([ActionId]) REFERENCES [ATTriggerAction] ([Id]),
    CONSTRAINT [ATEventTrigger_Hook] FOREIGN KEY ([HookId]) REFERENCES [ATTriggerHook] ([Id]),
    CONSTRAINT [ATEventTrigger_ProcessDefinition] FOREIGN KEY ([ProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID]),
    CONSTRAINT [ATEventTrigger_Template] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id])
);
GO


CREATE TABLE [ATEventTriggerTemplate] (
    [Id] int NOT NULL IDENTITY,
    [EventId] int NOT NULL,
    [TemplateId] int NOT NULL,
    [Order] int NOT NULL,
    [Enabled] bit NOT NULL,
    [Description] nvarchar(500) NULL,
    CONSTRAINT [PK_ATEventTriggerTemplate] PRIMARY KEY NONCLUSTERED ([Id]),
    CONSTRAINT [FK_ATEventTriggerTemplate_EventId] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATEventTriggerTemplate_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id])
);
GO


CREATE TABLE [ATExportDefinition] (
    [Id] int NOT NULL IDENTITY,
    [ProcessId] int NOT NULL,
    [ExportTypeId] int NULL,
    [DoneFlagId] int NULL,
    [ExportFileFormatId] int NULL,
    [TemplateId] int NOT NULL,
    CONSTRAINT [PK_ATExportDefinition] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATExportDefinition_DoneFlag] FOREIGN KEY ([DoneFlagId]) REFERENCES [ATExportFlagTxt] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_ExportFileFormatId] FOREIGN KEY ([ExportFileFormatId]) REFERENCES [ATImportDocumentType] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_ExportTypeId] FOREIGN KEY ([ExportTypeId]) REFERENCES [ATExportType] ([Id]),
    CONSTRAINT [FK_ATExportDefinition_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id])
);
GO


CREATE TABLE [ATExportEvent] (
    [Id] int NOT NULL IDENTITY,
    [EventId] int NOT NULL,
    [TemplateId] int NOT NULL,
    [Order] int NOT NULL,
    [Description] nvarchar(500) NULL,
    CONSTRAINT [PK_ATExportEvent] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATExportEvent_EventId] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [FK_ATExportEvent_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id])
);
GO


CREATE TABLE [ATExternalTrackingDefinition] (
    [Id] int NOT NULL IDENTITY,
    [TemplateId] int NOT NULL,
    [DBTableName] nvarchar(255) NULL,
    [SourceTypeId] int NOT NULL DEFAULT 3,
    [SourceValue] nvarchar(255) NULL,
    [DbColumnName] nvarchar(255) NULL,
    [DBDataType] nvarchar(50) NULL,
    CONSTRAINT [PK_ATExternalTrackingDefinition_Id] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATExternalTrackingDefinition_SourceTypeId] FOREIGN KEY ([SourceTypeId]) REFERENCES [ATExternalTrackingSourceType] ([Id]),
    CONSTRAINT [FK_ATExternalTrackingDefinition_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id])
);
GO


CREATE TABLE [ATXmlTemplateDefinition] (
    [Id] int NOT NULL IDENTITY,
    [TemplateId] int NOT NULL,
    [FieldName] nvarchar(255) NULL,
    [FieldSourceId] int NOT NULL,
    [XmlName] nvarchar(255) NULL,
    [XmlParentId] int NULL,
    CONSTRAINT [PK_ATXmlTemplateDef] PRIMARY KEY ([Id]),
    CONSTRAINT [FK_ATXmlTemplateDef_FieldSourceId] FOREIGN KEY ([FieldSourceId]) REFERENCES [ATExportType] ([Id]),
    CONSTRAINT [FK_ATXmlTemplateDef_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id]),
    CONSTRAINT [FK_ATXmlTemplateDef_XmlParentId] FOREIGN KEY ([XmlParentId]) REFERENCES [ATXmlHierarchyDefinition] ([Id]) ON DELETE SET NULL
);
GO


CREATE TABLE [ATTrackingDefinitionTemplates] (
    [TrackingDefinitionId] int NOT NULL,
    [TemplateId] int NOT NULL,
    [Order] int NOT NULL,
    [Description] nvarchar(255) NULL,
    CONSTRAINT [PK_ATTrackingDefinitionTemplates] PRIMARY KEY ([TrackingDefinitionId], [TemplateId]),
    CONSTRAINT [FK_ATTrackingDefinitionTemplates_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id]),
    CONSTRAINT [FK_ATTrackingDefinitionTemplates_TrackingDefinitionId] FOREIGN KEY ([TrackingDefinitionId]) REFERENCES [ATTrackingDefinition] ([Id])
);
GO


CREATE TABLE [ATFieldInstanceDate] (
    [FieldInstanceID] int NOT NULL IDENTITY,
    [FieldID] int NOT NULL,
    [FieldValue] datetime NULL,
    [WorkItemID] int NOT NULL,
    [FieldName] nvarchar(64) NULL,
    CONSTRAINT [PK_ATFieldInstanceDate] PRIMARY KEY NONCLUSTERED ([FieldInstanceID]),
    CONSTRAINT [ATFieldInstanceDate_ATFieldDefinition] FOREIGN KEY ([FieldID]) REFERENCES [ATFieldDefinition] ([FieldID]),
    CONSTRAINT [ATFieldInstanceDate_ATWorkItem] FOREIGN KEY ([WorkItemID]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATFieldInstanceNumber] (
    [FieldInstanceID] int NOT NULL IDENTITY,
    [FieldID] int NOT NULL,
    [FieldValue] decimal(18,6) NULL,
    [WorkItemID] int NOT NULL,
    [FieldName] nvarchar(64) NULL,
    CONSTRAINT [PK_ATFieldInstanceNumber] PRIMARY KEY NONCLUSTERED ([FieldInstanceID]),
    CONSTRAINT [ATFieldInstanceNumber_ATFieldDefinition] FOREIGN KEY ([FieldID]) REFERENCES [ATFieldDefinition] ([FieldID]),
    CONSTRAINT [ATFieldInstanceNumber_ATWorkItem] FOREIGN KEY ([WorkItemID]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATFieldInstanceOption] (
    [FieldInstanceID] int NOT NULL IDENTITY,
    [FieldID] int NOT NULL,
    [FieldValue] nvarchar(255) NULL,
    [WorkItemID] int NOT NULL,
    [FieldName] nvarchar(64) NULL,
    CONSTRAINT [PK_ATFieldInstanceOption] PRIMARY KEY NONCLUSTERED ([FieldInstanceID]),
    CONSTRAINT [ATFieldInstanceOption_ATFieldDefinition] FOREIGN KEY ([FieldID]) REFERENCES [ATFieldDefinition] ([FieldID]),
    CONSTRAINT [ATFieldInstanceOption_ATWorkItem] FOREIGN KEY ([WorkItemID]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATFieldInstanceString] (
    [FieldInstanceID] int NOT NULL IDENTITY,
    [FieldID] int NOT NULL,
    [FieldValue] nvarchar(max) NULL,
    [WorkItemID] int NOT NULL,
    [FieldName] nvarchar(64) NULL,
    CONSTRAINT [PK_ATFieldInstanceString] PRIMARY KEY NONCLUSTERED ([FieldInstanceID]),
    CONSTRAINT [ATFieldInstanceString_ATFieldDefinition] FOREIGN KEY ([FieldID]) REFERENCES [ATFieldDefinition] ([FieldID]),
    CONSTRAINT [ATFieldInstanceString_ATWorkItem] FOREIGN KEY ([WorkItemID]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATNote] (
    [NoteId] int NOT NULL IDENTITY,
    [WorkItemId] int NOT NULL,
    [DocumentId] int NULL,
    [Submitter] nvarchar(255) NULL,
    [SubmitDate] datetime NOT NULL,
    [Note] nvarchar(max) NULL,
    CONSTRAINT [PK_ATNote] PRIMARY KEY NONCLUSTERED ([NoteId]),
    CONSTRAINT [FK_ATNote_ATDocument] FOREIGN KEY ([DocumentId]) REFERENCES [ATDocument] ([DocumentId]),
    CONSTRAINT [FK_ATNote_ATWorkItem] FOREIGN KEY ([WorkItemId]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATTrackingRecord] (
    [Id] int NOT NULL IDENTITY,
    [TrackingDate] datetime NOT NULL,
    [WorkItemId] int NOT NULL,
    [UserName] nvarchar(255) NULL,
    [TrackingDefinitionId] int NULL,
    [LastActionId] int NULL,
    [Message] nvarchar(max) NULL,
    CONSTRAINT [PK_ATTrackingRecord] PRIMARY KEY NONCLUSTERED ([Id]),
    CONSTRAINT [FK_ATTrackingRecord_ATButton] FOREIGN KEY ([LastActionId]) REFERENCES [ATButton] ([Id]),
    CONSTRAINT [FK_ATTrackingRecord_ATTrackingDefinition] FOREIGN KEY ([TrackingDefinitionId]) REFERENCES [ATTrackingDefinition] ([Id]),
    CONSTRAINT [FK_ATTrackingRecord_ATUser] FOREIGN KEY ([UserName]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [FK_ATTrackingRecord_ATWorkItem] FOREIGN KEY ([WorkItemId]) REFERENCES [ATWorkItem] ([WorkItemId])
);
GO


CREATE TABLE [ATWorkItemReference] (
    [WorkItemReferenceId] int NOT NULL IDENTITY,
    [WorkItemId] int NOT NULL,
    [QueueId] int NULL,
    [SourceUser] nvarchar(255) NULL,
    [SourceQueueId] int NULL,
    [ArrivalDate] datetime NULL,
    [EventID] int NULL,
    [ExpirationTime] datetime NULL,
    [Expired] int NOT NULL,
    [Successor] int NULL,
    [ServerRequest] int NULL,
    [ServerRequestParam] int NULL,
    [Status] int NOT NULL,
    [AssignedTo] nvarchar(255) NULL,
    [LastAction] nvarchar(255) NULL,
    [PendEventId] int NULL,
    [PendQueueId] int NULL,
    [Draft] int NULL,
    [Priority] int NULL,
    [PendExpirationTime] datetime NULL,
    [LastActionDate] datetime NULL,
    [LastViewDate] datetime NULL,
    CONSTRAINT [PK_WorkItemReference] PRIMARY KEY NONCLUSTERED ([WorkItemReferenceId]),
    CONSTRAINT [ATWorkItemReference_ATEventDefinition] FOREIGN KEY ([EventID]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATWorkItemReference_ATEventDefinition_Successor] FOREIGN KEY ([Successor]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATWorkItemReference_ATWorkItem] FOREIGN KEY ([WorkItemId]) REFERENCES [ATWorkItem] ([WorkItemId]),
    CONSTRAINT [ATWorkItemReference_AssignTo_ATUser] FOREIGN KEY ([AssignedTo]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATWorkItemReference_Queue] FOREIGN KEY ([QueueId]) REFERENCES [ATQueue] ([Id]),
    CONSTRAINT [ATWorkItemReference_SourceQueue] FOREIGN KEY ([SourceQueueId]) REFERENCES [ATQueue] ([Id]),
    CONSTRAINT [ATWorkItemReference_SourceUser_ATUser] FOREIGN KEY ([SourceUser]) REFERENCES [ATUser] ([UserName])
);
GO


CREATE TABLE [ATExportDefinition_ExportLocation] (
    [ExportDefinitionId] int NOT NULL,
    [ExportLocationId] int NOT NULL,
    CONSTRAINT [PK_ATExportDefinition_ExportLocation] PRIMARY KEY ([ExportDefinitionId], [ExportLocationId]),
    CONSTRAINT [FK_ATExportDefinition_ExportLocation_Definition] FOREIGN KEY ([ExportDefinitionId]) REFERENCES [ATExportDefinition] ([Id]) ON DELETE CASCADE,
    CONSTRAINT [FK_ATExportDefinition_ExportLocation_Location] FOREIGN KEY ([ExportLocationId]) REFERENCES [ATExportLocation] ([Id]) ON DELETE CASCADE
);
GO


CREATE TABLE [ATExceptionNote] (
    [WorkItemReferenceID] int NOT NULL,
    [ExceptionReason] nvarchar(255) NULL,
    [ExceptionUser] nvarchar(255) NULL,
    [ExceptionType] int NOT NULL,
    CONSTRAINT [PK_ATExceptionNote] PRIMARY KEY NONCLUSTERED ([WorkItemReferenceID]),
    CONSTRAINT [ATExceptionNote_FK1] FOREIGN KEY ([WorkItemReferenceID]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId]),
    CONSTRAINT [ATExceptionNote_FK2] FOREIGN KEY ([ExceptionUser]) REFERENCES [ATUser] ([UserName])
);
GO


CREATE TABLE [ATPendingWorkItemReference] (
    [PendingWorkItemReferenceId] int NOT NULL,
    [ExpirationTime] datetime NOT NULL,
    [CreatedTime] datetime NOT NULL DEFAULT ((getutcdate())),
    CONSTRAINT [PK_ATPendingWorkItemReference] PRIMARY KEY ([PendingWorkItemReferenceId]),
    CONSTRAINT [FK_ATPendingWorkItemReference_WorkItemReference] FOREIGN KEY ([PendingWorkItemReferenceId]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId])
);
GO


CREATE TABLE [ATSplit] (
    [SplitWorkItemRef] int NOT NULL,
    [SourceWorkItemRef] int NOT NULL,
    [JoinEventId] int NULL,
    [Flag] int NULL,
    CONSTRAINT [PK_ATSplit] PRIMARY KEY NONCLUSTERED ([SplitWorkItemRef]),
    CONSTRAINT [ATSplit_FK1] FOREIGN KEY ([JoinEventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATSplit_FK2] FOREIGN KEY ([SplitWorkItemRef]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId]),
    CONSTRAINT [ATSplit_FK3] FOREIGN KEY ([SourceWorkItemRef]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId])
);
GO


CREATE TABLE [ATStack] (
    [WorkItemRef] int NOT NULL,
    [EventId] int NOT NULL,
    [SubProcessId] int NOT NULL,
    CONSTRAINT [PK_ATStack] PRIMARY KEY NONCLUSTERED ([WorkItemRef], [EventId]),
    CONSTRAINT [ATStack_FK1] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]),
    CONSTRAINT [ATStack_FK2] FOREIGN KEY ([WorkItemRef]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId]),
    CONSTRAINT [ATStack_FK3] FOREIGN KEY ([SubProcessId]) REFERENCES [ATProcessDefinition] ([ProcessID])
);
GO


CREATE TABLE [ATTaskInstance] (
    [TaskID] int NOT NULL,
    [WorkItemReferenceID] int NOT NULL,
    [Status] int NOT NULL,
    [CompletedBy] nvarchar(255) NULL,
    [DateCompleted] datetime NULL,
    CONSTRAINT [PK_TaskInstance] PRIMARY KEY NONCLUSTERED ([TaskID], [WorkItemReferenceID]),
    CONSTRAINT [ATTaskInstance_FK1] FOREIGN KEY ([TaskID]) REFERENCES [ATTaskDefinition] ([TaskID]),
    CONSTRAINT [ATTaskInstance_FK3] FOREIGN KEY ([CompletedBy]) REFERENCES [ATUser] ([UserName]),
    CONSTRAINT [ATtaskInstance_FK2] FOREIGN KEY ([WorkItemReferenceID]) REFERENCES [ATWorkItemReference] ([WorkItemReferenceId])
);
GO


CREATE UNIQUE INDEX [UQ_ATBarcodeFont_Name] ON [ATBarcodeFont] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE INDEX [IX_ATButton_EventId] ON [ATButton] ([EventId]);
GO


CREATE INDEX [IX_ATButton_QueueId] ON [ATButton] ([QueueId]);
GO


CREATE UNIQUE INDEX [UK_ATButton] ON [ATButton] ([ObjectId]);
GO


CREATE UNIQUE INDEX [UK_Name_Queue] ON [ATButton] ([ButtonName], [QueueId]) WHERE [ButtonName] IS NOT NULL;
GO


CREATE INDEX [IX_ATConnection_Type] ON [ATConnection] ([Type]);
GO


CREATE INDEX [IX_ATConvertDefinition_BarcodesFontId] ON [ATConvertDefinition] ([BarcodesFontId]);
GO


CREATE INDEX [IX_ATConvertDefinition_ExportDocTypeId] ON [ATConvertDefinition] ([ExportDocTypeId]);
GO


CREATE INDEX [IX_ATConvertDefinition_MergeOrderId] ON [ATConvertDefinition] ([MergeOrderId]);
GO


CREATE INDEX [IX_ATConvertDefinition_SourceDocTypeId] ON [ATConvertDefinition] ([SourceDocTypeId]);
GO


CREATE INDEX [IX_ATConvertEvent_TemplateId] ON [ATConvertEvent] ([TemplateId]);
GO


CREATE UNIQUE INDEX [UK_ATConvertEvent_EventId_TemplateId_Order] ON [ATConvertEvent] ([EventId], [TemplateId], [Order]);
GO


CREATE INDEX [ATDocument_IX_WorkItemId] ON [ATDocument] ([WorkItemId]);
GO


CREATE INDEX [IX_ATDocument_CabinetId] ON [ATDocument] ([CabinetId]);
GO


CREATE INDEX [IX_ATDocument_ReviewStatusId] ON [ATDocument] ([ReviewStatusId]);
GO


CREATE INDEX [ATDocumentCabinet_IX_CabinetID] ON [ATDocumentCabinet] ([CabinetID]);
GO


CREATE INDEX [IX_ATDocumentCabinet_DbConnectionId] ON [ATDocumentCabinet] ([DbConnectionId]);
GO


CREATE INDEX [IX_ATDocumentCabinet_TemplateTypeId] ON [ATDocumentCabinet] ([TemplateTypeId]);
GO


CREATE UNIQUE INDEX [UK_ATDocumentCabinet_CabinetName] ON [ATDocumentCabinet] ([CabinetName]) WHERE [CabinetName] IS NOT NULL;
GO


CREATE UNIQUE INDEX [UK_ATDocumentCabinet_ObjectId] ON [ATDocumentCabinet] ([ObjectId]);
GO


CREATE INDEX [ATDocumentCabinetDef_IX_FieldID] ON [ATDocumentCabinetDef] ([FieldID]);
GO


CREATE INDEX [IX_ATDocumentCabinetDef_FieldDataTypeId] ON [ATDocumentCabinetDef] ([FieldDataTypeId]);
GO


CREATE UNIQUE INDEX [UK_ATDocumentCabinetDef_FieldName_CabinetId] ON [ATDocumentCabinetDef] ([CabinetID], [FieldName]) WHERE [FieldName] IS NOT NULL;
GO


CREATE UNIQUE INDEX [UK_ATDocumentCabinetDef_ObjectId] ON [ATDocumentCabinetDef] ([ObjectId]);
GO


CREATE INDEX [ATEventDefinition_IX_Expire] ON [ATEventDefinition] ([ExpirationInterval]);
GO


CREATE INDEX [IX_ATEventDefinition_EventTypeID] ON [ATEventDefinition] ([EventTypeID]);
GO


CREATE INDEX [IX_ATEventDefinition_JoinEventID] ON [ATEventDefinition] ([JoinEventID]);
GO


CREATE INDEX [IX_ATEventDefinition_Server] ON [ATEventDefinition] ([Server]);
GO


CREATE UNIQUE INDEX [UK_EventDefinition_Process_EventName_Action] ON [ATEventDefinition] ([ProcessID], [EventName], [Action]) WHERE [EventName] IS NOT NULL AND [Action] IS NOT NULL;
GO


CREATE INDEX [IX_ATEventTriggerDefinition_ActionId] ON [ATEventTriggerDefinition] ([ActionId]);
GO


CREATE INDEX [IX_ATEventTriggerDefinition_HookId] ON [ATEventTriggerDefinition] ([HookId]);
GO


CREATE INDEX [IX_ATEventTriggerDefinition_ProcessId] ON [ATEventTriggerDefinition] ([ProcessId]);
GO


CREATE INDEX [IX_ATEventTriggerDefinition_TemplateId] ON [ATEventTriggerDefinition] ([TemplateId]);
GO


CREATE CLUSTERED INDEX [IX_ATEventTriggerTemplate_EventId_Order_Clustered] ON [ATEventTriggerTemplate] ([EventId], [TemplateId]);
GO


CREATE INDEX [IX_ATEventTriggerTemplate_TemplateId] ON [ATEventTriggerTemplate] ([TemplateId]);
GO


CREATE UNIQUE INDEX [UK_ATEventTriggerTemplate_EventId_TemplateId_Order] ON [ATEventTriggerTemplate] ([EventId], [TemplateId], [Order]);
GO


CREATE INDEX [IX_ATExceptionNote_ExceptionUser] ON [ATExceptionNote] ([ExceptionUser]);
GO


CREATE INDEX [IX_ATExportDefinition_DoneFlagId] ON [ATExportDefinition] ([DoneFlagId]);
GO


CREATE INDEX [IX_ATExportDefinition_ExportFileFormatId] ON [ATExportDefinition] ([ExportFileFormatId]);
GO


CREATE INDEX [IX_ATExportDefinition_ExportTypeId] ON [ATExportDefinition] ([ExportTypeId]);
GO


CREATE INDEX [IX_ATExportDefinition_TemplateId] ON [ATExportDefinition] ([TemplateId]);
GO


CREATE INDEX [IX_ATExportDefinition_ExportLocation_ExportLocationId] ON [ATExportDefinition_ExportLocation] ([ExportLocationId]);
GO


CREATE INDEX [IX_ATExportEvent_TemplateId] ON [ATExportEvent] ([TemplateId]);
GO


CREATE UNIQUE INDEX [UK_ATExportEvent_EventId_TemplateId_Order] ON [ATExportEvent] ([EventId], [TemplateId], [Order]);
GO


CREATE UNIQUE INDEX [UQ_ATExportFlagTxt_Name] ON [ATExportFlagTxt] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE UNIQUE INDEX [UQ_ATExportLocation_Name] ON [ATExportLocation] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE UNIQUE INDEX [UQ_ATExportType_Name] ON [ATExportType] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE INDEX [IX_ATExternalTrackingDefinition_SourceTypeId] ON [ATExternalTrackingDefinition] ([SourceTypeId]);
GO


CREATE INDEX [IX_ATExternalTrackingDefinition_TemplateId] ON [ATExternalTrackingDefinition] ([TemplateId]);
GO


CREATE INDEX [ATFieldDefinition_IX_ProcessId] ON [ATFieldDefinition] ([ProcessID]);
GO


CREATE INDEX [ATFieldDefinition_ObjectId] ON [ATFieldDefinition] ([ObjectId]);
GO


CREATE UNIQUE INDEX [UQ_ATFieldDefinition_FieldName_ProcessID] ON [ATFieldDefinition] ([FieldName], [ProcessID]) WHERE [FieldName] IS NOT NULL;
GO


CREATE INDEX [ATFieldInstanceDate_IX_FId] ON [ATFieldInstanceDate] ([FieldID]);
GO


CREATE INDEX [ATFieldInstanceDate_IX_FName] ON [ATFieldInstanceDate] ([FieldName]);
GO


CREATE INDEX [ATFieldInstanceDate_IX_WIId] ON [ATFieldInstanceDate] ([WorkItemID]);
GO


CREATE INDEX [ATFieldInstanceNumber_IX_FId] ON [ATFieldInstanceNumber] ([FieldID]);
GO


CREATE INDEX [ATFieldInstanceNumber_IX_FName] ON [ATFieldInstanceNumber] ([FieldName]);
GO


CREATE INDEX [ATFieldInstanceNumber_IX_WIId] ON [ATFieldInstanceNumber] ([WorkItemID]);
GO


CREATE INDEX [ATFieldInstanceOption_IX_FId] ON [ATFieldInstanceOption] ([FieldID]);
GO


CREATE INDEX [ATFieldInstanceOption_IX_FName] ON [ATFieldInstanceOption] ([FieldName]);
GO


CREATE INDEX [ATFieldInstanceOption_IX_WIId] ON [ATFieldInstanceOption] ([WorkItemID]);
GO


CREATE INDEX [ATFieldInstanceString_IX_FId] ON [ATFieldInstanceString] ([FieldID]);
GO


CREATE INDEX [ATFieldInstanceString_IX_FName] ON [ATFieldInstanceString] ([FieldName]);
GO


CREATE INDEX [ATFieldInstanceString_IX_WIId] ON [ATFieldInstanceString] ([WorkItemID]);
GO


CREATE INDEX [IX_ATForm_ProcessID] ON [ATForm] ([ProcessID]);
GO


CREATE INDEX [IX_ATHistoryEvent_HistoryID] ON [ATHistoryEvent] ([HistoryID]);
GO


CREATE INDEX [IX_ATHistoryParameter_HistoryID] ON [ATHistoryParameter] ([HistoryID]);
GO


CREATE UNIQUE INDEX [UK_ATImportDocumentType_TypeName] ON [ATImportDocumentType] ([TypeName]) WHERE [TypeName] IS NOT NULL;
GO


CREATE INDEX [ATInboxEvent_IX_EventId] ON [ATInboxEvent] ([EventID]);
GO


CREATE INDEX [IX_ATInboxEvent_AssignmentTypeId] ON [ATInboxEvent] ([AssignmentTypeId]);
GO


CREATE INDEX [IX_ATInboxEvent_InboxId] ON [ATInboxEvent] ([InboxId]);
GO


CREATE INDEX [IX_ATLink_FromEventID] ON [ATLink] ([FromEventID]);
GO


CREATE INDEX [IX_ATLink_ToEventID] ON [ATLink] ([ToEventID]);
GO


CREATE INDEX [ATMail_IX_ProcessId_EventId] ON [ATMail] ([ProcessID], [EventID]);
GO


CREATE INDEX [IX_ATMail_ConnectionId] ON [ATMail] ([ConnectionId]);
GO


CREATE INDEX [IX_ATMail_EventID] ON [ATMail] ([EventID]);
GO


CREATE INDEX [ATNote_IX_DocumentId] ON [ATNote] ([DocumentId]);
GO


CREATE INDEX [ATNote_IX_WorkItemId] ON [ATNote] ([WorkItemId]);
GO


CREATE INDEX [ATPendingWorkItemReference_IX_ExpirationTime] ON [ATPendingWorkItemReference] ([ExpirationTime]);
GO


CREATE INDEX [ATProcessDefinition_IX_Creator] ON [ATProcessDefinition] ([Creator]);
GO


CREATE INDEX [ATProcessDefinition_IX_GroupId] ON [ATProcessDefinition] ([ProcessGroupID]);
GO


CREATE INDEX [ATProcessDefinition_IX_ObjectId] ON [ATProcessDefinition] ([ObjectId]);
GO


CREATE INDEX [ATProcessDefinition_IX_Status] ON [ATProcessDefinition] ([Status]);
GO


CREATE INDEX [ATProcessDefinition_IX_Type] ON [ATProcessDefinition] ([ProcessType]);
GO


CREATE UNIQUE INDEX [IX_ATProcessDefinition] ON [ATProcessDefinition] ([ProcessName], [ProcessVersion]) WHERE [ProcessName] IS NOT NULL;
GO


CREATE INDEX [IX_ATProcessDefinition_DefaultDocTemplate] ON [ATProcessDefinition] ([DefaultDocTemplate]);
GO


CREATE INDEX [IX_ATProcessDefinition_LockedBy] ON [ATProcessDefinition] ([LockedBy]);
GO


CREATE INDEX [IX_ATProcessDefinition_StartEventID] ON [ATProcessDefinition] ([StartEventID]);
GO


CREATE UNIQUE INDEX [UK_ATProcessDefinition_ObjectId] ON [ATProcessDefinition] ([ObjectId]);
GO


CREATE INDEX [IX_ATProcessDocumentTemplateRight_AllowRights] ON [ATProcessDocumentTemplateRight] ([AllowRights]);
GO


CREATE INDEX [IX_ATProcessDocumentTemplateRight_DocumentTemplateObjectid] ON [ATProcessDocumentTemplateRight] ([DocumentTemplateObjectid]);
GO


CREATE INDEX [IX_ATProcessDocumentTemplateRights_ProcessObjectId] ON [ATProcessDocumentTemplateRight] ([ProcessObjectId]);
GO


CREATE INDEX [ATProcessGroup_IX_ProcessGroup] ON [ATProcessGroup] ([ProcessGroup]);
GO


CREATE INDEX [IX_ATProcessImportRule_ConvertToFormatId] ON [ATProcessImportRule] ([ConvertToFormatId]);
GO


CREATE INDEX [IX_ATProcessImportRule_ProcessId] ON [ATProcessImportRule] ([ProcessId]);
GO


CREATE INDEX [ATQueue_IX_EventId] ON [ATQueue] ([EventId]);
GO


CREATE INDEX [ATQueue_IX_ProcessId] ON [ATQueue] ([ProcessId]);
GO


CREATE INDEX [ATQueue_IX_Queue] ON [ATQueue] ([Queue]);
GO


CREATE INDEX [ATQueue_ObjectID] ON [ATQueue] ([ObjectId]);
GO


CREATE UNIQUE INDEX [UK_Queue_ProcessId] ON [ATQueue] ([Queue], [ProcessId]) WHERE [Queue] IS NOT NULL;
GO


CREATE UNIQUE INDEX [UQ_ATReport_Name] ON [ATReport] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE INDEX [ATRight_Composite1] ON [ATRight] ([ObjectType], [ObjectGuid], [UserGuid]);
GO


CREATE INDEX [ATRight_Composite2] ON [ATRight] ([AllowRights], [UserGuid], [ObjectGuid]);
GO


CREATE INDEX [ATRight_UserGuid] ON [ATRight] ([UserGuid]);
GO


CREATE INDEX [ATSavedSearch_IX_ProcessID] ON [ATSavedSearch] ([ProcessID]);
GO


CREATE INDEX [IX_ATScheduledItem_LastRunStatusId] ON [ATScheduledItem] ([LastRunStatusId]);
GO


CREATE INDEX [IX_ATScheduledItem_ScheduleTypeId] ON [ATScheduledItem] ([ScheduleTypeId]);
GO


CREATE INDEX [IX_ATScheduledItem_ServerHost] ON [ATScheduledItem] ([ServerHost]);
GO


CREATE INDEX [IX_ATScheduledItem_StatusId] ON [ATScheduledItem] ([StatusId]);
GO


CREATE UNIQUE INDEX [UQ_ATScheduledItem_Name] ON [ATScheduledItem] ([Name]) WHERE [Name] IS NOT NULL;
GO


CREATE INDEX [IX_ATScheduledTask_OnFailureActionId] ON [ATScheduledTask] ([OnFailureActionId]);
GO


CREATE INDEX [IX_ATScheduledTask_OnSuccessActionId] ON [ATScheduledTask] ([OnSuccessActionId]);
GO


CREATE INDEX [IX_ATScheduledTask_ScheduleId] ON [ATScheduledTask] ([ScheduleId]);
GO


CREATE INDEX [IX_ATScheduledTask_TaskTypeId] ON [ATScheduledTask] ([TaskTypeId]);
GO


CREATE INDEX [ATScript_IX_EventId] ON [ATScript] ([EventID]);
GO


CREATE INDEX [ATScript_IX_ProcessId] ON [ATScript] ([ProcessID]);
GO


CREATE INDEX [IX_ATSearch_SearchRegistrationGuid] ON [ATSearch] ([SearchRegistrationGuid]);
GO


CREATE INDEX [ATSearchCriterion_SearchId] ON [ATSearchCriterion] ([SearchId]);
GO


CREATE INDEX [IX_ATSearchDisplayField_SearchRegistrationGuid] ON [ATSearchDisplayField] ([SearchRegistrationGuid]);
GO


CREATE INDEX [IX_ATSearchRegistration_ConnectionName] ON [ATSearchRegistration] ([ConnectionName]);
GO


CREATE INDEX [IX_ATSplit] ON [ATSplit] ([SourceWorkItemRef]);
GO


CREATE INDEX [IX_ATSplit_JoinEventId] ON [ATSplit] ([JoinEventId]);
GO


CREATE UNIQUE INDEX [IX_ATStack] ON [ATStack] ([WorkItemRef], [SubProcessId]);
GO


CREATE INDEX [IX_ATStack_EventId] ON [ATStack] ([EventId]);
GO


CREATE INDEX [IX_ATStack_SubProcessId] ON [ATStack] ([SubProcessId]);
GO


CREATE INDEX [GUID] ON [ATSystem] ([Guid]);
GO


CREATE UNIQUE INDEX [IX_ATTaskDefinition] ON [ATTaskDefinition] ([EventID], [TaskName]) WHERE [TaskName] IS NOT NULL;
GO


CREATE UNIQUE INDEX [IX_ATTaskDefinition_1] ON [ATTaskDefinition] ([EventID], [TaskIndex]);
GO


CREATE INDEX [ATTaskinstance_IX_WIRId] ON [ATTaskInstance] ([WorkItemReferenceID]);
GO


CREATE INDEX [IX_ATTaskInstance_CompletedBy] ON [ATTaskInstance] ([CompletedBy]);
GO


CREATE INDEX [IX_ATTemplates_DbConnectionId] ON [ATTemplates] ([DbConnectionId]);
GO


CREATE INDEX [IX_ATTemplates_DocumentCabinetId] ON [ATTemplates] ([DocumentCabinetId]);
GO


CREATE INDEX [IX_ATTemplates_HierarchyId] ON [ATTemplates] ([HierarchyId]);
GO


CREATE INDEX [IX_ATTemplates_ProcessId] ON [ATTemplates] ([ProcessId]);
GO


CREATE INDEX [IX_ATTemplates_TemplateTypeId] ON [ATTemplates] ([TemplateTypeId]);
GO


CREATE UNIQUE INDEX [UK_ATTemplates_ObjectId] ON [ATTemplates] ([ObjectId]);
GO


CREATE UNIQUE INDEX [UQ_ATTemplates_ProcessCabinetType] ON [ATTemplates] ([ProcessId], [DocumentCabinetId], [TemplateTypeId]) WHERE ([TemplateTypeId]<>(7));
GO


CREATE INDEX [IX_ATTimer_EventID] ON [ATTimer] ([EventID]);
GO


CREATE INDEX [IX_ATTimer_ProcessID] ON [ATTimer] ([ProcessID]);
GO


CREATE INDEX [IX_ATTrackingDefinition_EventId] ON [ATTrackingDefinition] ([EventId]);
GO


CREATE INDEX [IX_ATTrackingDefinition_ProcessId] ON [ATTrackingDefinition] ([ProcessId]);
GO


CREATE INDEX [IX_ATTrackingDefinitionTemplates_TemplateId] ON [ATTrackingDefinitionTemplates] ([TemplateId]);
GO


CREATE INDEX [ATTrackingRecord_Composite1] ON [ATTrackingRecord] ([UserName], [TrackingDate]);
GO


CREATE INDEX [ATTrackingRecord_Composite2] ON [ATTrackingRecord] ([LastActionId], [TrackingDate]);
GO


CREATE INDEX [IX_ATTrackingRecord_TrackingDefinitionId] ON [ATTrackingRecord] ([TrackingDefinitionId]);
GO


CREATE INDEX [IX_ATTrackingRecord_WorkItemId] ON [ATTrackingRecord] ([WorkItemId]);
GO


CREATE INDEX [SYSIDGUIDOrderd] ON [ATTrackingRecord] ([Id], [WorkItemId]);
GO


CREATE INDEX [WorkitemIDandDate] ON [ATTrackingRecord] ([TrackingDate], [WorkItemId]);
GO


CREATE UNIQUE INDEX [UK_User] ON [ATUser] ([ObjectId]);
GO


CREATE INDEX [IX_ATUserGroup_ParentId] ON [ATUserGroup] ([ParentId]);
GO


CREATE INDEX [ATUserProperty_IX_UserName] ON [ATUserProperty] ([UserName]);
GO


CREATE UNIQUE INDEX [UQ_ATUserProperty_UserName_PropertyName] ON [ATUserProperty] ([UserName], [PropertyName]);
GO


CREATE UNIQUE INDEX [UQ__ATUserPr__FDF7CF1B1BB57D33] ON [ATUserPropertyDefinition] ([PropertyName]) WHERE [PropertyName] IS NOT NULL;
GO


CREATE INDEX [ScopeandPID] ON [ATVariableDefinition] ([Scope], [ProcessID]);
GO


CREATE INDEX [RefID] ON [ATVariableInstanceBinaryBlob] ([ReferenceID]);
GO


CREATE INDEX [RefID] ON [ATVariableInstanceDate] ([ReferenceID]);
GO


CREATE INDEX [RefID] ON [ATVariableInstanceNumber] ([ReferenceID]);
GO


CREATE INDEX [RefID] ON [ATVariableInstanceString] ([ReferenceID]);
GO


CREATE INDEX [RefID] ON [ATVariableInstanceTextBlob] ([ReferenceID]);
GO


CREATE INDEX [ATWIAndLockedBy] ON [ATWorkItem] ([WorkItemId], [LockedBy]);
GO


CREATE INDEX [ATWorkItem_Composite1] ON [ATWorkItem] ([Creator], [Created]);
GO


CREATE INDEX [ATWorkItem_IX_Creator] ON [ATWorkItem] ([Creator]);
GO


CREATE INDEX [ATWorkItem_IX_LockedBy] ON [ATWorkItem] ([LockedBy]);
GO


CREATE INDEX [ATWorkitem_IX_ProcessId] ON [ATWorkItem] ([ProcessID]);
GO


CREATE INDEX [ATWIAndATWIRef] ON [ATWorkItemReference] ([WorkItemReferenceId], [WorkItemId]);
GO


CREATE INDEX [ATWorkItemReference_Composite1] ON [ATWorkItemReference] ([QueueId], [SourceQueueId], [ServerRequest]);
GO


CREATE INDEX [ATWorkItemReference_Composite2] ON [ATWorkItemReference] ([SourceUser], [ServerRequest]);
GO


CREATE INDEX [ATWorkItemReference_IX_AssignedTo] ON [ATWorkItemReference] ([AssignedTo]);
GO


CREATE INDEX [ATWorkItemReference_IX_EventId] ON [ATWorkItemReference] ([EventID]);
GO


CREATE INDEX [ATWorkItemReference_IX_Queue] ON [ATWorkItemReference] ([QueueId]);
GO


CREATE INDEX [ATWorkItemReference_IX_SQueue] ON [ATWorkItemReference] ([SourceQueueId]);
GO


CREATE INDEX [ATWorkItemReference_IX_Sucesor] ON [ATWorkItemReference] ([Successor]);
GO


CREATE INDEX [ATWorkItemReference_IX_WIId] ON [ATWorkItemReference] ([WorkItemId]);
GO


CREATE INDEX [ATWorkItemReferenceEventExpiredAndServer] ON [ATWorkItemReference] ([EventID], [Expired], [ServerRequest], [Status]);
GO


CREATE INDEX [ATWorkItemReferenceEventExpiredAndServerAndExpireDate] ON [ATWorkItemReference] ([EventID], [ExpirationTime], [Expired], [ServerRequest], [Status]);
GO


CREATE INDEX [ATWorkItemReferenceEventExpiredAndServerWithOrder] ON [ATWorkItemReference] ([WorkItemId], [ArrivalDate], [EventID], [Expired], [ServerRequest], [Status], [Priority]);
GO


CREATE UNIQUE INDEX [UQ_ATXmlHierarchy_HierarchyName] ON [ATXmlHierarchy] ([HierarchyName]) WHERE [HierarchyName] IS NOT NULL;
GO


CREATE INDEX [IX_ATXmlHierarchyDefinition_HierarchId] ON [ATXmlHierarchyDefinition] ([HierarchId]);
GO


CREATE INDEX [IX_ATXmlHierarchyDefinition_ParentId] ON [ATXmlHierarchyDefinition] ([ParentId]);
GO


CREATE INDEX [IX_ATXmlTemplateDefinition_FieldSourceId] ON [ATXmlTemplateDefinition] ([FieldSourceId]);
GO


CREATE INDEX [IX_ATXmlTemplateDefinition_TemplateId] ON [ATXmlTemplateDefinition] ([TemplateId]);
GO


CREATE INDEX [IX_ATXmlTemplateDefinition_XmlParentId] ON [ATXmlTemplateDefinition] ([XmlParentId]);
GO


ALTER TABLE [ATButton] ADD CONSTRAINT [FK_ATButton_ATEvent] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]);
GO


ALTER TABLE [ATButton] ADD CONSTRAINT [FK_ATButton_ATQueue] FOREIGN KEY ([QueueId]) REFERENCES [ATQueue] ([Id]);
GO


ALTER TABLE [ATConvertEvent] ADD CONSTRAINT [FK_ATConvertEvent_EventId] FOREIGN KEY ([EventId]) REFERENCES [ATEventDefinition] ([EventID]);
GO


ALTER TABLE [ATConvertEvent] ADD CONSTRAINT [FK_ATConvertEvent_TemplateId] FOREIGN KEY ([TemplateId]) REFERENCES [ATTemplates] ([Id]);
GO


ALTER TABLE [ATDocument] ADD CONSTRAINT [ATDocument_FK_WorkItemId] FOREIGN KEY ([WorkItemId]) REFERENCES [ATWorkItem] ([WorkItemId]);
GO


ALTER TABLE [ATEventDefinition] ADD CONSTRAINT [ATEventDefinition_ATProcessDefinition] FOREIGN KEY ([ProcessID]) REFERENCES [ATProcessDefinition] ([ProcessID]);
GO


