/*
 * Provides the service's start-up helpers: background seeding of the databases and the launch of
 * the web host. InitDatabase hands three separate jobs to Apewer.RuntimeUtility.InBackground. The
 * first fills the mes_auth, mes_main, level-2 and level-4 stores in a fixed order and then starts
 * SqlWatcher. The second initializes DravafenService, and the third loads OneLanguage translations
 * from mes_main. RunWebServer builds a generic host with NLog and console logging, listens on a
 * fixed port and takes its configuration from Startup.
 */
using System.Net;
using Apewer;
using Apewer.Source;
using One;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Application.Services.Service.Production;
using WebMes_L8.Configurations;
using WebMes_L8.Infrastructure;
using NLog;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace WebMes_L8
{
    public class Program
    {
        #region [ Fields ]

        /// <summary>
        /// Kestrel listens on this port on every IPv4 interface.
        /// </summary>
        private static int Port = 53291;

        #endregion

        #region [ Methods ]

        private static void InitDatabase()
        {
            // Inside this job the steps run top to bottom. All four ModelsInitializer.Initialize
            // calls finish before menus, button permissions, presets and level-2/level-4 data are
            // written, and SqlWatcher starts only after all of them.
            Apewer.RuntimeUtility.InBackground(() =>
            {
                // 初始化数据。
                ModelsInitializer.Initialize("mes_auth", Config.MesAuthConnStr, Apewer.Logger.Default);
                ModelsInitializer.Initialize("mes_main", Config.MesMainConnStr, Apewer.Logger.Default);
                ModelsInitializer.Initialize("mes_level2_iface", Config.MesLevel2ConnStr, Apewer.Logger.Default);
                ModelsInitializer.Initialize("mes_level4_iface", Config.MesLevel4ConnStr, Apewer.Logger.Default);

                // 权限：菜单。
                ModelsInitializer.InitMenu();

                // 权限：按钮。
                using (var mes_auth = Config.MesAuth())
                {
                    // Set before seeding, so it applies to every statement that ButtonPermission
                    // issues through this connection.
                    mes_auth.ThrowAdoException = false;
                    ModelsInitializer.ButtonPermission(mes_auth);
                }

                // HLMES_MAIN: 数据。
                ModelsInitializer.InitMesMain("mes_main", Config.MesMainConnStr, Apewer.Logger.Default);

                // HLMES_MAIN: 预置参数。
                using (var mes_main = Config.MesMain())
                {
                    mes_main.ThrowAdoException = false;
                    ModelsInitializer.DefineProcess(mes_main);
                    ModelsInitializer.DefineSource(mes_main);
                }

                // HLMES_ORIGIN_IFACE: 数据。
                Apewer.Logger.Write(typeof(Program), "开始初始化mes_level2_iface库旧数据");
                // Runs before the level-2 connection is opened for Level2Source.
                ModelsInitializer.InitNameplatePowerGradeConfig();
                using (var mes_level2 = Config.MesLevel2())
                {
                    mes_level2.ThrowAdoException = false;
                    ModelsInitializer.Level2Source(mes_level2);
                }

                // HLMES_INSPUR_IFACE: 数据。
                using (var mes_level4 = Config.MesLevel4())
                {
                    mes_level4.ThrowAdoException = false;
                    ModelsInitializer.Level4Source(mes_level4);
                }

                Apewer.Logger.Write(typeof(Program), "数据初始化完毕。");

                // Started last in this job, after every database step above has returned.
                SqlWatcher.Run(2);
            }, false);

            // A separate job, with no ordering against the seeding job above.
            Apewer.RuntimeUtility.InBackground(() =>
            {
                using (var service = new DravafenService())
                {
                    service.Initialize();
                }
            }, false);

            // Opens its own mes_main connection, separate from the one used for seeding.
            Apewer.RuntimeUtility.InBackground(() =>
            {
                using (var connection = Config.MesMain())
                {
                    // Initialize is called before Load on the same connection.
                    OneLanguage.Initialize(connection);
                    // 重载数据库翻译
                    OneLanguage.Load(connection, true);
                }
            }, false);
        }

        private static void RunWebServer()
        {
            var hostBuilder = Host.CreateDefaultBuilder();

            hostBuilder.ConfigureLogging(lb =>
            {
                lb.AddNLog();
                lb.AddConsole();
                // Called inside the logging callback, so nlog.config is read when the host is
                // built, not when RunWebServer starts.
                LogManager.LoadConfiguration("nlog.config");
            });

            hostBuilder.ConfigureWebHostDefaults(whb =>
            {
                // Binds Kestrel to IPAddress.Any on Port (53291), alongside the IIS integration
                // configured next.
                whb.ConfigureKestrel(options => options.Listen(IPAddress.Any, Program.Port));
                whb.UseIIS();
                whb.UseStartup<Startup>();
            });

            var host = hostBuilder.Build();
            // Run blocks the calling thread until the host shuts down.
            host.Run();
        }

        #endregion
    }
}
