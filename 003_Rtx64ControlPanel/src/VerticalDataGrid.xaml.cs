/*
 * Renders a collection of items as rows of a ListBox inside ItemsGrid. Each row is a small Grid
 * with a header, a display element in column 1 and an optional range label in column 2. Any change
 * to Items rebuilds every row on the dispatcher. Clicking a display element swaps in that row's
 * edit element, and only one editor stays open, tracked by LastItem, LastHost and LastEditElement.
 * Opening a new editor first commits the old one, and every way of closing an editor raises
 * CellEditEnding with Commit and rebuilds the row's display.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Label = System.Windows.Controls.Label;
using Grid = System.Windows.Controls.Grid;
using RowDefinition = System.Windows.Controls.RowDefinition;

namespace Rtx64ControlPanel
{
    public partial class VerticalDataGrid : UserControl
    {
        /// <summary>
        /// While true, assignments to LastHost, LastItem and LastEditElement are ignored. It is set
        /// only while a previous editor is being committed, so any assignment made during that
        /// commit is dropped.
        /// </summary>
        private bool AutoRemovining { get; set; }
        /// <summary>
        /// One row's description. A UIElement Header is placed as is, and any other Header becomes
        /// a Label of its ToString. EditElement, when not null, is swapped in on click. ButtonClick
        /// is run by a Button inside a Grid edit element.
        /// </summary>
        internal class VerticalDataGridItem
        {
            internal object Header;
            internal object DisplayElement;
            internal object EditElement;
            internal Action ButtonClick;
            internal object RangeLabel;
        }

        /// <summary>
        /// The three Last* properties describe the one open editor: its item, its row Grid and its
        /// edit element. They are set together and cleared together, and each assignment raises
        /// PropertyChanged.
        /// </summary>
        private object _lastHost;
        internal object LastHost
        {
            get => _lastHost;
            set 
            {
                if (!AutoRemovining)
                {
                    _lastHost = value;
                    OnNotifyPropertyChanged();
                }
            }
        }
        private VerticalDataGridItem _lastItem;
        internal VerticalDataGridItem LastItem
        {
            get => _lastItem;
            set 
            {
                if (!AutoRemovining)
                {
                    _lastItem = value;
                    OnNotifyPropertyChanged();
                }
            }
        }
        private FrameworkElement _lastEditElement;
        internal FrameworkElement LastEditElement
        {
            get => _lastEditElement;
            set 
            {
                if (!AutoRemovining)
                {
                    _lastEditElement = value;
                    OnNotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Serializes row rebuilds in ItemsOnCollectionChanged.
        /// </summary>
        private readonly object _itemLockIobject = new object();

        /// <summary>
        /// Raised after an editor is added and before it gets focus, with the row Grid as sender,
        /// null column and row, and the edit element as editing element.
        /// </summary>
        public event EventHandler<DataGridPreparingCellForEditEventArgs> PreparingCellForEdit;

        /// <summary>
        /// Raised with action Commit whenever an editor closes, with the row Grid as sender, null
        /// column and row, and the edit element as editing element.
        /// </summary>
        public event EventHandler<DataGridCellEditEndingEventArgs> CellEditEnding;

        public VerticalDataGrid()
        {
            InitializeComponent();

            // This subscribes to the default collection, and the Items setter below removes that
            // subscription before installing the new collection.
            Items.CollectionChanged += ItemsOnCollectionChanged;
            // The property's default collection is one instance shared by every grid, so each
            // grid starts with its own.
            Items = new ObservableCollection<VerticalDataGridItem>();
        }

        /// <summary>
        /// The setter moves the CollectionChanged handler from the old collection to the new one,
        /// so only the current collection triggers rebuilds. Assigning does not itself rebuild the
        /// rows.
        /// </summary>
        internal ObservableCollection<VerticalDataGridItem> Items
        {
            get => (ObservableCollection<VerticalDataGridItem>)GetValue(ItemsProperty);
            set
            {
                Items.CollectionChanged -= ItemsOnCollectionChanged;
                SetValue(ItemsProperty, value);
                Items.CollectionChanged += ItemsOnCollectionChanged;
            }
        }

        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items", typeof(ObservableCollection<VerticalDataGridItem>), typeof(VerticalDataGrid), new PropertyMetadata(new ObservableCollection<VerticalDataGridItem>()));

        /// <summary>
        /// Fills columns 1 and 2 of a row Grid whose child 0 is the header. Without an edit
        /// element, it adds the display element and range label and stops. Otherwise the display
        /// element gets a MouseUp handler that swaps it for the editor. Every close path removes
        /// the editor and calls this method again, which rebuilds the display for that row.
        /// </summary>
        private void BuildDisplayItem(VerticalDataGridItem item, System.Windows.Controls.Panel host)
        {
            // Assumes the header is already child 0, as ItemsOnCollectionChanged adds it first. An
            // empty host would throw here.
            var lableItem = host.Children[0];
            object displayItem = item.DisplayElement.XamlClone();
            object rangeLabelItem = item.RangeLabel.XamlClone();

            // A row without an edit element gets no click handling.
            if (item.EditElement == null)
            {
                if (displayItem != null)
                {
                    Grid.SetColumn((UIElement)displayItem, 1);
                    host.Children.Add((UIElement)displayItem);
                    if (rangeLabelItem != null)
                    {
                        Grid.SetColumn((UIElement)rangeLabelItem, 2);
                        host.Children.Add((UIElement)rangeLabelItem);
                    }
                    host.InvalidateVisual();
                }
                return;
            }

            // Created once for this display element. Each editor close calls BuildDisplayItem
            // again, so the next click uses a newly built editor.
            object editItem = item.EditElement.XamlClone();
            ((UIElement)displayItem).MouseUp += (sender, args) =>
            {
                // The display element is removed rather than hidden, and the close handlers add a
                // rebuilt one back.
                host.Children.Remove((UIElement)displayItem);

                // A ComboBox editor commits when its drop-down closes, not when it loses focus.
                if (editItem is ComboBox comboBox)
                {
                    comboBox.DropDownClosed += (o, eventArgs) =>
                    {
                        LastItem = null;
                        LastHost = null;
                        LastEditElement = null;

                        CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));

                        host.Children.Remove(comboBox);
                        BuildDisplayItem(item, host);
                    };
                }
                else if (editItem is Grid grid)
                {
                    // For a Grid editor, each TextBox commits on focus loss. Each Button commits
                    // on click or focus loss, but only when ButtonClick is set. Other children get
                    // no handler.
                    foreach (var gridChild in grid.Children)
                    {
                        if (gridChild is TextBox textBox)
                        {
                            textBox.LostFocus += (s, a) =>
                            {
                                LastItem = null;
                                LastHost = null;
                                LastEditElement = null;

                                CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));

                                host.Children.Remove(grid);
                                BuildDisplayItem(item, host);
                            };
                        }

                        if (gridChild is Button button && 
                            item.ButtonClick != null)
                        {
                            button.Click += (o, eventArgs) =>
                            {
                                // ButtonClick runs before the tracking state is cleared and before
                                // CellEditEnding is raised.
                                item.ButtonClick();

                                LastItem = null;
                                LastHost = null;
                                LastEditElement = null;
                                CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));
                                host.Children.Remove(grid);
                                BuildDisplayItem(item, host);
                            };

                            button.LostFocus += (o, eventArgs) =>
                            {
                                LastHost = null;
                                LastEditElement = null;
                                LastItem = null;
                                CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));
                                host.Children.Remove(grid);
                                BuildDisplayItem(item, host);
                            };
                        }
                    }
                }
                else
                {
                    ((UIElement)editItem).LostFocus += (s, a) =>
                    {
                        // Any other editor type closes when it loses focus.
                        LastItem = null;
                        LastHost = null;
                        LastEditElement = null;

                        CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));

                        host.Children.Remove((UIElement)editItem);
                        BuildDisplayItem(item, host);
                    };
                }


                // If another row's editor is still open, it is committed and turned back into a
                // display before this one is shown. AutoRemovining blocks changes to the Last*
                // properties while that happens.
                if (LastEditElement != null)
                {
                    AutoRemovining = true;
                    var lastHost = LastHost;
                    var lastItemEditElement = LastEditElement;
                    VerticalDataGridItem lastItemEditItem = LastItem;
                    
                    CellEditEnding?.Invoke(lastHost, 
                        new DataGridCellEditEndingEventArgs(
                            null,
                            null, 
                            lastItemEditElement,
                            DataGridEditAction.Commit));
                    ((System.Windows.Controls.Panel)lastHost).Children.Remove((UIElement)lastItemEditElement);
                    // Rebuilding the previous row gives it a display element with its own click
                    // handler again.
                    BuildDisplayItem(lastItemEditItem, (System.Windows.Controls.Panel)lastHost);
                    // The Last* properties are not cleared here, because the assignments just
                    // below replace them with this row's editor.
                    AutoRemovining = false;
                }

                // The editor takes column 1, the slot the display element left.
                Grid.SetColumn((UIElement)editItem, 1);
                host.Children.Add((UIElement)editItem);

                PreparingCellForEdit?.Invoke(host, new DataGridPreparingCellForEditEventArgs(null, null, new RoutedEventArgs(), editItem as FrameworkElement));

                ((UIElement)editItem).Focus();

                // This editor is recorded as the open one only after any previous editor has been
                // closed above.
                LastItem = item;
                LastHost = host;
                LastEditElement = editItem as FrameworkElement;

                if (lableItem != null)
                {
                    // Clicking the header also commits and closes this row's editor. The handler
                    // is used once, and does nothing when that editor is already closed.
                    MouseButtonEventHandler headerMouseUp = null;
                    headerMouseUp = (s, a) =>
                    {
                        lableItem.MouseUp -= headerMouseUp;
                        if (!host.Children.Contains((UIElement)editItem))
                            return;
                        CellEditEnding?.Invoke(host, new DataGridCellEditEndingEventArgs(null, null, editItem as FrameworkElement, DataGridEditAction.Commit));
                        host.Children.Remove((UIElement)editItem);
                        BuildDisplayItem(item, host);
                        // On this path the tracking state is cleared after the rebuild. Since only
                        // one editor is open, it refers to this row.
                        LastItem = null;
                        LastHost = null;
                        LastEditElement = null;
                    };
                    lableItem.MouseUp += headerMouseUp;
                }

            };
            
            if (displayItem == null) return;
            // Initial display for an editable row, placed the same way as in the read-only case.
            Grid.SetColumn((UIElement)displayItem, 1);
            host.Children.Add((UIElement)displayItem);
            if (rangeLabelItem != null)
            {
                Grid.SetColumn((UIElement)rangeLabelItem, 2);
                host.Children.Add((UIElement)rangeLabelItem);
            }
            host.InvalidateVisual();
        }

        /// <summary>
        /// Any change to Items discards all rows and rebuilds them inside one new ListBox, whatever
        /// kind of change occurred. The work runs through ItemsGrid's dispatcher, so a change
        /// raised on another thread still updates the controls on the UI thread.
        /// </summary>
        private async void ItemsOnCollectionChanged(object o, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            await ItemsGrid.Dispatcher.InvokeAsync(() =>
            {
                lock (_itemLockIobject)
                {
                    // Clearing drops the previous ListBox. Header UIElements are reused below,
                    // while display and edit elements are rebuilt by BuildDisplayItem.
                    ItemsGrid.Children.Clear();

                    var listBox = new ListBox
                    {
                        BorderThickness = new Thickness(0)
                    };

                    foreach (var item in Items)
                    {
                        // Each row is a single 25 px high row with fixed columns: 200 px header,
                        // 200 px value and 150 px range label. BuildDisplayItem relies on these
                        // column indexes.
                        var itemRow = new Grid();

                        itemRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Pixel) });
                        itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Pixel) });
                        itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Pixel) });
                        itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150, GridUnitType.Pixel) });

                        // Null entries in Items produce no row.
                        if (item != null)
                        {
                            if (item.Header is UIElement headerItem)
                            {
                                // A header element is taken from the row of the previous rebuild.
                                (LogicalTreeHelper.GetParent(headerItem) as System.Windows.Controls.Panel)?.Children.Remove(headerItem);
                                // A WPF element can belong to only one panel at a time, so adding
                                // it without the removal above would throw.
                                itemRow.Children.Add(headerItem);
                                Grid.SetColumn(headerItem, 0);
                            }
                            else
                            {
                                // A null Header would throw here on ToString.
                                var header = new Label { Content = item.Header.ToString(), Cursor = System.Windows.Input.Cursors.Hand };
                                itemRow.Children.Add(header);
                                Grid.SetColumn(header, 0);
                            }

                            // The header must be added before this call, which reads it as host
                            // child 0.
                            BuildDisplayItem(item, itemRow);
                            listBox.Items.Add(itemRow);
                        }
                    }

                    ItemsGrid.Children.Add(listBox);
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by the Last* setters, and CallerMemberName fills in the property name, such as
        /// LastHost.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
