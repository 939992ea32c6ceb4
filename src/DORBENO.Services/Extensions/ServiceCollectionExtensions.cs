/*
 * Registers the services layer into the dependency injection container: LDAP client and database
 * access first, then request validators, application and admin services, and trigger processors
 * keyed by the action they handle. Services are added as transient, so each resolution builds a
 * new instance with freshly resolved dependencies. RegisterServices runs on the
 * IServiceCollection, so it must be called during startup before the service provider is built.
 */
using FluentValidation;
using DORBENO.Core.EventTrigger;
using DORBENO.Core.Helpers;
using DORBENO.Core.Services;
using DORBENO.Core.Services.IAdmin;
using DORBENO.DatabaseAccess.Extensions;
using DORBENO.LdapClient.Extensions;
using DORBENO.Services.EventTrigger;
using DORBENO.Services.Helpers;
using DORBENO.Services.IAdminServices;
using DORBENO.Services.Validators;
using DORBENO.Services.Validators.IAdmin;
using DORBENO.Services.Validators.IAdmin.Reports;
using DORBENO.Services.Validators.IAdmin.Schedule;
using DORBENO.Services.Validators.IAdmin.Servers;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Services.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// In this method the configuration is used only by RegisterDatabaseAccess.
    /// </summary>
    public static void RegisterServices(this IServiceCollection services,
    IConfiguration configuration)
    {
        // The services registered below take the interfaces these calls add in their constructors;
        // the container resolves them once the provider is built.
        services.RegisterLdapClient();
        services.RegisterDatabaseAccess(configuration);

        // Each call scans the whole assembly containing the named type and registers every
        // validator found there, not only that one type; FluentValidation adds validators with a
        // scoped lifetime by default.
        services.AddValidatorsFromAssemblyContaining<DocumentTemplateFieldValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateDocumentTemplateRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateDocumentTemplateRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateFieldListOfValuesRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateFieldValueRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateDocumentFieldsRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<ListProcessAllowedTemplatesRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateNoteRequestItemValidator>();
        services.AddValidatorsFromAssemblyContaining<AddDocumentRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateFolderFieldValueRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateWorkItemRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<ForwardWorkItemRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<LogInCredentialsValidator>();
        services.AddValidatorsFromAssemblyContaining<RefreshTokenRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<SignWorkItemsRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateDocumentContentRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<RenameDocumentRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateDocumentRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CloneWorkItemRequestValidator>();

        services.AddTransient<IRightsService, RightsService>();
        services.AddTransient<IAuthenticationService, AuthenticationService>();
        services.AddTransient<Core.Services.IProcessService, ProcessService>();
        services.AddTransient<IQueueService, QueueService>();
        services.AddTransient<IWorkItemService, WorkItemService>();
        services.AddTransient<IDocumentService, DocumentService>();
        services.AddTransient<INoteService, NoteService>();
        services.AddTransient<IFolderFieldService, FolderFieldService>();
        services.AddTransient<IButtonService, ButtonService>();
        services.AddTransient<ITrackingRecordService, TrackingRecordService>();
        services.AddTransient<IConnectionService, ConnectionService>();
        services.AddTransient<IDocumentTemplateService, DocumentTemplateService>();
        services.AddTransient<IProcessDocumentTemplateRightsService, ProcessDocumentTemplateRightsService>();
        services.AddTransient<DORBENO.Core.Services.ISignatureService, DORBENO.Signature.SignatureService>();

        // Trigger Processors
        services.AddKeyedTransient<ITriggerProcessor, EmailTriggerProcessor>(Core.Enums.ATTriggerAction.SendEmail);
        // Each processor is keyed by the ATTriggerAction value it handles, so a caller resolves
        // one with GetRequiredKeyedService<ITriggerProcessor>(action) or a [FromKeyedServices]
        // parameter. For example, RunSqlQueryWithResultInFolderField yields
        // AssignFolderFieldValueFromQueryTriggerProcessor, while an action with no registration
        // here has no processor to resolve. As transient services, each resolution gets a new
        // processor.
        services.AddKeyedTransient<ITriggerProcessor, MoveToEventTriggerProcessor>(Core.Enums.ATTriggerAction.SendToEvent);
        services.AddKeyedTransient<ITriggerProcessor, MoveToProcessTriggerProcessor>(Core.Enums.ATTriggerAction.SendToProcess);
        services.AddKeyedTransient<ITriggerProcessor, AssignFolderFieldValueFromQueryTriggerProcessor>(Core.Enums.ATTriggerAction.RunSqlQueryWithResultInFolderField);

        services.AddTransient<IMessageProcessor, MessageProcessor>();

        // Adds IHttpContextAccessor as a singleton so transient services can read the HttpContext
        // of the current request.
        services.AddHttpContextAccessor();

        // A singleton works here because the accessor keeps the action context per asynchronous
        // flow rather than per instance.
        services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();

        // Admin report, schedule and server validators are registered with the same assembly
        // scanning as above.
        services.AddValidatorsFromAssemblyContaining<CreateReportRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateReportRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateScheduleRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<ScheduleTaskRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<ScheduleRouteValidator>();
        services.AddValidatorsFromAssemblyContaining<ScheduleTaskRouteValidator>();
        services.AddValidatorsFromAssemblyContaining<ScheduleStatusUpdateQueryValidator>();
        services.AddValidatorsFromAssemblyContaining<CreateServerRequestValidator>();
        services.AddValidatorsFromAssemblyContaining<UpdateServerRequestValidator>();

        // Admin services are transient like the others, so each consumer gets its own instance.
        services.AddTransient<IReportsService, ReportsService>();
        services.AddTransient<ISchedulesService, SchedulesService>();
        services.AddTransient<IScheduleTasksService, ScheduleTasksService>();
        services.AddTransient<IServersService, ServersService>();
    }
}
