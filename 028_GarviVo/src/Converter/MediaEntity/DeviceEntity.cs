/*
 * Builds a fixed capability profile for one ZenteVanFamily value: the constructor records the
 * family, and Init fills in fifteen capability properties from a single switch. Each listed case
 * assigns every one of those fifteen: MPEG-4 and H.264 support with their video and audio bitrate
 * ceilings and audio formats, the screen size, the largest video frame size, and MP3/AAC support
 * with an overall audio bitrate ceiling. A family that no case lists leaves all of them at C#
 * defaults: false, zero and the zero value of MediaFormatEnum. Every property has a public setter,
 * so callers can overwrite any value after construction.
 */
using System;

namespace GarviVo.Converter.MediaEntity
{
    /// <summary>
    /// DeviceEntity
    /// </summary>
    public class DeviceEntity
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zenteVanFamily"></param>
        public DeviceEntity(ZenteVanFamily zenteVanFamily)
        {
            // The family is stored before Init runs, so ZenteVanFamilyType is already set when the
            // capability table is filled in.
            ZenteVanFamilyType = zenteVanFamily;

            // Init takes the family as a parameter that happens to share the property's name;
            // inside Init that name means the parameter, which holds the value just stored, so
            // both read the same family.
            Init(ZenteVanFamilyType);
        }
        #endregion

