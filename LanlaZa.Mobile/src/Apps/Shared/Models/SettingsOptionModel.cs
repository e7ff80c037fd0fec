/*
 * One row of the settings screen: the option type, a title, an Info string and an Enabled flag.
 */
#region Usings

using System;
#endregion

namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class SettingsOptionModel
    {
        public OptionType Type { get; set; }
        public string Title { get; set; }
        public string Info { get; set; }
        public bool Enabled { get; set; }
    }
}
