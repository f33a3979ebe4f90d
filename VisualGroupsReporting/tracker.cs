/*
 * Polls the PBX in a loop. Each cycle loads the active VG users' swyxuserids from SQL Server,
 * connects to the SwyxWare configuration web service with basic authentication as the VG status
 * user, walks the PBX phonebook and writes a VG user's status through svg_sp_updateuserucstatus
 * only when it differs from the last one stored. The laststatus map carries those stored statuses
 * from one cycle to the next. Start blocks its thread until Stop, called from another thread, sets
 * the volatile flag; a failure is logged with the step reached, and the loop goes on after the
 * pause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace EvvaNia
{
    // Non-SwyxIt! support ("officeucthread"): users without SwyxIt! have no client that reports their state to VisualGroups.
    // Their presence is taken from the PBX instead: all active VG users are members of the group VisualGroups_Status
    // (check_allvgusers_in_VisualGroups_Status), whose status signals go to the VG status user. With that user the
    // tracker reads the PBX phonebook every 5 seconds and stores each change of a VG user's presence as ucstatus in
    // svg_ta_queuewaitingusers (svg_sp_updateuserucstatus, as check_groupmembers_VisualGroups_Status stores it:
    // 1 available, 2 busy, 3 logged off, 4 away, 5 do not disturb, 0 unknown). The VG login itself (ucloginstatus)
    // stays with the licensed UC login/logout of ecrvg.aspx (functions 20/21).
    class Tracker
    {
        /// <summary>
        /// Volatile so that the flag set by Stop on another thread is seen by the loop in Start.
        /// </summary>
        private volatile bool stopped = false;

        public void Start()
        {
            // Holds the last status stored for each swyxuserid and is kept across cycles so that
            // unchanged statuses are skipped. For example, user 12 stored as 1 is left alone while
            // the PBX reports 1 and is written again once it reports 4. The map lives only in
            // memory and starts empty, so the first cycle writes every VG user it finds.
            Dictionary<int, int> laststatus = new Dictionary<int, int>();
            VGlogging.global_log_to_file("reporting", "Starting tracker for users without SwyxIt!", 5700, 1);
            while (!stopped)
            {
                // Records the step reached for the error log: 0 connecting, 1 reading users, 2
                // fetching the status user, 3 reading the phonebook, 4 storing a status.
                int pos = 0;
                try
                {
                    int vgstatususerid = 0;
                    string vgstatususername = string.Empty, vgstatuspassword = string.Empty;
                    HashSet<int> vgusers = new HashSet<int>();

                    using (SqlConnection con = new SqlConnection(VGglobal.get_registry_generalconnectionstring("reporting")))
                    {
                        con.Open();
                        pos = 1;
                        using (SqlCommand comm = new SqlCommand("select swyxuserid from [dbo].[svg_ta_users] where [active] = 1", con))
                        {
                            SqlDataReader rdr = comm.ExecuteReader();
                            while (rdr.Read())
                            {
                                if (!rdr.IsDBNull(0))
                                    vgusers.Add(rdr.GetInt32(0));
                            }
                            // The reader is closed before the same connection runs the stored
                            // procedure, because SqlConnection refuses another command while a
                            // reader is open unless MARS is enabled.
                            rdr.Close();
                        }
                        pos = 2;
                        // With no active users the PBX is not contacted. If the status user cannot
                        // be fetched (false is returned), nothing is written this cycle.
                        if (vgusers.Count > 0 && warningmonitor.get_swyxuserinfo("reporting", ref vgstatususerid, ref vgstatususername, ref vgstatuspassword, false))
                        {
                            using (SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager())
                            {
                                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Basic;
                                libManager.Username = vgstatususername;
                                libManager.Password = vgstatuspassword;
                                libManager.WSBaseUrl = warningmonitor.get_registry_swyxadmin("reporting");
                                pos = 3;
                                foreach (SWConfigDataClientLib.Proxies.UserPhoneBook.PBXPhoneBookEntry entry in libManager.GetUserPhoneBookEnum().GetPBXPhoneBook("", false, true))
                                {
                                    int previous;
                                    bool known = laststatus.TryGetValue(entry.UserID, out previous);
                                    if (!vgusers.Contains(entry.UserID) || (known && previous == entry.UserStatus))
                                        continue;
                                    pos = 4;
                                    using (SqlCommand comm = new SqlCommand("svg_sp_updateuserucstatus", con))
                                    {
                                        comm.CommandType = CommandType.StoredProcedure;
                                        comm.Parameters.AddWithValue("@swyxuserid", entry.UserID);
                                        comm.Parameters[0].SqlDbType = SqlDbType.Int;
                                        comm.Parameters.AddWithValue("@ucstatus", entry.UserStatus);
                                        comm.Parameters[1].SqlDbType = SqlDbType.Int;
                                        comm.Parameters.AddWithValue("@frominit", false);
                                        comm.Parameters[2].SqlDbType = SqlDbType.Bit;
                                        comm.Parameters.AddWithValue("@result", 0);
                                        comm.Parameters[3].SqlDbType = SqlDbType.Int;
                                        comm.Parameters[3].Direction = ParameterDirection.Output;
                                        comm.ExecuteNonQuery();
                                        // remembered once stored (a VG user without a svg_ta_queuewaitingusers row yet gets it later)
                                        if (Convert.ToInt32(comm.Parameters[3].Value) > 0)
                                        {
                                            // When the user has no remembered status, previous is
                                            // logged as -1, as in "status -1 -> 1" on a user's
                                            // first write.
                                            VGlogging.global_log_to_file("reporting", string.Format("Tracker: swyxuserid {0} status {1} -> {2}", entry.UserID, known ? previous : -1, entry.UserStatus), 5701, 3);
                                            laststatus[entry.UserID] = entry.UserStatus;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the current cycle ends. Statuses stored before the failure stay
                    // remembered, and the rest are tried again in the next cycle.
                    VGlogging.global_log_to_file("reporting", string.Format("Error in tracker (pos = {0}): {1}", pos, e.Message), 5702, 0);
                }
                // A 5 s pause split into 100 ms slices, so Stop ends the wait within about 100 ms.
                for (int i = 0; i < 50 && !stopped; i++)
                {
                    Thread.Sleep(100);
                }
            }
            VGlogging.global_log_to_file("reporting", "Tracker stopped", 5703, 1);
        }

        /// <summary>
        /// Only raises the flag. A cycle already running finishes its SQL and PBX work before Start
        /// returns.
        /// </summary>
        public void Stop()
        {
            stopped = true;
        }
    }
}
