/*
 * Declares a logs path, a setup call and creation of a zip archive.
 */
using System.IO;

namespace LanlaZa.Mobile.Managers.Logging;

public interface ILogsService
{
    string LogsPath { get; }

    void Setup();

    FileInfo CreateZipArchive();
}
