using System.Collections.Generic;
using Module.Base.Model.DataDisplayed.Data;

namespace Module.Extract.Tool
{
    /// <summary>
    /// Reads the contacts of the SIM card in a connected phone.
    /// </summary>
    public interface ISIMDataService
    {
        List<DataContact> QueryContact(string deviceNumber);
    }
}
