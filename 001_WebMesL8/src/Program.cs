/*
 * Starts the MES service process. It reads an optional port argument, turns on file logging, loads
 * configuration, prepares four databases and then hosts the Web API until shutdown. The order in
 * Main matters: Config.Load supplies the connection strings that InitDatabase and the background
 * jobs use, and the tables must exist before the background services and the server touch them.
 * InitDatabase creates tables synchronously but queues three separate background jobs: seeding,
 * the DravafenService initialization and the language load. RunWebServer blocks on the host, so
 * Main returns only when the server stops.
 */
using Apewer;
using Apewer.Source;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Net;
using WebMes_L8.Application.Crons;
using WebMes_L8.Configurations;
using WebMes_L8.Infrastructure;

namespace WebMes_L8 {
    public class Program {
        /// <summary>
        /// 设置监听端口。默认为53291。
        /// </summary>
        private static int Port = 53291;

        public static void Main(string[] args) {
            Json.ForceAll = true;
            // 读取服务端口。
            if (args.NotEmpty()) {
                // Arguments are scanned in order, so with several port arguments the last positive
                // one wins. The prefix check runs on the lowercased text, so "--PORT=8080" also
                // sets 8080.
                for (int count = args.Length, i = 0; i < count; i++) {
                    string txt = args[i].Lower();
                    if (!txt.IsEmpty()) {
                        if (txt.StartsWith("--port=")) {
                            // Substring(7) skips the seven characters of "--port=", so
                            // "--port=8080" yields "8080".
                            int port = txt.Substring(7).Int32();
                            // Only a positive result replaces the port; zero or a negative value
                            // keeps 53291 or an earlier argument's value.
                            if (port > 0) { Port = port; }
                        }
                    }
                }
            }
            // 记录日志。
            Logger.Default.UseFile = true;
            Logger.Default.FileReserved = 30;
            Logger.Write(typeof(Program), $"进程已启动，PID={Process.GetCurrentProcess().Id}。");
            // 读取配置。
            Config.Load();
            var profile = Config.Profile;
            // The tables are created before this returns; the seed data and the language load are
            // queued in the background, so requests can arrive before the seed data exists.
            InitDatabase();         // 先于 Web 服务器初始化数据库。
            // 开启系统后台服务。
            ReleaseWorkstation.InBackground();
            UpdateOrderDataProfile.InBackground();
            DeleteApiReceivedLog.InBackground();
            // 运行 WebAPI 服务。
            RunWebServer();
        }

        /// <summary>
        /// 初始化数据库。
        /// </summary>
        private static void InitDatabase() {
            // 生成初始表：先于后台服务和 Web 服务器，它们一启动就读写这些表。
            ModelsInitializer.Initialize("mes_auth", Config.MesAuthConnStr, Logger.Default);
            ModelsInitializer.Initialize("mes_main", Config.MesMainConnStr, Logger.Default);
            ModelsInitializer.Initialize("mes_level2_iface", Config.MesLevel2ConnStr, Logger.Default);
            ModelsInitializer.Initialize("mes_level4_iface", Config.MesLevel4ConnStr, Logger.Default);

            // The three background jobs run independently.
            RuntimeUtility.InBackground(() => {
                // 插入必要数据。
                ModelsInitializer.InitMenu();
                // These steps run strictly in sequence inside one lambda, so an exception in any
                // step skips every later one, including SqlWatcher.Run.
                using (var db = Config.MesAuth()) {
                    ModelsInitializer.ButtonPermission(db);
                }
                ModelsInitializer.InitMesMain("mes_main", Config.MesMainConnStr, Logger.Default);// 原生数据库需要先创建表结构，再执行此初始化方法。
                using (var db = Config.MesMain()) {
                    ModelsInitializer.DefineProcess(db); // 工序定义
                    ModelsInitializer.DefineSource(db); // 物料
                }
                #region 处理一级库旧数据
                Logger.Write(typeof(Program), "开始初始化mes_level2_iface库旧数据");
                ModelsInitializer.InitNameplatePowerGradeConfig(); //组件铭牌功率档位数据
                using (var db = Config.MesLevel2()) {
                    ModelsInitializer.Level2Source(db); // 物料
                }
                #endregion
                #region 处理四级库旧数据
                using (var db = Config.MesLevel4()) {
                    ModelsInitializer.Level4Source(db); // 物料
                }
                Logger.Write(typeof(Program), "数据初始化完毕。");
                #endregion

                // 初始化 SQL 监控。
                SqlWatcher.Run();
            });
            // 初始化物料数据。初始化工序/周期。
            RuntimeUtility.InBackground(() => {
                // The using block disposes the service as soon as Initialize returns or throws.
                using (var dravafenService = new Application.Services.Service.DravafenService()) {
                    dravafenService.Initialize();
                }
            });

            //加载多语言到内存
            RuntimeUtility.InBackground(() => {
                // Initialize runs before Load on the same connection, which is disposed after both
                // finish.
                using (var db = Config.MesMain()) {
                    One.OneLanguage.Initialize(db);
                    One.OneLanguage.Load(db);
                }
            });
        }

        /// <summary>
        /// 启动 WebAPI 服务器。
        /// </summary>
        private static void RunWebServer() {
            // CreateDefaultBuilder is called without args, so the command-line arguments never
            // reach host configuration; the port reaches Kestrel only through the Port field.
            var host = Host
                .CreateDefaultBuilder()
                .ConfigureLogging(lb => {
                    lb.AddNLog();
                    lb.AddConsole();
                    NLog.LogManager.LoadConfiguration("nlog.config");
                })
                .ConfigureWebHostDefaults(w => {
                    // 配置连接。
                    w.ConfigureKestrel(options => {
                        // Kestrel listens on every IPv4 interface at Port, which is the default or
                        // the value taken from the arguments.
                        options.Listen(System.Net.IPAddress.Any, Port);
                    });
                    w.UseIIS();
                    w.UseStartup<Startup>();
                });

            // Run blocks until the host shuts down.
            host.Build().Run();
        }
    }
}
