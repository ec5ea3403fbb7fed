// Stands in for Prism's DialogParameters (Prism is not served here).
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public class DialogParameters : ParametersBase, IDialogParameters
    {
        IEnumerable<string> IDialogParameters.Keys => Keys;
    }
}
