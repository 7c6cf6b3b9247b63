/*
 * Builds and runs the web host, first configuring logging, services, Kestrel and MVC on the
 * builder, then adding request logging, API-version errors, exception handling, web sockets, auth,
 * health check, Swagger and controllers in that order.
 */
using Minotor.Boundary.WebAPI;
using Minotor.Boundary.WebAPI.Binders;
using Minotor.Boundary.WebAPI.Configurators;
using Minotor.Boundary.WebAPI.Middleware;

var builder = WebApplication.CreateBuilder(args);
builder.ConfigureLogging(args);
builder.Services.AddBoundaryServices(builder.Configuration);
builder.ConfigureKestrel();
builder.ConfigureMvc();

var app = builder.Build();
app.BindServices();
app.UseRequestLogging();
app.UseMiddleware<ApiVersionErrorMiddleware>();
app.UseExceptionHandler(app.Environment.IsDevelopment() ? "/error-development" : "/error");
app.ConfigureWebSockets();
app.ConfigureAuth();
app.ConfigureHealthCheck();
app.UseSwagger();
app.MapControllers();
app.Run();

public partial class Program
{
}
