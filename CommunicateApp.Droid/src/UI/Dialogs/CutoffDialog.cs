/*
 * A dialog fragment lets the user pick a cutoff from a list built on the CutoffsArray resource.
 * The constructor stores the layout ids and cancel flags in Arguments, and OnCreateDialog reads
 * them back, preselects the stored cutoff and remembers that index. Each click writes the new
 * cutoff to UserSettingsManager at once and sets LatestModifiedCaseTicks to zero. When the view is
 * destroyed, a changed index for a non-demo user makes the IOnClearOrders callback clear and
 * download the orders.
 */
using Android.App;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LanlaZa.Mobile.Droid.Shared.Adapters;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.DataStructures.Settings;
using CommunicateApp.Droid.UI.Fragments.OrderList;

namespace CommunicateApp.Droid.UI.Dialogs
{
    public class CutoffDialog : AndroidX.Fragment.App.DialogFragment
    {
        private ListView _listView;
        private CustomSelectAdapter _selectAdapter;
        /// <summary>
        /// Receives the ClearAndDownloadOrders call; it is held only in this field, not in
        /// Arguments.
        /// </summary>
        private IOnClearOrders _onCutoffChanged;
        /// <summary>
        /// Index that was selected when the dialog was built; OnDestroyView compares the final
        /// selection against it to decide whether orders are reloaded.
        /// </summary>
        private int _previousPosition;

        public CutoffDialog(int bodyLayoutId, int listLayoutId, IOnClearOrders clearOrderAction)
        {
            _onCutoffChanged = clearOrderAction;
            var args = new Bundle();
            args.PutInt("body", bodyLayoutId);
            args.PutInt("listLayout", listLayoutId);
            args.PutBoolean("outsideCancel", true);
            args.PutBoolean("backCancel", true);
            Arguments = args;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps this instance across configuration changes, so the callback field, which
            // Arguments cannot hold, stays set.
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = Activity.LayoutInflater.Inflate(Arguments.GetInt("body"), null, false);
            _listView = view.FindViewById<ListView>(Arguments.GetInt("listLayout"));

            _selectAdapter = new CustomSelectAdapter(Activity, Resource.Array.CutoffsArray);
            _selectAdapter.SelectedItem = CutOffConverters.CutoffDateToInt(UserSettingsManager.Instance.Cutoff);
            _previousPosition = _selectAdapter.SelectedItem;
            _listView.Adapter = _selectAdapter;
            _listView.ItemClick += OnListItemClick;

            var alert = new AlertDialog.Builder(Activity);
            alert.SetView(view);
            var dialog = alert.Create();
            dialog.SetCanceledOnTouchOutside(Arguments.GetBoolean("outsideCancel"));
            Cancelable = Arguments.GetBoolean("backCancel");
            return dialog;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Only the start and end indexes are compared: opening at 2, picking 0 and then 2
            // again gives no reload, even though Cutoff was rewritten and the ticks were zeroed.
            if (!UserManager.Instance.IsDemoUser && _previousPosition != _selectAdapter.SelectedItem)
            {
                _onCutoffChanged.ClearAndDownloadOrders();
            }
        }

        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _selectAdapter.SelectedItem = e.Position;
            _selectAdapter.NotifyDataSetChanged();
            UserSettingsManager.Instance.Cutoff = CutOffConverters.IntToCutoffDate(e.Position);
            UserSettingsManager.Instance.LatestModifiedCaseTicks = 0;
        }
    }
}
