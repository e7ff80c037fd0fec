/*
 * Comment supplied when creating a case: id, importance and text.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto.Create
{
    public class Comment
    {
        public Guid Id { get; set; }

        public string Importance { get; set; }

        public string Text { get; set; }
    }
}
