using CustomControls.Enum;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CustomControls.Controls.IElement
{
    /// <summary>
    /// The program's popup. With Placement set to Custom it stands where CPPlacement says, moved
    /// by CPMargin.
    /// </summary>
    public class IPopup : Popup
    {
        public IPopup()
        {
            CustomPopupPlacementCallback = PlacePopup;
        }

        public PlacementEnum CPPlacement { get; set; }

        public Thickness CPMargin { get; set; }

        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            // TopCenter: above the target, centred on it.
            Point point = new Point((targetSize.Width - popupSize.Width) / 2 + CPMargin.Left - CPMargin.Right,
                                    -popupSize.Height + CPMargin.Top - CPMargin.Bottom);
            return new[] { new CustomPopupPlacement(point, PopupPrimaryAxis.Horizontal) };
        }
    }
}
