/*
 * Plain data holder for computer and device identity strings; license_code defaults to a dash.
 */
namespace Project.Shell.Utilities
{
    public class SubmitDataModel
    {
        public string computer_id;
        public string computer_os;
        public string device_id;
        public string device_model;
        public string device_os;
        public string license_code = "-";
    }
}
