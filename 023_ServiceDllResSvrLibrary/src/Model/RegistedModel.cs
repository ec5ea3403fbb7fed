namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// The user and machine a registration request is sent for.
    /// </summary>
    public class RegistedModel
    {
        public string Email { get; set; }
        public string OrderID { get; set; }
        public string MachineCode { get; set; }
        public string ClintID { get; set; }
        public string Platform { get; set; } = "Win";
    }
}
