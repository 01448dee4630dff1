/*
 * Builds a list of save games from fixed launcher and game folders, then keeps that list in step
 * with the file system. Construction gathers the folders that exist and lists each folder's files
 * by extension. Each recognized file becomes an entry whose format-specific reader fills in its
 * metadata. Every folder that could be listed gets a FileSystemWatcher, and its create, delete and
 * rename events add or remove entries. Because the list is bound to the window, changes to it go
 * through the dispatcher. Errors are written to standard error rather than thrown, so one bad file
 * or folder does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MMXSaveGameConverter
{
    internal sealed class SaveGameViewItems : ObservableCollection<SaveGameViewItem>, IDisposable
    {
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Every watcher from StartWatcher is registered here, and Dispose hands them all to this
        /// stack.
        /// </summary>
        private readonly DisposableStack _disposables = new DisposableStack();


        public SaveGameViewItems(Dispatcher dispatcher)
        {
            try
            {
                _dispatcher = dispatcher;
                Initialize();
            }
            catch
            {
                // If scanning throws, the watchers started so far are handed to Dispose before the
                // exception is rethrown.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }


        private void Initialize()
        {
            // The set drops repeats, so a folder reached by two routes is scanned and watched only
            // once.
            var directories = GetDirectories();
            foreach (var directory in directories)
                GetSaves(directory);
        }


        private DirectoriesSet GetDirectories()
        {
            var directories = new DirectoriesSet();

            try
            {
                // Each subfolder of the launcher's savegames folder is treated as a per-user
                // folder. Its 401 and 403 children are candidates, kept only if they exist. If
                // this part fails, the failure is logged and the fixed folders below are still
                // added.
                var ubisoftPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Ubisoft", @"Ubisoft Game Launcher", @"savegames");
                if (Directory.Exists(ubisoftPath))
                {
                    var directoryGuids = Directory.GetDirectories(ubisoftPath);
                    foreach (var guidDirectory in directoryGuids)
                    {
                        directories.Add(Path.Combine(guidDirectory, @"401"));
                        directories.Add(Path.Combine(guidDirectory, @"403"));
                    }
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }

            // Each path is built inside a lambda, so an error while building one path is logged
            // without losing the others.
            directories.Add(() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Orbit", @"401", @"RLD!"));
            directories.Add(() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Orbit", @"403", @"RLD!"));
            directories.Add(() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"MightAndMagicXLegacy"));

            return directories;
        }

        public void GetSaves(string dir)
        {
            try
            {
                // If the folder cannot be listed, control jumps to the catch, and no watcher is
                // started for that folder.
                var files = Directory.GetFiles(dir);
                StartWatcher(dir);
                foreach (var file in files)
                {
                    // Files with other extensions get null and are skipped.
                    var format = GetSaveFormat(file);
                    if (format != null)
                        GetSave(file, format.Value);
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }

        /// <summary>
        /// Dropped files take the same path as files created in a watched folder: they are filtered
        /// by extension and delayed, and a file that is already listed is not added again.
        /// </summary>
        public void TryAdd(string[] files)
        {
            try
            {
                // Each path is split into folder and name so that the handler's e.FullPath
                // rebuilds the same full path.
                foreach (var file in files)
                    OnFileCreated(this, new FileSystemEventArgs(WatcherChangeTypes.Created, Path.GetDirectoryName(file), Path.GetFileName(file)));
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }


        private void GetSave(string fullPath, SaveGameFormat format)
        {
            try
            {
                // The file may have vanished since it was listed or reported. Throwing here keeps
                // a missing file out of the list; the exception is only logged.
                if (!File.Exists(fullPath))
                    throw new FileNotFoundException(fullPath);

                // File is the name without its extension: for saves\slot1.lgs, Directory is saves
                // and File is slot1.
                var item = new SaveGameViewItem
                {
                    FullPath  = fullPath,
                    Directory = Path.GetDirectoryName(fullPath),
                    File      = Path.GetFileNameWithoutExtension(fullPath),
                    Format    = format
                };

                // The default branch is reached only for Unknown, because GetSaveFormat never
                // returns it. The throw is caught below, so such a file is only logged.
                switch (format)
                {
                    case SaveGameFormat.Xml:
                        FromXml(item);
                        break;
                    case SaveGameFormat.Lgs:
                        FromLgs(item);
                        break;
                    case SaveGameFormat.Sav:
                        FromSav(item);
                        break;
                    case SaveGameFormat.Save:
                        FromSave(item);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(format));
                }

                // An item whose reader constructor or SetMeta throws never reaches this line, so
                // it is never listed.
                Add(item);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }

        /// <summary>
        /// The four From methods differ only in the reader type. The reader is stored on the item
        /// before SetMeta fills in the item's metadata.
        /// </summary>
        private void FromXml(SaveGameViewItem item)
        {
            item.Reader = new XmlFileReader(item.FullPath);
            item.Reader.SetMeta(item);
        }

        private void FromLgs(SaveGameViewItem item)
        {
            item.Reader = new LgsFileReader(item.FullPath);
            item.Reader.SetMeta(item);
        }

        private void FromSav(SaveGameViewItem item)
        {
            item.Reader = new SavFileReader(item.FullPath);
            item.Reader.SetMeta(item);
        }

        private void FromSave(SaveGameViewItem item)
        {
            item.Reader = new SaveFileReader(item.FullPath);
            item.Reader.SetMeta(item);
        }


        private void StartWatcher(string dir)
        {
            try
            {
                // The watcher covers only this folder, not its subfolders, and it reports every
                // file. Its events arrive on pool threads, which is why the handlers go through
                // the dispatcher.
                var watcher = _disposables.Add(new FileSystemWatcher(dir));
                watcher.Created += OnFileCreated;
                watcher.Deleted += OnFileDeleted;
                watcher.Renamed += OnFileRenamed;
                // Events start only after all three handlers are attached.
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
            }
        }

        /// <summary>
        /// The waiting runs on a pool thread, so the window stays responsive. The collection is bound
        /// to the list, so it is changed only on the dispatcher thread. The file is tried up to 5
        /// times, 2 s apart. It is listed only once it can be opened exclusively, and only if it is
        /// not listed yet. If it is still locked after about 10 s, it is dropped without a message.
        /// </summary>
        private void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    // The extension check comes before any waiting, so other files never hold a
                    // pool thread.
                    var saveType = GetSaveFormat(e.FullPath);
                    if (saveType == null)
                        return;

                    const int tries = 5;
                    for (var i = 0; i < tries; i++)
                    {
                        // The sleep comes before the first try, so even a file that is ready at
                        // once shows up about 2 s after it is created or dropped.
                        Thread.Sleep(2000);
                        try
                        {
                            // FileShare.None makes the open fail with an IOException while another
                            // process still has the file open. The empty block closes it again at
                            // once. Other errors, such as denied access, skip the remaining tries
                            // through the outer catch.
                            using (File.Open(e.FullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }

                            // The check and the Add both run on the dispatcher, where every other
                            // change to the collection runs, so no other change can come between
                            // them.
                            _dispatcher.Invoke(() =>
                            {
                                if (FindItem(e.FullPath) == null)
                                    GetSave(e.FullPath, saveType.Value);
                            });
                            return;
                        }
                        catch (IOException)
                        {
                            continue;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            });
        }

        private void OnFileDeleted(object sender, FileSystemEventArgs e)
        {
            // Invoke blocks the watcher's thread until the removal is done on the dispatcher.
            _dispatcher.Invoke(() =>
            {
                try
                {
                    var saveType = GetSaveFormat(e.FullPath);
                    if (saveType == null)
                        return;

                    // Only the first matching entry is removed.
                    var file = FindItem(e.FullPath);
                    if (file == null)
                        return;

                    Remove(file);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            });
        }

        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            _dispatcher.Invoke(() =>
            {
                try
                {
                    // A rename is handled only when the old name had a save extension. Renaming a
                    // file from any other extension is ignored here.
                    var oldSaveType = GetSaveFormat(e.OldFullPath);
                    if (oldSaveType == null)
                        return;

                    // The removal runs inline because this already runs on the dispatcher thread;
                    // the new name is then waited for like a created file. A new name without a
                    // save extension only removes the entry.
                    OnFileDeleted(sender, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.GetDirectoryName(e.OldFullPath) ?? string.Empty, e.OldName));
                    // OnFileCreated returns as soon as its task is queued, so the dispatcher is
                    // not held during the waits of up to 10 s.
                    OnFileCreated(sender, new FileSystemEventArgs(WatcherChangeTypes.Created, Path.GetDirectoryName(e.FullPath) ?? string.Empty, e.Name));
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            });
        }


        /// <summary>
        /// Paths are compared ignoring case. The first matching entry is returned, or null.
        /// </summary>
        private SaveGameViewItem FindItem(string fullPath)
        {
            // A linear scan over the entries, so each lookup grows with the number of listed
            // saves.
            return Items.FirstOrDefault(view => string.Equals(view.FullPath, fullPath, StringComparison.InvariantCultureIgnoreCase));
        }


        private static SaveGameFormat? GetSaveFormat(string file)
        {
            // Lower-casing makes the match ignore case: SLOT1.LGS gives .lgs and so Lgs. A name
            // without an extension gives an empty string and null.
            var extension = (Path.GetExtension(file) ?? string.Empty).ToLower();
            switch (extension)
            {
                case ".lgs": return SaveGameFormat.Lgs;
                case ".sav": return SaveGameFormat.Sav;
                case ".save": return SaveGameFormat.Save;
                case ".xml": return SaveGameFormat.Xml;
                default: return null;
            }
        }


        /// <summary>
        /// Collects candidate save folders, keeping only those that exist and each of them once.
        /// Paths are compared case-sensitively by the default string comparer.
        /// </summary>
        private sealed class DirectoriesSet : IEnumerable<string>
        {
            private readonly HashSet<string> _set = new HashSet<string>();

            public void Add(string path)
            {
                // Existence is checked only once, here. A folder removed later fails in GetSaves,
                // where the error is logged.
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                    return;

                _set.Add(path);
            }

            /// <summary>
            /// The path is built here rather than by the caller, so an exception from building it
            /// is logged and that path is skipped.
            /// </summary>
            public void Add(Func<string> func)
            {
                try
                {
                    Add(func());
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            }

            public IEnumerator<string> GetEnumerator()
            {
                // Enumeration follows the HashSet's own order, which need not match the order of
                // the calls to Add.
                return _set.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
