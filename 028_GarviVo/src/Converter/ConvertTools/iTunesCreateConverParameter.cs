/*
 * Builds an encoder parameter string for a media file, using limits from a device entity built
 * from ZenteVanFamily.iPhone_7. The public method probes the file, picks target formats and
 * quality from the ringtone flag and media type, and hands them to a private overload that calls
 * MediaEncoding.CreateParams. For video, CalculateMediaSize derives a frame size that fits the
 * device screen. GetMediaInfo asks MediaInfoTool first and, when the result is missing fields,
 * probes again with an ffmpeg-based encoder, keeping the aspect ratios and media type from the
 * first probe.
 */
using GarviVo.Converter.FFMPEGEncoderAsync;
using GarviVo.Converter.MediaEntity;
using GarviVo.Converter.MediaInfo;
using System;

namespace GarviVo.Converter.ConvertTools
{
	public class iTunesCreateConverParameter
	{
		/// <summary>
		/// Supplies the screen size, maximum video dimensions and maximum bitrates that the sizing
		/// and bitrate code reads.
		/// </summary>
		private DeviceEntity DeviceMediaDisc = new DeviceEntity(ZenteVanFamily.iPhone_7);

		/// <summary>
		/// The thumbnail size from the overload is discarded here. Without the ringtone flag, media
		/// types other than Audio or Video give an empty string.
		/// </summary>
		public string CreateConvertParms(string path, bool isRingtone, MediaTypeEnum mediaType)
		{
			MediaFile mediaInfo = this.GetMediaInfo(path);
			string result = "";
			string thumbnailSize;
			if (isRingtone)
			{
				// A ringtone is always encoded as low-quality AAC, whatever mediaType says.
				result = this.CreateConvertParms(MediaFormatEnum.AAC, true, MediaFormatEnum.AAC, QualityTypeEnum.LowQuality, mediaInfo, out thumbnailSize, isRingtone);
			}
			else
			{
				switch (mediaType)
				{
				case MediaTypeEnum.Audio:
					result = this.CreateConvertParms(MediaFormatEnum.AAC, true, MediaFormatEnum.AAC, QualityTypeEnum.HighQuality, mediaInfo, out thumbnailSize, isRingtone);
					break;
				case MediaTypeEnum.Video:
					result = this.CreateConvertParms(MediaFormatEnum.MPEG4, true, MediaFormatEnum.MPEG4, QualityTypeEnum.HighQuality, mediaInfo, out thumbnailSize, isRingtone);
					break;
				default:
					result = "";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Every caller in this class passes AutoSize as true, so video always takes its frame size
		/// from CalculateMediaSize. Video formats other than H264 or MPEG4 return an empty string.
		/// Non-video replaces ConvertFormat with AudioFormat, and formats other than MP or AAC also
		/// return an empty string.
		/// </summary>
		private string CreateConvertParms(MediaFormatEnum ConvertFormat, bool AutoSize, MediaFormatEnum AudioFormat, QualityTypeEnum Quality, MediaFile Media, out string ThumbnailSize, bool isRingtone)
		{
			string result = "";
			string frameSize = "";
			ThumbnailSize = "";
			if (isRingtone)
			{
				result = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, isRingtone);
			}
			else if (Media.MediaType == MediaTypeEnum.Video)
			{
				if (AutoSize)
				{
					frameSize = this.CalculateMediaSize(ref Media);
				}
				else if (Media.Width > this.DeviceMediaDisc.VideoMaxWidth || Media.Height > this.DeviceMediaDisc.VideoMaxHeight)
				{
					frameSize = this.CalculateMediaSize(ref Media);
				}
				else
				{
					frameSize = string.Format("{0}x{1}", Media.Width, Media.Height);
				}
				if (ConvertFormat == MediaFormatEnum.H264)
				{
					// The device bitrate is divided by 1000 and given a k suffix, so a limit of
					// 2500000 becomes "2500k".
					result = MediaEncoding.CreateParams(string.Format("{0}k", this.DeviceMediaDisc.H264VideoMaxBitrate / 1000L), frameSize, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, false);
				}
				else if (ConvertFormat == MediaFormatEnum.MPEG4)
				{
					result = MediaEncoding.CreateParams(string.Format("{0}k", this.DeviceMediaDisc.MPEG4VideoMaxBitrate / 1000L), frameSize, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, false);
				}
				if (frameSize != "")
				{
					ThumbnailSize = frameSize;
				}
			}
			else
			{
				ConvertFormat = AudioFormat;
				if (ConvertFormat == MediaFormatEnum.MP)
				{
					result = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, false);
				}
				else if (ConvertFormat == MediaFormatEnum.AAC)
				{
					result = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, false);
				}
			}
			return result;
		}

