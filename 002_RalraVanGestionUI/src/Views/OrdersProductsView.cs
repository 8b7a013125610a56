/*
 * A products tab page, built in code, with a filter header over a product list and three popup
 * overlays for product details, single quantity edit and group quantity edit. In single selection
 * mode a tap opens the quantity editor for that product; the toolbar button switches to multiple
 * mode, where taps check products, and a second tap with products checked opens the group editor.
 * Filter changes reach the view model's ApplyFilterCommand through EventToCommandBehavior, and
 * quantities go through each item's AssignItemAmountCommand. Popups appear and disappear by
 * toggling IsVisible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.ViewModels;
using RalraVan.Gestion.UI.Behaviors;
using RalraVan.Gestion.UI.Components;
using RalraVan.Gestion.UI.Converters;
using RalraVan.Gestion.UI.Handlers;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace RalraVan.Gestion.UI.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class OrdersProductsView : BaseContentPage<OrdersProductsViewModel>
    {
        /// <summary>
        /// Resolved once from the MvvmCross container in the constructor and used to hide the
        /// keyboard when editors close.
        /// </summary>
        readonly IForceKeyboardDismissalHandler keyboardDismissalHandler;
        /// <summary>
        /// The products a group quantity is applied to; rebuilt when the group editor opens,
        /// emptied when it closes, and Edit_Product drops items that leave the selection.
        /// </summary>
        readonly List<OrderProductItemViewModel> selectedProducts = new List<OrderProductItemViewModel>();
        /// <summary>
        /// The item last opened in the detail popup; only ProductDetails_Tapped sets it.
        /// </summary>
        OrderProductItemViewModel item;
        /// <summary>
        /// Set to true on each opening of the single editor and consumed by the first focus that
        /// finds "0".
        /// </summary>
        bool firstTextEdit;

        public OrdersProductsView()
        {
            // Runs first because it builds collection and the popups and applies ControlTemplate,
            // all of which the lines below use.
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

        #region LAYOUT
        /// <summary>
        /// Hidden while the detail or single editor is open and shown again when they close; the
        /// group editor leaves it visible.
        /// </summary>
        PancakeView filters;
        /// <summary>
        /// SelectionChanged on this list is handled by Edit_Product, which opens the quantity
        /// editor for the selected item.
        /// </summary>
        CollectionView collection;
        /// <summary>
        /// Overlay filled by ProductDetails_Tapped; its value labels get per-item bindings instead
        /// of the page context.
        /// </summary>
        ContentView productDetail;
        Label productDetailCode;
        Label productDetailPackaging;
        Label productDetailName;
        Label productDetailStock;
        Label productDetailPrice;
        Label productDetailChangeable;
        Label productDetailBonifiable;
        /// <summary>
        /// Overlay for one product's quantity; EditProduct rebinds its fields to the chosen item on
        /// each opening.
        /// </summary>
        ContentView editProduct;
        /// <summary>
        /// Bound TwoWay to the item's ItemAmount while the editor is open; its text is also the
        /// confirm command's parameter.
        /// </summary>
        Entry editProductQuantity;
        Label editProductPriceByUnit;
        Label editProductTotalPrice;
        Label editProductStock;
        /// <summary>
        /// Its command parameter is bound to the quantity entry's text. The Tapped handler also
        /// hides the edit popup.
        /// </summary>
        TapGestureRecognizer editProductTapGesture;
        /// <summary>
        /// Overlay for a shared quantity; its entry is not bound, and confirm reads the text
        /// directly.
        /// </summary>
        ContentView editMultiproducts;
        Entry editMultiProductQuantity;
        /// <summary>
        /// A data trigger hides this warning whenever the ValueToBoolVisibility converter maps the
        /// multi-edit entry's text to "True".
        /// </summary>
        Label multiSelectProductWarningLbl;

        /// <summary>
        /// The page is built in code. The three popups are added last to the root grid, so they
        /// draw above the header and the list. Overlay places each one at row 0 spanning both rows,
        /// so it covers the whole page while visible.
        /// </summary>
        private void InitializeComponent()
        {
            T Resource<T>(string key) => Application.Current.Resources[key] is OnIdiom<T> onIdiom ? onIdiom : (T)Application.Current.Resources[key];

            IValueConverter toUpperCase = Resource<IValueConverter>("StringToUpperCase");
            Color panelColor = Color.FromRgb(252, 252, 252);
            Color overlayColor = Color.FromRgba(96, 96, 96, 192);

            EventToCommandBehavior ApplyFilterOn(string eventName)
            {
                var behavior = new EventToCommandBehavior();
                behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, "ApplyFilterCommand");
                return behavior;
            }

            ContentView Overlay(View popupContent)
            {
                var overlay = new ContentView
                {
                    IsVisible = false,
                    BackgroundColor = overlayColor,
                    Padding = new Thickness(10, 0),
                    Content = new StackLayout
                    {
                        Padding = new Thickness(40, 0),
                        Children =
                        {
                            new Frame
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Padding = 10,
                                CornerRadius = 10,
                                BackgroundColor = Color.White,
                                Content = popupContent
                            }
                        }
                    }
                };
                Grid.SetRow(overlay, 0);
                Grid.SetRowSpan(overlay, 2);
                AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
                return overlay;
            }

            Grid PopupHeader(string titlePath, Thickness margin, Thickness closePadding, EventHandler closeTapped)
            {
                var title = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = Resource<double>("SizeMedium"),
                    FontAttributes = FontAttributes.Bold,
                    TextDecorations = TextDecorations.Underline,
                    TextColor = Color.Black
                };
                title.SetBinding(Label.TextProperty, titlePath);

                var closeTap = new TapGestureRecognizer();
                closeTap.Tapped += closeTapped;
                var close = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = closePadding,
                    Children = { new Image { Source = "ic_close", Aspect = Aspect.AspectFit } }
                };
                close.GestureRecognizers.Add(closeTap);

                return new Grid { Margin = margin, Children = { title, close } };
            }

            ControlTemplate = Resource<ControlTemplate>("ToolbarControlTemplate");
            SetBinding(TitleProperty, new Binding("[Products]", converter: toUpperCase));
            IconImageSource = "ic_tab_products";
            BackgroundColor = Color.White;

            Resources.Add(new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonState",
                                States =
                                {
                                    new VisualState { Name = "Normal" },
                                    new VisualState
                                    {
                                        Name = "Selected",
                                        Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White } }
                                    }
                                }
                            }
                        }
                    }
                }
            });

            // Filtros
            var searchEntry = new CustomEntryComponent
            {
                Keyboard = Keyboard.Text,
                ReturnType = ReturnType.Search,
                ClearButtonVisible = ClearButtonVisibility.WhileEditing
            };
            searchEntry.SetValue(CustomEntryComponent.HasImageProperty, false);
            searchEntry.SetBinding(CustomEntryComponent.PlaceholderTextProperty, "[SearchByCodeOrDescription]");
            searchEntry.SetBinding(CustomEntryComponent.TextProperty, "CodeDescriptionFilter");
            searchEntry.Behaviors.Add(ApplyFilterOn("TextChanged"));
            Grid.SetRow(searchEntry, 0);
            Grid.SetColumn(searchEntry, 0);
            Grid.SetColumnSpan(searchEntry, 3);

            var onlyChargedCheck = new CheckBox { Color = Resource<Color>("AccentColor") };
            onlyChargedCheck.SetBinding(CheckBox.IsCheckedProperty, "OnlyCharged");
            onlyChargedCheck.Behaviors.Add(ApplyFilterOn("CheckedChanged"));
            var onlyChargedLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeSmall"),
                TextColor = Color.Black
            };
            onlyChargedLabel.SetBinding(Label.TextProperty, "[DisplayOnlyCharged]");
            var onlyChargedTap = new TapGestureRecognizer();
            onlyChargedTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetOnlyChargedCommand");
            var onlyCharged = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { onlyChargedCheck, onlyChargedLabel }
            };
            onlyCharged.GestureRecognizers.Add(onlyChargedTap);
            Grid.SetRow(onlyCharged, 1);
            Grid.SetColumn(onlyCharged, 0);
            Grid.SetColumnSpan(onlyCharged, 3);

            var stockLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                Text = "Stock: "
            };
            stockLabel.SetBinding(VisualElement.IsVisibleProperty, "FilterExtended");
            Grid.SetRow(stockLabel, 2);
            Grid.SetColumn(stockLabel, 0);

            var stockPicker = new CustomPickerComponent { ItemDisplayBinding = new Binding(".") };
            stockPicker.SetBinding(CustomPickerComponent.PickerItemsSourceProperty, "StockOptions");
            stockPicker.SetBinding(CustomPickerComponent.PickerSelectedItemProperty, "StockOptionSelected");
            stockPicker.SetBinding(CustomPickerComponent.PickerSelectedIndexProperty, "DefaultStockOptionSelected");
            stockPicker.SetBinding(VisualElement.IsVisibleProperty, "FilterExtended");
            stockPicker.Behaviors.Add(ApplyFilterOn("SelectedIndexChanged"));
            Grid.SetRow(stockPicker, 2);
            Grid.SetColumn(stockPicker, 1);
            Grid.SetColumnSpan(stockPicker, 2);

            var workItemLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            workItemLabel.SetBinding(Label.TextProperty, new Binding("[WorkItem]", stringFormat: "{0}:"));
            workItemLabel.SetBinding(VisualElement.IsVisibleProperty, "FilterExtended");
            Grid.SetRow(workItemLabel, 3);
            Grid.SetColumn(workItemLabel, 0);

            var workItemPicker = new CustomPickerComponent { ItemDisplayBinding = new Binding("ItemName") };
            workItemPicker.SetBinding(CustomPickerComponent.PickerTitleProperty, "[SelectWorkItem]");
            workItemPicker.SetBinding(CustomPickerComponent.PickerItemsSourceProperty, "WorkItems");
            workItemPicker.SetBinding(CustomPickerComponent.PickerSelectedItemProperty, "WorkItemSelected");
            workItemPicker.SetBinding(CustomPickerComponent.PickerSelectedIndexProperty, "DefaultWorkItemSelected");
            workItemPicker.SetBinding(VisualElement.IsVisibleProperty, "FilterExtended");
            workItemPicker.Behaviors.Add(ApplyFilterOn("SelectedIndexChanged"));
            Grid.SetRow(workItemPicker, 3);
            Grid.SetColumn(workItemPicker, 1);
            Grid.SetColumnSpan(workItemPicker, 2);

            var filterGrid = new Grid
            {
                RowSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { searchEntry, onlyCharged, stockLabel, stockPicker, workItemLabel, workItemPicker }
            };

            filters = new PancakeView
            {
                CornerRadius = new CornerRadius(0, 0, 14, 14),
                BackgroundColor = panelColor,
                Padding = new Thickness(15, 15, 15, 10),
                Margin = new Thickness(0),
                Border = new Border
                {
                    DrawingStyle = BorderDrawingStyle.Outside,
                    Color = Color.Black,
                    Thickness = 2
                },
                Content = new StackLayout
                {
                    BackgroundColor = panelColor,
                    Children = { filterGrid }
                }
            };

            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { filters }
            };
            Grid.SetRow(header, 0);

            // Lista de productos
            collection = new CollectionView
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            };
            collection.SetBinding(ItemsView.ItemsSourceProperty, "OrderProducts");
            collection.SelectionChanged += Edit_Product;
            collection.ItemTemplate = new DataTemplate(new ProductItemTemplate { root = this }.LoadDataTemplate);
            Grid.SetRow(collection, 1);

            // Detalle del producto
            var codeTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Gray
            };
            codeTitle.SetBinding(Label.TextProperty, "[Code]");
            var presentationTitle = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Gray
            };
            presentationTitle.SetBinding(Label.TextProperty, "[Presentation]");

            productDetailCode = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            productDetailPackaging = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            productDetailName = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap
            };

            var detailStockTitle = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black,
                Text = "Stock:"
            };
            Grid.SetRow(detailStockTitle, 0);
            Grid.SetColumn(detailStockTitle, 0);
            productDetailStock = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            Grid.SetRow(productDetailStock, 0);
            Grid.SetColumn(productDetailStock, 1);
            var detailPriceTitle = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            detailPriceTitle.SetBinding(Label.TextProperty, new Binding("[PriceByUnit]", stringFormat: "{0}:"));
            Grid.SetRow(detailPriceTitle, 1);
            Grid.SetColumn(detailPriceTitle, 0);
            productDetailPrice = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };
            Grid.SetRow(productDetailPrice, 1);
            Grid.SetColumn(productDetailPrice, 1);

            var detailValues = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { detailStockTitle, productDetailStock, detailPriceTitle, productDetailPrice }
            };

            productDetailChangeable = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            productDetailChangeable.SetBinding(Label.TextProperty, new Binding("[IsChangeable]", converter: toUpperCase));
            productDetailBonifiable = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };
            productDetailBonifiable.SetBinding(Label.TextProperty, new Binding("[IsBonifiable]", converter: toUpperCase));

            productDetail = Overlay(new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Children =
                {
                    PopupHeader("[ProductData]", new Thickness(0, 0, 0, -5), new Thickness(25), CloseProductDetails_Tapped),
                    new Image
                    {
                        Margin = new Thickness(0, -5),
                        HorizontalOptions = LayoutOptions.Center,
                        HeightRequest = 80,
                        WidthRequest = 80,
                        Source = "product_image_sample",
                        Aspect = Aspect.AspectFill
                    },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = { codeTitle, presentationTitle }
                    },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = { productDetailCode, productDetailPackaging }
                    },
                    productDetailName,
                    detailValues,
                    productDetailChangeable,
                    productDetailBonifiable
                }
            });

            // Edición de un producto
            var editQuantityTitle = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };
            editQuantityTitle.SetBinding(Label.TextProperty, new Binding("[Quantity]", stringFormat: "{0}:"));
            editProductQuantity = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black,
                PlaceholderColor = Color.Gray,
                Placeholder = "0"
            };

            var editPriceTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };
            editPriceTitle.SetBinding(Label.TextProperty, new Binding("[PriceByUnit]", stringFormat: "{0}:"));
            editProductPriceByUnit = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };

            var editTotalTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Text = "Total:"
            };
            editProductTotalPrice = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };

            var editStockTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Text = "Stock:"
            };
            editProductStock = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black
            };

            editProductTapGesture = new TapGestureRecognizer();
            editProductTapGesture.Tapped += CloseProductEdit_Tapped;
            editProductTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Text", source: editProductQuantity));
            var editConfirmLabel = new Label
            {
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Resource<Color>("AccentColor")
            };
            editConfirmLabel.SetBinding(Label.TextProperty, new Binding("[Confirm]", converter: toUpperCase));
            var editConfirm = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Image { Source = "ic_edit", Aspect = Aspect.AspectFit },
                    editConfirmLabel
                }
            };
            editConfirm.GestureRecognizers.Add(editProductTapGesture);

            editProduct = Overlay(new StackLayout
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Children =
                {
                    PopupHeader("[EditProduct]", new Thickness(0, 0, 0, -5), new Thickness(25), CloseProductEdit_Tapped),
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        Children = { editQuantityTitle, editProductQuantity }
                    },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = { editPriceTitle, editProductPriceByUnit }
                    },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = { editTotalTitle, editProductTotalPrice }
                    },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = { editStockTitle, editProductStock }
                    },
                    editConfirm
                }
            });

            // Edición de varios productos
            var multiDescription = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeSmall"),
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap
            };
            multiDescription.SetBinding(Label.TextProperty, "[EditAmountForAllSelectedProducts]");

            var multiQuantityTitle = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };
            multiQuantityTitle.SetBinding(Label.TextProperty, new Binding("[Quantity]", stringFormat: "{0}:"));
            editMultiProductQuantity = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                FontSize = Resource<double>("SizeMedium"),
                TextColor = Color.Black,
                PlaceholderColor = Color.Gray,
                Placeholder = "0"
            };

            multiSelectProductWarningLbl = new Label
            {
                Margin = new Thickness(0, -3, 0, 0),
                FontSize = Resource<double>("SizeCaption"),
                TextColor = Color.Red,
                IsVisible = false
            };
            multiSelectProductWarningLbl.SetBinding(Label.TextProperty, "[YouMustProvideAValue]");
            var warningTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Text", converter: Resource<IValueConverter>("ValueToBoolVisibility"), source: editMultiProductQuantity),
                Value = "True"
            };
            warningTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            multiSelectProductWarningLbl.Triggers.Add(warningTrigger);

            var multiConfirm = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = Resource<double>("SizeMedium"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Resource<Color>("AccentColor")
            };
            multiConfirm.SetBinding(Label.TextProperty, new Binding("[Confirm]", converter: toUpperCase));
            var multiConfirmTap = new TapGestureRecognizer();
            multiConfirmTap.Tapped += ConfirmMultiSelectProductEdit_Tapped;
            multiConfirm.GestureRecognizers.Add(multiConfirmTap);

            editMultiproducts = Overlay(new StackLayout
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Children =
                {
                    PopupHeader("[EditProductsAmount]", new Thickness(0), new Thickness(0), CloseEditMultiProducts_Tapped),
                    multiDescription,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        Children = { multiQuantityTitle, editMultiProductQuantity }
                    },
                    multiSelectProductWarningLbl,
                    multiConfirm
                }
            });

            Content = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { header, collection, productDetail, editProduct, editMultiproducts }
            };
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, and navigation is left to
            // GoBackCommand.
            base.OnBackButtonPressed();
            // Runs the view model's back navigation after the base handler, whose return value is
            // ignored.
            ViewModel.GoBackCommand.Execute();
            return true;
        }

        /// <summary>
        /// The detail labels are bound to the tapped row's item, which is taken from the image's
        /// binding context.
        /// </summary>
        internal void ProductDetails_Tapped(object sender, EventArgs e)
        {
            // The sender must be an Image in a list row; any other sender throws
            // InvalidCastException on this cast.
            var elem = (Image)sender;
            item = (OrderProductItemViewModel)elem.BindingContext;
            // Bindings are set on each opening before the contexts are assigned; setting the same
            // property again replaces the earlier binding.
            productDetailCode.SetBinding(Label.TextProperty, "ItemCode");
            productDetailPackaging.SetBinding(Label.TextProperty, "ItemPackaging");
            productDetailName.SetBinding(Label.TextProperty, "ItemName");
            productDetailStock.SetBinding(Label.TextProperty, "ItemStock");
            productDetailPrice.SetBinding(Label.TextProperty, "ItemPrice", BindingMode.OneWay, new FloatToPriceConverter());
            // These two lines are shown or hidden by the item's flags.
            productDetailChangeable.SetBinding(VisualElement.IsVisibleProperty, "ItemIsChangeable");
            productDetailBonifiable.SetBinding(VisualElement.IsVisibleProperty, "ItemIsBonifiable");
            productDetailCode.BindingContext = item;
            productDetailPackaging.BindingContext = item;
            productDetailName.BindingContext = item;
            productDetailStock.BindingContext = item;
            productDetailPrice.BindingContext = item;
            productDetailChangeable.BindingContext = item;
            productDetailBonifiable.BindingContext = item;
            // Hidden as the overlay opens; CloseProductDetails_Tapped restores both.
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
            // Single mode: the newly selected item, or null when the selection was cleared, goes
            // to EditProduct.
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
                // unchecked item gets checked. Otherwise the item that left the selection is
                // unchecked and dropped from the group.
                var current = (OrderProductItemViewModel)e?.CurrentSelection.LastOrDefault();
                // Example: checking A then B gives CurrentSelection [A, B]; B is last and
                // unchecked, so it gets checked. Unchecking A then leaves [B]; B is already
                // checked, so the else branch finds A in PreviousSelection minus CurrentSelection
                // and unchecks it.
                if (current != null && !current.IsSelected)
                {
                    current.IsSelected = true;
                }
                else
                {
                    var deselectedItem = (OrderProductItemViewModel)e?.PreviousSelection.Except(e.CurrentSelection).FirstOrDefault();
                    if (deselectedItem != null)
                    {
                        deselectedItem.IsSelected = false;
                        // The product is removed by ItemCode rather than by reference. If no entry
                        // matches, Remove gets null and the list is unchanged.
                        var productToRemove = selectedProducts.FirstOrDefault(i => i.ItemCode == deselectedItem.ItemCode);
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
                // A zero price hands the item to its own EditPricelessItemCommand instead of the
                // editor. Clearing SelectedItem lets the same product be chosen again, and the
                // SelectionChanged it raises arrives here with no item and only dismisses the
                // keyboard.
                selectedItem.EditPricelessItemCommand.Execute();
                collection.SelectedItem = null;
            }
            else
            {
                editProduct.IsVisible = true;
                filters.IsVisible = false;
                // Bindings are reapplied on each opening and the contexts set afterwards, so every
                // value reflects selectedItem.
                editProductTotalPrice.SetBinding(Label.TextProperty, "ItemTotalPrice", BindingMode.OneWay, new FloatToPriceConverter());
                editProductPriceByUnit.SetBinding(Label.TextProperty, "ItemPrice", BindingMode.OneWay, new FloatToPriceConverter());
                editProductStock.SetBinding(Label.TextProperty, "ItemStock", BindingMode.OneWay);
                // TwoWay through FloatCommaConverter, so the item's ItemAmount follows the text as
                // the user types.
                editProductQuantity.SetBinding(Entry.TextProperty, "ItemAmount", BindingMode.TwoWay, new FloatCommaConverter());
                // The confirm tap runs the item's AssignItemAmountCommand with the entry text,
                // alongside the Tapped handler that closes the popup.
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
            // Clearing the selection lets the same product be chosen again and, through
            // Edit_Product, passes null to EditProduct, which dismisses the keyboard.
            collection.SelectedItem = null;
            editProduct.IsVisible = false;
            filters.IsVisible = true;
            keyboardDismissalHandler.DismissKeyboard();
        }

        void EditProductQuantity_Focused(object sender, FocusEventArgs e)
        {
            // Only a text of exactly "0" is cleared; "0,5" or an empty entry is left alone, and
            // the flag stays set until a clear happens.
            if (firstTextEdit && editProductQuantity.Text == "0")
            {
                editProductQuantity.Text = string.Empty;
                firstTextEdit = false;
            }
        }

        /// <summary>
        /// Tap handler for the toolbar button; CloseMultiSelectEdit calls the same toggle.
        /// </summary>
        void HandleMultiSelectMode(object sender, EventArgs e)
        {
            ToggleMultiSelectMode();
        }

        void ToggleMultiSelectMode()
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
                    selectedProducts.Clear();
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
                        // The group editor opens over the list without hiding the filters; the
                        // mode stays multiple until CloseMultiSelectEdit.
                        editMultiproducts.IsVisible = true;
                        Device.BeginInvokeOnMainThread(() => editMultiProductQuantity.Focus());
                        return;
                    }
                }
            }
            // Example: in single mode a tap switches to multiple and shows every row's checkbox; a
            // second tap with nothing checked switches back and hides them.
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
                return;
            }
            // Every product in the group gets the same raw text; turning it into an amount is left
            // to each item's command.
            for (var i = 0; i < selectedProducts.Count; i++)
            {
                selectedProducts[i].AssignItemAmountCommand.Execute(editMultiProductQuantity.Text);
            }
            // Closing also unchecks the products and returns to single mode.
            CloseMultiSelectEdit();
        }

        void CloseEditMultiProducts_Tapped(object sender, EventArgs e)
        {
            CloseMultiSelectEdit();
        }

        void CloseMultiSelectEdit()
        {
            // Runs after a confirm and after the close icon alike, so a cancelled group edit drops
            // its checks too.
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
            ToggleMultiSelectMode();
            // This is cleared after the mode switch so the next multiple selection starts with an
            // empty group.
            selectedProducts.Clear();
            // This runs in single mode, so any SelectionChanged it raises reaches EditProduct with
            // no item and only dismisses the keyboard.
            collection.SelectedItems.Clear();
            // The shared quantity starts empty on the next opening.
            editMultiProductQuantity.Text = string.Empty;
            keyboardDismissalHandler.DismissKeyboard();
        }
    }
}
