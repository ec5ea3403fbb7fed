/*
 * Option and kind codes for media inspection. InfoFileOptions and MediaTypes use bit values,
 * StreamKind and InfoKind count upward from 0, and InfoOptions runs 0 to 3.
 */
using System;

namespace GarviVo.Converter.MediaInfo
{
    public enum InfoFileOptions
    {
        FileOption_Nothing  =0x00,
        FileOption_NoRecursive  =0x01,
        FileOption_CloseAll     =0x02,
        FileOption_Max          =0x04
    };



    public enum MediaTypes
    {
        None = 0x00,
        /// <summary>
        /// General is an alias sharing 0 with None, so it sets no stream bit.
        /// </summary>
        General = None,
        Audio = 0x01,
        Video = 0x02,
        /// <summary>
        /// This is a combined value: Audio 0x01 OR Video 0x02 gives 0x03.
        /// </summary>
        AudioAndVideo = Audio | Video,
        Photo = 0x04,
        Text = 0x08,
        Chapters = 0x10,
        MenuCount = 0x20
    };


    public enum StreamKind
    {
        General=0,
        Video=1,
        Audio=2,
        Text=3,
        Chapters=4,
        Image=5
    };



    public enum InfoKind
    {
        Name,
        Text,
        Measure,
        Options,
        NameText,
        MeasureText,
        Info,
        HowTo
    };



    public enum InfoOptions
    {
        ShowInInform = 0x00,
        Support = 0x01,
        ShowInSupported = 0x02,
        /// <summary>
        /// TypeOfValue is 0x03, the same number as Support OR ShowInSupported.
        /// </summary>
        TypeOfValue = 0x03
    };
}
