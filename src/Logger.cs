/*
 * Wraps one shared ReflectInsight logger and filters most messages by a bitmask read once from the
 * LoggerLevel app setting. The static constructor binds the logger, resets its category, then
 * parses the setting. If the setting is missing or not an integer, TryParse leaves the mask at
 * zero and every gated method returns without sending. The Error overloads and the
 * exception-taking Warning skip the mask and always send. Every other method tests one
 * LoggingLevel bit, and Category changes apply to all later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ReflectSoftware.Insight;
using ReflectSoftware.Insight.Common;
using System.Configuration;
using System.Reflection;

namespace FASTER.Application.Common
{  
    public static class Logger
    {
        /// <summary>
        /// The one instance every method sends through. It is taken from RILogManager.Default when
        /// the class is first used.
        /// </summary>
        private static readonly ReflectInsight logger;
        /// <summary>
        /// Bitmask of enabled levels. For example, a setting of 34 (0x22) enables Info (0x02) and
        /// Verbose (0x20) and leaves everything else off.
        /// </summary>
        private static readonly int loggerLevel;

        /// <summary>
        /// Level of logging
        /// </summary>
        /// <remarks>
        /// Bits are added together to set logging level.
        /// </remarks>
        private enum LoggingLevel
        {
            /// <summary>
            /// Each value is a single bit, so the config value is the sum of the wanted levels. For
            /// example, 0x0200 + 0x0080 = 640 enables Status and the Internal group.
            /// </summary>
            Warning = 0x0001,
            Info = 0x0002,
            Invalid = 0x0004,
            Comment = 0x0008,
            UserDefined = 0x0010,
            Verbose = 0x0020,
            Bug = 0x0040,
            Internal = 0x0080,
            RegressionTest = 0x0100,
            Status = 0x0200,
        }

        /// <summary>
        /// Calls made directly on this instance are not filtered by loggerLevel.
        /// </summary>
        public static ReflectInsight Default => Logger.logger;

        static Logger()
        {
            logger = RILogManager.Default;
            // TryParse below overwrites this value and writes 0 on failure, so the result is zero
            // unless the setting parses.
            loggerLevel = 0;
            ResetCatagory();

            // Set loggerLevel from configuration file.
            int.TryParse(ConfigurationManager.AppSettings["LoggerLevel"], out loggerLevel);
        }

        /// <summary>
        /// Restores the category from the default log manager after callers have changed Category.
        /// </summary>
        public static void ResetCatagory() { Category = RILogManager.Default.Category; }

        public static string Category { get => logger.Category; set { logger.Category = value; } }

        /// <summary>
        /// Reads context.Request.Url, so context must not be null. The URL is sent as its own error
        /// entry before the exception.
        /// </summary>
        public static void Error(Exception ex, HttpContext context)
        {
            Error("Requesting URL: {0}", context.Request.Url);
            Error(ex);
        }

        public static void Error(Exception ex)
        {
            logger.SendException(ex);
        }

        public static void Error(string message)
        {
            logger.SendError(message);
        }

        public static void Error(string format, params object[] args)
        {
            logger.SendError(format, args);
        }

        /// <summary>
        /// Unfiltered. Sends Source, then one entry per exception in the InnerException chain,
        /// outermost first and numbered from 0. Finally it sends the outer exception's stack trace
        /// lines, numbered separately. An exception with one inner exception gives levels 0 and 1.
        /// </summary>
        public static void Warning(Exception ex)
        {
            Exception iterator = ex;
            int level = 0;
            int st = 0;
            string[] seperator = new string[] { Environment.NewLine };

            logger.SendWarning("Source: {0}", ex.Source);
            while (iterator != null)
            {
                // Removes any literal "[{0}]" text from each message before the message is passed
                // as an argument.
                logger.SendWarning("Exception level[{0}]: {1}", level++, iterator.Message.Replace("[{0}]", ""));
                iterator = iterator.InnerException;
            }

            // StackTrace is null for an exception that was never thrown, which sends no trace
            // lines; lines are separated by Environment.NewLine, and empty entries are kept.
            foreach (string traceLine in ex.StackTrace?.Split(seperator, StringSplitOptions.None) ?? new string[0])
            {
                logger.SendWarning("Stack Trace[{0}]: {1}", st++, traceLine);
            }
        }

        public static void Warning(string message, params object[] args)
        {
            // The gate used by every filtered method: the level's bit must be set in the mask.
            // With loggerLevel 3, the check 3 & 1 = 1 passes, so the warning is sent.
            if ((loggerLevel & (int)LoggingLevel.Warning) != (int)LoggingLevel.Warning)
                return;

            logger.SendWarning(message, args);
        }

        public static void Info(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Info) != (int)LoggingLevel.Info)
                return;

            logger.SendInformation(message, args);
        }

        public static void Comment(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Comment) != (int)LoggingLevel.Comment)
                return;

            logger.SendComment(message, args);
        }

        public static void Verbose(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Verbose) != (int)LoggingLevel.Verbose)
                return;

            logger.SendVerbose(message, args);
        }

        /// <summary>
        /// Uses the same test as Verbose. Callers can check it before building costly verbose
        /// arguments.
        /// </summary>
        public static bool IsLoggerLevelSetForVerbose()
        {
            if ((loggerLevel & (int)LoggingLevel.Verbose) != (int)LoggingLevel.Verbose)
                return false;
            else
                return true;
        }

        public static void Bug(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Bug) != (int)LoggingLevel.Bug)
                return;

            logger.SendDebug(message, args);
        }

        /// <summary>
        /// Prefixes the elapsed whole milliseconds, with the fraction cut off by the cast. Because
        /// format is inserted as text, its own placeholders survive for SendDebug to fill from
        /// args. Example: 1500.7 ms gives "(1500 ms):" followed by the format.
        /// </summary>
        public static void Bug(DateTime start, string format, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Bug) != (int)LoggingLevel.Bug)
                return;

            TimeSpan diff = (DateTime.Now - start);
            logger.SendDebug(string.Format("({0} ms):{1}", (long)diff.TotalMilliseconds, format), args);
        }

        public static void RegressionTest(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.RegressionTest) != (int)LoggingLevel.RegressionTest)
                return;

            // Sent as a green checkmark entry instead of a plain message.
            logger.SendCheckmark(message, Checkmark.Green, args);
        }

        public static void Status(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Status) != (int)LoggingLevel.Status)
                return;

            logger.SendMessage(message, args);
        }

        /// <summary>
        /// Start, Stop, both EnterMethod/ExitMethod pairs and Diagnostics are all gated by the
        /// single Internal bit (0x0080).
        /// </summary>
        public static void Start(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.SendStart(message, args);
        }

        public static void Stop(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.SendStop(message, args);
        }

        public static void EnterMethod(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.EnterMethod(message, args);
        }

        public static void ExitMethod(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.ExitMethod(message, args);
        }

        /// <summary>
        /// Sends a system, app domain, assembly, process, memory and timestamp snapshot between
        /// enter and exit markers. message is formatted with args again for each of the three
        /// labelled sends.
        /// </summary>
        public static void Diagnostics(string message, params object[] args)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            // Goes through the gated string overload with no args, which repeats the Internal
            // check that already passed.
            Logger.EnterMethod("Diagnostic Information - Enter");

            logger.SendSystemInformation();
            logger.SendAppDomainInformation();
            logger.SendLoadedAssemblies("Loaded Assemblies - {0}", string.Format(message, args));
            logger.SendLoadedProcesses("Loaded Processes - {0}", string.Format(message, args));
            logger.SendProcessInformation();
            logger.SendMemoryStatus("Memory Status - {0}", string.Format(message, args));
            logger.SendTimestamp();

            Logger.ExitMethod("Diagnostic Information - Exit");
        }

        /// <summary>
        /// Reflection-based counterpart of the string overload. It is passed the caller's
        /// MethodBase, usually from MethodBase.GetCurrentMethod().
        /// </summary>
        public static void EnterMethod(MethodBase currentMethod)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.EnterMethod(currentMethod, true);
        }

        public static void ExitMethod(MethodBase currentMethod)
        {
            if ((loggerLevel & (int)LoggingLevel.Internal) != (int)LoggingLevel.Internal)
                return;

            logger.ExitMethod(currentMethod, true);
        }
    }
}
