/*
 * Starts the server as a generic host that runs Worker as a background service, with Serilog
 * logging and ProcessAgent settings read from configuration.
 */
using DORBENO.Server;
using DORBENO.Server.Configuration;
using DORBENO.Server.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Syncfusion.Licensing;

var builder = Host.CreateApplicationBuilder(args);

string strSfPdfLicense = "YOUR-SYNCFUSION-LICENSE-KEY";

SyncfusionLicenseProvider.RegisterLicense(strSfPdfLicense);

var services = builder.Services;

// The logger is built from configuration and then registered as a singleton.
Log.Logger = new LoggerConfiguration()
    .ReadFrom.Configuration(builder.Configuration)
    .CreateLogger();
services.AddSingleton(Log.Logger);
services.AddSerilog();

services.Configure<ProcessAgent>(builder.Configuration.GetSection("ProcessAgent"));
services.AddHostedService<Worker>();

services.RegisterDependencies(builder.Configuration);

var host = builder.Build();
// Run blocks until the host shuts down.
host.Run();
