namespace calriVio.HttpLib
{
    /// <summary>
    /// What a server answered: the status name (for example "OK") and the body text.
    /// </summary>
    public class HttpResponse
    {
        public string ResponseCode { get; set; }

        public string ResponseBody { get; set; }

        /// <summary>
        /// The body is read in full when the answer arrives, so nothing is left open.
        /// </summary>
        public void Close()
        {
        }
    }
}
