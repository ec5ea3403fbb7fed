/*
 * Holds one brand's logos, click command, default flag and product list; BrandTypes starts empty
 * and can be filled but not replaced from outside.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class DeviceBrand
    {
        public ImageSource Logo { get; set; }
        public ImageSource LogoSmall { get; set; }

        public List<DeviceProduct> BrandTypes { get; private set; }
        public bool IsDefault { get; set; }

        public ICommand CommandClick { get; set; }

        public DeviceBrand()
        {
            BrandTypes = new List<DeviceProduct>();
        }


    }
}
