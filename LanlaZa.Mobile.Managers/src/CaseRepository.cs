using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.Managers.Handlers;

namespace LanlaZa.Mobile.Managers
{
    /// <summary>
    /// The cached cases, kept as one record of the data handler, and each case's files (its models),
    /// kept by the resource handler under a folder per case. Hidden cases are left out unless asked for.
    /// Callers serialise access (CaseManager's lock); every change is written through at once.
    /// </summary>
    public class CaseRepository
    {
        private const string FILENAME = "Cases";
        private readonly IDataHandler<List<Case>> _dataHandler;
        private readonly ResourceHandler _resourceHandler;
        private List<Case> _cases;

        public CaseRepository(IDataHandler<List<Case>> dataHandler, ResourceHandler resourceHandler)
        {
            _dataHandler = dataHandler;
            _resourceHandler = resourceHandler;
            _cases = _dataHandler.Read(FILENAME) ?? new List<Case>();
        }

        public IReadOnlyList<Case> GetCases(bool includeHidden)
        {
            return _cases.Where(c => includeHidden || !c.IsHidden).OrderByDescending(c => c.Modified).ToList();
        }

        public Case? GetCase(string caseId, bool includeHidden)
        {
            int index = _cases.FindIndex(c => c.Id == caseId);
            return index >= 0 && (includeHidden || !_cases[index].IsHidden) ? _cases[index] : null;
        }

        /// <summary>
        /// Replaces the case with the same id, or adds it.
        /// </summary>
        public void AddCase(Case @case)
        {
            int index = _cases.FindIndex(c => c.Id == @case.Id);
            if (index >= 0)
                _cases[index] = @case;
            else
                _cases.Add(@case);
            Save();
        }

        /// <summary>
        /// The case's files go with it.
        /// </summary>
        public void DeleteCase(string caseId)
        {
            _cases.RemoveAll(c => c.Id == caseId);
            _resourceHandler.DeleteResources(caseId);
            Save();
        }

        /// <summary>
        /// Purges, files included, every case last modified before the cut-off, hidden ones too.
        /// </summary>
        public void DeleteCasesOlderThan(DateTime cutoff)
        {
            foreach (Case old in _cases.Where(c => c.Modified < cutoff).ToList())
            {
                DeleteCase(old.Id);
            }
        }

        public void Clear()
        {
            _cases = new List<Case>();
            _dataHandler.Delete(FILENAME);
            _resourceHandler.DeleteAllResources();
        }

        public bool ResourceExists(string fileName, string caseId) => _resourceHandler.ResourceExists(fileName, caseId);

        public FileStream Resource(string fileName, string caseId) => _resourceHandler.Resource(fileName, caseId);

        public void DeleteResource(string fileName, string caseId) => _resourceHandler.DeleteResource(fileName, caseId);

        public void DeleteResources(string caseId) => _resourceHandler.DeleteResources(caseId);

        public string MoveResourceToDestination(string sourcePath, string destinationFileName, string caseId) =>
            _resourceHandler.MoveResourceToDestination(sourcePath, destinationFileName, caseId);

        private void Save()
        {
            _dataHandler.Write(FILENAME, _cases);
        }
    }
}
