/*
 * Checks a license record stored in the general-settings table against a caller-supplied server
 * string. The stored blob is unprotected with machine-scope DPAPI, and a value derived from a
 * fixed byte range decides which bytes are picked to rebuild a 36-character identifier and digit
 * fields for the license number, system, supervisor count, enhanced flag and expiry date. The ref
 * outputs are filled in during parsing, before any check runs, so callers see them even when a
 * check later fails.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using IpPbxCDSSharedLib;

public partial class VGglobal
{
    /// <summary>
    /// Returns 0 on success, -4 when no setting row exists, -1 on checksum mismatch, -2 when the
    /// rebuilt identifier differs from serverstring, -3 when expired and -5 on any exception.
    /// </summary>
    public static int analyse_coulancekey(string callingmodule, ref bool enhanced, ref int licensenumber, ref int licensesystem, string serverstring, ref DateTime coulancedate, ref int supervisorlicenses)
    {
        string str;
        // num5 receives the two check digits stored in the blob and num6 the checksum computed
        // from the parsed fields; they are compared once the connection is closed.
        long num5 = -1L;
        long num6 = 0L;
        int num7;
        string registryGeneralconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        try
        {
            using (SqlConnection connection = new SqlConnection(registryGeneralconnectionstring))
            {
                connection.Open();
                int num8= 0;
                using (SqlCommand cmd = new SqlCommand("select count(*) from svg_ta_globalsettings where settingname = 'coulance'", connection))
                {
                    cmd.CommandType = CommandType.Text;
                    num8 = Convert.ToInt32(cmd.ExecuteScalar());
                }

                if (num8 == 0)
                    return -4;

                using (SqlCommand command = new SqlCommand("select settingbigbinvalue from svg_ta_globalsettings where settingname = 'Coulance'", connection))
                {
                    // Unprotect throws when the blob was protected on another machine or with
                    // other entropy, which ends in -5; the blob must also be at least 256 bytes,
                    // since indexes reach 255.
                    byte[] str1 = ProtectedData.Unprotect((byte[])command.ExecuteScalar(), VGglobal.coulance_entropy, DataProtectionScope.LocalMachine);
                    num7 = 0;
                    // Weights run from 5 to 12 over bytes 104 to 111; only num7 % 8 matters later,
                    // so each pick stays inside its 8-byte block, e.g. num7 = 10 makes (num7 + 2)
                    // % 8 = 4 and selects str1[36] from the block at 32.
                    for (int index = 104; index < 112; ++index)
                        num7 += (int)str1[index] * (index - 99);
                    // Hyphens sit at positions 8, 13, 18 and 23, the same positions the checksum
                    // loop skips.
                    str = Encoding.ASCII.GetString(new byte[36]
                    {
            str1[32 + (num7 + 2) % 8],
            str1[48 + (num7 + 3) % 8],
            str1[40 + (num7 + 4) % 8],
            str1[72 + (num7 + 4) % 8],
            str1[64 + (num7 + 3) % 8],
            str1[64 + (num7 + 5) % 8],
            str1[64 + (num7 + 2) % 8],
            str1[72 + num7 % 8],
            Convert.ToByte('-'),
            str1[80 + (num7 + 5) % 8],
            str1[88 + (num7 + 2) % 8],
            str1[88 + (num7 + 4) % 8],
            str1[88 + (num7 + 1) % 8],
            Convert.ToByte('-'),
            str1[96 + (num7 + 1) % 8],
            str1[208 + (num7 + 7) % 8],
            str1[120 + (num7 + 7) % 8],
            str1[128 + (num7 + 3) % 8],
            Convert.ToByte('-'),
            str1[128 + (num7 + 5) % 8],
            str1[192 + num7 % 8],
            str1[192 + (num7 + 3) % 8],
            str1[184 + (num7 + 2) % 8],
            Convert.ToByte('-'),
            str1[216 + (num7 + 4) % 8],
            str1[(num7 + 2) % 8],
            str1[num7 % 8],
            str1[56 + (num7 + 3) % 8],
            str1[56 + (num7 + 5) % 8],
            str1[200 + (num7 + 1) % 8],
            str1[56 + (num7 + 2) % 8],
            str1[216 + (num7 + 2) % 8],
            str1[24 + (num7 + 1) % 8],
            str1[24 + (num7 + 5) % 8],
            str1[248 + (num7 + 5) % 8],
            str1[184 + (num7 + 3) % 8]
                    }, 0, 36);
                    // Each byte is an ASCII digit minus 48, so bytes '0','1','2','3','4' give
                    // 1234; non-digit bytes are not rejected and just produce odd values.
                    licensenumber = ((int)str1[40 + (num7 + 3) % 8] - 48) * 10000 + ((int)str1[40 + (num7 + 7) % 8] - 48) * 1000 + ((int)str1[248 + (num7 + 6) % 8] - 48) * 100 + ((int)str1[240 + (num7 + 7) % 8] - 48) * 10 + ((int)str1[232 + (num7 + 6) % 8] - 48);
                    licensesystem = (int)str1[128 + (num7 + 6) % 8] - 48;
                    // This compares the raw byte with 1, not the character '1'.
                    enhanced = (int)str1[16 + (num7 + 7) % 8] == 1;
                    supervisorlicenses = ((int)str1[40 + (num7 + 6) % 8] - 48) * 10000 + ((int)str1[40 + (num7 + 2) % 8] - 48) * 1000 + ((int)str1[248 + (num7 + 4) % 8] - 48) * 100 + ((int)str1[240 + (num7 + 6) % 8] - 48) * 10 + ((int)str1[232 + (num7 + 5) % 8] - 48);
                    int year = ((int)str1[24 + (num7 + 3) % 8] - 48) * 1000 + ((int)str1[24 + (num7 + 4) % 8] - 48) * 100 + ((int)str1[184 + (num7 + 5) % 8] - 48) * 10 + (int)str1[192 + (num7 + 7) % 8] - 48;
                    int month = ((int)str1[136 + (num7 + 3) % 8] - 48) * 10 + (int)str1[136 + (num7 + 7) % 8] - 48;
                    int day = ((int)str1[216 + (num7 + 3) % 8] - 48) * 10 + (int)str1[224 + (num7 + 5) % 8] - 48;
                    // An impossible year, month or day makes the DateTime constructor throw,
                    // giving -5; expiry falls at 23:59:59 on that day.
                    coulancedate = new DateTime(year, month, day, 23, 59, 59);
                    // This adds the quotient and the last digit, not a digit sum: 1234 adds 123 +
                    // 4 = 127.
                    num6 += (long)(licensenumber / 10);
                    num6 += (long)(licensenumber % 10);
                    num6 += (long)licensesystem;
                    for (int index = 0; index < 36; ++index)
                    {
                        switch (index)
                        {
                            case 8:
                            case 13:
                            case 18:
                            case 23:
                                continue;
                            default:
                                // A serverstring shorter than 36 characters throws here; digits
                                // add their value and other characters add ch - 97 + 10, so 'a' to
                                // 'f' add 10 to 15 and uppercase letters add negative amounts.
                                char ch = serverstring.ElementAt<char>(index);
                                num6 = ch < '0' || ch > '9' ? num6 + ((long)ch - 97L) + 10L : num6 + ((long)ch - 48L);
                                continue;
                        }
                    }
                    num6 += (long)(year + month * 13 + day * 7);
                    num6 += (long)((int)str1[105] + (int)str1[175] + (int)str1[109]);
                    // Reducing modulo 100 leaves two decimal digits to match the stored pair.
                    num6 %= 100L;
                    num5 = (long)((int)str1[8 + (num7 + 4) % 8] - 48) * 10L + (long)((int)str1[16 + (num7 + 2) % 8] - 48);
                }
            }


            // The checksum is checked first, then an exact case-sensitive match of the identifier,
            // then expiry against local time.
            if (num5 != num6)
                return -1;
            if (str != serverstring)
                return -2;
            if (DateTime.Now > coulancedate)
                return -3;

            return 0;
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file(callingmodule, string.Format("Error in analyse_coulancekey: {0}", (object)ex.Message), 3479, 0L);
            return -5;
        }
    }
}
