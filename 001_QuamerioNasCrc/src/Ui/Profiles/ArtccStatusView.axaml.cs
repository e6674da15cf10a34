/*
 * Avalonia user control whose constructor loads its companion XAML layout.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class ArtccStatusView : UserControl
{
   public ArtccStatusView()
   {
      this.InitializeComponent(true);
   }
}
