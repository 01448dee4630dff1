/*
 * Reads a .save stream: a name string, then the same parts as a .sav. Every game data method goes
 * through SkipFileMeta, so the name is consumed before GameDataReader reads the header. After
 * that, the shared flags let later parts be read without the earlier ones.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// A .save file holds a file-meta header, string Name, then exactly what a .sav holds.
	/// </summary>
	internal sealed class SaveFileReader : FileReaderBase
	{
		readonly string _fullPath;

		public SaveFileReader(string fullPath)
		{
			_fullPath = fullPath;
		}

		public override IReaderState Read()
		{
			return new SaveReadState(_fullPath);
		}

		/// <summary>
		/// BinaryReader.ReadString reads a 7-bit encoded length prefix, then that many UTF-8 bytes.
		/// For example, "Before the dragon" is stored as the length byte 17 followed by 17 bytes.
		/// </summary>
		public override SaveFileMeta ReadFileMeta(IReaderState readerState)
		{
			var state = (SaveReadState) readerState;
			state.FileMetaReaded = true;
			// Not disposed: the reader state owns the stream.
			return new SaveFileMeta(new BinaryReader(state.SaveInput).ReadString());
		}

		public override SaveGameMeta ReadSaveMeta(IReaderState readerState)
		{
			var state = SkipFileMeta(readerState);
			return GameDataReader.ReadSaveMeta(state.SaveInput, ref state.SaveMetaReaded);
		}

		public override SaveGame ReadSaveGame(IReaderState readerState, SaveGameMeta saveMeta)
		{
			var state = SkipFileMeta(readerState);
			return GameDataReader.ReadSaveGame(state.SaveInput, ref state.SaveMetaReaded, ref state.SaveGameReaded, saveMeta);
		}

		public override BitmapFrame ReadScreenshot(IReaderState readerState)
		{
			var state = SkipFileMeta(readerState);
			return GameDataReader.ReadScreenshot(state.SaveInput, ref state.SaveMetaReaded, ref state.SaveGameReaded, ref state.ScreenshotReaded);
		}

		/// <summary>
		/// Reads the name only if it hasn't been read yet; without this, the header read would
		/// start inside the name's bytes.
		/// </summary>
		SaveReadState SkipFileMeta(IReaderState readerState)
		{
			var state = (SaveReadState) readerState;
			if (!state.FileMetaReaded)
			{
				ReadFileMeta(state);
			}
			return state;
		}
	}
}
