using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.ViewModels;
using RalraVan.Gestion.UI.Converters;
using RalraVan.Gestion.UI.Handlers;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace RalraVan.Gestion.UI.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class OrdersProductsView : BaseContentPage<OrdersProductsViewModel>
    {
        readonly IForceKeyboardDismissalHandler keyboardDismissalHandler;
        readonly List<OrderProductItemViewModel> selectedProducts = new List<OrderProductItemViewModel>();
        OrderProductItemViewModel item;
        bool firstTextEdit;

        public OrdersProductsView()
        {
            InitializeComponent();
            keyboardDismissalHandler = Mvx.IoCProvider.Resolve<IForceKeyboardDismissalHandler>();
            // The list starts in single selection mode, where a tap opens the quantity editor for
            // one product.
            collection.SelectionMode = SelectionMode.Single;
            // The multiselect toolbar button comes from the page template, so its tap handler is
            // attached in code.
            var editMultiselectBtn = (StackLayout)GetTemplateChild("multiselectToolbarBtn");
            var editMultiselectBtnTapGesture = new TapGestureRecognizer();
            editMultiselectBtnTapGesture.Tapped += HandleMultiSelectMode;
            editMultiselectBtn.GestureRecognizers.Add(editMultiselectBtnTapGesture);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, and navigation is left to
            // GoBackCommand.
            base.OnBackButtonPressed();
            ViewModel.GoBackCommand.Execute();
            return true;
        }

        /// <summary>
        /// The detail labels are bound to the tapped row's item, which is taken from the image's
        /// binding context.
        /// </summary>
        void ProductDetails_Tapped(object sender, EventArgs e)
        {
            var elem = (Image)sender;
            item = (OrderProductItemViewModel)elem.BindingContext;
            productDetailCode.SetBinding(Label.TextProperty, "ItemCode");
            productDetailPackaging.SetBinding(Label.TextProperty, "ItemPackaging");
            productDetailName.SetBinding(Label.TextProperty, "ItemName");
            productDetailStock.SetBinding(Label.TextProperty, "ItemStock");
            productDetailPrice.SetBinding(Label.TextProperty, "ItemPrice", BindingMode.OneWay, new FloatToPriceConverter());
            productDetailChangeable.SetBinding(VisualElement.IsVisibleProperty, "ItemIsChangeable");
            productDetailBonifiable.SetBinding(VisualElement.IsVisibleProperty, "ItemIsBonifiable");
            productDetailCode.BindingContext = item;
            productDetailPackaging.BindingContext = item;
            productDetailName.BindingContext = item;
            productDetailStock.BindingContext = item;
            productDetailPrice.BindingContext = item;
            productDetailChangeable.BindingContext = item;
            productDetailBonifiable.BindingContext = item;
            filters.IsVisible = false;
            productDetail.IsVisible = true;
        }

        void CloseProductDetails_Tapped(object sender, EventArgs e)
        {
            productDetail.IsVisible = false;
            filters.IsVisible = true;
        }

        void Edit_Product(object sender, SelectionChangedEventArgs e)
        {
            if (collection.SelectionMode == SelectionMode.Single)
            {
                var selectedItem = (OrderProductItemViewModel)e?.CurrentSelection.FirstOrDefault();
                EditProduct(selectedItem);
            }
            else if (collection.SelectionMode == SelectionMode.Multiple)
            {
                // There is nothing to toggle while the collection has no selected items list.
                if (collection.SelectedItems is null)
                    return;
                // In multiple mode each selection change toggles one product. A newly added, still
                // unchecked item gets checked. Otherwise the first item of the previous selection
                // is unchecked and dropped from the group.
                var current = (OrderProductItemViewModel)e?.CurrentSelection.LastOrDefault();
                if (current != null && !current.IsSelected)
                {
                    current.IsSelected = true;
                }
                else
                {
                    var selectedItem = (OrderProductItemViewModel)e?.PreviousSelection.FirstOrDefault();
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = false;
                        // The product is removed by ItemCode rather than by reference. If no entry
                        // matches, Remove gets null and the list is unchanged.
                        var productToRemove = selectedProducts.FirstOrDefault(i => i.ItemCode == selectedItem.ItemCode);
                        selectedProducts.Remove(productToRemove);
                    }
                }
            }
        }

        void EditProduct(OrderProductItemViewModel selectedItem)
        {
            // When the selection is cleared, no editor is opened and only the keyboard is
            // dismissed.
            if (selectedItem is null)
            {
                keyboardDismissalHandler.DismissKeyboard();
            }
            else if (selectedItem.ItemPrice == 0)
            {
                selectedItem.EditPricelessItemCommand.Execute();
                collection.SelectedItem = null;
            }
            else
            {
                editProduct.IsVisible = true;
                filters.IsVisible = false;
                editProductTotalPrice.SetBinding(Label.TextProperty, "ItemTotalPrice", BindingMode.OneWay, new FloatToPriceConverter());
                editProductPriceByUnit.SetBinding(Label.TextProperty, "ItemPrice", BindingMode.OneWay, new FloatToPriceConverter());
                editProductStock.SetBinding(Label.TextProperty, "ItemStock", BindingMode.OneWay);
                editProductQuantity.SetBinding(Entry.TextProperty, "ItemAmount", BindingMode.TwoWay, new FloatCommaConverter());
                editProductTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "AssignItemAmountCommand");
                editProductTotalPrice.BindingContext = selectedItem;
                editProductPriceByUnit.BindingContext = selectedItem;
                editProductStock.BindingContext = selectedItem;
                editProductQuantity.BindingContext = selectedItem;
                editProductTapGesture.BindingContext = selectedItem;
                // With this flag, only the first focus after opening the editor clears a leading
                // "0", so the user can type a quantity without deleting the zero first. Later
                // focuses keep whatever was typed.
                firstTextEdit = true;
                // The focus call is queued on the main thread so it runs after the panel has been
                // made visible.
                Device.BeginInvokeOnMainThread(() => editProductQuantity.Focus());
                editProductQuantity.Focused += EditProductQuantity_Focused;
                // The cursor goes to the end of the bound amount. Text must already be non-null
                // here.
                editProductQuantity.CursorPosition = editProductQuantity.Text.Length;
            }
        }

        void CloseProductEdit_Tapped(object sender, EventArgs e)
        {
            editProduct.IsVisible = false;
            filters.IsVisible = true;
            collection.SelectedItem = null;
            editProduct.IsVisible = false;
            filters.IsVisible = true;
            keyboardDismissalHandler.DismissKeyboard();
        }

        void EditProductQuantity_Focused(object sender, FocusEventArgs e)
        {
            if (firstTextEdit && editProductQuantity.Text == "0")
            {
                editProductQuantity.Text = string.Empty;
                firstTextEdit = false;
            }
        }

        void HandleMultiSelectMode(object sender, EventArgs e)
        {
            EnableMultiSelectMode();
        }

        void EnableMultiSelectMode()
        {
            if (collection.SelectionMode == SelectionMode.Multiple)
            {
                // In multiple mode, a tap with at least one product checked confirms the group
                // edit instead of leaving the mode. With nothing checked, the code falls through
                // and toggles the mode.
                var selectedProduct = ViewModel.OrderProducts.FirstOrDefault(p => p.IsSelected);
                if (selectedProduct != null)
                {
                    var userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                    // The group is rebuilt from the view model's IsSelected flags at confirm time,
                    // not from the collection's SelectedItems.
                    for (var i = 0; i < ViewModel.OrderProducts.Count; i++)
                    {
                        if (ViewModel.OrderProducts[i].IsSelected)
                        {
                            selectedProducts.Add(ViewModel.OrderProducts[i]);
                        }
                    }
                    // A single product with a zero or negative price blocks the whole group edit.
                    // The user gets an alert and the selection is left as it is.
                    var wrongSelectedProduct = selectedProducts.FirstOrDefault(sp => sp.ItemPrice <= 0);
                    if (wrongSelectedProduct != null)
                    {
                        var translator = Mvx.IoCProvider.Resolve<ITranslatorHelper>();
                        userDialogs.Alert(translator.GetString("YouCantEditBecauseAtLeastOneItemHasntPrice"), translator.GetString("ApplicationName"), translator.GetString("Ok"));
                        return;
                    }
                    else
                    {
                        editMultiproducts.IsVisible = true;
                        Device.BeginInvokeOnMainThread(() => editMultiProductQuantity.Focus());
                        return;
                    }
                }
            }
            if (collection.SelectionMode == SelectionMode.Multiple)
            {
                collection.SelectionMode = SelectionMode.Single;
                ShowHideMultiSelectCheckbox(false);
            }
            else
            {
                collection.SelectionMode = SelectionMode.Multiple;
                ShowHideMultiSelectCheckbox(true);
            }
        }

        /// <summary>
        /// This sets the checkbox visibility on every product in the order, not just the checked
        /// ones.
        /// </summary>
        void ShowHideMultiSelectCheckbox(bool isVisible)
        {
            for (var i = 0; i < ViewModel.OrderProducts.Count; i++)
            {
                ViewModel.OrderProducts[i].SelectedCheckIsVisible = isVisible;
            }
        }

        void ConfirmMultiSelectProductEdit_Tapped(object sender, EventArgs e)
        {
            // An empty or "0" quantity shows the warning label.
            if (string.IsNullOrEmpty(editMultiProductQuantity.Text) || editMultiProductQuantity.Text == "0")
            {
                multiSelectProductWarningLbl.IsVisible = true;
            }
            for (var i = 0; i < selectedProducts.Count; i++)
            {
                selectedProducts[i].AssignItemAmountCommand.Execute(editMultiProductQuantity.Text);
            }
            CloseMultiSelectEdit();
        }

        void CloseEditMultiProducts_Tapped(object sender, EventArgs e)
        {
            CloseMultiSelectEdit();
        }

        void CloseMultiSelectEdit()
        {
            for (var i = 0; i < ViewModel.OrderProducts.Count; i++)
            {
                if (ViewModel.OrderProducts[i].IsSelected)
                {
                    ViewModel.OrderProducts[i].IsSelected = false;
                }
            }
            editMultiproducts.IsVisible = false;
            // IsSelected has just been cleared on every product, so this call finds no selection
            // and only switches back to single mode and hides the checkboxes.
            EnableMultiSelectMode();
            // This is cleared after the mode switch so the next multiple selection starts with an
            // empty group.
            selectedProducts.Clear();
            collection.SelectedItems.Clear();
            editMultiProductQuantity.Text = string.Empty;
            keyboardDismissalHandler.DismissKeyboard();
        }
    }
}
