using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Media;

namespace Module.FeedBack.Models
{
    /// <summary>
    /// One file attached to a feedback: shown in the list with its remove and show-in-folder
    /// commands, and marked once the server took it.
    /// </summary>
    public class FeedBackModel : BindableBase
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public ImageSource FileImage { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand FindFileCommand { get; set; }

        public bool IsUploadSuccess { get; set; }
    }
}
