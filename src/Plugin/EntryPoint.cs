/*
 * Startup and shutdown for a Resto.Front API plugin. The constructor builds the global Serilog
 * logger, which writes to Sentry and to IikoSink, initializes AutoClosing.PluginContext, and then
 * calls AutoClosing.Main.Run with a shared stack of subscriptions. Dispose undoes this in reverse:
 * it stops AutoClosing.Main, disposes the collected subscriptions, and flushes the logger.
 * Exceptions in each phase are caught and written to PluginContext.Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Resto.Front.Api;
using Serilog;
using Sentry.Serilog;
using Plugin.Extension;
using Resto.Front.Api.Attributes;
using Sentry;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// AutoClosing.Main.Run fills this stack, so Dispose releases the most recently added
        /// subscription first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            try
            {
                // The logger and context are set up before Run. If any step throws, the later
                // steps are skipped and the error is only written to PluginContext.Log.
                InitializeComponents();
                AutoClosing.Main.Run(subscriptions);
                ShowStartInfo();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void ShowStartInfo()
        {
            try
            {
                // Warning matches MinimumEventLevel below, so this line goes to Sentry as an event
                // rather than only as a breadcrumb.
                Log.Warning("Start version:{ReleaseVersion}, env:{ReleaseType}", "0.4.11", "dev");
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            AutoClosing.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://SENTRY_PUBLIC_KEY@sentry.example/36";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = "dev";
                    item.Release = "0.4.11";
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    // Tags are read from the host once, while the logger is built.
                    AddIikoTags(item);
                }).WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// A lookup that returns null short-circuits through ?., so its tags are added with null
        /// values instead of throwing.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var hostTerminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", hostTerminal?.Id.ToString());
            item.DefaultTags.Add("TerminalName", hostTerminal?.Name);

            var hostTerminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            item.DefaultTags.Add("TerminalsGroupId", hostTerminalsGroup?.Id.ToString());
            item.DefaultTags.Add("TerminalsGroupName", hostTerminalsGroup?.Name);

            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", hostRestaurant?.Name);
            item.DefaultTags.Add("DepartmentCode", hostRestaurant?.DepartmentCode);
            item.DefaultTags.Add("CompanyName", hostRestaurant?.CompanyName);
            item.DefaultTags.Add("DepartmentId", hostRestaurant?.DepartmentId.ToString());
        }

        public void Dispose()
        {
            try
            {
                // An InvalidComObjectException is swallowed silently, other exceptions are logged,
                // and shutdown continues in either case.
                AutoClosing.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Pop runs before Dispose, so a subscription whose Dispose throws is still removed and
            // the loop still ends.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }

            // The flush comes last, so errors logged during the shutdown steps above are written
            // out.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