        #region Init
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="ZenteVanFamilyType"></param>
        private void Init(ZenteVanFamily ZenteVanFamilyType)
        {
            // The switch has no default branch, so an enum value missing from every case gets no
            // assignments at all and reads as a device with no video, no MP3, no AAC and zero
            // limits. Cases are grouped with stacked labels, so editing a value inside a group
            // changes it for every label in that group.
            switch (ZenteVanFamilyType)
            {
                // Audio-only profile: both video codecs off with zero bitrates and Unknown audio
                // formats, and all four size properties 0, so here 0 means no screen and no video
                // rather than a real size. Only MP3 is on, capped at 320000 (320 kbit/s in the
                // bits-per-second reading used further down); zenteVan_Shuffle_Gen1 gets identical
                // values.
                case ZenteVanFamily.zenteVan_Gen1_Gen2:
                case ZenteVanFamily.zenteVan_Gen3:
                    IsSupportMPEG4 = false;
                    MPEG4VideoMaxBitrate = 0;
                    MPEG4AudioFormat = MediaFormatEnum.Unknown;
                    MPEG4AudioMaxBitrate = 0;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.Unknown;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 0;
                    ScreenHeight = 0;
                    VideoMaxWidth = 0;
                    VideoMaxHeight = 0;

                    // IsSupportMP3 is true and AudioMaxBitrate is 320000 in every case of this
                    // switch, so those two values do not vary among listed families.
                    IsSupportMP3 = true;
                    IsSupportAAC = false;
                    AudioMaxBitrate = 320000;
                    break;

                // Same as the group above except IsSupportAAC is true; the zenteVan_Nano_Gen6 and
                // Shuffle_Gen2 to Gen4 group further down gets exactly these values too.
                case ZenteVanFamily.zenteVan_Mini:
                case ZenteVanFamily.zenteVan_Gen4:
                case ZenteVanFamily.zenteVan_Gen4_2:
                case ZenteVanFamily.zenteVan_Nano_Gen1:
                case ZenteVanFamily.zenteVan_Nano_Gen2:
                    IsSupportMPEG4 = false;
                    MPEG4VideoMaxBitrate = 0;
                    MPEG4AudioFormat = MediaFormatEnum.Unknown;
                    MPEG4AudioMaxBitrate = 0;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.Unknown;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 0;
                    ScreenHeight = 0;
                    VideoMaxWidth = 0;
                    VideoMaxHeight = 0;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // First profile with video. MPEG-4 is capped at 2500000 (2.5 Mbit/s) with AAC
                // audio at 160000, and every case that enables MPEG-4 uses those same values.
                // H.264 here is limited to 768000, the lowest H.264 ceiling in the switch.
                case ZenteVanFamily.zenteVan_Gen5:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 768000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    // Screen size and largest accepted video size are separate values: a 320x240
                    // screen takes video up to 800x600, both 4:3 (320/240 = 800/600 = 4/3), so a
                    // frame bigger than the screen is still within limits while it fits
                    // VideoMaxWidth by VideoMaxHeight.
                    ScreenWidth = 320;
                    ScreenHeight = 240;
                    VideoMaxWidth = 800;
                    VideoMaxHeight = 600;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // This is the same as zenteVan_Gen5 except that the H.264 video ceiling is 1500000
                // instead of 768000.
                case ZenteVanFamily.zenteVan_Classic:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 1500000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 320;
                    ScreenHeight = 240;
                    VideoMaxWidth = 800;
                    VideoMaxHeight = 600;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Same as zenteVan_Gen5 apart from H264VideoMaxBitrate, which here equals the
                // MPEG-4 ceiling of 2500000 instead of 768000.
                case ZenteVanFamily.zenteVan_Nano_Gen4:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 2500000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 320;
                    ScreenHeight = 240;
                    VideoMaxWidth = 800;
                    VideoMaxHeight = 600;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Video is MPEG-4 only: the H.264 fields get false, 0, Unknown and 0, while the
                // screen and video sizes match zenteVan_Nano_Gen4.
                case ZenteVanFamily.zenteVan_Nano_Gen3:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.Unknown;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 320;
                    ScreenHeight = 240;
                    VideoMaxWidth = 800;
                    VideoMaxHeight = 600;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Codec and audio values match zenteVan_Nano_Gen4; only the sizes differ, with a
                // 376x240 screen and video up to 768x576.
                case ZenteVanFamily.zenteVan_Nano_Gen5:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 2500000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 376;
                    ScreenHeight = 240;
                    VideoMaxWidth = 768;
                    VideoMaxHeight = 576;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Also matches zenteVan_Nano_Gen4 apart from sizes: a 432x240 screen with video up
                // to 720x576, so among the Nano cases with video this one pairs the widest screen
                // with the narrowest video limit.
                case ZenteVanFamily.zenteVan_Nano_Gen7:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 2500000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 432;
                    ScreenHeight = 240;
                    VideoMaxWidth = 720;
                    VideoMaxHeight = 576;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Audio-only like the zenteVan_Mini group: no video codec, all four sizes 0, and
                // both MP3 and AAC enabled.
                case ZenteVanFamily.zenteVan_Nano_Gen6:
                case ZenteVanFamily.zenteVan_Shuffle_Gen2:
                case ZenteVanFamily.zenteVan_Shuffle_Gen3:
                case ZenteVanFamily.zenteVan_Shuffle_Gen4:
                    IsSupportMPEG4 = false;
                    MPEG4VideoMaxBitrate = 0;
                    MPEG4AudioFormat = MediaFormatEnum.Unknown;
                    MPEG4AudioMaxBitrate = 0;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.Unknown;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 0;
                    ScreenHeight = 0;
                    VideoMaxWidth = 0;
                    VideoMaxHeight = 0;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Matches the zenteVan_Gen1_Gen2 group: AAC is off, so MP3 is the only audio
                // format enabled for this family.
                case ZenteVanFamily.zenteVan_Shuffle_Gen1:
                    IsSupportMPEG4 = false;
                    MPEG4VideoMaxBitrate = 0;
                    MPEG4AudioFormat = MediaFormatEnum.Unknown;
                    MPEG4AudioMaxBitrate = 0;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.Unknown;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 0;
                    ScreenHeight = 0;
                    VideoMaxWidth = 0;
                    VideoMaxHeight = 0;

                    IsSupportMP3 = true;
                    IsSupportAAC = false;
                    AudioMaxBitrate = 320000;
                    break;

                // MPEG-4 only, with a 480x320 screen and video up to 640x480. H264AudioFormat
                // holds AAC here even though IsSupportH264 is false and the H.264 bitrates are 0,
                // so only the flag tells whether H.264 is enabled.
                case ZenteVanFamily.zenteVan_Touch_1:
                case ZenteVanFamily.zenteVan_Touch_2:
                case ZenteVanFamily.zenteVan_Touch_3:
                case ZenteVanFamily.iPhone_3G:
                case ZenteVanFamily.iPhone_3GS:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = false;
                    H264VideoMaxBitrate = 0;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 0;

                    ScreenWidth = 480;
                    ScreenHeight = 320;
                    VideoMaxWidth = 640;
                    VideoMaxHeight = 480;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Same sizes and MPEG-4 values as the group above, but with H.264 enabled at
                // 1500000, the same H.264 ceiling as zenteVan_Classic.
                case ZenteVanFamily.iPhone:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 1500000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 480;
                    ScreenHeight = 320;
                    VideoMaxWidth = 640;
                    VideoMaxHeight = 480;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // The video limit rises to 1920x1080 (16:9) against a 960x640 screen, while the
                // MPEG-4 values stay at 2500000 video and 160000 audio.
                case ZenteVanFamily.zenteVan_Touch_4:
                case ZenteVanFamily.iPhone_4:
                case ZenteVanFamily.iPhone_4S:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    // 31192000 bits per second is about 31.2 Mbit/s. The same value is used by
                    // every later iPhone, zenteVan Touch and iPad case.
                    H264VideoMaxBitrate = 31192000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 960;
                    ScreenHeight = 640;
                    VideoMaxWidth = 1920;
                    VideoMaxHeight = 1080;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Differs from the group above only in sizes: a 1136x640 screen and a video limit
                // of 1920x1280 (3:2, since 1920/1280 = 1.5) instead of 1920x1080.
                case ZenteVanFamily.zenteVan_Touch_5:
                case ZenteVanFamily.zenteVan_Touch_6:
                case ZenteVanFamily.zenteVan_Touch_7:
                case ZenteVanFamily.iPhone_5:
                case ZenteVanFamily.iPhone_5C:
                case ZenteVanFamily.iPhone_5S:
                case ZenteVanFamily.iPhone_6:
                case ZenteVanFamily.iPhone_6_Plus:
                case ZenteVanFamily.iPhone_6S:
                case ZenteVanFamily.iPhone_6S_Plus:
                case ZenteVanFamily.iPhone_SE:
                case ZenteVanFamily.iPhone_7:
                case ZenteVanFamily.iPhone_7_Plus:
                case ZenteVanFamily.iPhone_8:
                case ZenteVanFamily.iPhone_8_Plus:
                case ZenteVanFamily.iPhone_X:
                case ZenteVanFamily.iPhone_XR:
                case ZenteVanFamily.iPhone_XS:
                case ZenteVanFamily.iPhone_XS_Max:
                case ZenteVanFamily.iPhone_11:
                case ZenteVanFamily.iPhone_11_Pro:
                case ZenteVanFamily.iPhone_11_Pro_Max:
                case ZenteVanFamily.iPhone_SE_GEN2:
                case ZenteVanFamily.iPhone_12_Mini:
                case ZenteVanFamily.iPhone_12:
                case ZenteVanFamily.iPhone_12_Pro:
                case ZenteVanFamily.iPhone_12_Pro_Max:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 31192000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 1136;
                    ScreenHeight = 640;
                    VideoMaxWidth = 1920;
                    VideoMaxHeight = 1280;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // Codec and audio values match the two groups above; the screen is 1024x768 (4:3)
                // while the video limit stays 1920x1280.
                case ZenteVanFamily.iPad_1:
                case ZenteVanFamily.iPad_2:
                case ZenteVanFamily.iPad_mini:
                case ZenteVanFamily.iPad_mini_2:
                case ZenteVanFamily.iPad_mini_3:
                case ZenteVanFamily.iPad_mini_4:
                case ZenteVanFamily.iPad_mini_5:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 31192000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 1024;
                    ScreenHeight = 768;
                    VideoMaxWidth = 1920;
                    VideoMaxHeight = 1280;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;

                // The 2048x1536 screen is larger than the 1920x1280 video limit in both
                // dimensions, so ScreenWidth and ScreenHeight cannot serve as an upper bound for
                // video size here; the VideoMax pair holds the smaller values.
                case ZenteVanFamily.The_New_iPad:
                case ZenteVanFamily.iPad_4:
                case ZenteVanFamily.iPad_Air:
                case ZenteVanFamily.iPad_Air2:
                case ZenteVanFamily.iPad_Air3:
                case ZenteVanFamily.iPad_Air4:
                case ZenteVanFamily.iPad_5:
                case ZenteVanFamily.iPad_6:
                case ZenteVanFamily.iPad_7:
                case ZenteVanFamily.iPad_8:
                case ZenteVanFamily.iPad_Pro_12_9_GEN1:
                case ZenteVanFamily.iPad_Pro_9_7_GEN1:
                case ZenteVanFamily.iPad_Pro_12_9_GEN2:
                case ZenteVanFamily.iPad_Pro_10_5_GEN2:
                case ZenteVanFamily.iPad_Pro_12_9_GEN3:
                case ZenteVanFamily.iPad_Pro_11_GEN3:
                    IsSupportMPEG4 = true;
                    MPEG4VideoMaxBitrate = 2500000;
                    MPEG4AudioFormat = MediaFormatEnum.AAC;
                    MPEG4AudioMaxBitrate = 160000;

                    IsSupportH264 = true;
                    H264VideoMaxBitrate = 31192000;
                    H264AudioFormat = MediaFormatEnum.AAC;
                    H264AudioMaxBitrate = 160000;

                    ScreenWidth = 2048;
                    ScreenHeight = 1536;
                    VideoMaxWidth = 1920;
                    VideoMaxHeight = 1280;

                    IsSupportMP3 = true;
                    IsSupportAAC = true;
                    AudioMaxBitrate = 320000;
                    break;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Plain backing fields, one per property, with no validation; bitrates are long and sizes
        /// int. Capability fields only receive values through Init or the public setters.
        /// </summary>
        private ZenteVanFamily _zenteVanFamilyType;
        private bool _isSupportMPEG4;
        private long _MPEG4VideoMaxBitrate;
        private MediaFormatEnum _MPEG4AudioFormat;
        private long _MPEG4AudioMaxBitrate;

        private bool _isSupportH264;
        private long _H264VideoMaxBitrate;
        private MediaFormatEnum _H264AudioFormat;
        private long _H264AudioMaxBitrate;

        private int _screenWidth;
        private int _screenHeight;
        private int _videoMaxWidth;
        private int _videoMaxHeight;

        private bool _isSupportMP3;
        private bool _isSupportAAC;
        private long _audioMaxBitrate;

        /// <summary>
        /// ZenteVanFamilyType
        /// </summary>
        public ZenteVanFamily ZenteVanFamilyType
        {
            get { return _zenteVanFamilyType; }
            // Assigning a new family after construction only replaces this field; Init does not
            // run again, so the capability properties keep the values chosen for the family given
            // to the constructor.
            set { _zenteVanFamilyType = value; }
        }

        /// <summary>
        /// IsSupportMPEG4
        /// </summary>
        public bool IsSupportMPEG4
        {
            get { return _isSupportMPEG4; }
            set { _isSupportMPEG4 = value; }
        }

        /// <summary>
        /// MPEG4VideoMaxBitrate
        /// </summary>
        public long MPEG4VideoMaxBitrate
        {
            get { return _MPEG4VideoMaxBitrate; }
            set { _MPEG4VideoMaxBitrate = value; }
        }

        /// <summary>
        /// MPEG4AudioFormat
        /// </summary>
        public MediaFormatEnum MPEG4AudioFormat
        {
            get { return _MPEG4AudioFormat; }
            set { _MPEG4AudioFormat = value; }
        }

        /// <summary>
        /// MPEG4AudioMaxBitrate
        /// </summary>
        public long MPEG4AudioMaxBitrate
        {
            get { return _MPEG4AudioMaxBitrate; }
            set { _MPEG4AudioMaxBitrate = value; }
        }

        /// <summary>
        /// IsSupportH264
        /// </summary>
        public bool IsSupportH264
        {
            get { return _isSupportH264; }
            set { _isSupportH264 = value; }
        }

        /// <summary>
        /// H264VideoMaxBitrate
        /// </summary>
        public long H264VideoMaxBitrate
        {
            get { return _H264VideoMaxBitrate; }
            set { _H264VideoMaxBitrate = value; }
        }

        /// <summary>
        /// H264AudioFormat
        /// </summary>
        public MediaFormatEnum H264AudioFormat
        {
            get { return _H264AudioFormat; }
            set { _H264AudioFormat = value; }
        }

        /// <summary>
        /// H264AudioMaxBitrate
        /// </summary>
        public long H264AudioMaxBitrate
        {
            get { return _H264AudioMaxBitrate; }
            set { _H264AudioMaxBitrate = value; }
        }

        /// <summary>
        /// ScreenWidth
        /// </summary>
        public int ScreenWidth
        {
            get { return _screenWidth; }
            // ScreenWidth and ScreenHeight are 0 for the audio-only families and for unlisted
            // ones, so code that divides by them or derives an aspect ratio has to handle zero.
            set { _screenWidth = value; }
        }

        /// <summary>
        /// ScreenHeight
        /// </summary>
        public int ScreenHeight
        {
            get { return _screenHeight; }
            set { _screenHeight = value; }
        }

        /// <summary>
        /// VideoMaxWidth
        /// </summary>
        public int VideoMaxWidth
        {
            // VideoMaxWidth and VideoMaxHeight are likewise 0 wherever neither video codec is
            // enabled.
            get { return _videoMaxWidth; }
            set { _videoMaxWidth = value; }
        }

        /// <summary>
        /// VideoMaxHeight
        /// </summary>
        public int VideoMaxHeight
        {
            get { return _videoMaxHeight; }
            set { _videoMaxHeight = value; }
        }

        /// <summary>
        /// IsSupportMP3
        /// </summary>
        public bool IsSupportMP3
        {
            get { return _isSupportMP3; }
            set { _isSupportMP3 = value; }
        }

        /// <summary>
        /// IsSupportAAC
        /// </summary>
        public bool IsSupportAAC
        {
            get { return _isSupportAAC; }
            set { _isSupportAAC = value; }
        }

        /// <summary>
        /// AudioMaxBitrate
        /// </summary>
        public long AudioMaxBitrate
        {
            // 320000 for every listed family and 0 for any family the switch does not list.
            get { return _audioMaxBitrate; }
            set { _audioMaxBitrate = value; }
        }
        #endregion
    }
}
