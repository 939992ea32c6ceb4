/*
 * Registers the data-access layer in dependency injection. It adds a scoped EF Core context on SQL
 * Server built from the "GalveVik" connection string, a scoped implementation for each repository
 * interface, and a context factory with the same options for the importer repositories. The
 * context and the factory are configured by identical lambdas, so any change to the provider,
 * connection string or compatibility level has to be made in both places, or the two paths will
 * reach the database differently.
 */
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.Repositories;
using DORBENO.DatabaseAccess.Repositories.IAdmin;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.DatabaseAccess.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Called on the service collection at startup; the configuration has to supply a connection
    /// string named "GalveVik", which both the context and the factory read.
    /// </summary>
    public static void RegisterDatabaseAccess(this IServiceCollection services, IConfiguration configuration)
    {
        // UseCompatibilityLevel(100) tells EF Core's SQL Server provider to generate SQL for
        // compatibility level 100, which keeps it from using translations that need a newer level,
        // such as OPENJSON for collection parameters.
        services.AddDbContext<GalveVik2015Context>(options =>
                options.UseSqlServer(
                    configuration.GetConnectionString("GalveVik"),
                    o => o.UseCompatibilityLevel(100)),
             ServiceLifetime.Scoped);

        // Repositories are scoped to match the scoped context; registering one as a singleton
        // while it depends on the context would capture a scoped service.
        services.AddScoped<IRightsRepository, RightsRepository>();
        services.AddScoped<IProcessRepository, ProcessRepository>();
        services.AddScoped<IDocumentRepository, DocumentRepository>();
        services.AddScoped<INoteRepository, NoteRepository>();
        services.AddScoped<IQueueRepository, QueueRepository>();
        services.AddScoped<IWorkItemReferenceRepository, WorkItemReferenceRepository>();
        services.AddScoped<IButtonRepository, ButtonRepository>();
        services.AddScoped<IFieldDefinitionRepository, FieldDefinitionRepository>();
        services.AddScoped<IDocumentCabinetRepository, DocumentCabinetRepository>();
        services.AddScoped<IDocumentCabinetDefinitionRepository, DocumentCabinetDefinitionRepository>();
        services.AddScoped<IConnectionRepository, ConnectionRepository>();
        services.AddScoped<ITrackingRecordRepository, TrackingRecordRepository>();
        services.AddScoped<IFieldInstanceDateRepository, FieldInstanceDateRepository>();
        services.AddScoped<IFieldInstanceNumberRepository, FieldInstanceNumberRepository>();
        services.AddScoped<IFieldInstanceStringRepository, FieldInstanceStringRepository>();
        services.AddScoped<IFieldInstanceOptionRepository, FieldInstanceOptionRepository>();
        services.AddScoped<IProcessDocumentTemplateRightsRepository, ProcessDocumentTemplateRightsRepository>();
        services.AddScoped<IUserRepository, UserRepository>();
        services.AddScoped<IUserPropertyRepository, UserPropertyRepository>();
        services.AddScoped<IEventDefinitionRepository, EventDefinitionRepository>();
        services.AddScoped<IEventTypeRepository, EventTypeRepository>();
        services.AddScoped<IInboxEventRepository, InboxEventRepository>();
        services.AddScoped<ITriggerDefinitionRepository, TriggerDefinitionRepository>();
        services.AddScoped<ICustomQueryRepository, CustomQueryRepository>();
        services.AddScoped<IPendingWorkItemReferenceRepository, PendingWorkItemReferenceRepository>();
        services.AddScoped<ITimerRepository, TimerRepository>();
        services.AddScoped<IExceptionNoteRepository, ExceptionNoteRepository>();
        services.AddScoped<ISystemParameterRepository, SystemParameterRepository>();
        services.AddScoped<IMailRepository, MailRepository>();


        // These implementations come from the Repositories.IAdmin namespace and are registered
        // against interfaces from Interfaces.IAdmin.
        services.AddScoped<IReportRepository, ReportRepository>();
        services.AddScoped<IScheduleRepository, ScheduleRepository>();
        services.AddScoped<IScheduleTaskRepository, ScheduleTaskRepository>();
        services.AddScoped<IServerRepository, ServerRepository>();

        // the importer's repositories make their own contexts from a factory
        services.AddDbContextFactory<GalveVik2015Context>(options =>
                options.UseSqlServer(
                    configuration.GetConnectionString("GalveVik"),
                    o => o.UseCompatibilityLevel(100)),
            ServiceLifetime.Scoped);
        // Importer types are written with their namespaces because names such as
        // IProcessRepository and ProcessRepository also exist in the imported namespaces; each one
        // is a separate service type from its same-named counterpart above.
        services.AddScoped<Interfaces.Importer.IProcessRepository, Repositories.Importer.ProcessRepository>();
        services.AddScoped<Interfaces.Importer.IDocumentCabinetRepository, Repositories.Importer.DocumentCabinetRepository>();
        services.AddScoped<Interfaces.Importer.IDocumentFieldRepository, Repositories.Importer.DocumentFieldRepository>();
        services.AddScoped<Interfaces.Importer.IFolderFieldRepository, Repositories.Importer.FolderFieldRepository>();
        services.AddScoped<Interfaces.Importer.IProcessImportRuleRepository, Repositories.Importer.ProcessImportRuleRepository>();
        services.AddScoped<Interfaces.Importer.IWorkItemRepository, Repositories.Importer.WorkItemRepository>();
        // This interface comes from Importer.Abstractions, while its implementation sits with the
        // other importer repositories.
        services.AddScoped<Importer.Abstractions.Interfaces.IGeneralImportSettingsRepository, Repositories.Importer.GeneralImportSettingsRepository>();
    }
}
