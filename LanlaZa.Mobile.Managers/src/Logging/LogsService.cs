/*
 * Sets up NLog to write Debug and higher messages to the console and to a rolling log file under
 * the app data folder, and packs the log files into one zip for export. Instance is a lazily
 * created shared object, and file logging starts only after Setup has run.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Maui.Storage;

namespace LanlaZa.Mobile.Managers.Logging
{
    public class LogsService : ILogsService
    {
        private static readonly Lazy<LogsService> _lazyLogsService = new Lazy<LogsService>(() => new LogsService());
        public static LogsService Instance => _lazyLogsService.Value;

        private readonly string ZipArchiveName = $"LogsArchive.zip";
        /// <summary>
        /// Recomputed from FileSystem.AppDataDirectory on every read; the trailing slash does no
        /// harm to Path.Combine.
        /// </summary>
        public string LogsPath => $"{FileSystem.AppDataDirectory}/Logs/";

        public void Setup()
        {
            if(!Directory.Exists(LogsPath))
            {
                Directory.CreateDirectory(LogsPath);
            }

            LoggingConfiguration loggingConfiguration = new LoggingConfiguration();
            ConsoleTarget consoleTarget = new ConsoleTarget();

            // The file rolls over above 20,971,520 bytes (20 × 1024 × 1024) into log.<date>.log
            // using the given date format, and only the 10 newest archives are kept. KeepFileOpen
            // false closes the file between writes.
            FileTarget fileTarget = new FileTarget()
            {
                FileName = Path.Combine(LogsPath, "log.log"),
                ArchiveFileName = Path.Combine(LogsPath, "log.{#}.log"),
                ArchiveNumbering = ArchiveNumberingMode.Date,
                ArchiveDateFormat = "yyyy-MM-dd HH_mm_ss",
                MaxArchiveFiles = 10,
                ArchiveAboveSize = 20971520,
                ConcurrentWrites = true,
                KeepFileOpen = false
            };

            loggingConfiguration.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, consoleTarget));
            loggingConfiguration.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, fileTarget));

            LogManager.Configuration = loggingConfiguration;
        }

        /// <summary>
        /// Returns null when there are no .log files, because every old zip has been removed and no
        /// new one is made.
        /// </summary>
        public FileInfo? CreateZipArchive()
        {
            var logsDirInfo = new DirectoryInfo(LogsPath);
            IEnumerable<FileInfo> archives = logsDirInfo.EnumerateFiles("*.zip");
            IEnumerable<FileInfo> logFiles = logsDirInfo.EnumerateFiles("*.log");

            // Old zips are deleted first, because ZipArchiveMode.Create throws on an existing file
            // and a stale archive would otherwise be returned.
            if(archives.Any())
            {
                foreach(FileInfo archive in archives)
                {
                    File.Delete(archive.FullName);
                }
            }

            if(logFiles.Any())
            {
                using(ZipArchive zip = ZipFile.Open(Path.Combine(LogsPath, ZipArchiveName), ZipArchiveMode.Create))
                {
                    foreach(FileInfo log in logFiles)
                    {
                        // The *.log pattern also matches rolled archives, so current and archived
                        // logs are both included, each under its plain file name.
                        zip.CreateEntryFromFile(log.FullName, log.Name);
                    }
                }
            }

            return logsDirInfo.EnumerateFiles("*.zip").FirstOrDefault();
        }
    }
}
