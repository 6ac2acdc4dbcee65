/*
 * Configures the ASP.NET Core service container and request pipeline for the Web API.
 * ConfigureServices registers several things: controllers with a global exception filter, a custom
 * output formatter and JSON settings, in-memory sessions, MediatR, AutoMapper, the project's own
 * dependency registrations, and route-based localization for en-us and zh-cn. Configure then
 * builds the pipeline in order: localization, routing, session, authorization, the custom auth and
 * performance middleware, and the endpoints. The runtime calls ConfigureServices before Configure,
 * and Configure reads the RequestLocalizationOptions registered there.
 */
using Apewer.Source;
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
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Production;
using WebMes_L8.Configurations;
using WebMes_L8.Domain.Localization;

namespace WebMes_L8 {
    public class Startup {
        public Startup(IConfiguration configuration) {
            Configuration = configuration;
        }

        public IConfiguration Configuration {get;}

        public void ConfigureServices(IServiceCollection services) {
            services.AddControllers(o => {
                // 全局异常过滤
                o.Filters.Add(typeof(WebMes_L8.Configurations.GlobalExceptionFilter));
                // Inserting at index 0 makes this formatter the first one consulted when a
                // response is written.
                o.OutputFormatters.Insert(0, new WebMes_L8.Configurations.HttpResponseMessageOutputFormatter());
            }).AddJsonOptions(options => {
                options.JsonSerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase; //返回对象属性为驼峰风格  Newtonsoft对应contractResolver
                options.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
            });
            //session
            services.AddDistributedMemoryCache();
            // Session data lives in the in-process memory cache, so it is lost on restart and not
            // shared between processes. A session expires after five idle minutes.
            services.AddSession(options => {
                options.Cookie.Name = ".session";
                options.IdleTimeout = TimeSpan.FromMinutes(5);  // session 有效期
                options.Cookie.HttpOnly = true;
                // This takes whatever SameSite default a freshly constructed CookieBuilder
                // carries.
                options.Cookie.SameSite = new CookieBuilder().SameSite;
            });
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            services.AddHttpContextAccessor();
            services.TryAddSingleton<IActionContextAccessor, ActionContextAccessor>();
            services.AddControllersWithViews()
                .AddJsonOptions(option => {
                    // Both AddJsonOptions calls configure the same JSON options, so this converter
                    // also applies to plain controller responses.
                    option.JsonSerializerOptions.Converters.Add(new DateTimeConverter());
                    option.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                });//视图json实体UTF-8编码
            // MediatR scans this assembly for request and notification handlers.
            services.AddMediatR(Assembly.GetExecutingAssembly());
            services.AddDependencyInjectionConfiguration();
            services.AddAutoMapper(typeof(AutoMapConfig));
            //多语言翻译
            Lang.InitLang(services);

            //注入操作配置文件
            services.AddLocalization();
            services.Configure<RequestLocalizationOptions>(options => {
                var supportedCultures = new List<CultureInfo>() {
                    new CultureInfo("en-us"),
                    new CultureInfo("zh-cn")
                };
                // A request whose culture is missing or unsupported is served as zh-cn.
                options.DefaultRequestCulture = new RequestCulture("zh-cn", "zh-cn");
                options.SupportedCultures = supportedCultures;
                options.SupportedUICultures = supportedCultures;
                // This list replaces the default query-string, cookie and header providers, so the
                // custom provider is the only source of a request culture.
                options.RequestCultureProviders = new List<IRequestCultureProvider> {
                     new CustomRouteDataRequestCultureProvider()
                 };
            });
            //扩展验证约束
            services.Configure<RouteOptions>(options => {
                // Registers the "culture" constraint name for use in route templates.
                options.ConstraintMap.Add("culture", typeof(CultureRouteConstraint));
            });
            //多语言根据检测文件进行设置
            services.AddControllers()
                .AddDataAnnotationsLocalization(options => {
                    // Validation messages for every model type are looked up in the single
                    // Resource type.
                    options.DataAnnotationLocalizerProvider = (type, factory) => factory.Create(typeof(Resource));
                });
            services.AddTransient<IDhjService, DhjService>();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env) {
            var options = app.ApplicationServices.GetService<Microsoft.Extensions.Options.IOptions<RequestLocalizationOptions>>();
            // Localization runs first so that every later middleware and endpoint sees the request
            // culture.
            app.UseRequestLocalization(options.Value);
            app.UseRouting();
            // Session is added before the custom auth and performance middleware, so both can read
            // it.
            app.UseSession();
            // UseAuthorization must sit between UseRouting and UseEndpoints to see the selected
            // endpoint.
            app.UseAuthorization();
            app.UseAuthMiddle();
            app.UsePerfWatcher();
            app.UseEndpoints(endpoints => {
                endpoints.MapControllers();
                // The root path answers with fixed plain text, separate from any controller.
                endpoints.MapGet("/", async context => {
                    await context.Response.WriteAsync("Example-MES");
                });
            });
        }
    }
}
