/*
 * Row model for the product list. IsSelected and isEnabel notify bindings when they change. The
 * other members are plain values filled in when a row is created.
 */
using Module.Base.Model;
using System.Collections.Generic;

namespace Module.Base.Activity.ViewModel
{
    public class ProductModel:ModelBase
    {
        bool isSelected;
        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value); }
        public int ProductID { get; set; }
        public List<string> FeatureCode { get; set; }
        public string OrderID { get; set; }
        public string LimitStr { get; set; }
        public string ExpiredTime { get; set; }
        bool _isenable;
        public bool isEnabel { get => _isenable; set => SetProperty(ref _isenable, value); }
    }
}
