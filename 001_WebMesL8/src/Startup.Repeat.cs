/*
 * Configures the ASP.NET Core host. ConfigureServices registers MVC with a global exception filter
 * and camel-case JSON, an in-memory session, context accessors, MediatR, AutoMapper, the project's
 * dependency wiring and route-based localization. Configure reads the localization options back
 * and builds the pipeline in this order: culture resolution, routing, session, authorization, the
 * custom auth and performance middleware, and finally controller endpoints plus a plain-text root
 * response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using One;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Production;
using WebMes_L8.Configurations;
using WebMes_L8.Domain.Localization;

namespace WebMes_L8
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers(o =>
            {
                // Added by type, so MVC creates the filter itself and takes its constructor
                // arguments from the container.
                o.Filters.Add(typeof(GlobalExceptionFilter));
            })
            .AddJsonOptions(options =>
            {
                options.JsonSerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
                options.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
            });

            // Session data lives in this process's memory cache, so it is lost on restart and is
            // not shared between instances.
            services.AddDistributedMemoryCache();
            services.AddSession(options =>
            {
                options.Cookie.Name = ".session";
                // A session expires after 5 minutes without requests, and each request that uses
                // it renews the timer.
                options.IdleTimeout = TimeSpan.FromMinutes(5);
                options.Cookie.HttpOnly = true;
                // Takes the SameSite value that a new CookieBuilder has by default.
                options.Cookie.SameSite = new CookieBuilder().SameSite;
            });

            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            services.AddHttpContextAccessor();
            services.TryAddSingleton<IActionContextAccessor, ActionContextAccessor>();
            // A second MVC registration whose JSON options are added to those above. The
            // serializer gets camel-case naming, the encoder and DateTimeConverter together.
            services.AddControllersWithViews()
                    .AddJsonOptions(option =>
                    {
                        option.JsonSerializerOptions.Converters.Add(new DateTimeConverter());
                        option.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                    });

            // 注入服务实现类：MediatR
            services.AddMediatR(Assembly.GetExecutingAssembly());

            // 依赖注入
            services.AddDependencyInjectionConfiguration();
            // AutoMapper 设置
            services.AddAutoMapper(typeof(AutoMapConfig));
            Lang.InitLang(services);
            services.AddLocalization();
            services.Configure<RequestLocalizationOptions>(options =>
            {
                var supportedCultures = new List<CultureInfo>
                {
                    new CultureInfo("en-us"),           //美式英语
                    new CultureInfo("zh-cn"),           //简体中文
                };
                // Requests whose culture cannot be resolved fall back to zh-cn for both formatting
                // and UI text.
                options.DefaultRequestCulture = new RequestCulture("zh-cn", "zh-cn");
                options.SupportedCultures = supportedCultures;
                options.SupportedUICultures = supportedCultures;
                // Replaces the default query-string, cookie and Accept-Language providers, so only
                // CustomRouteDataRequestCultureProvider picks the culture.
                options.RequestCultureProviders = new List<IRequestCultureProvider>
                {
                    new CustomRouteDataRequestCultureProvider(),
                };
            });
            services.Configure<RouteOptions>(options =>
            {
                // Lets route templates use a constraint such as {x:culture}, which
                // CultureRouteConstraint checks.
                options.ConstraintMap.Add("culture", typeof(CultureRouteConstraint));
            });

            services.AddControllers()
                    .AddDataAnnotationsLocalization(options =>
                    {
                        // Validation messages for every model type are looked up in the shared
                        // Resource class, not in a resource for each type.
                        options.DataAnnotationLocalizerProvider = (type, factory) => factory.Create(typeof(Resource));
                    });

            // 注入服务实现类：Service
            services.AddTransient<IDhjService, DhjService>();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {

            // Reads back the options set in ConfigureServices, so the middleware uses the same
            // cultures and provider list.
            var options = app.ApplicationServices.GetService<IOptions<RequestLocalizationOptions>>();
            app.UseRequestLocalization(options.Value);

            app.UseRouting();
            // Comes after routing and before the auth and performance middleware, so session state
            // is loaded before they run.
            app.UseSession();

            app.UseAuthorization();

            app.UseAuthMiddle();

            // Runs after the auth steps and before the endpoint executes.
            app.UsePerfWatcher();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // The root path answers with fixed text and does not go through any controller.
                endpoints.MapGet("/", async context =>
                {
                    await context.Response.WriteAsync("HL-MES");
                });
            });
        }
    }
}
