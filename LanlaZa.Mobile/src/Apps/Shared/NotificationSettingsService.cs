/*
 * Keeps one process-wide list of notification setting groups, filled with either clinic or lab
 * defaults. GetSettings returns the stored list itself, so callers, DisableSettings and
 * SetSettings all work on the same objects rather than on copies. SetDefaultSettings always
 * replaces the list with newly built objects, while GetSettings loads defaults only when the list
 * is empty.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;

#endregion

namespace LanlaZa.Mobile.Apps.Shared
{
    public class NotificationSettingsService : INotificationSettingsService
    {
        #region Private static fields

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// ask for it at the same time; the private constructor stops other code from making more
        /// instances.
        /// </summary>
        private static readonly Lazy<NotificationSettingsService> _lazyService = new Lazy<NotificationSettingsService>(() => new NotificationSettingsService());

        #endregion private static fields


        private NotificationSettingsService()
        {
        }


        #region Public static members

        public static NotificationSettingsService Instance => _lazyService.Value;

        #endregion Public static members

        #region Private fields

        /// <summary>
        /// The list starts empty, and that empty state is what makes the first GetSettings call
        /// load defaults.
        /// </summary>
        private List<NotificationSettingsGroup> _settings = new List<NotificationSettingsGroup>();

        #endregion Private fields


        #region Public methods

        public List<NotificationSettingsGroup> GetSettings(bool isClinic)
        {
            // isClinic matters only while the list is empty; once the list is filled, later calls
            // return the stored groups whatever flag they pass. An empty list given to SetSettings
            // also brings defaults back here.
            if (!_settings.Any())
            {
                SetDefaultSettings(isClinic);
            }

            return _settings;
        }


        public void SetSettings(List<NotificationSettingsGroup> settings)
        {
            // Stores the caller's list reference as it is, so later edits made by either side are
            // seen by both.
            _settings = settings;
        }


        public void DisableSettings()
        {
            foreach (NotificationSettingsGroup group in _settings)
            {
                foreach (NotificationSettingsItem item in group.Settings)
                {
                    // Changes the items in place, so lists already returned by GetSettings show
                    // the new channel as well; the groups and item types are kept.
                    item.Channel = "disabled";
                }
            }
        }


        public void SetDefaultSettings(bool isClinic)
        {
            List<NotificationSettingsGroup> settings = isClinic ? GetDefaultClinicSettings() : GetDefaultLabSettings();

            SetSettings(settings);
        }

        #endregion Public methods

        #region Private members

        /// <summary>
        /// Clinic defaults: MessageReceived uses "contributor". In the Status group, Received,
        /// OrderAccepted and OrderRejected are "disabled", while DesignReceived and Shipped use
        /// "contributor". Group titles are left unset.
        /// </summary>
        private List<NotificationSettingsGroup> GetDefaultClinicSettings()
        {
            return new List<NotificationSettingsGroup>()
            {
                new NotificationSettingsGroup()
                {
                    Type = NotificationSettingsGroupType.Messages,
                    Settings = new List<NotificationSettingsItem>()
                    {
                        new NotificationSettingsItem() { Type = NotificationSettingsType.MessageReceived, Channel = "contributor" }
                    }
                },
                new NotificationSettingsGroup()
                {
                    Type = NotificationSettingsGroupType.Status,
                    Settings = new List<NotificationSettingsItem>()
                    {
                        new NotificationSettingsItem() { Type = NotificationSettingsType.Received, Channel = "disabled" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.OrderAccepted, Channel = "disabled" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.OrderRejected, Channel = "disabled" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.DesignReceived, Channel = "contributor" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.Shipped, Channel = "contributor" }
                    }
                }
            };
        }


        /// <summary>
        /// Lab defaults: the Status group holds Received, DesignAccepted and DesignRejected on
        /// "contributor" and Shipped on "disabled", which is four items against the clinic's five.
        /// </summary>
        private List<NotificationSettingsGroup> GetDefaultLabSettings()
        {
            return new List<NotificationSettingsGroup>()
            {
                new NotificationSettingsGroup()
                {
                    Type = NotificationSettingsGroupType.Messages,
                    Settings = new List<NotificationSettingsItem>()
                    {
                        new NotificationSettingsItem() { Type = NotificationSettingsType.MessageReceived, Channel = "contributor" }
                    }
                },
                new NotificationSettingsGroup()
                {
                    Type = NotificationSettingsGroupType.Status,
                    Settings = new List<NotificationSettingsItem>()
                    {
                        new NotificationSettingsItem() { Type = NotificationSettingsType.Received, Channel = "contributor" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.DesignAccepted, Channel = "contributor" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.DesignRejected, Channel = "contributor" },
                        new NotificationSettingsItem() { Type = NotificationSettingsType.Shipped, Channel = "disabled" },
                    }
                }
            };
        }

        #endregion Private members
    }
}