		/// <summary>
		/// The frame is scaled only when DAR splits into two non-zero numbers and the source is
		/// larger than the screen in either dimension; otherwise the source width and height are
		/// kept. An empty string comes back when either resulting side is zero.
		/// </summary>
		private string CalculateMediaSize(ref MediaFile Media)
		{
			string frameSize = "";
			double width = 0.0;
			double height = 0.0;
			double widthAR = 0.0;
			double heightAR = 0.0;
			bool scaled = true;
			bool quarterTurn = false;
			if (!string.IsNullOrEmpty(Media.DAR))
			{
				if (!string.IsNullOrEmpty(Media.RawInfo) && Media.RawInfo.Contains("displaymatrix"))
				{
					// A displaymatrix line, read up to its first CRLF, that does not mention 180
					// counts as a quarter turn, and width and height are swapped in the output.
					string matrixInfo = Media.RawInfo.Substring(Media.RawInfo.IndexOf("displaymatrix"));
					int length = matrixInfo.IndexOf("\r\n");
					if (length < 0)
					{
						length = matrixInfo.Length;
					}
					if (!matrixInfo.Substring(0, length).Contains("180"))
					{
						quarterTurn = true;
					}
				}
				string[] ar = Media.DAR.Trim().Split(new char[]
				{
					':'
				});
				if (ar.Length == 2)
				{
					widthAR = ((!string.IsNullOrEmpty(ar[0])) ? Convert.ToDouble(ar[0]) : 0.0);
					heightAR = ((!string.IsNullOrEmpty(ar[1])) ? Convert.ToDouble(ar[1]) : 0.0);
					if (widthAR != 0.0 && heightAR != 0.0)
					{
						if (Media.Width > this.DeviceMediaDisc.ScreenWidth || Media.Height > this.DeviceMediaDisc.ScreenHeight)
						{
							// Fits the shorter screen side first and keeps the source proportions.
							// On a 750x1334 screen, a 1920x1080 source gives width 750 and height
							// floor(1080*750/1920) = 421.
							if (this.DeviceMediaDisc.ScreenWidth < this.DeviceMediaDisc.ScreenHeight)
							{
								width = this.DeviceMediaDisc.ScreenWidth;
								height = Math.Floor(Media.Height * ((double)this.DeviceMediaDisc.ScreenWidth / Media.Width));
							}
							else
							{
								height = this.DeviceMediaDisc.ScreenHeight;
								width = Math.Floor(Media.Width * ((double)this.DeviceMediaDisc.ScreenHeight / Media.Height));
							}
							// A side that reaches the screen limit is recomputed from the display
							// aspect ratio, and both sides are rounded down to multiples of 4.
							// Continuing the example with DAR 16:9: width 748, height
							// floor(748*0.5625/4)*4 = 420.
							if (width >= this.DeviceMediaDisc.ScreenWidth)
							{
								width = Math.Floor(this.DeviceMediaDisc.ScreenWidth / 4.0) * 4.0;
								height = Math.Floor(width * (heightAR / widthAR) / 4.0) * 4.0;
							}
							if (height >= this.DeviceMediaDisc.ScreenHeight)
							{
								height = Math.Floor(this.DeviceMediaDisc.ScreenHeight / 4.0) * 4.0;
								width = Math.Floor(height * (widthAR / heightAR) / 4.0) * 4.0;
							}
						}
						else
						{
							scaled = false;
						}
					}
					else
					{
						scaled = false;
					}
				}
				else
				{
					scaled = false;
				}
			}
			else
			{
				scaled = false;
			}
			if (!scaled)
			{
				width = Media.Width;
				height = Media.Height;
			}
			if (width != 0.0 && height != 0.0)
			{
				if (quarterTurn)
				{
					frameSize = string.Format("{0}x{1}", height, width);
				}
				else
				{
					frameSize = string.Format("{0}x{1}", width, height);
				}
			}
			return frameSize;
		}

