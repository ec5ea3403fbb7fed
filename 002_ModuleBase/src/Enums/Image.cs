namespace Module.Base.Enums
{
    /// <summary>
    /// Resource keys of the images that callers look up by enum (the name is the key).
    /// </summary>
    public enum Image
    {
        IMG_Manager_Device_Logo,
        IMG_Manager_Device_Logo_Disabled,
        IMG_Manager_AM_Logo,
        IMG_Manager_AM_Logo_Disabled,
        IMG_Manager_WhatsApp_Logo,
        IMG_Manager_WhatsApp_Logo_Disabled,
    }
}
