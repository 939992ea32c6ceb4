/*
 * Builds the Entity Framework Core model for a SQL Server schema of AT-prefixed tables. For each
 * entity it sets keys and their constraint names, column defaults, key-generation rules and
 * relationships, including which foreign-key constraint name each navigation maps to and what
 * happens to dependents when a principal is deleted. EF runs this once per context type and caches
 * the resulting model, so an edit here changes mapping for every later query and SaveChanges.
 * Anything not set here comes from EF conventions and any annotations on the entity classes. Many
 * relationships use ClientSetNull, so deletes depend on EF nulling foreign keys in tracked
 * entities, not on database cascades.
 */
using System;
using System.Collections.Generic;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataContext;

public partial class GalveVik2015Context : DbContext
{

    /// <summary>
    /// Each Entity&lt;T&gt; block adds to the one shared ModelBuilder, so a property or
    /// relationship configured in two blocks takes the settings from both; keep each relationship
    /// in one place unless both sides must agree, as with the user-group join below.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<AtassigmentType>(entity =>
        {
            // IsClustered(false) makes the primary key a nonclustered index on SQL Server, which
            // leaves the table's single clustered index free for another index or leaves the table
            // as a heap; many keys below use the same setting.
            entity.HasKey(e => e.Id).HasName("PK_AtAssigmentType").IsClustered(false);
        });

        modelBuilder.Entity<Atbutton>(entity =>
        {
            // ClientSetNull leaves the database constraint without a cascade action, so deleting
            // an event or queue that still has buttons fails in SQL Server. EF only nulls ATButton
            // foreign keys on dependents it is already tracking, and that works only if those keys
            // are nullable.
            entity.HasOne(d => d.Event).WithMany(p => p.Atbuttons).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATButton_ATEvent");

            entity.HasOne(d => d.Queue).WithMany(p => p.Atbuttons).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATButton_ATQueue");
        });

        modelBuilder.Entity<Atconnection>(entity =>
        {
            entity.HasOne(d => d.TypeNavigation).WithMany(p => p.Atconnections).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATConnection_ATConnectionType");
        });

        modelBuilder.Entity<AtconvertDefinition>(entity =>
        {
            // No OnDelete call here, so EF applies its convention: cascade if the foreign key is
            // required, ClientSetNull if it is optional. Whether this relationship is required
            // depends on the nullability of the foreign-key property on AtconvertDefinition.
            entity.HasOne(d => d.BarcodesFont).WithMany(p => p.AtconvertDefinitions).HasConstraintName("FK_ATExportDefinition_BarcodesFontId");

            // Two navigations of the same principal type get their own inverse collections
            // (ExportDocType and SourceDocType), so EF can tell the two foreign keys apart instead
            // of merging them into one relationship.
            entity.HasOne(d => d.ExportDocType).WithMany(p => p.AtconvertDefinitionExportDocTypes).HasConstraintName("FK_ATExportDefinition_ExportDocTypeId");

            entity.HasOne(d => d.MergeOrder).WithMany(p => p.AtconvertDefinitions).HasConstraintName("FK_ATExportDefinition_MergeOrderId");

            entity.HasOne(d => d.SourceDocType).WithMany(p => p.AtconvertDefinitionSourceDocTypes).HasConstraintName("FK_ATExportDefinition_SourceDocTypeId");
        });

        modelBuilder.Entity<AtconvertEvent>(entity =>
        {
            entity.HasOne(d => d.Event).WithMany(p => p.AtconvertEvents).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_ATConvertEvent_EventId");

            entity.HasOne(d => d.Template).WithMany(p => p.AtconvertEvents).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_ATConvertEvent_TemplateId");
        });

        modelBuilder.Entity<AtdCftemplate>(entity =>
        {
            // For a string property the CLR default is null, so EF leaves an unset property out of
            // the INSERT and the column default is used. A value that was set explicitly is always
            // sent.
            entity.Property(e => e.Address).HasDefaultValue("");
            entity.Property(e => e.City).HasDefaultValue("");
            entity.Property(e => e.DisasterNo).HasDefaultValue("");
            entity.Property(e => e.DocType).HasDefaultValue("");
            entity.Property(e => e.FirstName).HasDefaultValue("");
            entity.Property(e => e.LastName).HasDefaultValue("");
            entity.Property(e => e.RegId).HasDefaultValue("");
            entity.Property(e => e.State).HasDefaultValue("");
            entity.Property(e => e.Zip).HasDefaultValue("");
        });

        modelBuilder.Entity<Atdocument>(entity =>
        {
            // getdate() returns the server's local time. The scheduled-item and pending-reference
            // columns further down use getutcdate(), so timestamps from the two groups are not
            // directly comparable. EF reads the generated value back after the insert.
            entity.Property(e => e.LastModified).HasDefaultValueSql("(getdate())");
            // With a non-nullable int, EF treats 0 as "not set". An entity saved with ReviewNumber
            // 0 is stored as 1, and ReviewStatusId 0 is stored as 1. Because ReviewStatusId is
            // also a foreign key to ReviewStatus, the review-status row with key 1 must exist or
            // such inserts fail.
            entity.Property(e => e.ReviewNumber).HasDefaultValue(1);
            entity.Property(e => e.ReviewStatusId).HasDefaultValue(1);

            entity.HasOne(d => d.Cabinet).WithMany(p => p.Atdocuments).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATDocument_FK_Cabinet");

            entity.HasOne(d => d.ReviewStatus).WithMany(p => p.Atdocuments).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATDocument_FK_ReviewStatusId");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.Atdocuments)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATDocument_FK_WorkItemId");
        });

        modelBuilder.Entity<AtdocumentArc>(entity =>
        {
            // The key is DocumentId, with no database generation, so the caller must supply it.
            // Two inserts that both leave it at 0 collide on the primary key.
            entity.HasKey(e => e.DocumentId).IsClustered(false);

            entity.Property(e => e.DocumentId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtdocumentCabinet>(entity =>
        {
            // Declaring the trigger makes EF avoid the plain OUTPUT clause when saving to this
            // table. SQL Server rejects OUTPUT without INTO on tables that have triggers, so
            // removing this line would make saves to ATDocumentCabinet fail.
            entity.ToTable("ATDocumentCabinet", tb => tb.HasTrigger("ATDocumentCabinetModifiedDate"));

            entity.Property(e => e.CreateDate).HasDefaultValueSql("(getdate())");
            entity.Property(e => e.ModifyDate).HasDefaultValueSql("(getdate())");
            // newid() fills ObjectId on insert when the property is left at Guid.Empty.
            // AtprocessDefinition's DefaultDocTemplate and the process-rights mapping below refer
            // to this table, the latter through ObjectId rather than the primary key.
            entity.Property(e => e.ObjectId).HasDefaultValueSql("(newid())");
            // An unset TemplateTypeId (0) becomes 1, and that value must match an existing row of
            // the template-type table referenced just below.
            entity.Property(e => e.TemplateTypeId).HasDefaultValue(1);

            entity.HasOne(d => d.DbConnection).WithMany(p => p.AtdocumentCabinets)
              .HasConstraintName("FK_ATDocumentCabinet_DbConnectionId");

            entity.HasOne(d => d.TemplateType).WithMany(p => p.AtdocumentCabinets).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATDocumentCabinet_TemplateTypeId");
        });

        modelBuilder.Entity<AtdocumentCabinetDef>(entity =>
        {
            // If Display is a non-nullable bool, false is its CLR default, so EF omits it on
            // insert and the column stores true. To keep false, the row has to be updated after it
            // is inserted. The same holds for every bool default of true below.
            entity.Property(e => e.Display).HasDefaultValue(true);
            entity.Property(e => e.ObjectId).HasDefaultValueSql("(newid())");

            entity.HasOne(d => d.Cabinet).WithMany(p => p.AtdocumentCabinetDefs)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATDocumentCabinetDef_ATDocumentCabinet");

            // FieldDataTypeNavigation has no OnDelete, so the convention for its requiredness
            // applies. The constraint name must match the database spelling exactly for migrations
            // to stay in step.
            entity.HasOne(d => d.FieldDataTypeNavigation).WithMany(p => p.AtdocumentCabinetDefs)
              .HasConstraintName("FK_ATDocumentCabinetDef_ATDocumentCabinetFiledType");
        });

        modelBuilder.Entity<AtenterpriseConnection>(entity =>
        {
            // A string column is the primary key here. Renaming a connection means deleting the
            // row and inserting a new one, because EF does not allow key values to change on a
            // tracked entity.
            entity.HasKey(e => e.ConnectionName).IsClustered(false);
        });

        modelBuilder.Entity<AteventDefinition>(entity =>
        {
            // HasName fixes the primary-key constraint name used in migrations, which otherwise
            // would be derived from the table name.
            entity.HasKey(e => e.EventId).HasName("PK_EventDefinition").IsClustered(false);

            entity.HasOne(d => d.EventType).WithMany(p => p.AteventDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventDefinition_ATEventType");

            // JoinEvent points back to the same table, so one event definition can be the join
            // target of many others (InverseJoinEvent). Without an OnDelete, an optional
            // self-reference gets ClientSetNull, which avoids a cascade cycle on the same table.
            entity.HasOne(d => d.JoinEvent).WithMany(p => p.InverseJoinEvent)
              .HasConstraintName("ATEventDefinition_ATEventDefinition");

            entity.HasOne(d => d.Process).WithMany(p => p.AteventDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventDefinition_ATProcessDefinition");

            // HostName is Atserver's own primary key, so this is an ordinary foreign key with a
            // string value. The Server column must hold an exact existing host name, or null if
            // the property is nullable.
            entity.HasOne(d => d.AssignedServer).WithMany(p => p.AteventDefinitions)
              .HasForeignKey(d => d.Server)
              .HasPrincipalKey(p => p.HostName)
              .HasConstraintName("FK_ATEventDefinition_ATServer");
        });

        modelBuilder.Entity<AteventTriggerDefinition>(entity =>
        {
            entity.HasKey(e => e.Id).IsClustered(false);

            entity.HasOne(d => d.Action).WithMany(p => p.AteventTriggerDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventTrigger_Action");

            entity.HasOne(d => d.Hook).WithMany(p => p.AteventTriggerDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventTrigger_Hook");

            entity.HasOne(d => d.Process).WithMany(p => p.AteventTriggerDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventTrigger_ProcessDefinition");

            entity.HasOne(d => d.Template).WithMany(p => p.AteventTriggerDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATEventTrigger_Template");
        });

        modelBuilder.Entity<AteventTriggerTemplate>(entity =>
        {
            entity.HasKey(e => e.Id).IsClustered(false);

            entity.HasIndex(e => new { e.EventId, e.TemplateId }, "IX_ATEventTriggerTemplate_EventId_Order_Clustered").IsClustered();

            entity.HasOne(d => d.Event).WithMany(p => p.AteventTriggerTemplates).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATEventTriggerTemplate_EventId");

            entity.HasOne(d => d.Template).WithMany(p => p.AteventTriggerTemplates).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATEventTriggerTemplate_TemplateId");
        });

        modelBuilder.Entity<AtexceptionNote>(entity =>
        {
            // The note's key is also its link to one work item reference, and it is never
            // generated. The caller sets it to the WorkItemReferenceId of the owning reference,
            // which allows at most one note per reference.
            entity.HasKey(e => e.WorkItemReferenceId).IsClustered(false);

            entity.Property(e => e.WorkItemReferenceId).ValueGeneratedNever();

            entity.HasOne(d => d.ExceptionUserNavigation).WithMany(p => p.AtexceptionNotes)
              .HasConstraintName("ATExceptionNote_FK2");

            // WithOne makes this a one-to-one relationship; each AtworkItemReference exposes its
            // single note through AtexceptionNote.
            entity.HasOne(d => d.WorkItemReference).WithOne(p => p.AtexceptionNote)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATExceptionNote_FK1");
        });

        modelBuilder.Entity<AtexportDefinition>(entity =>
        {
            entity.HasOne(d => d.DoneFlag).WithMany(p => p.AtexportDefinitions).HasConstraintName("FK_ATExportDefinition_DoneFlag");

            entity.HasOne(d => d.ExportFileFormat).WithMany(p => p.AtexportDefinitions).HasConstraintName("FK_ATExportDefinition_ExportFileFormatId");

            entity.HasOne(d => d.ExportType).WithMany(p => p.AtexportDefinitions).HasConstraintName("FK_ATExportDefinition_ExportTypeId");

            entity.HasOne(d => d.Template).WithMany(p => p.AtexportDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATExportDefinition_TemplateId");

            // A many-to-many relationship with no join entity class: EF uses a property-bag
            // Dictionary named AtexportDefinitionExportLocation that is mapped to the join table.
            // Adding or removing items in ExportLocations inserts or deletes join rows when
            // SaveChanges is called.
            entity.HasMany(d => d.ExportLocations).WithMany(p => p.ExportDefinitions)
                .UsingEntity<Dictionary<string, object>>(
                    "AtexportDefinitionExportLocation",
                    r => r.HasOne<AtexportLocation>().WithMany().HasForeignKey("ExportLocationId").HasConstraintName("FK_ATExportDefinition_ExportLocation_Location"),
                    l => l.HasOne<AtexportDefinition>().WithMany().HasForeignKey("ExportDefinitionId").HasConstraintName("FK_ATExportDefinition_ExportLocation_Definition"),
                    j =>
                    {
                        // The composite key stops the same definition-location pair from being
                        // linked twice. Adding a pair that already exists fails on the primary
                        // key.
                        j.HasKey("ExportDefinitionId", "ExportLocationId");
                        j.ToTable("ATExportDefinition_ExportLocation");
                    });
        });

        modelBuilder.Entity<AtexportEvent>(entity =>
        {
            entity.HasOne(d => d.Event).WithMany(p => p.AtexportEvents)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATExportEvent_EventId");

            entity.HasOne(d => d.Template).WithMany(p => p.AtexportEvents)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATExportEvent_TemplateId");
        });

        modelBuilder.Entity<AtexternalTrackingDefinition>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK_ATExternalTrackingDefinition_Id");

            // An unset SourceTypeId (0) is stored as 3, and the source-type row with key 3 must
            // exist, since SourceTypeId is the foreign key configured just below.
            entity.Property(e => e.SourceTypeId).HasDefaultValue(3);

            entity.HasOne(d => d.SourceType).WithMany(p => p.AtexternalTrackingDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATExternalTrackingDefinition_SourceTypeId");

            entity.HasOne(d => d.Template).WithMany(p => p.AtexternalTrackingDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATExternalTrackingDefinition_TemplateId");
        });

        modelBuilder.Entity<AtfieldDefinition>(entity =>
        {
            entity.HasKey(e => e.FieldId).HasName("PK_FieldDefinition").IsClustered(false);

            // The cast makes the default a byte, matching the property's type. An unset DataType
            // (0) is stored as 5.
            entity.Property(e => e.DataType).HasDefaultValue((byte)5);
            entity.Property(e => e.Display).HasDefaultValue(true);
            entity.Property(e => e.ObjectId).HasDefaultValueSql("(newid())");

            // Removing a process does not remove its field definitions in the database. The four
            // field-instance tables below also point at these definitions with ClientSetNull, so
            // dependent rows have to be deleted first.
            entity.HasOne(d => d.Process).WithMany(p => p.AtfieldDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldDefinition_ProcessDefinition");
        });

        modelBuilder.Entity<AtfieldInstanceDate>(entity =>
        {
            // The four field-instance tables, one per value kind (date, number, option, string),
            // share this shape: a nonclustered FieldInstanceId key and two restrict-style links,
            // one to the field definition and one to the work item.
            entity.HasKey(e => e.FieldInstanceId).IsClustered(false);

            entity.HasOne(d => d.Field).WithMany(p => p.AtfieldInstanceDates)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceDate_ATFieldDefinition");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AtfieldInstanceDates)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceDate_ATWorkItem");
        });

        modelBuilder.Entity<AtfieldInstanceNumber>(entity =>
        {
            entity.HasKey(e => e.FieldInstanceId).IsClustered(false);

            entity.HasOne(d => d.Field).WithMany(p => p.AtfieldInstanceNumbers)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceNumber_ATFieldDefinition");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AtfieldInstanceNumbers)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceNumber_ATWorkItem");
        });

        modelBuilder.Entity<AtfieldInstanceOption>(entity =>
        {
            entity.HasKey(e => e.FieldInstanceId).IsClustered(false);

            entity.HasOne(d => d.Field).WithMany(p => p.AtfieldInstanceOptions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceOption_ATFieldDefinition");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AtfieldInstanceOptions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceOption_ATWorkItem");
        });

        modelBuilder.Entity<AtfieldInstanceString>(entity =>
        {
            entity.HasKey(e => e.FieldInstanceId).IsClustered(false);

            entity.HasOne(d => d.Field).WithMany(p => p.AtfieldInstanceStrings)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceString_ATFieldDefinition");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AtfieldInstanceStrings)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATFieldInstanceString_ATWorkItem");
        });

        modelBuilder.Entity<Atform>(entity =>
        {
            // Composite key: a form name only needs to be unique within a process. Column order
            // (FormName, ProcessId) sets the column order in the key index.
            entity.HasKey(e => new { e.FormName, e.ProcessId }).IsClustered(false);

            entity.HasOne(d => d.Process).WithMany(p => p.Atforms).OnDelete(DeleteBehavior.ClientSetNull).HasConstraintName("ATForm_FK1");
        });

        modelBuilder.Entity<Athistory>(entity =>
        {
            entity.HasKey(e => e.HistoryId).IsClustered(false);

            // History rows and their event and parameter children all use caller-supplied keys, so
            // the application must assign ids before calling SaveChanges.
            entity.Property(e => e.HistoryId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AthistoryEvent>(entity =>
        {
            entity.HasKey(e => e.HistoryEventId).IsClustered(false);

            entity.Property(e => e.HistoryEventId).ValueGeneratedNever();

            entity.HasOne(d => d.History).WithMany(p => p.AthistoryEvents)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATHistoryEvent_FK1");
        });

        modelBuilder.Entity<AthistoryParameter>(entity =>
        {
            entity.HasKey(e => e.HistoryParameterId).IsClustered(false);

            entity.Property(e => e.HistoryParameterId).ValueGeneratedNever();

            entity.HasOne(d => d.History).WithMany(p => p.AthistoryParameters)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATHistoryParameter_FK1");
        });

        modelBuilder.Entity<AtimportDocumentType>(entity =>
        {
            entity.Property(e => e.IsActive).HasDefaultValue(true);
        });

        modelBuilder.Entity<AtimporterConfiguration>(entity =>
        {
            // With non-nullable ints, a value of 0 cannot be stored through an EF insert. For
            // example, CleanArchiveIntervalDays set to 0 is written as 30, and
            // CpuUsagePercentLimit set to 0 is written as 80.
            entity.Property(e => e.CleanArchiveIntervalDays).HasDefaultValue(30);
            entity.Property(e => e.CpuUsagePercentLimit).HasDefaultValue(80);
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            entity.Property(e => e.LogFileMaxSizeMb).HasDefaultValue(100);
            entity.Property(e => e.LogRetentionDays).HasDefaultValue(7);
            entity.Property(e => e.LoopPauseMinutes).HasDefaultValue(30);
            entity.Property(e => e.MaxPdfsizeMb).HasDefaultValue(20);
        });

        modelBuilder.Entity<AtinboxEvent>(entity =>
        {
            entity.HasOne(d => d.AssignmentType).WithMany(p => p.AtinboxEvents)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATInboxEvent_ATAssignmentType");

            entity.HasOne(d => d.Event).WithMany(p => p.AtinboxEvents)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATInboxEvent_ATEventDefinition");

            // Inbox has no OnDelete, so EF's convention for an optional or required relationship
            // applies, unlike the two ClientSetNull links above.
            entity.HasOne(d => d.Inbox).WithMany(p => p.AtinboxEvents).HasConstraintName("FK_ATInboxEvent_ATQueue");
        });

        modelBuilder.Entity<Atlabel>(entity =>
        {
            entity.HasKey(e => e.LabelId).IsClustered(false);

            entity.Property(e => e.LabelId).ValueGeneratedNever();
        });

        modelBuilder.Entity<Atlink>(entity =>
        {
            // A link is identified by its process and both endpoint events, so the same from/to
            // pair can exist once per process. FromEvent and ToEvent are separate relationships to
            // the event table, each with its own inverse collection.
            entity.HasKey(e => new { e.ProcessId, e.FromEventId, e.ToEventId }).HasName("PK_Link").IsClustered(false);

            entity.HasOne(d => d.FromEvent).WithMany(p => p.AtlinkFromEvents).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATLink_FK2");

            entity.HasOne(d => d.Process).WithMany(p => p.Atlinks).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATLink_FK1");

            entity.HasOne(d => d.ToEvent).WithMany(p => p.AtlinkToEvents).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATLink_FK3");
        });

        modelBuilder.Entity<Atmail>(entity =>
        {
            entity.Property(e => e.Enable).HasDefaultValue(true);

            // Connection uses the convention delete behavior; Event and Process below are
            // ClientSetNull. The constraints named FK_Event and FK_Process use short names, so the
            // mapping must use exactly these strings.
            entity.HasOne(d => d.Connection).WithMany(p => p.Atmails).HasConstraintName("FK_ATMail_ATConnection");

            entity.HasOne(d => d.Event).WithMany(p => p.Atmails).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_Event");

            entity.HasOne(d => d.Process).WithMany(p => p.Atmails).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_Process");
        });

        modelBuilder.Entity<Atnote>(entity =>
        {
            entity.HasKey(e => e.NoteId).IsClustered(false);

            // Document has no OnDelete, so whether deleting a document cascades to its notes
            // depends on whether the note's document key is required.
            entity.HasOne(d => d.Document).WithMany(p => p.Atnotes).HasConstraintName("FK_ATNote_ATDocument");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.Atnotes).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATNote_ATWorkItem");
        });

        modelBuilder.Entity<AtpendingWorkItemReference>(entity =>
        {
            // The UTC default (getutcdate) differs from the local-time getdate used on document
            // and work-item columns.
            entity.Property(e => e.CreatedTime).HasDefaultValueSql("(getutcdate())");

            // A one-to-one relationship: each work item reference has at most one pending entry.
            // Removing the reference while a pending row exists is blocked by the database.
            entity.HasOne(d => d.PendingWorkItemReference).WithOne(p => p.AtpendingWorkItemReference)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATPendingWorkItemReference_WorkItemReference");
        });

        modelBuilder.Entity<AtprocessDefinition>(entity =>
        {
            entity.HasKey(e => e.ProcessId).HasName("PK_ProcessDefinition").IsClustered(false);

            // The default of 1 makes a new process point at document cabinet 1 through
            // DefaultDocTemplateNavigation, so that cabinet must exist before a process is
            // inserted with the property left at 0.
            entity.Property(e => e.DefaultDocTemplate).HasDefaultValue(1);

            entity.HasOne(d => d.CreatorNavigation).WithMany(p => p.AtprocessDefinitionCreatorNavigations)
              .HasConstraintName("ATProcessDefinition_Creator");

            entity.HasOne(d => d.DefaultDocTemplateNavigation).WithMany(p => p.AtprocessDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATProcessDefinition_ATDocumentCabinet");

            entity.HasOne(d => d.LockedByNavigation).WithMany(p => p.AtprocessDefinitionLockedByNavigations)
              .HasConstraintName("ATProcessDefinition_LockedBy");

            entity.HasOne(d => d.ProcessGroup).WithMany(p => p.AtprocessDefinitions)
              .HasConstraintName("ATProcessDefinition_ProcessGroupID");

            entity.HasOne(d => d.StartEvent).WithMany(p => p.AtprocessDefinitions)
              .HasConstraintName("ATProcessDefinition_StartEventID");
        });

        modelBuilder.Entity<AtprocessDocumentTemplateRight>(entity =>
        {
            entity.HasOne(d => d.AllowRightsNavigation).WithMany(p => p.AtprocessDocumentTemplateRights)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATProcessDocumentTemplateRights_ATRightAllowRight");

            // The foreign key targets AtdocumentCabinet.ObjectId, not its primary key, so EF
            // treats ObjectId as an alternate key. Alternate-key values must be unique and cannot
            // be changed on a tracked entity after it is saved.
            entity.HasOne(d => d.DocumentTemplateObject).WithMany(p => p.AtprocessDocumentTemplateRights)
                .HasForeignKey(d => d.DocumentTemplateObjectid)
            .HasPrincipalKey(p => p.ObjectId)
            .OnDelete(DeleteBehavior.ClientSetNull)
            .HasConstraintName("FK_ATProcessDocumentTemplateRights_ATDocumentCabinet");

            // ObjectId also becomes an alternate key of AtprocessDefinition, so a process's
            // ObjectId is fixed once it has been saved through EF.
            entity.HasOne(d => d.ProcessObject).WithMany(p => p.AtprocessDocumentTemplateRights)
                .HasForeignKey(d => d.ProcessObjectId)
                .HasPrincipalKey(p => p.ObjectId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_ATProcessDocumentTemplateRights_ATProcessDefinition");
        });

        modelBuilder.Entity<AtprocessGroup>(entity =>
        {
            entity.HasKey(e => e.ProcessGroupId).IsClustered(false);
        });

        modelBuilder.Entity<AtprocessImportRule>(entity =>
        {
            entity.HasOne(d => d.ConvertToFormat).WithMany(p => p.AtprocessImportRules)
              .HasConstraintName("FK_ATProcessImportRule_ConvertToFormat");

            entity.HasOne(d => d.Process).WithMany(p => p.AtprocessImportRules)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATProcessImportRule_Process");
        });

        modelBuilder.Entity<Atqueue>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK_Queue").IsClustered(false);

            entity.HasOne(d => d.Event).WithMany(p => p.Atqueues).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATQueue_ATEvent");

            entity.HasOne(d => d.Process).WithMany(p => p.Atqueues).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATQueue_ATProcessDefinition");
        });

        modelBuilder.Entity<Atright>(entity =>
        {
            entity.HasOne(d => d.AllowRightsNavigation).WithMany(p => p.Atrights).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATRight_ATRightAllowRight");

            entity.HasOne(d => d.ObjectTypeNavigation).WithMany(p => p.Atrights).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATRight_ATRightObjectType");

            // Rights refer to users by UserGuid, which matches Atuser.ObjectId, while other tables
            // use UserName, the primary key. Code that joins rights to users must compare Guids,
            // not names.
            entity.HasOne(d => d.User).WithMany(p => p.Atrights)
                .HasForeignKey(d => d.UserGuid)
                .HasPrincipalKey(p => p.ObjectId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_ATRight_ATUser");
        });

        modelBuilder.Entity<AtrightAllowRight>(entity =>
        {
            entity.HasKey(e => e.Id).IsClustered(false);

            // Allow-right ids are never generated. Both Atright and AtprocessDocumentTemplateRight
            // point at these ids, so the values must be inserted explicitly.
            entity.Property(e => e.Id).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtrightObjectType>(entity =>
        {
            entity.HasKey(e => e.Id).IsClustered(false);
        });

        modelBuilder.Entity<AtsavedSearch>(entity =>
        {
            entity.HasKey(e => e.QueryId).IsClustered(false);

            entity.Property(e => e.QueryId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtscheduleStatusType>(entity =>
        {
            // StatusId has no HasKey call here, so it is the key only through convention or an
            // annotation. ValueGeneratedNever means scheduled items can rely on fixed status ids
            // such as the default of 1 set below.
            entity.Property(e => e.StatusId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtscheduledItem>(entity =>
        {
            // Both CreatedAt and UpdatedAt get their defaults only on insert. Nothing in this
            // mapping refreshes UpdatedAt when a row is updated.
            entity.Property(e => e.CreatedAt).HasDefaultValueSql("(getutcdate())");
            entity.Property(e => e.Enabled).HasDefaultValue(true);
            // A default of 0 equals the CLR default, so an unset Priority and an explicit 0 both
            // store 0.
            entity.Property(e => e.Priority).HasDefaultValue(0);
            entity.Property(e => e.ScheduleTypeId).HasDefaultValue(1);
            entity.Property(e => e.StatusId).HasDefaultValue(1);
            entity.Property(e => e.UpdatedAt).HasDefaultValueSql("(getutcdate())");

            entity.HasOne(d => d.LastRunStatus).WithMany(p => p.AtscheduledItems)
              .HasConstraintName("FK_ATScheduledItem_ATRunStatusType");

            entity.HasOne(d => d.ScheduleType).WithMany(p => p.AtscheduledItems)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATScheduledItem_ATScheduleType");

            entity.HasOne(d => d.Status).WithMany(p => p.AtscheduledItems).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATScheduledItem_ATScheduleStatusType");

            // ServerHost holds a host name that matches Atserver's primary key. With no OnDelete,
            // the convention for its requiredness applies.
            entity.HasOne(d => d.Server).WithMany(p => p.AtscheduledItems)
              .HasForeignKey(d => d.ServerHost)
              .HasPrincipalKey(p => p.HostName)
              .HasConstraintName("FK_ATScheduledItem_ATServer");
        });

        modelBuilder.Entity<AtscheduledTask>(entity =>
        {
            entity.Property(e => e.Enabled).HasDefaultValue(true);

            // Two navigations to the same action table, one for failure and one for success, each
            // with its own inverse collection. This keeps them as two foreign keys with distinct
            // constraint names.
            entity.HasOne(d => d.OnFailureAction).WithMany(p => p.AtscheduledTaskOnFailureActions).HasConstraintName("FK_TaskAction_Failure");

            entity.HasOne(d => d.OnSuccessAction).WithMany(p => p.AtscheduledTaskOnSuccessActions).HasConstraintName("FK_TaskAction_Success");

            entity.HasOne(d => d.Schedule).WithMany(p => p.AtscheduledTasks)
              .HasConstraintName("FK_ATScheduledTask_ATScheduledItem");

            entity.HasOne(d => d.TaskType).WithMany(p => p.AtscheduledTasks)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATScheduledTask_ATTaskType");
        });

        modelBuilder.Entity<Atscript>(entity =>
        {
            // WithMany() without a collection means the event and process classes have no
            // navigation back to scripts. Scripts are reached only from this side or by querying
            // the Atscript set.
            entity.HasOne(d => d.Event).WithMany().HasConstraintName("Atscript_FK2");

            entity.HasOne(d => d.Process).WithMany().HasConstraintName("Atscript_FK1");
        });

        modelBuilder.Entity<Atsearch>(entity =>
        {
            entity.HasKey(e => e.SearchId).IsClustered(false);

            entity.Property(e => e.SearchId).ValueGeneratedNever();

            entity.HasOne(d => d.SearchRegistration).WithMany(p => p.Atsearches).HasConstraintName("ATSearch_FK1");
        });

        modelBuilder.Entity<AtsearchDisplayField>(entity =>
        {
            // Like the script links, this relationship has no inverse collection on
            // AtsearchRegistration. Display fields are found by filtering on the registration key.
            entity.HasOne(d => d.SearchRegistration).WithMany()
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATSearchDisplayField_FK1");
        });

        modelBuilder.Entity<AtsearchRegistration>(entity =>
        {
            entity.HasKey(e => e.ObjectGuid).IsClustered(false);

            // The registration key is a Guid that is never generated. The caller must create it,
            // for example with Guid.NewGuid, before inserting.
            entity.Property(e => e.ObjectGuid).ValueGeneratedNever();

            entity.HasOne(d => d.ConnectionNameNavigation).WithMany(p => p.AtsearchRegistrations)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATSearchRegistration_FK1");
        });

        modelBuilder.Entity<Atserver>(entity =>
        {
            // Host name is the primary key, which is why the event-definition and scheduled-item
            // mappings can name HostName as the principal key without creating an alternate key.
            entity.HasKey(e => e.HostName).IsClustered(false);
        });

        modelBuilder.Entity<Atsplit>(entity =>
        {
            entity.HasKey(e => e.SplitWorkItemRef).IsClustered(false);

            entity.Property(e => e.SplitWorkItemRef).ValueGeneratedNever();

            entity.HasOne(d => d.JoinEvent).WithMany(p => p.Atsplits).HasConstraintName("ATSplit_FK1");

            entity.HasOne(d => d.SourceWorkItemRefNavigation).WithMany(p => p.AtsplitSourceWorkItemRefNavigations)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATSplit_FK3");

            entity.HasOne(d => d.SplitWorkItemRefNavigation).WithOne(p => p.AtsplitSplitWorkItemRefNavigation)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATSplit_FK2");
        });

        modelBuilder.Entity<Atstack>(entity =>
        {
            // One stack row per work item reference and event pair. Pushing the same event twice
            // for the same reference fails on the primary key.
            entity.HasKey(e => new { e.WorkItemRef, e.EventId }).IsClustered(false);

            entity.HasOne(d => d.Event).WithMany(p => p.Atstacks).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATStack_FK1");

            entity.HasOne(d => d.SubProcess).WithMany(p => p.Atstacks).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATStack_FK3");

            entity.HasOne(d => d.WorkItemRefNavigation).WithMany(p => p.Atstacks)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATStack_FK2");
        });

        modelBuilder.Entity<AtsystemParameter>(entity =>
        {
            entity.HasKey(e => e.ParamId).IsClustered(false);

            entity.Property(e => e.ParamId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AttaskDefinition>(entity =>
        {
            entity.HasKey(e => e.TaskId).HasName("PK_TaskDefinition").IsClustered(false);

            entity.Property(e => e.TaskId).ValueGeneratedNever();

            entity.HasOne(d => d.Event).WithMany(p => p.AttaskDefinitions)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATTaskDefinition_FK1");
        });

        modelBuilder.Entity<AttaskInstance>(entity =>
        {
            // A task instance is identified by task and work item reference, so each reference has
            // at most one instance of a given task.
            entity.HasKey(e => new { e.TaskId, e.WorkItemReferenceId }).HasName("PK_TaskInstance").IsClustered(false);

            entity.HasOne(d => d.CompletedByNavigation).WithMany(p => p.AttaskInstances).HasConstraintName("ATTaskInstance_FK3");

            entity.HasOne(d => d.Task).WithMany(p => p.AttaskInstances)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATTaskInstance_FK1");

            entity.HasOne(d => d.WorkItemReference).WithMany(p => p.AttaskInstances)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATtaskInstance_FK2");
        });

        modelBuilder.Entity<Attemplate>(entity =>
        {
            // The unique index is filtered: rows whose TemplateTypeId is 7 are exempt, and so are
            // rows where it is NULL, because NULL<>7 is not true in SQL. Only the remaining rows
            // must have a unique process/cabinet/type triple.
            entity.HasIndex(e => new { e.ProcessId, e.DocumentCabinetId, e.TemplateTypeId }, "UQ_ATTemplates_ProcessCabinetType").IsUnique().HasFilter("([TemplateTypeId]<>(7))");

            entity.Property(e => e.CreateDate).HasDefaultValueSql("(getdate())");
            // The ModifyDate default applies only on insert. Unlike ATDocumentCabinet, no trigger
            // is declared for this table, so EF saves here with the OUTPUT clause.
            entity.Property(e => e.ModifyDate).HasDefaultValueSql("(getdate())");
            entity.Property(e => e.ObjectId).HasDefaultValueSql("(newid())");

            entity.HasOne(d => d.DbConnection).WithMany(p => p.Attemplates).HasConstraintName("FK_ATTemplates_DbConnectionId");

            entity.HasOne(d => d.DocumentCabinet).WithMany(p => p.Attemplates).HasConstraintName("FK_ATTemplates_DocumentCabinetId");

            entity.HasOne(d => d.Hierarchy).WithMany(p => p.Attemplates).HasConstraintName("FK_ATTemplates_HierarchyId");

            entity.HasOne(d => d.Process).WithMany(p => p.Attemplates).HasConstraintName("FK_ATTemplates_ProcessId");

            entity.HasOne(d => d.TemplateType).WithMany(p => p.Attemplates).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTemplates_TemplateTypeId");
        });

        modelBuilder.Entity<Attimer>(entity =>
        {
            entity.HasOne(d => d.Event).WithMany(p => p.Attimers).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTimer_EventID");

            entity.HasOne(d => d.Process).WithMany(p => p.Attimers).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTimer_ProcessID");
        });

        modelBuilder.Entity<AttrackingDefinition>(entity =>
        {
            entity.HasOne(d => d.Event).WithMany(p => p.AttrackingDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTrackingDefinition_ATEventDefinition");

            entity.HasOne(d => d.Process).WithMany(p => p.AttrackingDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTrackingDefinition_ATProcessDefinition");
        });

        modelBuilder.Entity<AttrackingDefinitionTemplate>(entity =>
        {
            entity.HasOne(d => d.Template).WithMany(p => p.AttrackingDefinitionTemplates).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTrackingDefinitionTemplates_TemplateId");

            entity.HasOne(d => d.TrackingDefinition).WithMany(p => p.AttrackingDefinitionTemplates)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTrackingDefinitionTemplates_TrackingDefinitionId");
        });

        modelBuilder.Entity<AttrackingRecord>(entity =>
        {
            entity.HasKey(e => e.Id).IsClustered(false);

            // Every relationship in this block except WorkItem relies on the delete convention.
            // LastAction points at ATButton, and UserNameNavigation refers to users by their
            // UserName key.
            entity.HasOne(d => d.LastAction).WithMany(p => p.AttrackingRecords).HasConstraintName("FK_ATTrackingRecord_ATButton");

            entity.HasOne(d => d.TrackingDefinition).WithMany(p => p.AttrackingRecords).HasConstraintName("FK_ATTrackingRecord_ATTrackingDefinition");

            entity.HasOne(d => d.UserNameNavigation).WithMany(p => p.AttrackingRecords).HasConstraintName("FK_ATTrackingRecord_ATUser");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AttrackingRecords).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATTrackingRecord_ATWorkItem");
        });

        modelBuilder.Entity<AttrackingRecordArc>(entity =>
        {
            entity.HasKey(e => e.TrackingRecordId).IsClustered(false);

            entity.Property(e => e.TrackingRecordId).ValueGeneratedNever();
        });

        // the ATUserGroup join columns hold the users' ObjectId (a Guid), not their UserName key
        modelBuilder.SharedTypeEntity<Dictionary<string, object>>("AtuserGroup", j =>
        {
            // Declaring both indexer properties as Guid gives the shared Dictionary type the same
            // CLR types as Atuser.ObjectId. Without this, the mappings below could not use
            // ObjectId as the principal key.
            j.IndexerProperty<Guid>("ObjectId");
            j.IndexerProperty<Guid>("ParentId");
        });

        modelBuilder.Entity<Atuser>(entity =>
        {
            entity.HasKey(e => e.UserName).HasName("PK_User").IsClustered(false);

            // A self-referencing many-to-many on users. A join row with ObjectId = A and ParentId
            // = B puts user A in B.Objects and B in A.Parents. Both point at ObjectId, so ObjectId
            // becomes an alternate key of Atuser.
            entity.HasMany(d => d.Objects).WithMany(p => p.Parents)
                .UsingEntity<Dictionary<string, object>>(
                    "AtuserGroup",
                    r => r.HasOne<Atuser>().WithMany()
                        .HasPrincipalKey("ObjectId")
                        .HasForeignKey("ObjectId")
                        .OnDelete(DeleteBehavior.ClientSetNull)
                        .HasConstraintName("ATUserGroup_ATUser_User"),
                    l => l.HasOne<Atuser>().WithMany()
                        .HasPrincipalKey("ObjectId")
                        .HasForeignKey("ParentId")
                        .OnDelete(DeleteBehavior.ClientSetNull)
                        .HasConstraintName("ATUserGroup_ATUser_Group"),
                    j =>
                    {
                        // The composite key keeps each member-parent pair unique. Adding A to B
                        // twice fails on the primary key.
                        j.HasKey("ObjectId", "ParentId");
                        j.ToTable("ATUserGroup");
                    });

            // The Parents side is the mirror of the block above. Its right side uses ParentId and
            // its left side uses ObjectId, so both configurations describe the same two foreign
            // keys and constraint names on ATUserGroup; changing one without the other would make
            // them disagree.
            entity.HasMany(d => d.Parents).WithMany(p => p.Objects)
                .UsingEntity<Dictionary<string, object>>(
                    "AtuserGroup",
                    r => r.HasOne<Atuser>().WithMany()
                        .HasPrincipalKey("ObjectId")
                        .HasForeignKey("ParentId")
                        .OnDelete(DeleteBehavior.ClientSetNull)
                        .HasConstraintName("ATUserGroup_ATUser_Group"),
                    l => l.HasOne<Atuser>().WithMany()
                        .HasPrincipalKey("ObjectId")
                        .HasForeignKey("ObjectId")
                        .OnDelete(DeleteBehavior.ClientSetNull)
                        .HasConstraintName("ATUserGroup_ATUser_User"),
                    j =>
                    {
                        j.HasKey("ObjectId", "ParentId");
                        j.ToTable("ATUserGroup");
                    });
        });

        modelBuilder.Entity<AtuserProperty>(entity =>
        {
            entity.HasOne(d => d.UserNameNavigation).WithMany(p => p.AtuserProperties)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATUserProperty_ATUser");
        });

        modelBuilder.Entity<AtuserPropertyDefinition>(entity =>
        {
            // Unlike the variable tables below, PropertyId is marked as generated by the database
            // on insert. EF leaves it out of the INSERT and reads the new value back.
            entity.Property(e => e.PropertyId).ValueGeneratedOnAdd();
        });

        modelBuilder.Entity<AtuserSystemVariable>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK_AtUserSystemVariable").IsClustered(false);
        });

        modelBuilder.Entity<AtvariableDefinition>(entity =>
        {
            // Variable definitions and all six variable-instance tables take caller-supplied ids.
            // The application must pick ids that are not already used before it inserts.
            entity.Property(e => e.VariableId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtvariableInstanceBinaryBlob>(entity =>
        {
            entity.Property(e => e.InstanceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtvariableInstanceDate>(entity =>
        {
            entity.Property(e => e.InstanceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtvariableInstanceNumber>(entity =>
        {
            entity.Property(e => e.InstanceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtvariableInstanceString>(entity =>
        {
            entity.Property(e => e.InstanceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtvariableInstanceTextBlob>(entity =>
        {
            entity.Property(e => e.InstanceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtworkItem>(entity =>
        {
            entity.HasKey(e => e.WorkItemId).HasName("PK_WorkItem").IsClustered(false);

            // Created uses local server time through getdate(). When the property is left unset,
            // EF omits it and then reads back the value the database generated.
            entity.Property(e => e.Created).HasDefaultValueSql("(getdate())");

            entity.HasOne(d => d.CreatorNavigation).WithMany(p => p.AtworkItemCreatorNavigations).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATWorkItem_Creator");

            // LockedByNavigation has no OnDelete, unlike CreatorNavigation; its delete behavior
            // comes from whether the lock-holder key is required.
            entity.HasOne(d => d.LockedByNavigation).WithMany(p => p.AtworkItemLockedByNavigations).HasConstraintName("ATWorkItem_LockedByUser");

            entity.HasOne(d => d.Process).WithMany(p => p.AtworkItems)
              .OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATWorkItem_Process");
        });

        modelBuilder.Entity<AtworkItemArc>(entity =>
        {
            entity.HasKey(e => e.WorkItemId).HasName("PK_WorkItemArc").IsClustered(false);

            // The archive keys of work items, work item references, documents and tracking records
            // are never generated. Rows must be inserted with their ids set explicitly.
            entity.Property(e => e.WorkItemId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtworkItemReference>(entity =>
        {
            entity.HasKey(e => e.WorkItemReferenceId).HasName("PK_WorkItemReference").IsClustered(false);

            // A work item reference has two user links (AssignedTo, SourceUser) and three links to
            // event definitions or queues (Event, Successor, and the two queue links). Each has
            // its own inverse collection so EF keeps them as separate foreign keys.
            entity.HasOne(d => d.AssignedToNavigation).WithMany(p => p.AtworkItemReferenceAssignedToNavigations).HasConstraintName("ATWorkItemReference_AssignTo_ATUser");

            entity.HasOne(d => d.Event).WithMany(p => p.AtworkItemReferenceEvents).HasConstraintName("ATWorkItemReference_ATEventDefinition");

            entity.HasOne(d => d.Queue).WithMany(p => p.AtworkItemReferenceQueues).HasConstraintName("ATWorkItemReference_Queue");

            entity.HasOne(d => d.SourceQueue).WithMany(p => p.AtworkItemReferenceSourceQueues).HasConstraintName("ATWorkItemReference_SourceQueue");

            entity.HasOne(d => d.SourceUserNavigation).WithMany(p => p.AtworkItemReferenceSourceUserNavigations).HasConstraintName("ATWorkItemReference_SourceUser_ATUser");

            entity.HasOne(d => d.SuccessorNavigation).WithMany(p => p.AtworkItemReferenceSuccessorNavigations).HasConstraintName("ATWorkItemReference_ATEventDefinition_Successor");

            entity.HasOne(d => d.WorkItem).WithMany(p => p.AtworkItemReferences).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("ATWorkItemReference_ATWorkItem");
        });

        modelBuilder.Entity<AtworkItemReferenceArc>(entity =>
        {
            entity.HasKey(e => e.WorkItemReferenceId).HasName("PK_WorkItemReferenceArc").IsClustered(false);

            entity.Property(e => e.WorkItemReferenceId).ValueGeneratedNever();
        });

        modelBuilder.Entity<AtxmlHierarchyDefinition>(entity =>
        {
            entity.HasOne(d => d.Hierarch).WithMany(p => p.AtxmlHierarchyDefinitions).HasConstraintName("FK_ATXmlHierarchyDefinition_HierarchId");

            // Parent is a self-reference that forms a tree of hierarchy definitions. With no
            // OnDelete, an optional parent gets ClientSetNull, so deleting a node with children is
            // blocked by the database.
            entity.HasOne(d => d.Parent).WithMany(p => p.InverseParent).HasConstraintName("FK_ATXmlHierarchyDefinition_ParentId");
        });

        modelBuilder.Entity<AtxmlTemplateDefinition>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK_ATXmlTemplateDef");

            entity.HasOne(d => d.FieldSource).WithMany(p => p.AtxmlTemplateDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATXmlTemplateDef_FieldSourceId");

            entity.HasOne(d => d.Template).WithMany(p => p.AtxmlTemplateDefinitions).OnDelete(DeleteBehavior.ClientSetNull)
              .HasConstraintName("FK_ATXmlTemplateDef_TemplateId");

            // SetNull is also written to the database constraint as ON DELETE SET NULL. Deleting
            // an XML parent therefore clears XmlParentId on child rows even when EF is not
            // tracking them, unlike the ClientSetNull links in the rest of this method.
            entity.HasOne(d => d.XmlParent).WithMany(p => p.AtxmlTemplateDefinitions).OnDelete(DeleteBehavior.SetNull)
              .HasConstraintName("FK_ATXmlTemplateDef_XmlParentId");
        });
    }
}
