/*
 * Loads the whole file into an XmlDocument when constructed and exposes its root element; Dispose
 * is empty because no stream stays open afterwards.
 */
using System.Xml;

namespace MMXSaveGameConverter
{
	internal sealed class XmlReadState : IReaderState
	{
		public readonly XmlDocument XmlDocument;
		public readonly XmlElement  XmlRoot;
		public          bool        FileMetaReaded;
		public          bool        SaveMetaReaded;
		public          bool        SaveGameReaded;
		public          bool        ScreenshotReaded;

		public XmlReadState(string fullPath)
		{
			XmlDocument = new XmlDocument();
			// With no resolver, external DTDs and entities the file references are not fetched.
			XmlDocument.XmlResolver = null;
			XmlDocument.Load(fullPath);
			XmlRoot     = XmlDocument.DocumentElement;
		}
		public void Dispose()
		{
		}
	}
}
