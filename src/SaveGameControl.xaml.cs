/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
namespace MMXSaveGameConverter
{
    public partial class SaveGameControl
    {
        public SaveGameControl()
        {
            InitializeComponent();
        }
    }
}
