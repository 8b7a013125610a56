using System;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using RalraVan.Gestion.UI.Behaviors;
using RalraVan.Gestion.UI.Components;
using RalraVan.Gestion.UI.ReportServices;
using RalraVan.Gestion.UI.Services;
using RalraVan.Gestion.Core.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using ZXing.Net.Mobile.Forms;

namespace RalraVan.Gestion.UI.Views
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class OrdersProductsView : BaseContentPage<OrdersProductsViewModel>
    {
        RestDataService dataService;

        public OrdersProductsView()
        {
            try
            {
                InitializeComponent();

                // This is created after the layout. If InitializeComponent throws, it stays null.
                dataService = new RestDataService();
            }
            catch (Exception ex)
            {
                // Any failure while building the page is reported to App Center and not rethrown.
                // Fields created after the failing point stay null.
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public OrdersProductsView()" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        #region LAYOUT
        PancakeView filters;
        /// <summary>
        /// SelectionChanged on this list is handled by Edit_Product, which opens the detail popup
        /// for the first selected item.
        /// </summary>
        CollectionView collection;
        ContentView productDetail;
        Label productDetailCode;
        Label productDetailPackaging;
        Label productDetailName;
        Label productDetailStock;
        Label productDetailPrice;
        Label productDetailChangeable;
        Label productDetailBonifiable;
        ContentView editProduct;
        Entry editProductQuantity;
        Label editProductPriceByUnit;
        Label editProductTotalPrice;
        Label editProductStock;
        /// <summary>
        /// Its command parameter is bound to the quantity entry's text. The Tapped handler only
        /// hides the edit popup.
        /// </summary>
        TapGestureRecognizer editProductTapGesture;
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
            T Resource<T>(string key) => (T)Application.Current.Resources[key];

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

        private async void ReadQrCode()
        {
            try
            {
                ZXingScannerPage scanPage = new ZXingScannerPage();

                // Exceptions thrown inside this callback happen after PushAsync has returned, so
                // they fall outside the surrounding try.
                scanPage.OnScanResult += (result) =>
                {
                    // Scanning stops before the main-thread hop, so further frames do not raise
                    // more results while the page is still open.
                    scanPage.IsScanning = false;
                    // OnScanResult is raised off the UI thread, so navigation and alerts are
                    // dispatched to the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The scanner page is popped first, so the validity check and its alert
                        // run with this page on top again.
                        await Navigation.PopAsync();
                        // CheckQrCode decides validity. The raw text is echoed only when it
                        // returns true.
                        bool qrValid = await ((OrdersProductsViewModel)BindingContext).CheckQrCode(result);

                        if (qrValid)
                            await DisplayAlert("Qr Code", result.Text, "Ok");
                        else
                            await DisplayAlert("Qr Code", "Código de barras inválido!", "Ok");
                    });
                };
                // Pushed onto this page's navigation stack. The scan handler above pops it.
                await Navigation.PushAsync(scanPage);
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> private async void ReadQrCode()" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        /// <summary>
        /// Abre el detalle de un producto
        /// </summary>
        /// <param name="sender">Objeto de quien recibe el evento</param>
        /// <param name="e">Evento de la fila seleccionada de la lista de productos</param>
        public async void Edit_Product(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((OrdersProductsViewModel)BindingContext).IsBusy = true;
                ((OrdersProductsViewModel)BindingContext).SelectedAll = false;
                ((OrdersProductsViewModel)BindingContext).EditMultiproducts.Quantity = 0;

                // The selection can be empty when it is cleared. In that case no popup opens, but
                // the busy flag, SelectedAll and the multi-edit quantity have already been reset
                // above.
                if (e.CurrentSelection.Count > 0)
                {
                    // The detail popup is refused only when all of these hold. The order has work
                    // items. The product controls inventory or is bonus-flagged. The order already
                    // holds a bonificated product. The order is not a bonus or reward campaign.
                    // The price type is not "BN". The product is not both bonificable and
                    // inventory-controlled. A null selection or null ProductData counts as false
                    // at each check, and a null PriceTypeCode passes the "BN" test.
                    if  (((OrdersProductsViewModel)BindingContext).HasWorkItems && 
                        ((((ProductViewModel)e.CurrentSelection[0])?.ProductData?.ControlInventario ?? false) || 
                        ((((ProductViewModel)e.CurrentSelection[0])?.ProductData?.Bonificado ?? false))) &&
                        ((OrdersProductsViewModel)BindingContext).ExistsBonificatedProduct && 
                        !((OrdersProductsViewModel)BindingContext).IsBonusOrRewardCampaignOrder && 
                        (((ProductViewModel)e.CurrentSelection[0])?.PriceTypeCode ?? null) != "BN" && 
                        !((((ProductViewModel)e.CurrentSelection[0])?.Bonificable ?? false) && (((ProductViewModel)e.CurrentSelection[0])?.ControlInventario ?? false)))
                    {
                        // On refusal the work-item message is shown and the detail popup is kept
                        // hidden. ProductSelected is left unchanged.
                        await ((OrdersProductsViewModel)BindingContext).ShowAlertAsync(((OrdersProductsViewModel)BindingContext).DetailMessage, ((OrdersProductsViewModel)BindingContext).WorkItemMessage, ((OrdersProductsViewModel)BindingContext).Accept);
                        ((OrdersProductsViewModel)BindingContext).ProductDetailVisible = false;
                    }
                    else
                    {
                        ((OrdersProductsViewModel)BindingContext).ProductSelected = (ProductViewModel)e.CurrentSelection[0];
                        ((OrdersProductsViewModel)BindingContext).ProductDetailVisible = true;
                    }
                }

                ((OrdersProductsViewModel)BindingContext).IsBusy = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public async void Edit_Product(object sender, SelectionChangedEventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        /// <summary>
        /// Cierra la ventana detalle de un producto.
        /// </summary>
        /// <param name="sender">Objeto de quien envía el evento.</param>
        /// <param name="e">Click en nombre del producto.</param>
        public void CloseProductDetails_Tapped(object sender, EventArgs e)
        {
            // This only hides the detail popup. The list selection is not cleared.
            try
            {
                ((OrdersProductsViewModel)BindingContext).ProductDetailVisible = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public void CloseProductDetails_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        #region CONFIRM PURCHASE
        public async void SendConfirmPurchase_Tapped(object sender, EventArgs e)
        {
            try
            {
                ((OrdersProductsViewModel)BindingContext).IsBusy = true;

                // The null argument is passed through unchanged.
                var serviceResponse = await ((OrdersProductsViewModel)BindingContext).SendConfirmPurchase(null);

                ((OrdersProductsViewModel)BindingContext).IsBusy = false;

                // Only an Error status shows the work-item-invalid alert. Any other status
                // continues to the send confirmation.
                if (serviceResponse.Status == OperationResultType.Error)
                {
                    await ((OrdersProductsViewModel)BindingContext).ShowAlertAsync(((OrdersProductsViewModel)BindingContext).WorkItemInvalid, ((OrdersProductsViewModel)BindingContext).WorkItemMessage, ((OrdersProductsViewModel)BindingContext).Accept);
                }
                else
                {
                    // There is a 100 ms pause between clearing the busy state and starting the
                    // confirmation flow.
                    await Task.Delay(100);
                    await ((OrdersProductsViewModel)BindingContext).ConfirmOrderToSendAsync();
                }

            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public async void SendConfirmPurchase_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        /// <summary>
        /// Confirma la compra enviandola al servicio web
        /// </summary>
        public async void ConfirmPurchase_Tapped(object sender, EventArgs e)
        {
            try
            {
                ((OrdersProductsViewModel)BindingContext).IsBusy = true;

                // The busy flag is cleared once the service call returns, before any alert is
                // awaited.
                var serviceResponse = await ((OrdersProductsViewModel)BindingContext).ConfirmPurchase(null);

                ((OrdersProductsViewModel)BindingContext).IsBusy = false;

                if (serviceResponse.Status == OperationResultType.Error)
                {
                    await ((OrdersProductsViewModel)BindingContext).ShowAlertAsync(((OrdersProductsViewModel)BindingContext).WorkItemInvalid, ((OrdersProductsViewModel)BindingContext).WorkItemMessage, ((OrdersProductsViewModel)BindingContext).Accept);
                }
                else
                {
                    // On success the work-item message is shown first, then the 100 ms pause, then
                    // the send confirmation.
                    await ((OrdersProductsViewModel)BindingContext).ShowAlertAsync(((OrdersProductsViewModel)BindingContext).WorkItemMessage, ((OrdersProductsViewModel)BindingContext).Accept);
                    await Task.Delay(100);
                    await ((OrdersProductsViewModel)BindingContext).ConfirmOrderToSendAsync();
                }
                
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public async void ConfirmPurchase_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }

        public async void RejectPurchase_Tapped(object sender, EventArgs e)
        {
            try
            {
                ((OrdersProductsViewModel)BindingContext).IsBusy = true;

                // RejectPurchase is awaited before the busy flag is cleared.
                await ((OrdersProductsViewModel)BindingContext).RejectPurchase();

                ((OrdersProductsViewModel)BindingContext).IsBusy = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public async void RejectPurchase_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }
        #endregion

        #region EDIT MULTIPRODUCTS
        /// <summary>
        /// Cierra el pop up de Edición de la cantidad de productos.
        /// </summary>
        public void CloseEditMultiProducts_Tapped(object sender, EventArgs e)
        {
            // This only hides the multi-edit popup. The entered quantity is kept until
            // Edit_Product resets it to 0.
            try
            {
                ((OrdersProductsViewModel)BindingContext).EditMultiproducts.Visible = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public void CloseEditMultiProducts_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }
        /// <summary>
        /// Confirmar la cantidad de productos digitada.
        /// </summary>
        public async void ConfirmMultiSelectProductEdit_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A quantity of zero or less only shows the must-provide-a-value warning.
                // SaveEditMultiproduct is not called in that case.
                if (((OrdersProductsViewModel)BindingContext).EditMultiproducts.Quantity <= 0)
                {
                    ((OrdersProductsViewModel)BindingContext).EditMultiproducts.MustValueVisible = true;
                }
                else
                {
                    ((OrdersProductsViewModel)BindingContext).EditMultiproducts.MustValueVisible = false;

                    // The warning is hidden before saving, so it does not stay on screen across a
                    // successful save.
                    await ((OrdersProductsViewModel)BindingContext).SaveEditMultiproduct();
                }
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public async void ConfirmMultiSelectProductEdit_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }
        #endregion

        #region CARRITO DE PRODUCTOS
        #region Editar

        /// <summary>
        /// Cerrar ventana detalle producto seleccionado.
        /// </summary>
        public void CloseProductEdit_Tapped(object sender, EventArgs e)
        {
            // This is also the Tapped handler of the confirm button in the edit popup, so
            // confirming and closing both just hide the popup here.
            try
            {
                ((OrdersProductsViewModel)BindingContext).EditProduct.Visible = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public void CloseProductEdit_Tapped(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }
        #endregion
        #endregion

        #region PRODUCT FILTERS
        /// <summary>
        /// Aplica filtros de productos de la lista cargada.
        /// </summary>
        /// <param name="e">Click en ItemPicker del filtro.</param>
        public async void FilterApplied(object sender, EventArgs e)
        { 
            // ApplyFilters runs synchronously, so IsBusy is set and cleared within the same UI
            // turn.
            try
            {
                ((OrdersProductsViewModel)BindingContext).IsBusy = true;

                ((OrdersProductsViewModel)BindingContext).ApplyFilters();

                ((OrdersProductsViewModel)BindingContext).IsBusy = false;
            }
            catch (Exception ex)
            {
                System.Collections.Generic.Dictionary<string, string> properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Exception", ex.Message },
                    { "OrdersProductsView", "OrdersProductsView.xaml.cs ==> public void FilterApplied(object sender, EventArgs e)" }
                };
                Analytics.TrackEvent("CatchWarning", properties);
            }
        }
        #endregion
    }
}
