/*
 * Calls each Logger entry point once, in order: it sets a category, starts and enters the method,
 * sends one message of each kind, and times a Bug across a 20 ms sleep. It then logs one exception
 * both as a warning and as an error with a web request, and finally exits, stops and resets the
 * category. Which of these messages appear depends on the configured logger level.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using FASTER.Application.Common;

namespace FASTER.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Every later message carries this category until ResetCatagory at the end puts the
            // default back.
            Logger.Category = "Example";
            Logger.Start("Example {0}", "started");
            Logger.EnterMethod(MethodBase.GetCurrentMethod());

            // No format arguments are given, so the braces are printed as written.
            Logger.Error("A plain error, {braces} kept");
            Logger.Error("A formatted error: {0}", 42);
            Logger.Warning("A warning: {0}", "disk almost full");
            Logger.Info("Info: {0} users", 3);
            Logger.Comment("A comment");
            // The level check first skips the Verbose call when verbose output is off.
            if (Logger.IsLoggerLevelSetForVerbose())
                Logger.Verbose("Verbose detail: {0}", "on");
            Logger.Bug("A bug: {0}", "state");

            DateTime start = DateTime.Now;
            Thread.Sleep(20);
            // Start was taken before the 20 ms sleep, so the elapsed milliseconds reported here
            // are at least 20.
            Logger.Bug(start, "Work of {0} items", 5);

            Logger.RegressionTest("Regression check {0} passed", 1);
            Logger.Status("Status: {0}", "ready");
            Logger.Diagnostics("Example {0}", "run");

            try
            {
                // The exception is thrown so that it has a stack trace, and it wraps an inner
                // exception so that Warning(ex) lists two levels.
                throw new InvalidOperationException("Something failed", new ArgumentException("Bad input"));
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                // The request carries a URL and query, so Error(ex, context) reports that URL
                // before the exception.
                HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/orders?id=7", "id=7"), new HttpResponse(new StringWriter()));
                Logger.Error(ex, context);
            }

            Logger.ExitMethod(MethodBase.GetCurrentMethod());
            Logger.Stop("Example {0}", "stopped");
            Logger.ResetCatagory();
            Logger.Status("Category reset to {0}", Logger.Category);
        }
    }
}
