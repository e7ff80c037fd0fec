using AndroidX.Fragment.App;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Fragments;
using CommunicateApp.Droid.UI.Fragments.Guides;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using LanlaZa.Droid.Extensions;

namespace CommunicateApp.Droid.UI.Activities
{
    public partial class MainActivity
    {
        /// <summary>
        /// Makes the side menu's screens. They are added hidden to the content container, each
        /// under its own tag, so ManageFragment can hide the current one and show the chosen one.
        /// On tablets Settings and Help Center open as form sheets instead, and closing them steps
        /// back in the navigation.
        /// </summary>
        private void CreateFragments()
        {
            _orderListMainFragment = new OrderListMainFragment();
            _createPatientFragment = new CreatePatientFragment
            {
                NavigateToCasesAction = OnPatientCreated,
                RevealMenuAction = () => _menuDrawer.Open()
            };
            _settingsFragment = new Fragments.Settings.SettingsFragment
            {
                OnCutoffChangedAction = _orderListMainFragment
            };
            _helpCenterFragment = new HelpCenterFragment
            {
                GuideType = GuideType.General,
                IsModal = false
            };

            var transaction = SupportFragmentManager.BeginTransaction();
            AddHidden(transaction, _orderListMainFragment, nameof(OrderListMainFragment));
            AddHidden(transaction, _createPatientFragment, nameof(CreatePatientFragment));

            if (this.IsTablet())
            {
                // The order list moves into this panel beside the case on tablets.
                _orderListMainFragment.NavigationLayout = LayoutInflater.Inflate(Resource.Layout.navigation_router, null);
                _settingsFragment.DismissAction = OnSettingsClosed;
                _helpCenterFragment.OnDialogDismissed = OnHelpCenterClosed;
            }
            else
            {
                AddHidden(transaction, _settingsFragment, nameof(Fragments.Settings.SettingsFragment));
                AddHidden(transaction, _helpCenterFragment, nameof(HelpCenterFragment));
            }

            transaction.Commit();
        }

        private void AddHidden(FragmentTransaction transaction, Fragment fragment, string tag)
        {
            transaction.Add(Resource.Id.main_content, fragment, tag).Hide(fragment);
        }
    }
}
