/*
 * Writes leveled, timestamped trace lines to a per-module log file and swallows every exception.
 * global_log_to_file asks get_log_environment for a target file and a threshold level, then
 * appends one line only when the message level is at or below that threshold. get_log_environment
 * reads both from the registry key for the calling module. It falls back to a trace folder under
 * CommonApplicationData when no usable .log path is configured. get_logfiletime picks a time stamp
 * for the file name, so calls on the same day keep appending to one file until it reaches the size
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;


namespace VisualGroups
{
	public class VGlogging
	{
		/// <summary>
		/// A message is written only if its level is less than or equal to the configured level, so
		/// a higher configured level logs more; with no registry setting the level stays 0 and only
		/// level 0 or lower gets through.
		/// </summary>
		public static void global_log_to_file(string callingmodule, string message, int pos, long messageloglevel)
		{

			try
			{
				string logfile=string.Empty;
				long loglevel=0;
				// The message level is passed in so the environment lookup can stop early and skip
				// the file name work when nothing will be written.
				get_log_environment(callingmodule, out logfile, out loglevel, messageloglevel);
				if (messageloglevel<=loglevel)
				{
                    DateTime dt=DateTime.Now;
					// The file is opened for appending, and created if it does not exist, on every
					// call and closed right after, so no handle is kept between calls.
					System.IO.StreamWriter w = System.IO.File.AppendText(logfile);
					w.WriteLine("{0}.{1} L({4}) {2} from pos {3}.", dt, dt.Millisecond, message, pos, messageloglevel);
					w.Flush();
					w.Close();
				}
			}
			catch (Exception ) {;}


		}
		/// <summary>
		/// Produces an empty or partial result rather than throwing, because every step is wrapped
		/// in its own catch.
		/// </summary>
		private static void get_log_environment(string callingmodule, out string logfile, out long loglevel, long messageloglevel)
		{
			logfile = string.Empty;
			string map = string.Empty;
			int p = 0;
			string modulename = string.Empty;
			loglevel = 0;

			DateTime filetime = DateTime.Now;

			// try to get the logging setup from registry
			try
			{
				Microsoft.Win32.RegistryKey hk = Microsoft.Win32.Registry.LocalMachine;
				// If the key is missing, sk is null and the calls below throw; the outer catch
				// then leaves loglevel at 0 and the local fallback below builds the file name.
				Microsoft.Win32.RegistryKey sk = hk.OpenSubKey(string.Format("Software\\Swyx\\VisualGroups\\{0}\\CurrentVersion\\Tracing", callingmodule), Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
                // log file
                try
                {
                    object objLogFile = sk.GetValue("logfile", string.Empty);
                    logfile = objLogFile.ToString();
                }
                catch (Exception ) {;}
                //loglevel
                try
                {
                    // The level value is named after the module itself; a missing or non-numeric
                    // value leaves loglevel at 0.
                    object objLogLevel = sk.GetValue(callingmodule, string.Empty);
                    loglevel = Convert.ToInt32(objLogLevel.ToString());
                }
                catch (Exception ) {;}
				sk.Close();
				hk.Close();

				// An early return here leaves logfile as the raw registry value, which is harmless
				// because the caller writes nothing in this case.
				if (messageloglevel>loglevel)
					return; 
                // get the actual logfile time
                if ((logfile.Length>4)&&(logfile.EndsWith(".log", StringComparison.InvariantCultureIgnoreCase)))
				{
					if (logfile.IndexOf(@"\")>=0)
					{
						map = string.Empty;
					    try
                        {
                            p = logfile.LastIndexOf(@"\");
						    // For C:\T\mod.log, p is 4 and the length is 12, so Substring(5, 3)
						    // gives "mod".
						    modulename = logfile.Substring(p + 1, logfile.Length-5-p);
						    map = logfile.Substring(0, logfile.LastIndexOf(@"\"));
						    System.IO.Directory.CreateDirectory(map);

                        }
                        catch (Exception  e) {logfile = string.Format("Error creating map {0}, {1}", logfile.Substring(0, logfile.LastIndexOf(@"\")), e.ToString());}
                        // hier, in abfhängigkeit von filetim das gültige logfile raussuchen
                        get_logfiletime(map, modulename, out filetime);
					    // Builds directory\module-yyMMdd-HHmmss.log from the chosen time, so a
					    // file reused by get_logfiletime keeps its existing name.
					    logfile = logfile.Substring(0, p)+ string.Format(@"\{6}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", (filetime.Year % 100), filetime.Month, filetime.Day, filetime.Hour, filetime.Minute, filetime.Second, modulename);
					}
				}
                // else use internal logging
                else
					logfile = string.Empty;//Local logging to be used
			}
			catch (Exception ) {;}
			// der Registrywert steht nicht drin oder ist nicht korrekt -> VG-Standard local logging
			try
			{
				if (logfile==string.Empty)
				{
					// Used when the registry gives no path ending in .log, or when the registry
					// read failed.
					map = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + (@"\Swyx\Traces");
					try
					{
						System.IO.Directory.CreateDirectory(map);

					}
                    catch (Exception  e) {logfile = string.Format("Error creating map {0}, {1}", map, e.ToString());}
                    get_logfiletime(map, callingmodule, out filetime);
					// Gives
					// CommonApplicationData\Swyx\Traces\visualgroups_<module>-yyMMdd-HHmmss.log;
					// the prefix search still matches because it looks for a substring of the
					// path.
					logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) +
                        string.Format(@"\{6}\Traces\visualgroups_{7}-{0:00}{1:00}{2:00}-{3:00}{4:00}{5:00}.log", (filetime.Year % 100), filetime.Month, filetime.Day, filetime.Hour, filetime.Minute, filetime.Second, "Swyx", callingmodule);
				}

			}
			catch (Exception ) {;}
		}

		/// <summary>
		/// Returns the HHmmss of a today's file for the module that is still under the size limit,
		/// or the current time, which starts a new file.
		/// </summary>
		private static void get_logfiletime(string map, string modulename, out DateTime filetim)
		{
			// Zuerst, der neueste gültige 
			DateTime now = DateTime.Now;
			filetim = now;// andernfalls kommt hier nur null/01.01.1970 raus
			// Only files from today match, so each new day starts a new file.
			string logfilename = modulename + string.Format(@"-{0:00}{1:00}{2:00}-", now.Year % 100, now.Month, now.Day);
			int hour, minute, second;
			try
			{
				IEnumerable<string> actfiles = System.IO.Directory.EnumerateFiles(map);
				foreach (string fn in actfiles)
				{
					if (fn.IndexOf(logfilename, StringComparison.InvariantCultureIgnoreCase)>=0)
					{
						if (fn.EndsWith(@".log", StringComparison.InvariantCultureIgnoreCase))
						{
							try
							{
								string name= fn;			// aktuelle logdatei
								var fInfo = new System.IO.FileInfo(name);
								// Files of 20000000 bytes or more are skipped, so a new file with
								// the current time starts once the old one is full.
								if (fInfo.Length<20000000)// nur wenn die Datei noch nicht die vorgesehene Länge(20000000 Byte) erreicht hat
								{
									// logging time in der Datei
									hour = Convert.ToInt32(fn.Substring(fn.Length - 10, 2));//hh
									minute = Convert.ToInt32(fn.Substring(fn.Length - 8, 2));//mi
									second = Convert.ToInt32(fn.Substring(fn.Length - 6, 2));//ss
									// For a name ending -134502.log, the offsets 10, 8 and 6 from
									// the end give 13, 45 and 02; when several files match, the
									// last one enumerated wins.
									filetim = new DateTime(now.Year, now.Month, now.Day, hour, minute, second);
								}
							}
							catch (Exception ) 
							{
								 ;
							}
						}
					}
				}
			}
			catch (Exception ) 
			{
				filetim = DateTime.Now;
			}
		}

    }
}
