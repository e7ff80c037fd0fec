/*
 * Binds one order (a Case) to a list row and lets the user swipe the row left to reveal a hidden
 * action panel. Update fills texts, fonts, colours and logos from the order and snaps the row
 * closed. OnTouch sorts touches into taps, which select the row through the shared
 * ICaseItemListInteraction, and horizontal drags, which Expanded then snaps open or shut. While
 * attached, the holder also follows SelectedCaseChanged so tablet rows highlight the selected
 * case. ResourceContext must be set before Update, because every dimension, colour, font and
 * string is read through it.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.Helpers.Cases;
using CommunicateApp.Droid.UI.Custom;
using Google.Android.Material.Card;
using LanlaZa.Mobile.DataStructures.Case;
using static Android.Resource;
using static AndroidX.Core.Content.ContextCompat;
using AndroidX.Core.Content;
using Color = Android.Graphics.Color;
using LanlaZa.Mobile.Apps.Shared;
using Android.Runtime;
using LanlaZa.Mobile.Managers;
using System.Collections.Generic;
using LanlaZa.Mobile.Apps.Shared.Models;
using Android.Util;
using Android.Graphics;
using Microsoft.Maui.Devices;
using Android.Text.Style;
using Android.Text;
using LanlaZa.Mobile.Droid.Shared.Utils;
using Android.Content;

namespace CommunicateApp.Droid.UI.Fragments.CaseOverview.OrderList.Adapters
{
    /// <summary>
    /// The holder itself is the touch listener of the sliding container, so it sees the raw
    /// down/move/up stream.
    /// </summary>
    public class OrderViewHolder : RecyclerView.ViewHolder, View.IOnTouchListener
    {
        /// <summary>
        /// Slide animation length in milliseconds, the unit SetDuration takes.
        /// </summary>
        private const int AnimationDuration = 150;

        private readonly MaterialCardView _contentView;
        private readonly TextView _messageView;
        private readonly TextView _nameTextView;
        private readonly TextView _detailsTextView;
        private readonly TextView _connectionNameTextView;
        private readonly TextView _stateTextView;
        private readonly TextView _deliveryDateTextView;
        private readonly LogoView _logoView;
        private readonly TextView _rightArrowTextView;
        private readonly Button _confirmButton;
        /// <summary>
        /// Every touch is fed to it first; when it reports a gesture, OnTouch treats the touch as a
        /// tap instead of a drag.
        /// </summary>
        private readonly GestureDetector _gestureDetector;

        private RelativeLayout _mainContainerView;
        private RelativeLayout _hideActionContainer;
        private ICaseItemListInteraction _itemListInteraction;
        /// <summary>
        /// Container X minus the finger's raw screen X at touch down; adding it to later raw X
        /// values keeps the row under the finger.
        /// </summary>
        private float _xPressed;
        /// <summary>
        /// Width in pixels of the hidden action panel, i.e. the furthest the container may slide
        /// left; stays 0 until the posted measurement runs.
        /// </summary>
        private int _maxOffset;
        private bool _expanded;
        
        public Case Order { get; private set; }
        public string IndicationTitle { get; set; }
        /// <summary>
        /// Copied onto the action button on each Update, so it must be set before binding.
        /// </summary>
        public string ActionTitle { get; set; }
        public Context ResourceContext { get; set; }

        public OrderViewHolder(View itemView, ICaseItemListInteraction itemListInteraction) : base(itemView)
        {
            _gestureDetector = new GestureDetector(itemView.Context, new SingleTapConfirm());
            _itemListInteraction = itemListInteraction;

            _mainContainerView = itemView.FindViewById<RelativeLayout>(Resource.Id.itemOrderContainerView);
            _contentView = itemView.FindViewById<MaterialCardView>(Resource.Id.card_view);
            _messageView = itemView.FindViewById<TextView>(Resource.Id.messageTextView); 

            _nameTextView = itemView.FindViewById<TextView>(Resource.Id.patientNameTextView);

            _detailsTextView = itemView.FindViewById<TextView>(Resource.Id.caseTypeTextView);
            _connectionNameTextView = itemView.FindViewById<TextView>(Resource.Id.clinicTextView);
            _deliveryDateTextView = itemView.FindViewById<TextView>(Resource.Id.deliveryDateTextView);
            _stateTextView = itemView.FindViewById<TextView>(Resource.Id.statusTextView);
            _logoView = itemView.FindViewById<LogoView>(Resource.Id.logo_portal_view);
            _rightArrowTextView = itemView.FindViewById<TextView>(Resource.Id.rightArrowTextView);
            _confirmButton = itemView.FindViewById<Button>(Resource.Id.action_button);
            _hideActionContainer = itemView.FindViewById<RelativeLayout>(Resource.Id.hideActionContainer);

            // Order is read when the click happens, so a recycled holder reports the order it is
            // bound to now.
            _confirmButton.Click += (sender, e) => _itemListInteraction.OnItemHidden(Order);
            _mainContainerView.SetOnTouchListener(this);
            
            // Posted so it runs after layout; the panel has not been measured yet in the
            // constructor and would report width 0.
            itemView.Post(() => _maxOffset = _hideActionContainer.Width);

            // The holder listens to the shared interaction only while its row is attached, so the
            // interaction does not keep detached or discarded holders reachable.
            itemView.ViewAttachedToWindow += (sender, e) => _itemListInteraction.SelectedCaseChanged += OnSelectedCaseChanged;
            itemView.ViewDetachedFromWindow += (sender, e) => _itemListInteraction.SelectedCaseChanged -= OnSelectedCaseChanged;
        }

        /// <summary>
        /// A last unsubscribe in case the holder is collected while still subscribed.
        /// </summary>
        ~OrderViewHolder()
        {
            _itemListInteraction.SelectedCaseChanged -= OnSelectedCaseChanged;
        }

        /// <summary>
        /// Runs every time the holder is reused, so each piece of view state, swipe position
        /// included, is reset here rather than in the constructor.
        /// </summary>
        public void Update(Case order)
        {
            Order = order;
            
            _nameTextView.Text = Order.PatientName;
            _nameTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_14));
            _nameTextView.SetTypeface(FontHelper.MediumFont(ResourceContext), TypefaceStyle.Normal);

            // A null DeliveryDate falls back to default(DateTime) rather than failing.
            var deliveryDateString = DateTimeHelper.GetFormatDate("{0:dd}.{0:MMM}", LanguageHelper.LanguageCode, order.DeliveryDate.GetValueOrDefault());

            var spanTitle = new ForegroundColorSpan(new Color(ResourceContext.GetColor(Resource.Color.grey6)));
            var spanContent = new ForegroundColorSpan(new Color(ResourceContext.GetColor(Resource.Color.grey7)));

            var typefaceSpanTitle = new TypefaceSpan(FontHelper.MediumFont(ResourceContext));
            var typefaceSpanContent = new TypefaceSpan(FontHelper.RegularFont(ResourceContext));

            // The " · " separator is prepended only when a case type exists to separate from; with
            // no CaseTypeID the label starts the text directly.
            var deliveryDateTitle = (string.IsNullOrWhiteSpace(order.CaseTypeID) ? "" : " · ") 
                                    + ResourceContext.GetString(Resource.String.delivery_date) + ":";

            // Spans split at the label length: for a 12-character label, [0,12) gets grey6 and the
            // medium font, and [12,end), the space plus the date, gets grey7 and the regular font.
            var text = new SpannableString(deliveryDateTitle + " " + deliveryDateString);
            text.SetSpan(spanTitle, 0, deliveryDateTitle.Length, SpanTypes.ExclusiveExclusive);
            text.SetSpan(spanContent, deliveryDateTitle.Length, text.Length(), SpanTypes.ExclusiveExclusive);

            text.SetSpan(typefaceSpanTitle, 0, deliveryDateTitle.Length, SpanTypes.ExclusiveExclusive);
            text.SetSpan(typefaceSpanContent, deliveryDateTitle.Length, text.Length(), SpanTypes.ExclusiveExclusive);

            _deliveryDateTextView.SetText(text, TextView.BufferType.Spannable);
            _deliveryDateTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_12));

            if (!string.IsNullOrWhiteSpace(order.CaseTypeID))
                _detailsTextView.Text = order.CaseTypeID;
            else
                _detailsTextView.Text = string.Empty;

            _detailsTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_12));
            _detailsTextView.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);

            // Caps the details width at screen width minus side and inter-item padding; both come
            // in pixels, so they can be subtracted directly.
            int spaceBetweenSideAndItem = ((int) ResourceContext.Resources.GetDimension(Resource.Dimension.regular_padding_side));
            int spaceBetweenItemAndItem = ((int)ResourceContext.Resources.GetDimension(Resource.Dimension.small_padding_side));
            int maxWidth = ((int)DeviceDisplay.MainDisplayInfo.Width - spaceBetweenSideAndItem - spaceBetweenItemAndItem);
            _detailsTextView.SetMaxWidth(maxWidth);

            _confirmButton.Text = ActionTitle;

            SetCaseState(order.CaseState);

            // Computed once and used for both the names text and the logo sources, so the two stay
            // consistent.
            var collaboratorList = CollaboratorHelper.GetCollaborators(order, UserManager.Instance.User);

            _connectionNameTextView.Text = CollaboratorHelper.GetNames(collaboratorList);
            _connectionNameTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_12));
            _connectionNameTextView.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);

            // Unread orders mark the card Selected and show the message view; read orders hide it.
            _contentView.Selected = !Order.IsRead;
            _messageView.Visibility = Order.IsRead ? ViewStates.Gone : ViewStates.Visible;

            // Snaps closed without animation so a row swiped open for its previous order does not
            // show open; it also skips OnItemSwiped because _expanded is set directly.
            Close(false);

            _logoView.ImageSources = CollaboratorHelper.GetImageSources(collaboratorList);


            _rightArrowTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_10));
        }

        /// <summary>
        /// Only tablets show selection, so on phones this changes nothing. Order must already be
        /// bound, because the unselected stroke depends on whether it is read.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                _contentView.CardBackgroundColor = GetColorStateList(ItemView.Context, isSelected ? Resource.Color.primaryBlue50 : Resource.Color.grey5);
                _contentView.StrokeColor = isSelected ? GetColor(ItemView.Context, Resource.Color.primaryBlue50) : GetColor(ItemView.Context, Order.IsRead ? Resource.Color.grey5 : Resource.Color.grey4);
            }
        }

        private void SetCaseState(CaseState orderState)
        {
            // The status colour also depends on whether the current user is a clinic.
            var color = StatusHelper.GetColorForStatus(ItemView.Context, orderState, UserManager.Instance.User.IsClinic);
            _stateTextView.SetTextColor(color);
            _stateTextView.Text = StatusHelper.GetStatusTranslation(ResourceContext, orderState);
            _stateTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.regular_text_size_12));
            _stateTextView.SetTypeface(FontHelper.MediumItalicFont(ResourceContext), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Assigning always starts the slide, even to the current value, which lets a partial drag
        /// snap back. OnItemSwiped fires only when the value actually changes.
        /// </summary>
        public bool Expanded
        {
            get => _expanded;
            set
            {
                // Open means shifted left by the full panel width, e.g. _maxOffset 240 gives
                // TranslationX -240.
                _mainContainerView.Animate().TranslationX(value ? -_maxOffset : 0).SetDuration(AnimationDuration).Start();

                if (_expanded != value)
                    _itemListInteraction?.OnItemSwiped(this, value);

                _expanded = value;
            }
        }

        public void Close(bool animated = true)
        {
            if (animated)
                Expanded = false;
            else
            {
                _mainContainerView.TranslationX = 0;
                _expanded = false;
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // On a tap, an open row closes with animation; a closed row is reset and reported as
            // selected. Returning false leaves the touch unconsumed by this listener.
            if (_gestureDetector.OnTouchEvent(e))
            {
                if (Expanded)
                    Close();
                else
                {
                    Close(false);

                    _itemListInteraction?.OnItemSelected(this);
                }

                return false;
            }

            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // E.g. container X 0 and finger at raw X 500 give -500; a later move to raw X
                    // 420 yields x = -80.
                    _xPressed = v.GetX() - e.RawX;
                    break;

                case MotionEventActions.Move:
                    var x = e.RawX + _xPressed;

                    // Positions outside [-_maxOffset, 0] are ignored rather than clamped, so the
                    // row keeps its last in-range position and never slides right.
                    if (x <= 0 && x >= -_maxOffset)
                        _mainContainerView.TranslationX = x;
                    break;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    // Opens when dragged at least half the panel width, using integer division:
                    // with _maxOffset 240, TranslationX -130 opens (130 >= 120) and -100 closes.
                    Expanded = -_mainContainerView.TranslationX >= _maxOffset / 2;
                    break;
            }

            // Returning true keeps the rest of the gesture coming to this listener.
            return true;
        }
        /// <summary>
        /// Called with the newly selected id; each attached holder compares it with its own order's
        /// id.
        /// </summary>
        private void OnSelectedCaseChanged(string orderId)
        {
            SetSelected(Order.Id == orderId);
        }
    }
}
