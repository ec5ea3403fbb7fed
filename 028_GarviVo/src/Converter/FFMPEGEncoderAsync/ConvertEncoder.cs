/*
 * Runs an external FFmpeg program at FFmpegPath to probe media, grab thumbnails, and encode or
 * convert files. Probes and thumbnails run synchronously through RunProcess, which returns
 * FFmpeg's full stderr text. GetMediaInfo parses that text with the Extractor methods and fills
 * the MediaFile. Encodes and GIF conversions start through RunProcessAsync. Each stderr line then
 * reaches proc_ErrorDataReceived, which adds to the log and raises OnEncodeProgress, and the
 * process exit raises OnEncodeFinished from proc_Exited. The running job is kept in the shared
 * fields tempEncodedVideo, tempMediaFile, convertProcess and iProgressErrorCount, so an instance
 * holds state for one asynchronous job at a time, and starting another overwrites them.
 */
using GarviVo.Converter.MediaEntity;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ToolsHelper.SysLog;

namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    public class ConvertEncoder
    {
        // adding limit to avoid process crashing.
        int PROGRESS_ERROR_LIMIT = 100;

        /// <summary>
        /// Both RunProcess and RunProcessAsync pass this executable to ProcessStartInfo, so set it
        /// before any FFmpeg call. If the start throws, RunProcess returns an empty string and
        /// RunProcessAsync raises a failed finish event.
        /// </summary>
        public string FFmpegPath { get; set; }

        /// <summary>
        /// Result record of the current asynchronous job. CommonEncodeVideoMethod or
        /// ConvertVideoToGif creates it, the stderr handler adds to its log, and proc_Exited sets
        /// Success and hands it to finished handlers.
        /// </summary>
        EncodedMedia tempEncodedVideo;
        /// <summary>
        /// Source media of the current async encode; progress events take TotalFrames and Duration
        /// from it. GIF conversion sets it to null, so those totals come out as 0.
        /// </summary>
        MediaFile tempMediaFile;
        /// <summary>
        /// Counts null stderr callbacks. Each progress line resets it to 0, and so does each exit
        /// handled by proc_Exited.
        /// </summary>
        int iProgressErrorCount;
        /// <summary>
        /// Process started most recently by RunProcessAsync and the one CancelConvertProcess kills.
        /// It stays set after the process exits.
        /// </summary>
        private Process convertProcess = null;
        // Video encoding Asynchonous Case
        public event EncodeProgressEventHandler OnEncodeProgress;
        /// <summary>
        /// Raised from proc_Exited on the thread that delivers the process's Exited event, or
        /// synchronously inside RunProcessAsync when the start throws.
        /// </summary>
        public event EncodeFinishedEventHandler OnEncodeFinished;
        public event EncodeFinishedEventHandler DelectSourceFile;
        
        /// <summary>
        /// Runs on the thread that delivers stderr data, so handlers attached to OnEncodeProgress
        /// must not assume the caller's thread.
        /// </summary>
        protected virtual void DoEncodeProgress(EncodeProgressEventArgs e)
        {
            if (OnEncodeProgress != null)
                OnEncodeProgress(this, e);
        }

        protected virtual void DoEncodeFinished(EncodeFinishedEventArgs e)
        {
            if (OnEncodeFinished != null)
                OnEncodeFinished(this, e);
        }

        /// <summary>
        /// Argument string of the latest FFmpeg run that is started through it; every async encode,
        /// GIF conversion and synchronous thumbnail encode overwrites it.
        /// </summary>
        private string Params { get; set; }

        /// <summary>
        /// Gathers media info if needed, extracts a thumbnail, then starts the encode; equivalent
        /// to the overload below with GetImage true.
        /// </summary>
        public void EncodeVideoAsync(MediaFile input, string encodingCommand, string outputFile, int threadCount, string thumbnailSize)
        {
            CommonEncodeVideoMethod(input, encodingCommand, outputFile, threadCount, thumbnailSize, true);
        }
        public void EncodeVideoAsync(MediaFile input, string encodingCommand, string outputFile, int threadCount, string thumbnailSize, bool GetImage)
        {
            CommonEncodeVideoMethod(input, encodingCommand, outputFile, threadCount, thumbnailSize, GetImage);
        }

        /// <summary>
        /// Order matters. Media info is gathered first so that progress events know TotalFrames and
        /// Duration. tempEncodedVideo must exist before GetThumbnailFile writes its ThumbnailPath.
        /// The probe and the thumbnail are synchronous FFmpeg runs, so this call blocks until they
        /// finish; only the encode itself is asynchronous.
        /// </summary>
        private void CommonEncodeVideoMethod(MediaFile input, string encodingCommand, string outputFile, int threadCount, string ThumbnailSize, bool IsReadImage)
        {
            if (!input.InfoGathered)
            {
                GetMediaInfo(input);
            }
            // A new record for each job; Success stays false until proc_Exited or a failed start
            // decides it.
            tempEncodedVideo = new EncodedMedia();

            tempEncodedVideo.SourceMediaPath = input.Path;
            tempEncodedVideo.MediaType = input.MediaType;
            tempEncodedVideo.EncodedMediaPath = outputFile;

            if (IsReadImage)
            {
                GetThumbnailFile(input, outputFile, ThumbnailSize);
            }

            tempMediaFile = input;

            // threadCount chooses the argument form. 0 adds -ss 0 -t 2 before the input, which
            // limits reading to its first 2 seconds. 1 adds no -threads option. Any other value,
            // negatives included, becomes -threads N. Example: input a.mp4, output b.mp4, command
            // -c:v libx264 and threadCount 4 give -i "a.mp4" -threads 4 -c:v libx264 "b.mp4".
            if (threadCount == 0)
                Params = string.Format(@"-ss 0 -t 2 -i ""{0}"" {1} ""{2}""", input.Path, encodingCommand, outputFile);
            else if (threadCount == 1)
                Params = string.Format(@"-i ""{0}"" {1} ""{2}""", input.Path, encodingCommand, outputFile);
            else
                Params = string.Format(@"-i ""{0}"" -threads {1} {2} ""{3}""", input.Path, threadCount.ToString(), encodingCommand, outputFile);

            // Returns as soon as FFmpeg has started; the outcome is reported only through
            // OnEncodeFinished.
            RunProcessAsync(Params);
        }

        /// <summary>
        /// Puts the image in a "Thumbnail Folder" subfolder next to the output file and names it
        /// after the source file with .jpg; for example, output out\b.mp4 and source in\a.mov give
        /// out\Thumbnail Folder\a.jpg. It writes ThumbnailPath on tempEncodedVideo, so an encode
        /// record must already exist.
        /// </summary>
        public void GetThumbnailFile(MediaFile input, string outputFile, string ThumbnailSize)
        {
            string sDir = System.IO.Path.GetDirectoryName(outputFile);
            sDir = System.IO.Path.Combine(sDir, "Thumbnail Folder");
            if (!Directory.Exists(sDir))
            {
                Directory.CreateDirectory(sDir);
            }

            string saveThumbnailTo = System.IO.Path.Combine(sDir, System.IO.Path.GetFileNameWithoutExtension(input.Path) + ".jpg");
            // The path is recorded only when the image file exists after the FFmpeg run.
            if (GetVideoThumbnail(input, saveThumbnailTo, ThumbnailSize))
                tempEncodedVideo.ThumbnailPath = saveThumbnailTo;
        }

        // Synchonous
        public EncodedMedia EncodeMediaThumbnail(MediaFile input, string encodingCommand, string outputFile, bool getVideoThumbnail)
        {
            // Blocks until FFmpeg exits. It does not gather media info and does not touch the
            // async fields or events, but it overwrites Params.
            EncodedMedia newEncodedMedia = new EncodedMedia();
            Params = string.Format(@"-i ""{0}"" {1} ""{2}""", input.Path, encodingCommand, outputFile);

            // The whole stderr text becomes EncodingLog; an empty string means RunProcess caught
            // an exception while starting or reading FFmpeg.
            string encodingLog = RunProcess(Params);

            newEncodedMedia.SourceMediaPath = input.Path;
            newEncodedMedia.EncodingLog = encodingLog;
            newEncodedMedia.EncodedMediaPath = outputFile;
            // RunProcess does not expose the exit code, so success depends only on the output file
            // existing afterwards.
            if (System.IO.File.Exists(outputFile))
            {
                newEncodedMedia.Success = true;
                if (getVideoThumbnail)
                {
                    // The suffix goes onto the full output name, so out.mp4 gives
                    // out.mp4_thumb.jpg; the thumbnail is attempted only after a successful
                    // encode.
                    string thumbnailPath = outputFile + "_thumb.jpg";
                    if (GetVideoThumbnail(input, thumbnailPath, ""))
                        newEncodedMedia.ThumbnailPath = thumbnailPath;
                }
            }
            else
            {
                newEncodedMedia.Success = false;
            }
            return newEncodedMedia;
        }

        // Video convert to gif
        public void ConvertVideoToGif(string sourceFile, string outputFile, int startTime, int endTime)
        {
            // Uses the async path. tempMediaFile is null here, so progress events for a GIF report
            // 0 total frames, 0 total time and a percentage computed from a 0 total.
            tempEncodedVideo = new EncodedMedia();

            tempEncodedVideo.SourceMediaPath = sourceFile;
            tempEncodedVideo.EncodedMediaPath = outputFile;
            tempMediaFile = null;

            // Both values are whole seconds placed before -i. -ss seeks the input and -t gives a
            // length, so endTime acts as a duration: 5 and 3 convert seconds 5 to 8 of the source
            // into a 480x620 GIF.
            Params = string.Format(@"-ss {0} -t {1} -i ""{2}"" -s 480x620 -f gif ""{3}""", startTime, endTime, sourceFile, outputFile);

            RunProcessAsync(Params);
        }

        /// <summary>
        /// Extract video thumbnail
        /// </summary>
        /// <param name="videoPath"></param>
        /// <param name="saveThumbnailTo"></param>
        /// <returns></returns>
        public bool GetVideoThumbnail(string videoPath, string saveThumbnailTo)
        {
            // Seeks 10 seconds into the input before decoding. -y overwrites an existing image,
            // and the result depends only on whether the file exists afterwards.
            string thumbnailTime = "00:00:10";
            string parmaters = string.Format(@"-ss {0} -i ""{1}"" -f image2 -y ""{2}""", thumbnailTime, videoPath, saveThumbnailTo);
            RunProcess(parmaters);
            if (System.IO.File.Exists(saveThumbnailTo))
                return true;
            return false;
        }

        /// <summary>
        /// Same extraction as GetVideoThumbnail but 1 second in. It returns the image path when the
        /// file exists afterwards and null otherwise.
        /// </summary>
        public string GetVideoImage(string readPath, string saveThumbnailTo)
        {
            string thumbnailTime = "00:00:01";
            string parmaters = string.Format(@"-ss {0} -i ""{1}"" -f image2 -y ""{2}""", thumbnailTime, readPath, saveThumbnailTo);
            RunProcess(parmaters);
            if (System.IO.File.Exists(saveThumbnailTo))
                return saveThumbnailTo;
            return null;
        }

        /// <summary>
        /// Probes the MediaFile first when it is not yet filled in, which populates the caller's
        /// object as a side effect. The image itself is taken with the same fixed 10-second seek as
        /// the path overload.
        /// </summary>
        public bool GetVideoThumbnail(MediaFile input, string saveThumbnailTo, string ThumbnailSize)
        {
            if (!input.InfoGathered)
            {
                GetMediaInfo(input);
            }
            string thumbnailTime = "00:00:10";
            string parmaters = "";
            parmaters = string.Format(@"-ss {0} -i ""{1}"" -f image2 -y ""{2}""", thumbnailTime, input.Path, saveThumbnailTo);

            RunProcess(parmaters);
            if (System.IO.File.Exists(saveThumbnailTo))
                return true; return false;
        }
        /// <summary>
        /// Only stderr is redirected because FFmpeg writes progress and stream info there.
        /// EnableRaisingEvents must be set before Start for Exited to fire, and BeginErrorReadLine
        /// only works after Start. If Start fails, the error is logged and the finished event is
        /// raised with Success false.
        /// </summary>
        private void RunProcessAsync(string Parameters)
        {
            LogMessager.WriteDebug("RunProcessAsync method enter");

            try
            {
                 ProcessStartInfo PS = new ProcessStartInfo(FFmpegPath, Parameters);
                PS.UseShellExecute = false;
                PS.CreateNoWindow = true;
                PS.RedirectStandardOutput = false;
                PS.RedirectStandardError = true;
             
                // Replaces convertProcess, so CancelConvertProcess can reach only the latest async
                // job.
                convertProcess = new Process();
                convertProcess.StartInfo = PS;
                convertProcess.EnableRaisingEvents = true;
                // Both handlers are attached before Start so that no stderr line or exit is
                // missed.
                convertProcess.ErrorDataReceived += new DataReceivedEventHandler(proc_ErrorDataReceived);
                convertProcess.Exited += new EventHandler(proc_Exited);
                convertProcess.Start();
                convertProcess.BeginErrorReadLine();

                LogMessager.WriteDebug("RunProcessAsync method out");
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("Start ffmpeg exception:" + ex.Message); 
                // tempEncodedVideo was already set by the caller, so finished handlers get the
                // same record they would get from a normal exit.
                tempEncodedVideo.Success = false;
                DoEncodeFinished(new EncodeFinishedEventArgs { EncodedMediaInfo = tempEncodedVideo });
            }
        }

        /// <summary>
        /// Runs after the async process exits. Success needs both exit code 0 and an existing
        /// output file, so a process ended by the stall check or by CancelConvertProcess reports
        /// failure even if a partial file exists.
        /// </summary>
        private void proc_Exited(object sender, EventArgs e)
        {
            LogMessager.WriteDebug("proc_Exited method enter");

            //Now make sure MEDIA FILE is created

            Process proc = ((Process)sender);
            int exitCode = proc.ExitCode;
            bool fileExsit = File.Exists(tempEncodedVideo.EncodedMediaPath);



            tempEncodedVideo.Success = (exitCode.Equals(0) && fileExsit);

            LogMessager.WriteDebug(string.Format("Encoded Media Path: {0}, file exsit is {1}, proc exist code is {2}.", tempEncodedVideo.EncodedMediaPath, fileExsit, exitCode));

            EncodeFinishedEventArgs args = new EncodeFinishedEventArgs();
            args.EncodedMediaInfo = tempEncodedVideo;


            // Handlers receive the shared tempEncodedVideo instance itself, and they run before
            // the counter reset and Close.
            DoEncodeFinished(args);
            iProgressErrorCount = 0;
            // Close frees the Process resources; ExitCode was read above because it cannot be read
            // after Close.
            proc.Close();

            LogMessager.WriteDebug("proc_Exited method out");
        }

        /// <summary>
        /// Called for each stderr line, and with null Data when the stream ends. Every line is
        /// added to EncodingLog, and lines starting with frame or size are parsed into a progress
        /// event. Exceptions, including those thrown by OnEncodeProgress handlers, are caught and
        /// logged.
        /// </summary>
        void proc_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data != null)
                {
                    // logging messages 
                    tempEncodedVideo.EncodingLog = tempEncodedVideo.EncodingLog + e.Data + Environment.NewLine;

                    // extract the Frame as 'frame= 3522 fps= 31   ...'
                    if (e.Data.StartsWith("frame") || e.Data.StartsWith("size"))
                    {
                        iProgressErrorCount = 0;
                        EncodeProgressEventArgs args = new EncodeProgressEventArgs();
                        args.RawOutputLine = e.Data;
                        args.MediaName = Path.GetFileName(tempEncodedVideo.SourceMediaPath);
                        args.TotalFrames = tempMediaFile != null ? tempMediaFile.TotalFrames : 0;
                        // Splitting on spaces and '=' with empty entries dropped turns "frame=
                        // 3522 fps= 31 q=..." into [frame, 3522, fps, 31, q, ...], so index 1 is
                        // the frame number and index 3 the fps. A line with fewer than four tokens
                        // throws here, the catch below takes it, and no event is raised.
                        string[] strList = e.Data.Split(new string[] { " ", "=" }, StringSplitOptions.RemoveEmptyEntries);

                        long currframe = 0;
                        // TryParse leaves 0 when the token is not numeric, as with "1024kB" on a
                        // line starting with size.
                        long.TryParse(strList[1], out currframe);
                        args.CurrentFrame = currframe;

                        TimeSpan span;
                        span = new TimeSpan();
                        // span receives the parsed time= value; the return value is the same time
                        // in whole seconds.
                        args.CurrDateTime = ExtractCurrDateTime(e.Data.ToString(), out span);

                        // ffmpeg jams? looks like the case that ffmpeg will not stop forever when the source media file is damaged!
                        //       So we use the iProgressErrorCount variables to count the error and terminate the ffmpeg process to relese the memory resource. 
                        if (span.TotalMilliseconds <= 100)
                        {
                            // At a progress time of 100 ms or less, the log is searched for lines
                            // with this same time text. The current line is already in the log, so
                            // the 21st such line, for example of time=00:00:00, sets the counter
                            // to the limit and the check below kills FFmpeg.
                            string timePattern = span.ToString();
                            Regex rc = new Regex(@"[T|t]ime=" + timePattern, RegexOptions.Compiled);
                            MatchCollection timeMatchColl = rc.Matches(tempEncodedVideo.EncodingLog);
                            if (timeMatchColl.Count > 20)
                            {
                                iProgressErrorCount = PROGRESS_ERROR_LIMIT;
                            }
                        }


                        // Duration rounded to whole seconds; 0 for GIF jobs, which have no
                        // tempMediaFile.
                        args.TotalDateTime = tempMediaFile != null ? Convert.ToInt64(tempMediaFile.Duration.TotalSeconds) : 0;

                        short iFPS = 0;
                        short.TryParse(strList[3], out iFPS);
                        args.FPS = iFPS;

                        //Unconformity point.
                        double dCurrentDateTime = args.CurrDateTime;
                        double dTotalDataTime = args.TotalDateTime;
                        // The ratio is rounded to two decimals, then scaled: 45 of 180 seconds
                        // gives 0.25, then 25.
                        short iPercentage = (short)(Math.Round(dCurrentDateTime / dTotalDataTime, 2) * 100);
                        args.Percentage = iPercentage;

                        DoEncodeProgress(args);
                    }
                }
                else
                {
                    // Only null callbacks raise the counter; any progress line resets it to 0.
                    iProgressErrorCount++;
                }

                // Checked on every callback, so a limit set by the stall check takes effect on the
                // same line.
                if (iProgressErrorCount >= PROGRESS_ERROR_LIMIT)
                {
                    LogMessager.WriteInfo("This file conversion error limit is reached");

                    Process proc = ((Process)sender);
                    // Detaching first stops more lines from reaching this handler while the
                    // process ends. A failing Kill, for example on a process that has already
                    // exited, is ignored.
                    proc.ErrorDataReceived -= new DataReceivedEventHandler(proc_ErrorDataReceived);
                    try
                    {
                        proc.Kill();
                    }

                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Error Data Received:" + ex.Message);
            }
        }

        /// <summary>
        /// used for consdering the input and the output messages
        /// </summary>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        private string RunProcess(string Parameters)
        {
            ProcessStartInfo PS = new ProcessStartInfo(FFmpegPath, Parameters);
            PS.UseShellExecute = false;
            PS.CreateNoWindow = true;
            PS.RedirectStandardOutput = true;
            PS.RedirectStandardError = true;
            string output = null;
            try
            {
                Process p = Process.Start(PS);
                output = p.StandardError.ReadToEnd();
                p.WaitForExit();
                p.Close();
            }
            catch (Exception)
            {
                output = string.Empty;
            }
            return output;
        }

        #region Extractors

        /// <summary>
        /// Extract current progress time
        /// </summary>
        /// <param name="progressStr"></param>
        /// <param name="ts"></param>
        /// <returns></returns>
        private long ExtractCurrDateTime(string progressStr, out TimeSpan ts)
        {
            ts = new TimeSpan(0);
            Regex re = new Regex(@"[T|t]ime=.((\d|:|\.)*)", RegexOptions.Compiled);
            Match m = re.Match(progressStr);

            if (m.Success)
            {
                string[] elements = m.Groups[1].Value.Split(new char[] { ':', '.' });
                if (elements.Length == 4)
                {
                    ts = new TimeSpan(0, Convert.ToInt16(elements[0]), Convert.ToInt16(elements[1]), Convert.ToInt16(elements[2]), Convert.ToInt16(elements[3]));
                }
            }
            return Convert.ToInt64(ts.TotalSeconds);
        }

        /// <summary>
        /// Extract video length
        /// </summary>
        /// <param name="rawInfo"></param>
        /// <returns></returns>
        private TimeSpan ExtractDuration(string rawInfo)
        {
            TimeSpan ts = new TimeSpan(0);
            Regex re = new Regex(@"[D|d]uration:.((\d|:|\.)*)", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);

            if (m.Success)
            {
                string[] elements = m.Groups[1].Value.Split(new char[] { ':', '.' });
                if (elements.Length == 4)
                {
                    ts = new TimeSpan(0, Convert.ToInt16(elements[0]), Convert.ToInt16(elements[1]), Convert.ToInt16(elements[2]), Convert.ToInt16(elements[3]));
                }
            }
            return ts;
        }

        /// <summary>
        /// Captures the digits after bitrate: and one skipped character, so "bitrate: 1205 kb/s"
        /// gives 1205, still in kb/s. It returns 0 when the field is missing or not numeric, such
        /// as N/A.
        /// </summary>
        private double ExtractBitrate(string rawInfo)
        {
            Regex re = new Regex(@"[B|b]itrate:.((\d|:)*)", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);

            double kb = 0;
            if (m.Success)
            {
                double.TryParse(m.Groups[1].Value, out kb);
            }

            return kb;
        }


        /// <summary>
        /// .* stops at the end of the line, so the result is the rest of the first Audio: line,
        /// such as "aac (LC), 44100 Hz, stereo, fltp, 128 kb/s", or empty if there is none.
        /// </summary>
        private string ExtractRawAudioFormat(string rawInfo)
        {
            string rawAudioFormat = string.Empty;
            Regex re = new Regex("[A|a]udio:.*", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);
            if (m.Success)
            {
                rawAudioFormat = m.Value;
            }

            return rawAudioFormat.Replace("Audio: ", "");
        }

        /// <summary>
        /// Returns the first comma-separated field, for example "aac (LC)"; empty input gives an
        /// empty string.
        /// </summary>
        private string ExtractAudioFormat(string rawAudioFormat)
        {
            return rawAudioFormat.Split(new string[] { ", " }, StringSplitOptions.None)[0].Replace("Audio: ", "");
        }

        /// <summary>
        /// Same as the audio version for the first Video: line; GetMediaInfo reads codec, frame
        /// rate, bitrate and aspect ratios from its comma fields.
        /// </summary>
        private string ExtractRawVideoFormat(string rawInfo)
        {
            string rawVideoFormat = string.Empty;
            Regex re = new Regex("[V|v]ideo:.*", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);
            if (m.Success)
            {
                rawVideoFormat = m.Value;
            }
            return rawVideoFormat.Replace("Video: ", "");
        }

        private string ExtractVideoFormat(string rawVideoFormat)
        {
            return rawVideoFormat.Split(new string[] { ", " }, StringSplitOptions.None)[0].Replace("Video: ", "");
        }

        /// <summary>
        /// Uses the first NxM match of 2 to 4 digits each anywhere in the full probe text, so
        /// 1920x1080 gives 1920, and no match gives 0. The height extractor reads group 2 of the
        /// same match.
        /// </summary>
        private int ExtractVideoWidth(string rawInfo)
        {
            int width = 0;
            Regex re = new Regex(@"(\d{2,4})x(\d{2,4})", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);
            if (m.Success)
            {
                int.TryParse(m.Groups[1].Value, out width);
            }
            return width;
        }

        private int ExtractVideoHeight(string rawInfo)
        {
            int height = 0;
            Regex re = new Regex(@"(\d{2,4})x(\d{2,4})", RegexOptions.Compiled);
            Match m = re.Match(rawInfo);
            if (m.Success)
            {
                int.TryParse(m.Groups[2].Value, out height);
            }
            return height;
        }

        /// <summary>
        /// Checks the comma fields in order, and the first field containing fps or tbr wins. It
        /// drops the unit and turns '.' into ',' before parsing with the current culture, so a
        /// value such as "29.97 fps" parses according to that culture's separators. No such field
        /// gives 0.
        /// </summary>
        private double ExtractFrameRate(string rawVideoFormat)
        {
            string[] strList = rawVideoFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            double fps = 0;
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("fps"))
                {
                    double.TryParse(str.ToLower().Replace("fps", "").Replace(".", ",").Trim(), out fps);
                    break;
                }
                else if (str.ToLower().Contains("tbr"))
                {
                    double.TryParse(str.ToLower().Replace("tbr", "").Replace(".", ",").Trim(), out fps);
                    break;
                }
            }
            return fps;
        }

        /// <summary>
        /// Takes the first field containing kb/s and converts to bits per second: "128 kb/s" gives
        /// 128000. No such field gives 0.
        /// </summary>
        private double ExtractAudioBitRate(string rawAudioFormat)
        {
            string[] strList = rawAudioFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            double bitrate = 0;
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("kb/s"))
                {
                    double.TryParse(str.ToLower().Replace("kb/s", "").Replace(".", ",").Trim(), out bitrate);
                    break;
                }
            }
            return (double)(bitrate * 1000);
        }

        /// <summary>
        /// Same conversion as the audio version, applied to the video line: "1080 kb/s" gives
        /// 1080000.
        /// </summary>
        private double ExtractVideoBitRate(string rawVideoFormat)
        {
            string[] strList = rawVideoFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            double bitrate = 0;
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("kb/s"))
                {
                    double.TryParse(str.ToLower().Replace("kb/s", "").Replace(".", ",").Trim(), out bitrate);
                    break;
                }
            }
            return (double)(bitrate * 1000);
        }

        /// <summary>
        /// Duration in seconds times frame rate, rounded: 180 s at 25 fps gives 4500, and a frame
        /// rate of 0 gives 0.
        /// </summary>
        private long ExtractTotalFrames(TimeSpan duration, double frameRate)
        {
            return (long)Math.Round(duration.TotalSeconds * frameRate, 0);
        }

        /// <summary>
        /// Takes the first field containing hz and parses what remains after removing the unit:
        /// "44100 Hz" gives 44100, and a value that does not parse gives 0.
        /// </summary>
        private long ExtractAudioSamplingRate(string rawAudioFormat)
        {
            string[] strList = rawAudioFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            long sr = 0;
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("hz"))
                {
                    long.TryParse(str.ToLower().Replace("hz", "").Replace(".", ",").Trim(), out sr);
                    break;
                }
            }
            return sr;
        }

        /// <summary>
        /// Finds the first field that mentions sar, takes the token after the word SAR, and
        /// rebuilds its first n:m pair of 1 to 2 digit numbers. For example, "1920x1080 [SAR 1:1
        /// DAR 16:9]" splits into [1920x1080, [SAR, 1:1, DAR, 16:9]] and gives "1:1". It returns
        /// empty when no field matches or the token has no such pair.
        /// </summary>
        private string ExtractSAR(string rawVideoFormat)
        {
            string[] strList = rawVideoFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            string strSAR = "";
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("sar"))
                {
                    string[] lst = str.Split(new char[] { ' ' });
                    for (int i = 0; i < lst.Count(); i++)
                    {
                        if (lst[i].ToLower().Contains("sar"))
                        {
                            strSAR = lst[i + 1];

                            Regex re = new Regex(@"(\d{1,2}):(\d{1,2})", RegexOptions.Compiled);
                            Match m = re.Match(strSAR);
                            int w = 0, h = 0;
                            if (m.Success)
                            {
                                int.TryParse(m.Groups[1].Value, out w);
                                int.TryParse(m.Groups[2].Value, out h);
                                strSAR = string.Format("{0}:{1}", w, h);
                            }
                            else
                                strSAR = "";

                            break;
                        }
                    }

                    break;
                }
            }
            return strSAR;
        }

        /// <summary>
        /// Same as the SAR version; the token after DAR in the example above is "16:9]", and the
        /// regex reduces it to "16:9".
        /// </summary>
        private string ExtractDAR(string rawVideoFormat)
        {
            string[] strList = rawVideoFormat.Split(new string[] { ", " }, StringSplitOptions.None);
            string strDAR = "";
            foreach (string str in strList)
            {
                if (str.ToLower().Contains("dar"))
                {
                    string[] lst = str.Split(new char[] { ' ' });
                    for (int i = 0; i < lst.Count(); i++)
                    {
                        if (lst[i].ToLower().Contains("dar"))
                        {
                            strDAR = lst[i + 1];
                            Regex re = new Regex(@"(\d{1,2}):(\d{1,2})", RegexOptions.Compiled);
                            Match m = re.Match(strDAR);
                            int w = 0, h = 0;
                            if (m.Success)
                            {
                                int.TryParse(m.Groups[1].Value, out w);
                                int.TryParse(m.Groups[2].Value, out h);
                                strDAR = string.Format("{0}:{1}", w, h);
                            }
                            else
                                strDAR = "";
                            break;
                        }
                    }
                    break;
                }
            }
            return strDAR;
        }

        /// <summary>
        /// Fallback for the full probe output. It scans every Video: line, passes the first one
        /// containing sar to ExtractSAR, and returns empty when there is none.
        /// </summary>
        string ExtractSAREx(string output)
        {
            // try after video process on 'compact' mode
            string strVideoInfoLine = string.Empty;
            Regex re = new Regex("[V|v]ideo:.*", RegexOptions.Compiled);
            MatchCollection mc = re.Matches(output);
            if (mc != null && mc.Count > 0)
            {
                foreach (Match m in mc)
                {
                    if (m.Value.ToLower().Contains("sar"))
                    {
                        strVideoInfoLine = m.Value;
                        break;
                    }
                }
            }

            // extract SAR
            return ExtractSAR(strVideoInfoLine);
        }

        /// <summary>
        /// Same fallback as the SAR version, choosing the first Video: line that contains dar.
        /// </summary>
        string ExtractDAREx(string output)
        {
            // try after video process on 'compact' mode
            string strVideoInfoLine = string.Empty;
            Regex re = new Regex("[V|v]ideo:.*", RegexOptions.Compiled);
            MatchCollection mc = re.Matches(output);
            if (mc != null && mc.Count > 0)
            {
                foreach (Match m in mc)
                {
                    if (m.Value.ToLower().Contains("dar"))
                    {
                        strVideoInfoLine = m.Value;
                        break;
                    }
                }
            }
            // extract DAR
            return ExtractDAR(strVideoInfoLine);
        }

        #endregion Extractors

        /// <summary>
        /// Detaches the stderr handler and kills the latest async process. Because Exited is still
        /// wired, proc_Exited then reports the job through OnEncodeFinished. Before the first async
        /// start it does nothing, and a failing Kill is ignored.
        /// </summary>
        public void CancelConvertProcess()
        {
            if (convertProcess != null)
            {
                convertProcess.ErrorDataReceived -= new DataReceivedEventHandler(proc_ErrorDataReceived);
                try
                {
                    convertProcess.Kill();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// used for gathering media info
        /// </summary>
        /// <param name="input"></param>
        public void GetMediaInfo(MediaFile input)
        {
            string Parameters = string.Format(@"-i ""{0}""", input.Path);
            string output = RunProcess(Parameters);
            string strVideoInfoLine = "";
            input.RawInfo = output;

            input.Duration = ExtractDuration(input.RawInfo);
            input.BitRate = ExtractBitrate(input.RawInfo);

            input.RawAudioFormat = ExtractRawAudioFormat(input.RawInfo);
            // The shared variable holds the lowercased audio codec here and the video codec later.
            // Contains "mp" matches any codec name with those letters, such as mp3 or mp2. An
            // empty codec sets MediaType to Unknown here, but the media-type block below always
            // assigns MediaType again.
            strVideoInfoLine = ExtractAudioFormat(input.RawAudioFormat).ToLower();

            if (!string.IsNullOrEmpty(strVideoInfoLine))
            {
                if (strVideoInfoLine.Contains("mp"))
                    input.AudioFormat = MediaFormatEnum.MP;
                else if (strVideoInfoLine.Contains("aac"))
                    input.AudioFormat = MediaFormatEnum.AAC;
                else
                    input.AudioFormat = MediaFormatEnum.Unknown;
            }
            else
                input.MediaType = MediaTypeEnum.Unknown;

            input.RawVideoFormat = ExtractRawVideoFormat(input.RawInfo);
            // This codec string is not lowercased, so h264 and mpeg4 match only in the case FFmpeg
            // prints.
            strVideoInfoLine = ExtractVideoFormat(input.RawVideoFormat);
            if (!string.IsNullOrEmpty(strVideoInfoLine))
            {
                if (strVideoInfoLine.Contains("h264"))
                    input.VideoFormat = MediaFormatEnum.H264;
                else if (strVideoInfoLine.Contains("mpeg4"))
                    input.VideoFormat = MediaFormatEnum.MPEG4;
                else
                    input.VideoFormat = MediaFormatEnum.Unknown;
            }
            else
                input.VideoFormat = MediaFormatEnum.Unknown;


            input.Width = ExtractVideoWidth(input.RawInfo);
            input.Height = ExtractVideoHeight(input.RawInfo);
            input.FrameRate = ExtractFrameRate(input.RawVideoFormat);
            input.TotalFrames = ExtractTotalFrames(input.Duration, input.FrameRate);
            input.AudioBitRate = ExtractAudioBitRate(input.RawAudioFormat);
            input.VideoBitRate = ExtractVideoBitRate(input.RawVideoFormat);

            //Media Type really means; does this media have audio/video (i.e DVD vs. Audio CD).  It does not mean does it have audio/video at all.
            if ((input.VideoBitRate != 0 || input.FrameRate > 0) && !input.RawVideoFormat.ToLower().Contains("png"))
                input.MediaType = MediaTypeEnum.Video;
            else if (input.RawInfo.ToLower().Contains("audio"))
                input.MediaType = MediaTypeEnum.Audio;
            else
                input.MediaType = MediaTypeEnum.Unknown;

            input.SamplingRate = ExtractAudioSamplingRate(input.RawAudioFormat);
            input.SAR = ExtractSAR(input.RawVideoFormat);
            // When the first Video: line has no ratio that parses, every Video: line in the full
            // output is tried.
            if (string.IsNullOrEmpty(input.SAR)) input.SAR = ExtractSAREx(output);
            input.DAR = ExtractDAR(input.RawVideoFormat);
            if (string.IsNullOrEmpty(input.DAR)) input.DAR = ExtractDAREx(output);

            input.ConvertStart = 0;
            // The convert window defaults to the whole file: start 0, length equal to the duration
            // in seconds.
            input.ConvertLength = (input.Duration).TotalSeconds;
            input.InfoGathered = true;
        }
    }
}
