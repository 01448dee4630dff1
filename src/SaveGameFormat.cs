/*
 * Enumerates save kinds: Unknown plus one per recognized file extension.
 */
namespace MMXSaveGameConverter
{
    public enum SaveGameFormat
    {
        Unknown,
        Xml,
        Lgs,
        Sav,
        Save
    }
}
