namespace ResourcesBridge
{
    /// <summary>
    /// Names of the text resources (the language packs' keys) that code looks up by nameof.
    /// </summary>
    public static class ConstantString
    {
        public const string PromptWindow_Tranfering_Stop = nameof(PromptWindow_Tranfering_Stop);
        public const string SDCardRecvoer_Transmission_Title = nameof(SDCardRecvoer_Transmission_Title);
        public const string SDCardRecvoer_Transmission_Tip = nameof(SDCardRecvoer_Transmission_Tip);
        public const string SDCardRecvoer_Transmission_ProgressTip = nameof(SDCardRecvoer_Transmission_ProgressTip);
    }
}
