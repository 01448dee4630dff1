/*
 * Shows the save games found by the collection in a list and keeps a detail view on the selected
 * entry. The constructor builds the collection on the dispatcher, and any failure there ends the
 * application. Dropped files are handed to the collection. When the selection changes, each entry
 * is told it was deselected or selected, and any entry that throws is taken out of the list. A
 * double click opens Explorer on the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MMXSaveGameConverter
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            SaveGameList.MouseDoubleClick += OnSaveGameListMouseDoubleClick;
            SaveGameList.SelectionChanged += OnSaveGameListSelectionChanged;
            SaveGameList.Drop += OnSaveGameListDrop;
            // Building the collection scans folders and starts watchers, so an error at this point
            // leaves no usable list and ends the process through Invoke.
            Invoke(() => SaveGameList.ItemsSource = new SaveGameViewItems(Dispatcher));
        }


        private void OnSaveGameListDrop(object sender, DragEventArgs e)
        {
            try
            {
                var items = (SaveGameViewItems) SaveGameList.ItemsSource;
                // Only file-list drops carry paths. The collection's TryAdd logs its own errors,
                // so this catch sees only errors from the cast or from reading the data.
                items.TryAdd((string[]) e.Data.GetData(DataFormats.FileDrop));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnSaveGameListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Entries whose OnDeselect or OnSelect throws are only gathered here. Removing an
            // entry from the bound collection can change the selection and raise this handler
            // again, so removal waits until both loops are done.
            var badItems = new HashSet<SaveGameViewItem>();
            try
            {
                foreach (var item in e.RemovedItems.Cast<SaveGameViewItem>())
                {
                    try
                    {
                        item.OnDeselect();
                    }
                    catch
                    {
                        badItems.Add(item);
                    }
                }

                foreach (var item in e.AddedItems.Cast<SaveGameViewItem>())
                {
                    try
                    {
                        item.OnSelect();
                        // With several added entries, the view ends on the last one. If that last
                        // entry throws, the view is cleared even though an earlier entry selected
                        // without error.
                        SaveGameView.DataContext = item;
                    }
                    catch
                    {
                        SaveGameView.DataContext = null;
                        badItems.Add(item);
                    }
                }

                foreach (var item in badItems)
                    ((SaveGameViewItems) SaveGameList.ItemsSource).Remove(item);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnSaveGameListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var selectedItem = SaveGameList.SelectedItem as SaveGameViewItem;
                if (selectedItem == null)
                    return;

                // Explorer's /select switch opens the containing folder with the file highlighted.
                // The path is quoted so that spaces in it survive.
                System.Diagnostics.Process.Start("explorer", string.Format("/select, \"{0}\"", selectedItem.FullPath));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Runs the action synchronously on the window's dispatcher. The event handlers above only
        /// report their errors, but an error here ends the process with exit code 1.
        /// </summary>
        private void Invoke(Action action)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString(), "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                    Environment.Exit(1);
                }
            });
        }
    }
}
