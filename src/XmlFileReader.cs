using System;
using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// An .xml file has the root element SaveGame with the attribute Name and the children Data
	/// (Base64 of the game save data) and Screenshot (Base64 of the PNG).
	/// </summary>
	internal sealed class XmlFileReader : FileReaderBase
	{
		readonly string _fullPath;

		public XmlFileReader(string fullPath)
		{
			_fullPath = fullPath;
		}

		public override IReaderState Read()
		{
			return new XmlReadState(_fullPath);
		}

		public override SaveFileMeta ReadFileMeta(IReaderState readerState)
		{
			var state = (XmlReadState) readerState;
			state.FileMetaReaded = true;
			return new SaveFileMeta(state.XmlRoot.GetAttribute("Name"));
		}

		public override SaveGameMeta ReadSaveMeta(IReaderState readerState)
		{
			var state = (XmlReadState) readerState;
			return GameDataReader.ReadSaveMeta(ReadBase64(state, "Data"), ref state.SaveMetaReaded);
		}

		public override SaveGame ReadSaveGame(IReaderState readerState, SaveGameMeta saveMeta)
		{
			var state = (XmlReadState) readerState;
			// Each element is decoded anew, so the header in front of the body is not read yet.
			var saveMetaReaded = false;
			return GameDataReader.ReadSaveGame(ReadBase64(state, "Data"), ref saveMetaReaded, ref state.SaveGameReaded, saveMeta);
		}

		public override BitmapFrame ReadScreenshot(IReaderState readerState)
		{
			var state = (XmlReadState) readerState;
			state.ScreenshotReaded = true;
			return GameDataReader.ReadPng(ReadBase64(state, "Screenshot"));
		}

		static Stream ReadBase64(XmlReadState state, string element)
		{
			return new MemoryStream(Convert.FromBase64String(state.XmlRoot[element].InnerText));
		}
	}
}