		/// <summary>
		/// Video counts as complete only with width, height, bitrate, sampling rate, DAR and SAR
		/// all present. Other types need a bitrate or a sampling rate.
		/// </summary>
		private MediaFile GetMediaInfo(string mediapath)
		{
			MediaInfoTool mediaInfoTool = MediaInfoTool.getInstence();
			MediaFile mediaFile = null;
			bool complete = true;
			string dAR = "";
			string sAR = "";
			MediaTypeEnum mediaTypeEnum = MediaTypeEnum.Unknown;
			try
			{
				mediaFile = mediaInfoTool.GetMediaInfo(mediapath);
				dAR = mediaFile.DAR;
				sAR = mediaFile.SAR;
				mediaTypeEnum = mediaFile.MediaType;
			}
			catch
			{
				mediaFile = null;
			}
			if (mediaFile == null)
			{
				complete = false;
			}
			else if (mediaFile.MediaType == MediaTypeEnum.Unknown)
			{
				complete = false;
			}
			else if (mediaFile.MediaType == MediaTypeEnum.Video)
			{
				if (mediaFile.Width == 0 || mediaFile.Height == 0 || mediaFile.BitRate == 0.0 || mediaFile.SamplingRate == 0L || string.IsNullOrEmpty(dAR) || string.IsNullOrEmpty(sAR))
				{
					complete = false;
				}
			}
			else if (mediaFile.BitRate == 0.0 && mediaFile.SamplingRate == 0L)
			{
				complete = false;
			}
			if (!complete)
			{
				try
				{
					// Failures in the ffmpeg probe are swallowed, so the fresh MediaFile may be
					// only partly filled.
					ConvertEncoder convertEncoder = new ConvertEncoder();
					convertEncoder.FFmpegPath = "ffmpeg.static.exe";
					mediaFile = new MediaFile(mediapath);
					convertEncoder.GetMediaInfo(mediaFile);
				}
				catch
				{
				}
				// A DAR or SAR found by the first probe takes precedence over the value from the
				// fallback probe.
				if (!string.IsNullOrEmpty(dAR) && dAR != mediaFile.DAR)
				{
					mediaFile.DAR = dAR;
				}
				if (!string.IsNullOrEmpty(sAR) && sAR != mediaFile.SAR)
				{
					mediaFile.SAR = sAR;
				}
				if (string.IsNullOrEmpty(mediaFile.DAR))
				{
					// When DAR is still missing, it is derived from the pixel size rounded to two
					// decimals, so 1920x1080 gives "1.78:1".
					mediaFile.DAR = string.Format("{0}:{1}", Math.Round((double)mediaFile.Width / (double)mediaFile.Height, 2), "1");
				}
				if (string.IsNullOrEmpty(mediaFile.SAR))
				{
					mediaFile.SAR = string.Format("{0}:{1}", Math.Round((double)mediaFile.Width / (double)mediaFile.Height, 2), "1");
				}
				if (mediaFile.MediaType == MediaTypeEnum.Unknown && mediaTypeEnum != mediaFile.MediaType)
				{
					mediaFile.MediaType = mediaTypeEnum;
				}
				// If the type is still unknown, the raw probe text is searched for "video" and
				// then "audio". Anything else defaults to Audio.
				if (mediaFile.MediaType == MediaTypeEnum.Unknown)
				{
					if (mediaFile.RawInfo.ToLower().Contains("video"))
					{
						mediaFile.MediaType = MediaTypeEnum.Video;
					}
					else if (mediaFile.RawInfo.ToLower().Contains("audio"))
					{
						mediaFile.MediaType = MediaTypeEnum.Audio;
					}
					else
					{
						mediaFile.MediaType = MediaTypeEnum.Audio;
					}
				}
			}
			return mediaFile;
		}
	}
}
