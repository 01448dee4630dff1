namespace MMXSaveGameConverter
{
    public partial class App
    {
    }
}
