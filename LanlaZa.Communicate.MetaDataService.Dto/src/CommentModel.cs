/*
 * Comment input for a case update: optional id, text and importance.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class CommentModel
    {
        public Guid Id { get; set; }
        public string Text { get; set; }
        public string Importance { get; set; }
    }
}
