using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
    /// <summary>
    /// One save in the list. The metadata is read when it is found; the save itself and its
    /// screenshot only while it is selected.
    /// </summary>
    internal sealed class SaveGameViewItem
    {
        public string FullPath { get; set; }
        public string Directory { get; set; }
        public string File { get; set; }
        public SaveGameFormat Format { get; set; }
        public FileReaderBase Reader { get; set; }

        public SaveFileMeta FileMeta { get; private set; }
        public SaveGameMeta SaveMeta { get; private set; }
        public SaveGame SaveGame { get; private set; }
        public BitmapFrame Screenshot { get; private set; }

        public void SetMeta(SaveFileMeta fileMeta, SaveGameMeta saveMeta)
        {
            FileMeta = fileMeta;
            SaveMeta = saveMeta;
        }

        /// <summary>
        /// Errors are let through: the window drops a save that can't be read.
        /// </summary>
        public void OnSelect()
        {
            using (var state = Reader.Read())
            {
                SaveGame = Reader.ReadSaveGame(state, SaveMeta);
                Screenshot = Reader.ReadScreenshot(state);
            }
        }

        public void OnDeselect()
        {
            SaveGame = null;
            Screenshot = null;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", FileMeta.Name, SaveMeta.Time);
        }
    }
}
