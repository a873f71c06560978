// Stand-in for the Nordator web service: hosts AppWebservice (.asmx) and SmartMeasureService (.svc) over SoapCore.
// Usage: SmartMeasureServer [port] [dataFolder]   (or env SMARTMEASURE_PORT / SMARTMEASURE_DATA; defaults 5080, ./data)
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SoapCore;

namespace SmartMeasureServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SMARTMEASURE_PORT") ?? "5080";
			string data = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SMARTMEASURE_DATA") ?? "data";
			var store = new Store(Path.GetFullPath(data));

			var builder = WebApplication.CreateBuilder();
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.Services.AddSoapCore();
			builder.Services.AddSingleton(store);
			builder.Services.AddSingleton<AppWebservice>();
			builder.Services.AddSingleton<SmartMeasureService>();
			var app = builder.Build();

			// The client may name any base path (SettingsProvider.ServiceURL); only the file name picks the service.
			app.Use((context, next) =>
			{
				string path = context.Request.Path.Value ?? "";
				if (path.EndsWith("/AppWebservice.asmx", StringComparison.OrdinalIgnoreCase))
					context.Request.Path = "/AppWebservice.asmx";
				else if (path.EndsWith("/SmartMeasureService.svc", StringComparison.OrdinalIgnoreCase))
					context.Request.Path = "/SmartMeasureService.svc";
				return next(context);
			});
			((IApplicationBuilder)app).UseSoapEndpoint<AppWebservice>("/AppWebservice.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
			((IApplicationBuilder)app).UseSoapEndpoint<SmartMeasureService>("/SmartMeasureService.svc", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);

			Console.WriteLine("SmartMeasureServer on http://127.0.0.1:" + port + "/, data in " + store.Root);
			app.Run();
		}
	}
}
