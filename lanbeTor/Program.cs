using lanbeTor.Auxiliares;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;

// Las fechas de los correos y mensajes salen siempre en la misma cultura.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers().AddNewtonsoftJson();
builder.Services.AddHttpClient();
var app = builder.Build();
OneSignalService.UrlBase = app.Configuration["OneSignal:Url"] ?? OneSignalService.UrlBase;
app.MapControllerRoute("default", "{controller=Inicio}/{action=LeerP}/{id?}");
app.Run();

public partial class Program { }
