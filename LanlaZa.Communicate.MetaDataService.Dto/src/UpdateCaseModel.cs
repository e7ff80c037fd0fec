using System;
using System.Collections.Generic;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class UpdateCaseModel
    {
        /// <summary>
        /// Any member left null sends nothing for that part of the update.
        /// </summary>
        public StateModel State { get; set; }
        public CommentModel Comment { get; set; }

        public IList<Actor> NewActors { get; set; } 

        [Obsolete("This should be deleted after the portal deployment that adds multiple users to the same case update")] 
        public Actor NewActor { get; set; }
        public IList<ModelElement> ModelElements { get; set; }
        public string ManufacturingProductionTag { get; set; }

        public string ScanSource { get; set; }

        /// <summary>
        /// If we are setting the state to "received", there are pending attachments Only thing so that the
        /// state can be changed to "received" is to also set their state to "approved".
        /// </summary>
        public IList<AttachmentState> AttachmentStates { get; set; }

    }
}
