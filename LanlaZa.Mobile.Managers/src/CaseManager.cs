/*
 * Keeps one shared, process-wide store of cases on top of a case repository, together with image
 * storage, a comment handler and the user's case filters. Setup must run before most members work;
 * IsReady reports whether it has, and several members return empty or null results until then.
 * Search text, sort order and connection filters live in a dictionary that UpdateFilters persists
 * to the user settings. FilteredCases applies those filters to the cases each time it is read.
 * Cases, FilteredCases, AddCase, DeleteCase, the cut-off delete and Reset serialise on one static
 * lock. Callers learn of changes through ManagerReady, FiltersUpdated and CaseUpdated.
 */
namespace LanlaZa.Mobile.Managers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using LanlaZa.Mobile.DataStructures.Case;
    using LanlaZa.Mobile.DataStructures.Comments;
    using LanlaZa.Mobile.DataStructures.Model;
    using LanlaZa.Mobile.DataStructures.Settings;
    using LanlaZa.Mobile.DataStructures.User;
    using LanlaZa.Mobile.HttpHandling.Cases;
    using LanlaZa.Mobile.HttpHandling.Cases.Converters;
    using LanlaZa.Mobile.HttpHandling.Models;
    using LanlaZa.Mobile.Managers.Handlers;

    public sealed class CaseManager : ICaseManager, ICaseCache, IModelCache
    {
        /// <summary>
        /// This is the single instance, because the constructor is private; its repository and
        /// handlers stay null until Setup.
        /// </summary>
        public static readonly CaseManager Instance = new CaseManager();
        private readonly UserManager _userManager;
        private readonly UserSettingsManager _userSettings;
        /// <summary>
        /// Values vary by key: Search holds a string, ByRecent a bool and ByConnectionsIds an
        /// IEnumerable&lt;string&gt;. The dictionary is null until Setup, so filter members must
        /// not be used before then.
        /// </summary>
        private Dictionary<ActiveCase, dynamic> _activeFilters;
        private CaseRepository _repository;
        private static readonly object _caseReadWriteLock = new object();
        public IReadOnlyList<Case> Cases
        {
            get
            {
                // Returning a new empty list avoids touching the repository while it is still
                // null.
                if (!this.IsReady)
                {
                    return new List<Case>();
                }

                lock (_caseReadWriteLock)
                {
                    return _repository.GetCases(false);
                }
            }
        }

        /// <summary>
        /// Accounts found by scanning a case.
        /// </summary>
        public HashSet<CaseActor> UniqueActors => new HashSet<CaseActor>(
            Cases.SelectMany(c => c.Actors)
                 .Where(a => a.AccountID != _userManager.User.CompanyID &&
                             _userManager.Connections.Any(c => c.Id == a.AccountID))
                 .GroupBy(actor => actor.AccountID)
                 .Select(x => x.First()).ToList());

        public ImageDiskStorage ImageDiskStorage { get; private set; }

        public CommentHandler CommentHandler { get; private set; }

        /// <summary>
        /// All three parts are assigned only by Setup, so this becomes true once Setup has run with
        /// non-null arguments.
        /// </summary>
        public bool IsReady => _repository != null && ImageDiskStorage != null && CommentHandler != null;

        public event EventHandler ManagerReady;

        /// <summary>
        /// Includes:
        /// filters applied,
        /// search
        /// </summary>
        public IReadOnlyList<Case> FilteredCases
        {
            get
            {
                // The Cases getter takes this same lock again; C# locks are re-entrant on the same
                // thread, so this nesting does not deadlock.
                lock (_caseReadWriteLock)
                {
                    // filter based on search query
                    IEnumerable<Case> filteredCases = Cases;
                    // Search is applied first, then ordering, then the connection filter; a Where
                    // after OrderBy keeps the sorted order.
                    if (_activeFilters.ContainsKey(ActiveCase.Search))
                    {
                        filteredCases = filteredCases.Where(c => c.MatchFilter((string)_activeFilters[ActiveCase.Search]));
                    }
                    // filter based on date
                    if (_activeFilters.ContainsKey(ActiveCase.ByRecent))
                    {
                        // True sorts newest first, so cases modified on the 3rd, 1st and 2nd are
                        // returned as 3rd, 2nd, 1st; false reverses that.
                        filteredCases = (bool)_activeFilters[ActiveCase.ByRecent] 
                            ? filteredCases.OrderByDescending(c => c.Modified) 
                            : filteredCases.OrderBy(c => c.Modified);
                    }

                    // filter based on connection ids
                    if (_activeFilters.ContainsKey(ActiveCase.ByConnectionsIds))
                    {
                        var connectionsIds = _activeFilters[ActiveCase.ByConnectionsIds] as IEnumerable<string>;
                        // A case passes if any of its actors has an AccountID in the selected
                        // list. For example, with the list {"A"}, a case whose actors are "A" and
                        // "B" is kept.
                        filteredCases = filteredCases.Where(c =>
                            c.Actors.Any(actor => connectionsIds.Any(x => x.Equals(actor.AccountID))));
                    }

                    // The lazy query runs here, inside the lock, so the result is a fixed
                    // snapshot.
                    return filteredCases.ToList();
                }
            }
        }

        public Action FiltersUpdated { get; set; }

        public Action<string> CaseUpdated { get; set; }

        /// <summary>
        /// Since the objects we request from the api don't contain "Modified" timestamps, we have to rely on latest change to the "lastModified" timestamp on the caseSummery to know when to fetch a new case
        /// </summary>
        public long LatestModifiedCaseTicks
        {
            // The value is stored in the user settings rather than in this object, so it lasts as
            // long as those settings do.
            get { return UserSettingsManager.Instance.LatestModifiedCaseTicks; }
            set { UserSettingsManager.Instance.LatestModifiedCaseTicks = value; }
        }

        public DateTime CutoffDate => UserSettingsManager.Instance.CutoffDate;

        private CaseManager()
        {
            _userManager = UserManager.Instance;
            _userSettings = UserSettingsManager.Instance;
        }

        public void Setup(CaseRepository caseRepository, ImageDiskStorage imageDiskStorage, CommentHandler commentHandler)
        {
            // All three parts are assigned before ManagerReady is raised, so subscribers already
            // see IsReady as true.
            _repository = caseRepository;
            this.ImageDiskStorage = imageDiskStorage;
            this.CommentHandler = commentHandler;

            // Restore "active filters" for cases
            _activeFilters = _userSettings.ActiveFilters;
            // never restore cases by search term
            if (_activeFilters.ContainsKey(ActiveCase.Search))
            {
                // A restored session therefore starts without a search, while its ordering and
                // connection filters are kept.
                _activeFilters.Remove(ActiveCase.Search);
            }

            this.ManagerReady?.Invoke(this, EventArgs.Empty);

            this.FiltersUpdated?.Invoke();
        }

        ///<summary>
        /// Filtered by various criteria, such as time range, actors in cases, etc.
        /// </summary>
        /// <param name="searchQuery">Searches through name fields and comment text of all cases included in filter results already</param>
        /// <returns>Cases fulfilling the filter criteria</returns>
        public IReadOnlyList<Case> FilterCases(string searchQuery)
        {
            // A null or whitespace query clears the search. This search is not written back to the
            // settings and raises no FiltersUpdated.
            if (!String.IsNullOrWhiteSpace(searchQuery))
            {
                _activeFilters[ActiveCase.Search] = searchQuery;
            }
            else
            {
                _activeFilters.Remove(ActiveCase.Search);
            }

            return FilteredCases;
        }

        public void UpdateFilters(bool? byDescending, IEnumerable<string> connectionIds)
        {
            // Both keys are cleared first, so passing null or an empty list turns the matching
            // filter off; for example, UpdateFilters(null, null) removes both filters.
            _activeFilters.Remove(ActiveCase.ByConnectionsIds);
            _activeFilters.Remove(ActiveCase.ByRecent);
            if (byDescending.HasValue)
            {
                _activeFilters[ActiveCase.ByRecent] = byDescending.Value;
            }
            if (connectionIds != null && connectionIds.Any())
            {
                _activeFilters[ActiveCase.ByConnectionsIds] = connectionIds;
            }

            _userSettings.ActiveFilters = _activeFilters;

            this.FiltersUpdated?.Invoke();
        }

        public HashSet<ModelInfo> FilterModelsNonCached(string caseId, HashSet<ModelInfo> modelInfoCollection)
        {
            // The result holds each model whose resource file is not yet stored on disk for this
            // case.
            HashSet<ModelInfo> uncachedModels = new HashSet<ModelInfo>();
            foreach (ModelInfo modelInfo in modelInfoCollection)
            {
                if (!ResourceExists(modelInfo.ModelResource.Filename, caseId))
                {
                    uncachedModels.Add(modelInfo);
                }
            }

            return uncachedModels;
        }

        /// <param name="isRead">Value instead of toggle to prevent undesired repeated events (changes might be stored in many places)</param>
        public void SetCaseAsRead(string caseId, bool isRead = true, bool updateModifyDate = false)
        {
            if (caseId == null)
            {
                return;
            }
            
            // Case is a value type, so c below is a copy; the change only takes effect once
            // AddCase writes it back.
            Case? @case = TryGetCaseById(caseId);
            // Nothing happens for a case that is already read or that is not found, so no repeated
            // CaseUpdated is raised.
            if (@case.HasValue && @case.Value.IsRead == false)
            {
                Case c = @case.Value;
                c.IsRead = isRead;
                if (updateModifyDate)
                {
                    c.Modified = DateTime.UtcNow;
                }
                
                this.AddCase(c);
                
                // The event is raised only after the changed case has been stored.
                CaseManager.Instance.CaseUpdated?.Invoke(caseId);
            }
        }

        public void DeleteCasesOlderThanCurrentCutoff()
        {
            lock (_caseReadWriteLock)
            {
                // Before Setup the repository is null and this call does nothing.
                _repository?.DeleteCasesOlderThan(UserSettingsManager.Instance.CutoffDate);
            }
        }

        public bool HideCase(string caseId)
        {
            // Hidden cases are included, so hiding a case that is already hidden still stores it
            // and returns true.
            Case? possibleCase = GetCaseById(caseId, true);
            if (possibleCase.HasValue)
            {
                Case c = possibleCase.Value;
                c.IsHidden = true;
                this.AddCase(c);
            }

            return possibleCase.HasValue;
        }

        public bool UpdateCaseStatusLocally(string caseId, Status caseStatus)
        {
            User user = UserManager.Instance.User;
            // Hidden cases are not searched here, so they return false and are left unchanged.
            Case? possibleCase = GetCaseById(caseId);
            if (possibleCase.HasValue == false)
            {
                return false;
            }

            Case c = possibleCase.Value;
            // The state and the stored case are updated even when no history entry was added; the
            // return value reports only whether one was added.
            bool historyEntryAdded = c.UpdateStateHistory(true, caseStatus, user.AccountID);
            c.CaseState = CaseStateConverter.GetCaseStateAfterApproveReject(user.IsClinic, caseStatus, c.CaseState);
            this.AddCase(c);
            return historyEntryAdded;
        }

        public void AddCase(Case @case)
        {
            lock (_caseReadWriteLock)
            {
                _repository.AddCase(@case);
            }
        }

        public Task AddResource(string caseId, string tempFile, ModelInfo model)
        {
            // The move runs on the thread pool and outside the case lock.
            return Task.Run(() => _repository.MoveResourceToDestination(tempFile, model.ModelResource.Filename, caseId));
        }

        /// <summary>
        /// Deletion of case. 
        /// </summary>
        public void DeleteCase(string caseId)
        {
            lock (_caseReadWriteLock)
            {
                _repository.DeleteCase(caseId);
            }
        }

        public Case? GetCaseById(string caseId, bool includeHidden = false)
        {
            // Before Setup this returns null, because of the null-conditional call in
            // TryGetCaseById.
            return this.TryGetCaseById(caseId, includeHidden);
        }

        public Case? TryGetCaseById(string caseId, bool includeHidden = false)
        {
            return _repository?.GetCase(caseId, includeHidden);
        }

        public byte[] GetConnectionLogoOrDefault(Case @case)
        {
            var currentUser = _userManager.User;
            // If no other actor has an AccountID, the code falls back to the current user's own
            // company logo.
            var otherActor = @case.Actors.FirstOrDefault(a => a.AccountID != currentUser.AccountID);
            if (otherActor.AccountID == null)
            {
                // A user who is not a company gets null here; a company user gets its own logo.
                return !currentUser.IsCompany ? null : currentUser.CompanyLogo;
            }

            Connection? otherActorConnection = currentUser.Connections?.FirstOrDefault(connection => connection.Id == otherActor.AccountID);
            // This is null when the user has no connections or when no connection matches the
            // other actor.
            return otherActorConnection?.Logo;
        }

        public string GetConnectionName(Case @case)
        {
            var currentUser = _userManager.User;
            var otherActor = @case.Actors.FirstOrDefault(a => a.AccountID != currentUser.AccountID);
            // The result is null when no other actor with an AccountID is found, in the same way
            // as the logo lookup.
            return otherActor.AccountID != null ? otherActor.Name : null;
        }

        public void Reset()
        {
            // Before Setup nothing is cleared, and LatestModifiedCaseTicks keeps its stored value.
            if (!this.IsReady)
            {
                return;
            }

            lock (_caseReadWriteLock)
            {
                _repository?.Clear();
                ImageDiskStorage?.DeleteFromDisk();
                this.CommentHandler.ClearPendingCommentQueue();
            }
            // With the cases gone, the next download starts again from the cut-off.
            LatestModifiedCaseTicks = 0;
        }

        public bool ResourceExists(string filename, string caseId)
        {
            return _repository.ResourceExists(filename, caseId);
        }

        public FileStream Resource(string filename, string caseId)
        {
            return _repository.Resource(filename, caseId);
        }

        public void DeleteResource(string filename, string caseId)
        {
            _repository.DeleteResource(filename, caseId);
        }

        public void DeleteResources(string caseId)
        {
            _repository.DeleteResources(caseId);
        }

        public Case? GetFirstCase()
        {
            // Casting to Case? makes an empty list give null instead of a default Case struct.
            return this.Cases.Select(c => (Case?)c).FirstOrDefault();
        }
    }
}
