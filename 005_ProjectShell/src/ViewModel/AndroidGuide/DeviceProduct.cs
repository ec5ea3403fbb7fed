/*
 * Holds one device product's guide content: its type, optional default image, link and tip, and an
 * ordered list of step images that CreateList loads from the resource manager by key.
 */
using Module.Base.Model;
using Resource.Utilities;
using System.Collections.Generic;
using System.Windows.Media;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class DeviceProduct : ModelBase
    {
        public string ProductType { get; set; }

        public List<ImageSource> GuideSteps { get; private set; }

        public bool IsHasStep { get; set; }

        public ImageSource DefaultImage { get; set; }

        public string DefaultClickUrl { get; set; }

        public object DefaultTip { get; set; }

        internal void CreateList(string key)
        {
            // Tries resources named key plus 1 through 7 (key "abc" gives "abc1" to "abc7") and
            // stops at the first missing one, so steps stay contiguous; it appends without
            // clearing.
            for (int i = 1; i < 8; i++)
            {
                ImageSource image = ResourceManager.GetImageSourceValue($"{key}{i}");
                if (image == null)
                {
                    break;
                }

                GuideSteps.Add(image);
            }
        }

        public DeviceProduct()
        {
            GuideSteps = new List<System.Windows.Media.ImageSource>();
        }
    }
}
