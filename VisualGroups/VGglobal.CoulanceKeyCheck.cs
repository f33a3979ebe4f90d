/*
 * Reads the protected binary value of the 'coulance' global setting, unprotects it with
 * machine-scoped data protection, and rebuilds several values from scattered bytes: a 36-character
 * identifier, license number, license system, enhanced flag, supervisor license count and a date.
 * A seed taken from eight bytes of the blob picks which byte of each 8-byte block is read, so
 * every decoded field depends on it. The decoded values go back through the ref parameters. A
 * two-digit checksum over them and the caller's server string is then compared with one stored in
 * the blob, before the identifier and date are checked.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

public partial class VGglobal {

    /// <summary>
    /// Returns 0 when all checks pass, -1 on checksum mismatch, -2 when the rebuilt identifier
    /// differs from serverstring, -3 once the date has passed, -4 when no setting row exists, and
    /// -5 on any exception, which is logged. The ref outputs are assigned before any check, so
    /// callers still receive decoded values for -1 to -3, but not for -4.
    /// </summary>
    public static int analyse_coulancekey(string callingmodule, ref bool enhanced, ref int licensenumber, ref int licensesystem, string serverstring, ref DateTime coulancedate, ref int supervisorlicenses)
        {
        int i;
        int n;
        int yr;
        int mo;
        int day;
        int returnval;
        long informationcontrol = -1;
        long checksum = 0;
        int byteskip;
        string strconn = get_registry_generalconnectionstring("admin");

        SqlConnection conn;
        SqlCommand cmd;
        string sqlstring;
        char[] temp;

        try
            {

            using (conn = new SqlConnection(strconn))
                {
                conn.Open();

                sqlstring = "select count(*) from svg_ta_globalsettings where settingname = 'coulance'";

                using (cmd = new SqlCommand(sqlstring, conn))
                    {

                    cmd.CommandType = CommandType.Text;
                    n = Convert.ToInt32(cmd.ExecuteScalar());

                    // Returning here leaves every ref parameter as the caller passed it.
                    if (n == 0)
                        {
                        return -4;

                        }
                    }

                sqlstring = "select settingbigbinvalue from svg_ta_globalsettings where settingname = 'Coulance'";

                using (cmd = new SqlCommand(sqlstring, conn))
                    {

                    byte[] encryptedbytes2 = (byte[])cmd.ExecuteScalar();

                    // Unprotect throws when the blob was protected on another machine or with
                    // different entropy; that, like a null or non-binary column value, ends in -5.
                    // The result must hold at least 256 bytes, since later reads reach index 255.
                    byte[] unprotectedbytes2 = ProtectedData.Unprotect(encryptedbytes2, VGglobal.coulance_entropy, DataProtectionScope.LocalMachine);

                    byteskip = 0;
                    // Weighted sum of bytes 104 to 111 with weights 5 to 12. If all eight bytes
                    // were 1, byteskip would be 68, so (byteskip + 2) % 8 = 6 and clicensetemp[25]
                    // below would come from byte 6.
                    for (i = 104; i < 112; i++)
                        {
                        byteskip += unprotectedbytes2[i] * (i - 99);
                        }

                    // Each character comes from an 8-byte block plus an offset from byteskip.
                    // Positions 8, 13, 18 and 23 hold a fixed byte instead, and the checksum loop
                    // skips those same positions.
                    byte[] clicensetemp = new byte[36];
                    clicensetemp[0] = unprotectedbytes2[32 + ((byteskip + 2) % 8)];
                    clicensetemp[1] = unprotectedbytes2[48 + ((byteskip + 3) % 8)];
                    clicensetemp[2] = unprotectedbytes2[40 + ((byteskip + 4) % 8)];

                    clicensetemp[3] = unprotectedbytes2[24 + 48 + ((byteskip + 4) % 8)];
                    clicensetemp[4] = unprotectedbytes2[16 + 48 + ((byteskip + 3) % 8)];
                    clicensetemp[5] = unprotectedbytes2[16 + 48 + ((byteskip + 5) % 8)];
                    clicensetemp[6] = unprotectedbytes2[16 + 48 + ((byteskip + 2) % 8)];
                    clicensetemp[7] = unprotectedbytes2[72 + (byteskip % 8)];
                    clicensetemp[8] = Convert.ToByte(45);
                    clicensetemp[9] = unprotectedbytes2[80 + ((byteskip + 5) % 8)];
                    clicensetemp[10] = unprotectedbytes2[88 + ((byteskip + 2) % 8)];
                    clicensetemp[11] = unprotectedbytes2[88 + ((byteskip + 4) % 8)];
                    clicensetemp[12] = unprotectedbytes2[88 + ((byteskip + 1) % 8)];
                    clicensetemp[13] = Convert.ToByte(45);

                    clicensetemp[14] = unprotectedbytes2[96 + ((byteskip + 1) % 8)];
                    clicensetemp[15] = unprotectedbytes2[128 + 80 + ((byteskip + 7) % 8)];
                    clicensetemp[16] = unprotectedbytes2[120 + ((byteskip + 7) % 8)];
                    clicensetemp[17] = unprotectedbytes2[128 + ((byteskip + 3) % 8)];
                    clicensetemp[18] = Convert.ToByte(45);
                    clicensetemp[19] = unprotectedbytes2[128 + ((byteskip + 5) % 8)];
                    clicensetemp[20] = unprotectedbytes2[64 + 128 + (byteskip % 8)];
                    clicensetemp[21] = unprotectedbytes2[64 + 128 + ((byteskip + 3) % 8)];
                    clicensetemp[22] = unprotectedbytes2[56 + 128 + ((byteskip + 2) % 8)];
                    clicensetemp[23] = Convert.ToByte(45);

                    clicensetemp[24] = unprotectedbytes2[(24 * 9) + ((byteskip + 4) % 8)];
                    clicensetemp[25] = unprotectedbytes2[(byteskip + 2) % 8];
                    clicensetemp[26] = unprotectedbytes2[byteskip % 8];
                    clicensetemp[27] = unprotectedbytes2[56 + ((byteskip + 3) % 8)];
                    clicensetemp[28] = unprotectedbytes2[56 + ((byteskip + 5) % 8)];
                    clicensetemp[29] = unprotectedbytes2[200 + ((byteskip + 1) % 8)];
                    clicensetemp[30] = unprotectedbytes2[56 + ((byteskip + 2) % 8)];
                    clicensetemp[31] = unprotectedbytes2[(24 * 9) + ((byteskip + 2) % 8)];
                    clicensetemp[32] = unprotectedbytes2[24 + ((byteskip + 1) % 8)];
                    clicensetemp[33] = unprotectedbytes2[24 + ((byteskip + 5) % 8)];
                    clicensetemp[34] = unprotectedbytes2[128 + 120 + ((byteskip + 5) % 8)];
                    clicensetemp[35] = unprotectedbytes2[56 + 128 + ((byteskip + 3) % 8)];

                    System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    temp = encoding.GetString(clicensetemp, 0, 36).ToCharArray();

                    // Subtracting 48 turns an ASCII digit byte into its value, so five digit bytes
                    // give a number from 0 to 99999.
                    licensenumber = ((unprotectedbytes2[40 + ((byteskip + 3) % 8)] - 48) * 10000) + 
                        ((unprotectedbytes2[40 + ((byteskip + 7) % 8)] - 48) * 1000) + 
                        ((unprotectedbytes2[120 + 128 + ((byteskip + 6) % 8)] - 48) * 100) + 
                        ((unprotectedbytes2[(24 * 10) + ((byteskip + 7) % 8)] - 48) * 10) + 
                        (unprotectedbytes2[232 + ((byteskip + 6) % 8)] - 48);

                    licensesystem = unprotectedbytes2[128 + ((byteskip + 6) % 8)] - 48;
                    // Compared with a raw byte value of 1, not with a digit character.
                    enhanced = (unprotectedbytes2[16 + ((byteskip + 7) % 8)] == 1);

                    supervisorlicenses = ((unprotectedbytes2[40 + ((byteskip + 6) % 8)] - 48) * 10000) +
                        (
                            (unprotectedbytes2[40 + ((byteskip + 2) % 8)] - 48) * 1000) +
                            ((unprotectedbytes2[120 + 128 + ((byteskip + 4) % 8)] - 48) * 100) +
                            ((unprotectedbytes2[(24 * 10) + ((byteskip + 6) % 8)] - 48) * 10) +
                            (unprotectedbytes2[232 + ((byteskip + 5) % 8)] - 48);

                    yr = ((unprotectedbytes2[24 + ((byteskip + 3) % 8)] - 48) * 1000) + ((unprotectedbytes2[(24 * 1) + ((byteskip + 4) % 8)] - 48) * 100) + ((unprotectedbytes2[56 + 128 + ((byteskip + 5) % 8)] - 48) * 10) + unprotectedbytes2[24 * 8 + ((byteskip + 7) % 8)] - 48;
                    mo = ((unprotectedbytes2[128 + 8 + ((byteskip + 3) % 8)] - 48) * 10) + unprotectedbytes2[128 + 8 + ((byteskip + 7) % 8)] - 48;
                    day = ((unprotectedbytes2[128 + 88 + ((byteskip + 3) % 8)] - 48) * 10) + unprotectedbytes2[128 + 96 + ((byteskip + 5) % 8)] - 48;
                    // An out-of-range year, month or day makes the constructor throw, which ends
                    // in -5. The time 23:59:59 keeps the whole final day valid.
                    coulancedate = new DateTime(yr, mo, day, 23, 59, 59);

                    // For licensenumber 12345 this adds 1234 and then 5.
                    checksum = checksum + (licensenumber / 10);
                    checksum = checksum + (licensenumber % 10);
                    checksum = checksum + licensesystem;

                    for (i = 0; i < 36; i++)
                        {
                        if ((i == 8) || (i == 13) || (i == 18) || (i == 23))
                            {

                            }
                        else
                            {
                            // ElementAt throws when serverstring is null or shorter than 36
                            // characters, giving -5. Digits add their value and other characters
                            // add code minus 87, so 'a' adds 10 and 'f' adds 15.
                            if ((serverstring.ElementAt(i) >= '0') && (serverstring.ElementAt(i) <= '9'))
                                {
                                checksum = checksum + (serverstring.ElementAt(i) - 48);
                                }
                            else
                                {
                                checksum = checksum + (serverstring.ElementAt(i) - 97 + 10);
                                }
                            }
                        }

                    checksum = checksum + yr + (mo * 13) + (day * 7);
                    // Three fixed blob bytes are also added raw, without the digit adjustment.
                    checksum = checksum + unprotectedbytes2[105] + unprotectedbytes2[175] + unprotectedbytes2[109];

                    // For a non-negative sum this leaves 0 to 99, the same range as the two-digit
                    // value stored in the blob.
                    checksum = checksum % 100;
                    informationcontrol = ((unprotectedbytes2[8 + ((byteskip + 4) % 8)] - 48) * 10) + unprotectedbytes2[16 + ((byteskip + 2) % 8)] - 48;
                    }
                }

            }
        catch (Exception ex)
            {
            VGglobal.global_log_to_file(callingmodule, string.Format("Error in analyse_coulancekey: {0}", ex.Message), 3479, 0);
            return -5;
            }

        // The checks run in a fixed order (checksum, then identifier, then date), so a key that
        // fails several checks reports only the first failure.
        if (informationcontrol == checksum)
            {
            if (new string(temp) == serverstring)
                {
                // Compared with local time, so the key stays valid through the final second of the
                // decoded day.
                if (DateTime.Now <= coulancedate)
                    {
                    return 0;
                    }
                else
                    {
                    returnval = -3;
                    }
                }
            else
                {
                returnval = -2;
                }
            }
        else
            {
            returnval = -1;
            }

        return returnval;

        }
}
