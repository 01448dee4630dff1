namespace MMXSaveGameConverter.ViewModel
{
	/// <summary>
	/// What the save file says of itself, apart from the game's own header.
	/// </summary>
	internal sealed class SaveFileMeta
	{
		public string Name { get; }

		public SaveFileMeta(string name)
		{
			Name = name;
		}
	}
}
