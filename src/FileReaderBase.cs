/*
 * Defines how one save format is read: Read opens a disposable state, and the other abstract
 * methods pull file meta, save meta, game data and screenshot from that state.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
	internal abstract class FileReaderBase
	{
		public abstract IReaderState Read();
		public abstract SaveFileMeta ReadFileMeta(IReaderState readerState);
		public abstract SaveGameMeta ReadSaveMeta(IReaderState readerState);
		public abstract SaveGame ReadSaveGame(IReaderState readerState, SaveGameMeta saveMeta);
		public abstract BitmapFrame ReadScreenshot(IReaderState readerState);

		public void SetMeta(SaveGameViewItem item)
		{
			using (IReaderState readerState = Read())
			{
				SaveFileMeta         fileMeta = ReadFileMeta(readerState);
				SaveGameMeta         saveMeta = ReadSaveMeta(readerState);
				// A save time in year 1, the year of DateTime.MinValue, is rejected as invalid
				// data, so the item is left unchanged.
				if (saveMeta.Time.Year == DateTime.MinValue.Year)
				{
					throw new InvalidDataException();
				}
				item.SetMeta(fileMeta, saveMeta);
			}
		}
	}
}
