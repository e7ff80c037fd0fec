/*
 * Plain data for one filter entry: its id, type, selection, sort direction, display name and logo
 * bytes.
 */
using System;

namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class FilterModel
    {
        public string Id { get; set; }
        public FilterType Type { get; set; }
        public bool Selected { get; set; }
        public bool ByDescending { get; set; }
        public string Name { get; set; }
        public byte[] Logo { get; set; }
    }
}
