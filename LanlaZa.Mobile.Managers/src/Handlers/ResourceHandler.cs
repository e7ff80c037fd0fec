/*
 * Keeps resource files under a root directory, with one subdirectory per case id, and opens,
 * checks, moves and deletes them there. Opening, existence checks and moves share one static lock
 * across all instances, so these three never interleave, even between handlers.
 */
using System;
using System.IO;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public class ResourceHandler
    {
        static readonly object _readWriteLock = new object();

        readonly string _pathToDirectory;

        public ResourceHandler(string pathToDirectory)
        {
            _pathToDirectory = pathToDirectory;
        }

        /// <summary>
        /// The caller must dispose the returned stream, and the lock covers only opening it. A
        /// missing file throws a plain Exception.
        /// </summary>
        public FileStream Resource(string fileName, string caseId)
        {
            lock (_readWriteLock)
            {
                var path = PathToResource(fileName, caseId);

                if (File.Exists(path))
                    return File.OpenRead(path);
                throw new Exception("Resource does not exist on disk");
            }
        }

        public void DeleteResources(string caseId)
        {
            var path = CaseDirectory(caseId);

            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public void DeleteAllResources()
        {
            if (Directory.Exists(_pathToDirectory))
                Directory.Delete(_pathToDirectory, true);
        }

        public bool ResourceExists(string fileName, string caseId)
        {
            lock (_readWriteLock)
            {
                var dirPath = CaseDirectory(caseId);
                var filePath = Path.Combine(dirPath, fileName);
                return File.Exists(filePath);
            }
        }

        public void DeleteResource(string fileName, string caseId)
        {
            var dirPath = CaseDirectory(caseId);
            var filePath = Path.Combine(dirPath, fileName);
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        /// <summary>
        /// Example: root "res", case "7" and "a.pdf" give "res/7/a.pdf" with the platform
        /// separator. The file need not exist.
        /// </summary>
        public string PathToResource(string fileName, string caseId)
        {
            var path = CaseDirectory(caseId);

            return Path.Combine(path, fileName);
        }

        string CaseDirectory(string caseId)
        {
            return Path.Combine(_pathToDirectory, caseId);
        }

        void CreateDirectoryForCaseId(string caseId)
        {
            var path = CaseDirectory(caseId);

            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// An existing destination is deleted first because File.Move without an overwrite flag
        /// throws when the target exists. The source file is gone afterwards, and the returned path
        /// matches PathToResource for the same name and case.
        /// </summary>
        public string MoveResourceToDestination(string sourcePath, string destinationFileName, string caseId)
        {
            lock (_readWriteLock)
            {
                CreateDirectoryForCaseId(caseId);
                var destinationPath = PathToResource(destinationFileName, caseId);

                if (File.Exists(destinationPath))
                    File.Delete(destinationPath);

                File.Move(sourcePath, destinationPath);
                return destinationPath;
            }
        }
    }
}
