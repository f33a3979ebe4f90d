public class VGlogging
{
    public static void global_log_to_file(string callingmodule, string message, int pos, long messageloglevel)
    {
        // Every failure is swallowed, so logging never throws into the caller.
        try
        {
            string logfile = string.Empty;
            long loglevel = 0;
            //check if loglevel is wanted, and if yes what the log directory is
            get_log_environment(callingmodule, ref logfile, ref loglevel, messageloglevel);
            // Lower numbers are more important: a message is written only when its level is at or
            // below the configured level.
            if (messageloglevel <= loglevel)
            {
                System.DateTime DT = System.DateTime.Now;
                System.IO.StreamWriter sw = System.IO.File.AppendText(logfile);
                sw.WriteLine("{0}.{1} L({4}) {2} from pos {3}.", DT, DT.Millisecond, message, pos, messageloglevel);
                sw.Flush();
                sw.Close();
            }

        }
        catch (System.Exception)
        {
        }

    }
    private static void get_log_environment(string callingmodule, ref string logfile, ref long loglevel, long messageloglevel)
    {
        logfile = string.Empty;
        string mapname;
        int poscap = 0;
        string deviceid = string.Empty;
        System.DateTime fileaanmaak = System.DateTime.Now;
        //try to get the loglevel from the registry
        //and get the logfile name from the registry
        try
        {
            Microsoft.Win32.RegistryKey regHKLM = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey regExplorerSetting = regHKLM.OpenSubKey(string.Format(@"Software\Velvodex\VisualGroups\{0}\CurrentVersion\Tracing", callingmodule), Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            //logfile name
            try
            {
                object logobj = regExplorerSetting.GetValue("logfile", string.Empty);
                logfile = logobj.ToString();
            }
            catch (System.Exception) { }
            //now get the current loglevel for the module
            try
            {
                object logobj = regExplorerSetting.GetValue(callingmodule, string.Empty);
                // A missing or non-numeric value makes the conversion throw, so loglevel keeps the
                // caller's value, 0.
                loglevel = System.Convert.ToInt32(logobj.ToString());
            }
            catch (System.Exception) { }
            regExplorerSetting.Close();
            regHKLM.Close();
            // Returning here skips the directory scan when the message would not be written
            // anyway.
            if (messageloglevel > loglevel)
                return;
            //We need to check whether logfile contains a map
            if (logfile.Length > 4 && logfile.EndsWith(".log", System.StringComparison.InvariantCultureIgnoreCase) == true)
            {
                // Without a backslash the configured name is used as it stands, with no timestamp
                // added.
                if (logfile.IndexOf(@"\") >= 0)
                {
                    mapname = string.Empty;
                    try
                    {
                        poscap = logfile.LastIndexOf(@"\");
                        // The device id is the text between the last backslash and ".log": for
                        // "C:\T\dev.log" (length 12, backslash at 4) the count is 12 - 5 - 4 = 3,
                        // giving "dev".
                        deviceid = logfile.Substring(poscap + 1, (logfile.Length - 5) - poscap);
                        mapname = logfile.Substring(0, logfile.LastIndexOf(@"\"));
                        //We will first try to create the map
                        System.IO.Directory.CreateDirectory(mapname);
                    }
                    catch (System.Exception ex)
                    {
                        //There is not valid logfile
                        logfile = string.Format("Error creating map {0}, {1}", logfile.Substring(0, logfile.LastIndexOf(@"\")), ex);
                    }
                    get_logfiletime(mapname, deviceid, ref fileaanmaak);
                    // The name becomes "<device id>-YYMMDD-hhmmss.log" in the same folder, so
                    // get_logfiletime can find the file again by its prefix and start time.
                    logfile = logfile.Substring(0, poscap) + string.Format(@"\{6}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", fileaanmaak.Year % 100, fileaanmaak.Month, fileaanmaak.Day, fileaanmaak.Hour, fileaanmaak.Minute, fileaanmaak.Second, deviceid);


                }

            }
            else
            {
                //There is not valid logfile
                logfile = string.Empty;
            }
        }
        catch (System.Exception)
        {
        }

        //LOG bestandsnaam is NOG LEEG
        try
        {
            if (logfile == string.Empty)
            {
                //there is no logfile name, we will try to make it
                mapname = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Swyx\Traces";
                //We will first try to create the map
                try
                {
                    System.IO.Directory.CreateDirectory(mapname);
                }
                catch (System.Exception ex)
                {
                    //There is not valid logfile
                    logfile = string.Format("Error creating map {0}, {1}", mapname, ex);
                }
                get_logfiletime(mapname, callingmodule, ref fileaanmaak);
                logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + string.Format(@"\{6}\Traces\visualgroups_{7}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", fileaanmaak.Year % 100, fileaanmaak.Month, fileaanmaak.Day, fileaanmaak.Hour, fileaanmaak.Minute, fileaanmaak.Second, "Velvodex", callingmodule);

            }
        }
        catch (System.Exception)
        {
        }
    }
    private static void get_logfiletime(string map, string modulename, ref System.DateTime filetim)
    {
        int bytestripe;
        int mintripe;
        int sectripe;
        //get the free trace file name in the actual map
        System.DateTime timenow = System.DateTime.Now;
        filetim = timenow;
        // Year % 100 gives a two-digit year, so the prefix reads "<module>-YYMMDD-" for today.
        string filepart = modulename + string.Format("-{0:00}{1:00}{2:00}-", timenow.Year % 100, timenow.Month, timenow.Day);
        //eerst kijken of wij nog een actieve file hebben lopen
        try
        {
            foreach (string filename in System.IO.Directory.EnumerateFiles(map))
            {
                if (filename.IndexOf(filepart, System.StringComparison.InvariantCultureIgnoreCase) >= 0 && filename.EndsWith(".log", System.StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    //we found a trace file for this device
                    try
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                        // A same-day file under 20,000,000 bytes is reused by returning its start
                        // time; if several qualify, the last one enumerated wins; if none do, the
                        // current time starts a new file.
                        if (fi.Length < 20000000)
                        {
                            //use this file as there is still room, new name of this file is what we want
                            bytestripe = System.Convert.ToInt32(filename.Substring(filename.Length - 10, 2));
                            mintripe = System.Convert.ToInt32(filename.Substring(filename.Length - 8, 2));
                            sectripe = System.Convert.ToInt32(filename.Substring(filename.Length - 6, 2));
                            filetim = new System.DateTime(timenow.Year, timenow.Month, timenow.Day, bytestripe, mintripe, sectripe);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        catch (System.Exception)
        {
            filetim = System.DateTime.Now;
        }
    }

}
