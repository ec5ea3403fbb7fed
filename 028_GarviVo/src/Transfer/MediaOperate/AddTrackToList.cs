/*
 * Adds tracks that are already on the device to one of its playlists, looking each track up again
 * on the device by DBId and skipping any that are not found.
 */
using GarviVo.CPod;
using GarviVo.Parsers.iTunesDB;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaOperate
{
    public class AddTrackToList : AbstractProcedure
    {
        List<Track> TrackList;

        long PlaylistID;

        public AddTrackToList(string identify, List<Track> trackList, long playlistID)
        {
            // The key selects the connected device; an unknown key leaves pod null, which
            // InitProcedure reports before stopping.
            this.pod = (ZenteVan)CIPodManager.getInstence().GetCIPodByKey(identify);
            TrackList = trackList;
            PlaylistID = playlistID;
        }

        protected override bool InitProcedure()
        {
            if (pod == null)
            {
                OnProcedureCompeleteEvent("MSG_COM_Detect_Data");
                return false;
            }
            pod.StartSync();

            // An empty list or a zero playlist id still returns true, so a worker thread starts,
            // but DoProcedure does nothing and raises no completion event; sync has been started
            // either way.
            if (TrackList == null || TrackList.Count() == 0 || PlaylistID == 0)
                threadBreak = true;

            return true;
        }

        protected override void DoProcedure()
        {
            if (!threadBreak)
            {
                int count = TrackList.Count;
                OnProcedureMessageEvent("MSG_wait", null);

                Playlist pl = pod.Playlists.GetPlaylistById(PlaylistID);

                LogMessager.WriteInfo(string.Format("Ready to add {0} tracks to playlist, playlist's id is {1}", count, PlaylistID));

                if (pl != null)
                {
                    foreach (Track track in TrackList)
                    {
                        // The message for a track is raised before the stop check, so the track
                        // where the loop breaks is still announced.
                        OnProcedureMessageEvent("MSG_AddPlayList", track.Title);
                        if (threadBreak)
                        {
                            break;
                        }
                        Track pt = pod.Tracks.FindByDBId(track.DBId);
                        if (pt != null)
                        {
                            pl.AddTrack(pt);
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("Playlist is not exist,the id is {0}", PlaylistID.ToString()));
                }
            }
        }
    }
}
