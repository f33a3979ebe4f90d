/*
 * Queues report emails and supplies the texts used in PDF reports. A report mail is not sent here:
 * send_email_via_w2asmtpserver_new writes one row into svg_ta_smtpmails. Body, subject and hidden
 * attachments come from the report settings or, when the report has no body, from a per-language
 * template row, and all of them pass through replace_VisualGroups_tags. That expansion, get_tekst
 * and get_tekst_language share five static arrays of 66 texts, where each index means the same
 * thing in every language. Other helpers find logo images, read a server name from the registry,
 * run daily maintenance keyed on lastcheck, and draw trailing text on Spire.Pdf pages.
 */
using Microsoft.Win32;
using Spire.Pdf;
using Spire.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;

namespace EvvaNia
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Queues one report email by inserting a row into svg_ta_smtpmails. It returns true once
        /// the insert has run, and false when the report has no SMTP configuration or when any step
        /// throws, such as a null recipient, subject or attachment string on curstruct. Body and
        /// subject are expanded with the report period and frequency before they are stored. con
        /// must already be open, because both commands run on it directly.
        /// </summary>
        bool send_email_via_w2asmtpserver_new(SqlConnection con, REPORTSTRUCT curstruct, string pdfattachments, string connectionstring, string database, DateTime startreport, DateTime endreport)
        {
            string sql;
            string tmpBuf = string.Empty, tmpvar = string.Empty;
            bool result = false;

            string resultbody = string.Empty;
            string resultattachments = string.Empty;
            bool template_has_attachment = false;
            bool template_has_body = false;
            string template_body = string.Empty;
            string emailsubject = string.Empty;
            // Holds one SqlParameter for each column that is not NULL. The names must match the
            // placeholders appended to sql, because the command receives them all at once just
            // before execution.
            List<SqlParameter> parameters = new List<SqlParameter>();

            try
            {

                // -1 marks a report without an email account. Nothing is inserted, a log entry
                // names the report id and the database, and the caller sees false.
                if (curstruct.m_smtpconfigurationid == -1)
                {
                    global_log_to_file(string.Format("No emailaccount found for report {0} in database {1}", curstruct.m_reportid, database), 900);
                    return false;
                }

                // tmpBuf becomes the attachments column. It is still empty at this point, so it
                // takes pdfattachments as is; a non-empty buffer would get the PDF paths appended
                // after a semicolon.
                if (tmpBuf.Length == 0)
                    tmpBuf = pdfattachments;
                else
                    tmpBuf = tmpBuf + ";" + pdfattachments;

                // The column list fixes the order of the nine values appended below. Each branch
                // must add exactly one value, either NULL or a placeholder, in this same order;
                // otherwise the INSERT has the wrong count or shifts values into the wrong
                // columns.
                sql = "insert into svg_ta_smtpmails ([smtpconfigurationid], [to], [cc], [bcc],  [isbodyhtml],[body], [subject], [attachments], [hiddenattachments]) VALUES (";

                // The configuration id is written into the statement text as a quoted literal, not
                // as a parameter.
                sql += string.Format(" '{0}'", curstruct.m_smtpconfigurationid);
                //to recipients

                if (curstruct.m_torecipients.Length == 0)
                    sql += string.Format(", NULL");
                else
                {
                    // An empty m_torecipients is stored as SQL NULL rather than an empty string.
                    // Any other value goes in unchanged as @to, with whatever separators the
                    // caller used.
                    tmpvar = string.Empty;
                    tmpvar = curstruct.m_torecipients;

                    sql += ", @to";
                    parameters.Add(new SqlParameter("@to", tmpvar));
                }

                //cc recipients
                if (curstruct.m_ccrecipients.Length == 0)
                    sql += string.Format(", NULL");
                else
                {
                    // Same rule for cc: empty gives NULL, anything else becomes @cc unchanged.
                    tmpvar = string.Empty;
                    tmpvar = curstruct.m_ccrecipients;

                    sql += ", @cc";
                    parameters.Add(new SqlParameter("@cc", tmpvar));
                }

                //bcc recipients
                if (curstruct.m_bccrecipients.Length == 0)
                    sql += string.Format(", NULL");
                else
                {
                    // Same rule for bcc: empty gives NULL, anything else becomes @bcc unchanged.
                    tmpvar = string.Empty;
                    tmpvar = curstruct.m_bccrecipients;

                    sql += ", @bcc";
                    parameters.Add(new SqlParameter("@bcc", tmpvar));
                }

                SqlDataReader dr2;

                // The template is read only when the report has no body of its own. When curstruct
                // has a body, template_has_body and template_has_attachment stay false, so subject
                // and hidden attachments also come from curstruct.
                if (curstruct.m_body == string.Empty)
                {
                    // The language number is formatted straight into the query text. Only the
                    // first row the reader returns is used, so if one language has several rows,
                    // the server's row order decides which one applies.
                    string cmdtext = string.Format("select emailbody, emailpictures, emailsubject from [dbo].[svg_ta_templateemailbodies] where language = {0}", curstruct.m_language);

                    global_log_to_file(cmdtext, 900, 4);

                    using (SqlCommand cmd2 = new SqlCommand(cmdtext, con))
                    {
                        cmd2.CommandType = CommandType.Text;

                        dr2 = cmd2.ExecuteReader();

                        // When no row matches, all three template values stay empty and both flags
                        // stay false. The rest of the method then takes the same path as a report
                        // with no template.
                        if (dr2.Read())
                        {
                            global_log_to_file("body template found", 1000, 4);

                            // A NULL emailbody leaves template_has_body false. The stored body
                            // then becomes NULL, and the subject falls back to curstruct.m_subject
                            // even if the template row has a subject.
                            if (!dr2.IsDBNull(0))
                            {
                                template_has_body = true;
                                template_body = dr2.GetString(0);
                            }
                            else
                                resultbody = string.Empty;

                            // The pictures column feeds hidden attachments independently of the
                            // body. A row with a NULL body but non-NULL pictures still makes the
                            // template pictures win over curstruct.m_hiddenattachments.
                            if (!dr2.IsDBNull(1))
                            {
                                resultattachments = dr2.GetString(1);
                                template_has_attachment = true;
                            }
                            else
                            {
                                resultattachments = string.Empty;
                                template_has_attachment = false;
                            }

                            // A NULL template subject becomes an empty string. If the template
                            // body is used, that empty string is later stored as @subject, not as
                            // NULL.
                            if (!dr2.IsDBNull(2))
                            {
                                emailsubject = dr2.GetString(2);
                            }
                            else
                            {
                                emailsubject = string.Empty;
                            }


                        }
                        else
                            global_log_to_file("boday template not found", 1001, 4);

                        // The reader must be closed before the INSERT runs on the same connection.
                        // Without multiple active result sets, a SqlConnection allows no other
                        // command while a reader is open, and the using block only disposes the
                        // command.
                        dr2.Close();
                    }
                }

                // isbodyhtml is written as '1' for every row. This matches the &auml; style
                // entities that some body tags insert.
                sql += string.Format(", '{0}'", 1);

                // resultbody restarts from curstruct.m_body. Only template_body carries the
                // template text forward from the block above.
                resultbody = curstruct.m_body;

                // There are three outcomes here. No own body and no template body stores NULL. No
                // own body but a template body stores the expanded template. An own body is
                // expanded and stored.
                if (resultbody.Length == 0)
                {
                    if (!template_has_body)
                    {
                        sql += ", NULL";
                    }
                    else
                    {
                        resultbody = template_body;
                        replace_VisualGroups_tags(ref resultbody, startreport, endreport, curstruct.m_frequencytype, curstruct.m_language);
                        sql += ", @body";
                        parameters.Add(new SqlParameter("@body", resultbody));
                    }
                }
                else
                {
                    replace_VisualGroups_tags(ref resultbody, startreport, endreport, curstruct.m_frequencytype, curstruct.m_language);
                    sql += ", @body";
                    parameters.Add(new SqlParameter("@body", resultbody));
                    // In this branch template_has_body is kept false, so the subject check below
                    // picks curstruct.m_subject.
                    template_has_body = false; // cancel templates
                }


                //subject

                if (!template_has_body)
                {

                    // Without a template body, the report's own subject is used. An empty subject
                    // is stored as NULL.
                    if (curstruct.m_subject.Length == 0)
                    {
                        sql += string.Format(", NULL");
                    }
                    else
                    {
                        tmpvar = curstruct.m_subject;
                        // Subjects go through the same tag expansion. For example,
                        // "[VG_reporttypesubject] [VG_startdate_month]" with frequencytype 4,
                        // language 1 and a start in March becomes "Monthly report March".
                        replace_VisualGroups_tags(ref tmpvar, startreport, endreport, curstruct.m_frequencytype, curstruct.m_language);

                        sql += ", @subject";
                        parameters.Add(new SqlParameter("@subject", tmpvar));
                    }
                }
                else
                {
                    // When the template body is in use, the template subject is always stored as a
                    // parameter, even when it is empty.
                    tmpvar = emailsubject;
                    replace_VisualGroups_tags(ref tmpvar, startreport, endreport, curstruct.m_frequencytype, curstruct.m_language);

                    sql += ", @subject";
                    parameters.Add(new SqlParameter("@subject", tmpvar));
                }

                // attachments

                if (tmpBuf.Length == 0)
                {
                    sql += string.Format(", NULL");
                }
                else
                {
                    // An empty attachment string is stored as NULL. Otherwise the semicolon-joined
                    // PDF paths go in as @attachments.
                    tmpvar = string.Empty;
                    tmpvar = tmpBuf;

                    sql += ", @attachments";
                    parameters.Add(new SqlParameter("@attachments", tmpvar));
                }

                // hiddenattachments

                if (curstruct.m_hiddenattachments.Length == 0 && !template_has_attachment)
                {
                    // NULL is stored only when the report has no hidden attachments and the
                    // template supplied no pictures. This fragment also closes the VALUES list.
                    sql += string.Format(", NULL)");
                }
                else
                {

                    tmpvar = string.Empty;

                    // Template pictures take precedence over curstruct.m_hiddenattachments
                    // whenever the template row had a non-NULL pictures value.
                    if (!template_has_attachment)
                        tmpvar = curstruct.m_hiddenattachments;
                    else
                        tmpvar = resultattachments;

                    // Like the NULL branch, this fragment closes the VALUES list, so the statement
                    // is complete after it.
                    sql += ", @hiddenattachments)";
                    parameters.Add(new SqlParameter("@hiddenattachments", tmpvar));
                }

                // The logged SQL shows placeholders such as @body, not the parameter values.
                global_log_to_file(sql, 1003, 4);

                using (SqlCommand cmdx = new SqlCommand(sql, con))
                {
                    cmdx.CommandType = CommandType.Text;
                    // All collected parameters are attached here. A placeholder in sql with no
                    // matching parameter makes SQL Server reject the statement, and the catch then
                    // turns that into false.
                    cmdx.Parameters.AddRange(parameters.ToArray());
                    cmdx.ExecuteNonQuery();

                }

                // Reaching this line means the insert ran. result is still false here, so the
                // method returns true.
                if (!result)
                    return true;
                else
                    return false;

            }
            catch (Exception e)
            {
                // Only the exception message is logged, and no mail row exists for this report
                // afterwards.
                global_log_to_file(string.Format("send_email_via_w2asmtpserver_new Exception:  {0} ", e.Message), 1100);
                return false;
            }

        }

        /// <summary>
        /// Expands bracketed [VG_...] tags in tekst in place. Tags become report-kind wording
        /// chosen by language and frequencytype, or the weekday, day, month and year of startreport
        /// or endreport. Language 0 is German, 2 Dutch, 3 French, 4 Italian, and any other value
        /// English. frequencytype 0, 1 and 4 select daily, weekly and monthly wording; any other
        /// value selects a generic word. string.Replace replaces every occurrence of a tag, and
        /// text without tags comes back unchanged.
        /// </summary>
        private void replace_VisualGroups_tags(ref string tekst, DateTime startreport, DateTime endreport, long frequencytype, int language)
        {
            // tomresult holds the text for the tag being handled. Every block assigns it on all
            // branches before replacing, so a value never carries over from one tag to the next.
            string tomresult = string.Empty;

            // text for reporttypesubject and reporttypebody
            if (tekst.IndexOf("[VG_reporttypesubject]") >= 0)
            {

                // This block holds the capitalised wording for subjects. The outer switch picks
                // the language table and the inner switch on frequencytype picks the entry.
                switch (language)
                {
                    case 0://german
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "Tagesbericht";
                                break;
                            case 1:
                                tomresult = "Wochenbericht";
                                break;
                            case 4:
                                tomresult = "Monatsbericht";
                                break;
                            default:
                                tomresult = "Bericht";
                                break;
                        }
                        break;
                    case 2://dutch
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "Dagrapportage";
                                break;
                            case 1:
                                tomresult = " Weekrapportage";
                                break;
                            case 4:
                                tomresult = "Maandrapportage";
                                break;
                            default:
                                tomresult = "Rapportage";
                                break;
                        }
                        break;
                    case 3:// French
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "Rapport journalier";
                                break;
                            case 1:
                                tomresult = " Rapport hebdomadaire";
                                break;
                            case 4:
                                tomresult = "Rapport mensuel";
                                break;
                            default:
                                tomresult = "Rapport";
                                break;
                        }
                        break;
                    case 4:// Italiano
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "Rapporto giornaliero";
                                break;
                            case 1:
                                tomresult = " Rapporto settimanale";
                                break;
                            case 4:
                                tomresult = "Rapporto mensile";
                                break;
                            default:
                                tomresult = "Rapporto";
                                break;
                        }
                        break;
                    default: //english
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "Daily report";
                                break;
                            case 1:
                                tomresult = "Weekly report";
                                break;
                            case 4:
                                tomresult = "Monthly report";
                                break;
                            default:
                                tomresult = "Report";
                                break;
                        }
                        break;
                }

                tekst = tekst.Replace("[VG_reporttypesubject]", tomresult);
            }

            // Body wording is lower case so it can sit inside a sentence. The German forms are
            // inflected and use HTML entities such as &auml;, which display as umlauts only when
            // the body is rendered as HTML.
            if (tekst.IndexOf("[VG_reporttypebody]") >= 0)
            {
                switch (language)
                {
                    case 0://german
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "t&auml;glichen Nutzungsbericht";
                                break;
                            case 1:
                                tomresult = "w&ouml;chentlichen Nutzungsbericht";
                                break;
                            case 4:
                                tomresult = "monatlichen Nutzungsbericht";
                                break;
                            default:
                                tomresult = "Nutzungsbericht";
                                break;
                        }
                        break;
                    case 2://dutch
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "dagrapportage";
                                break;
                            case 1:
                                tomresult = "weekrapportage";
                                break;
                            case 4:
                                tomresult = "maandrapportage";
                                break;
                            default:
                                tomresult = "rapportage";
                                break;
                        }
                        break;
                    case 3:// French
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "rapport journalier";
                                break;
                            case 1:
                                tomresult = "rapport hebdomadaire";
                                break;
                            case 4:
                                tomresult = "rapport mensuel";
                                break;
                            default:
                                tomresult = "rapport";
                                break;
                        }
                        break;
                    case 4:// Italiano
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "rapporto giornaliero";
                                break;
                            case 1:
                                tomresult = "rapporto settimanale";
                                break;
                            case 4:
                                tomresult = "rapporto mensile";
                                break;
                            default:
                                tomresult = "rapporto";
                                break;
                        }
                        break;
                    default: //english
                        switch (frequencytype)
                        {
                            case 0:
                                tomresult = "daily report";
                                break;
                            case 1:
                                tomresult = "weekly report";
                                break;
                            case 4:
                                tomresult = "monthly report";
                                break;
                            default:
                                tomresult = "report";
                                break;
                        }
                        break;
                }

                tekst = tekst.Replace("[VG_reporttypebody]", tomresult);
            }
            // The description expands to a phrase that itself contains start-date tags. A day or
            // week phrase names the start weekday, day, month and year; a monthly phrase names
            // only the month and year.
            if (tekst.IndexOf("[VG_reporttypebodydescription]") >= 0)
            {
                switch (language)
                {
                    case 0://german
                        switch (frequencytype)
                        {
                            case 0: //dagrapport
                                tomresult = "von [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 1: // weekrapport
                                tomresult = "für die Woche ab dem [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 4:
                                tomresult = "von [VG_startdate_month] [VG_startdate_year]";
                                break;
                            default:
                                tomresult = "von [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                        }
                        break;
                    case 2://dutch
                        switch (frequencytype)
                        {
                            case 0: //dagrapport
                                tomresult = "van [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 1: // weekrapport
                                tomresult = "van de week van [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 4:
                                tomresult = "van [VG_startdate_month] [VG_startdate_year]";
                                break;
                            default:
                                tomresult = "van [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                        }
                        break;
                    case 3:// French
                        switch (frequencytype)
                        {
                            case 0: //dagrapport
                                tomresult = "de [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 1: // weekrapport
                                tomresult = "de la semaine de [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 4:
                                tomresult = "de [VG_startdate_month] [VG_startdate_year]";
                                break;
                            default:
                                tomresult = "de [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                        }
                        break;
                    case 4:// Italiano
                        switch (frequencytype)
                        {
                            case 0: //dagrapport
                                tomresult = "di [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 1: // weekrapport
                                tomresult = "per la settimana da [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 4:
                                tomresult = "di [VG_startdate_month] [VG_startdate_year]";
                                break;
                            default:
                                tomresult = "di [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                        }
                        break;
                    default: //english
                        switch (frequencytype)
                        {
                            case 0: //dagrapport
                                tomresult = "of [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 1: // weekrapport
                                // For example, English with frequencytype 1 and a start on Monday
                                // the 4th of March gives "of the week starting on Monday 4 March",
                                // followed by the start year.
                                tomresult = "of the week starting on [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                            case 4:
                                tomresult = "of [VG_startdate_month] [VG_startdate_year]";
                                break;
                            default:
                                tomresult = "of [VG_startdate_dow] [VG_startdate_day] [VG_startdate_month] [VG_startdate_year]";
                                break;
                        }
                        break;
                }

                tekst = tekst.Replace("[VG_reporttypebodydescription]", tomresult);
                // The recursive call expands the start-date tags that were just inserted. The
                // description tag is already gone, so the nested call does not recurse again, and
                // the date checks below then find nothing left to replace.
                replace_VisualGroups_tags(ref tekst, startreport, endreport, frequencytype, language);

            }

            // Weekday names are entries 24-30 of the text arrays, Monday first. DayOfWeek numbers
            // Sunday as 0, so its order does not carry over to the indexes and each case is mapped
            // explicitly.
            if (tekst.IndexOf("[VG_startdate_dow]") >= 0)
            {
                switch (startreport.DayOfWeek)
                {
                    case DayOfWeek.Monday: tomresult = get_tekst_language(24, language); break;
                    case DayOfWeek.Tuesday: tomresult = get_tekst_language(25, language); break;
                    case DayOfWeek.Wednesday: tomresult = get_tekst_language(26, language); break;
                    case DayOfWeek.Thursday: tomresult = get_tekst_language(27, language); break;
                    case DayOfWeek.Friday: tomresult = get_tekst_language(28, language); break;
                    case DayOfWeek.Saturday: tomresult = get_tekst_language(29, language); break;
                    case DayOfWeek.Sunday: tomresult = get_tekst_language(30, language); break;
                }
                tekst = tekst.Replace("[VG_startdate_dow]", tomresult);
            }

            // The end-date tags use the einddatum spelling and read endreport; the start-date tags
            // read startreport.
            if (tekst.IndexOf("[VG_einddatum_dow]") >= 0)
            {
                switch (endreport.DayOfWeek)
                {
                    case DayOfWeek.Monday: tomresult = get_tekst_language(24, language); break;
                    case DayOfWeek.Tuesday: tomresult = get_tekst_language(25, language); break;
                    case DayOfWeek.Wednesday: tomresult = get_tekst_language(26, language); break;
                    case DayOfWeek.Thursday: tomresult = get_tekst_language(27, language); break;
                    case DayOfWeek.Friday: tomresult = get_tekst_language(28, language); break;
                    case DayOfWeek.Saturday: tomresult = get_tekst_language(29, language); break;
                    case DayOfWeek.Sunday: tomresult = get_tekst_language(30, language); break;
                }
                tekst = tekst.Replace("[VG_einddatum_dow]", tomresult);
            }

            // The plain tag includes its closing bracket, so it never matches inside the _cap tag.
            // The _cap variant looks up the same entries, so its output keeps the case stored in
            // the array: "maandag" in Dutch, "Monday" in English.
            if (tekst.IndexOf("[VG_startdate_dow_cap]") >= 0)
            {
                switch (startreport.DayOfWeek)
                {
                    case DayOfWeek.Monday: tomresult = get_tekst_language(24, language); break;
                    case DayOfWeek.Tuesday: tomresult = get_tekst_language(25, language); break;
                    case DayOfWeek.Wednesday: tomresult = get_tekst_language(26, language); break;
                    case DayOfWeek.Thursday: tomresult = get_tekst_language(27, language); break;
                    case DayOfWeek.Friday: tomresult = get_tekst_language(28, language); break;
                    case DayOfWeek.Saturday: tomresult = get_tekst_language(29, language); break;
                    case DayOfWeek.Sunday: tomresult = get_tekst_language(30, language); break;
                }
                tekst = tekst.Replace("[VG_startdate_dow_cap]", tomresult);
            }

            if (tekst.IndexOf("[VG_einddatum_dow_cap]") >= 0)
            {
                switch (endreport.DayOfWeek)
                {
                    case DayOfWeek.Monday: tomresult = get_tekst_language(24, language); break;
                    case DayOfWeek.Tuesday: tomresult = get_tekst_language(25, language); break;
                    case DayOfWeek.Wednesday: tomresult = get_tekst_language(26, language); break;
                    case DayOfWeek.Thursday: tomresult = get_tekst_language(27, language); break;
                    case DayOfWeek.Friday: tomresult = get_tekst_language(28, language); break;
                    case DayOfWeek.Saturday: tomresult = get_tekst_language(29, language); break;
                    case DayOfWeek.Sunday: tomresult = get_tekst_language(30, language); break;
                }
                tekst = tekst.Replace("[VG_einddatum_dow_cap]", tomresult);
            }

            // Day and year are plain numbers without padding, so the 5th gives "5", not "05".
            if (tekst.IndexOf("[VG_startdate_day]") >= 0)
            {
                tomresult = string.Format("{0}", startreport.Day);
                tekst = tekst.Replace("[VG_startdate_day]", tomresult);
            }
            if (tekst.IndexOf("[VG_einddatum_day]") >= 0)
            {
                tomresult = string.Format("{0}", endreport.Day);
                tekst = tekst.Replace("[VG_einddatum_day]", tomresult);
            }

            if (tekst.IndexOf("[VG_startdate_year]") >= 0)
            {
                tomresult = string.Format("{0}", startreport.Year);
                tekst = tekst.Replace("[VG_startdate_year]", tomresult);
            }
            if (tekst.IndexOf("[VG_einddatum_year]") >= 0)
            {
                tomresult = string.Format("{0}", endreport.Year);
                tekst = tekst.Replace("[VG_einddatum_year]", tomresult);
            }


            // Month names are entries 31-42, so month m maps to index 30 + m. March (3) therefore
            // uses index 33.
            if (tekst.IndexOf("[VG_startdate_month]") >= 0)
            {
                switch (startreport.Month)
                {
                    case 1: tomresult = get_tekst_language(31, language); break;
                    case 2: tomresult = get_tekst_language(32, language); break;
                    case 3: tomresult = get_tekst_language(33, language); break;
                    case 4: tomresult = get_tekst_language(34, language); break;
                    case 5: tomresult = get_tekst_language(35, language); break;
                    case 6: tomresult = get_tekst_language(36, language); break;
                    case 7: tomresult = get_tekst_language(37, language); break;
                    case 8: tomresult = get_tekst_language(38, language); break;
                    case 9: tomresult = get_tekst_language(39, language); break;
                    case 10: tomresult = get_tekst_language(40, language); break;
                    case 11: tomresult = get_tekst_language(41, language); break;
                    case 12: tomresult = get_tekst_language(42, language); break;
                }
                tekst = tekst.Replace("[VG_startdate_month]", tomresult);
            }

            // Same mapping as the start month, applied to endreport.
            if (tekst.IndexOf("[VG_einddatum_month]") >= 0)
            {
                switch (endreport.Month)
                {
                    case 1: tomresult = get_tekst_language(31, language); break;
                    case 2: tomresult = get_tekst_language(32, language); break;
                    case 3: tomresult = get_tekst_language(33, language); break;
                    case 4: tomresult = get_tekst_language(34, language); break;
                    case 5: tomresult = get_tekst_language(35, language); break;
                    case 6: tomresult = get_tekst_language(36, language); break;
                    case 7: tomresult = get_tekst_language(37, language); break;
                    case 8: tomresult = get_tekst_language(38, language); break;
                    case 9: tomresult = get_tekst_language(39, language); break;
                    case 10: tomresult = get_tekst_language(40, language); break;
                    case 11: tomresult = get_tekst_language(41, language); break;
                    case 12: tomresult = get_tekst_language(42, language); break;
                }
                tekst = tekst.Replace("[VG_einddatum_month]", tomresult);
            }

            // The _cap month tag reads the same array entries as the plain month tag.
            if (tekst.IndexOf("[VG_startdate_month_cap]") >= 0)
            {
                switch (startreport.Month)
                {
                    case 1: tomresult = get_tekst_language(31, language); break;
                    case 2: tomresult = get_tekst_language(32, language); break;
                    case 3: tomresult = get_tekst_language(33, language); break;
                    case 4: tomresult = get_tekst_language(34, language); break;
                    case 5: tomresult = get_tekst_language(35, language); break;
                    case 6: tomresult = get_tekst_language(36, language); break;
                    case 7: tomresult = get_tekst_language(37, language); break;
                    case 8: tomresult = get_tekst_language(38, language); break;
                    case 9: tomresult = get_tekst_language(39, language); break;
                    case 10: tomresult = get_tekst_language(40, language); break;
                    case 11: tomresult = get_tekst_language(41, language); break;
                    case 12: tomresult = get_tekst_language(42, language); break;
                }
                tekst = tekst.Replace("[VG_startdate_month_cap]", tomresult);
            }


            // End-month _cap tag, again using the same entries as the plain tag.
            if (tekst.IndexOf("[VG_einddatum_month_cap]") >= 0)
            {
                switch (endreport.Month)
                {
                    case 1: tomresult = get_tekst_language(31, language); break;
                    case 2: tomresult = get_tekst_language(32, language); break;
                    case 3: tomresult = get_tekst_language(33, language); break;
                    case 4: tomresult = get_tekst_language(34, language); break;
                    case 5: tomresult = get_tekst_language(35, language); break;
                    case 6: tomresult = get_tekst_language(36, language); break;
                    case 7: tomresult = get_tekst_language(37, language); break;
                    case 8: tomresult = get_tekst_language(38, language); break;
                    case 9: tomresult = get_tekst_language(39, language); break;
                    case 10: tomresult = get_tekst_language(40, language); break;
                    case 11: tomresult = get_tekst_language(41, language); break;
                    case 12: tomresult = get_tekst_language(42, language); break;
                }
                tekst = tekst.Replace("[VG_einddatum_month_cap]", tomresult);
            }

        }

        /// <summary>
        /// Looks for images\VG35.png under the installation folder returned by
        /// get_registry_installationpath. On success it stores the full path in bedrijfslogo and
        /// returns true. Otherwise it logs the path with code 2000 and returns false, leaving
        /// bedrijfslogo untouched. y_bedrijfslogo and zoom_bedrijfslogo are left as passed.
        /// </summary>
        private bool get_bedrijfslogo(string database, ref string bedrijfslogo, ref float y_bedrijfslogo, ref float zoom_bedrijfslogo)
        {
            string tmpstr = string.Empty;
            tmpstr = get_registry_installationpath();
            // Adds the separator only when it is missing, so "X:\dir" and "X:\dir\" both lead to
            // "X:\dir\images\VG35.png".
            if (!tmpstr.EndsWith("\\")) tmpstr += "\\";
            tmpstr += "images\\VG35.png";

            if (File.Exists(tmpstr))
            {
                bedrijfslogo = tmpstr;
                return true;
            }
            else
            {
                global_log_to_file(string.Format("Error getting pdflogo {0}.", tmpstr), 2000);
                return false;
            }



        }

        /// <summary>
        /// Certificate check with the RemoteCertificateValidationCallback signature. It accepts a
        /// server certificate only when SslPolicyErrors is None, so a name mismatch, a chain error
        /// or a missing certificate each make the TLS handshake fail.
        /// </summary>
        private static bool CertificateValidationCallBack(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Reads a server name value from a subkey of HKEY_LOCAL_MACHINE\SOFTWARE. It falls back to
        /// "localhost" when the value is absent, through the GetValue default, and when any step
        /// throws.
        /// </summary>
        private string get_registry_swyxadmin()
        {

            // pos records the last step reached, so the log line shows where a failure happened.
            // For example, a missing subkey makes OpenSubKey return null, and the following
            // GetValue call throws with pos at 3.
            long pos = 0;
            string result = string.Empty;

            try
            {
                pos = 1;
                RegistryKey rk1 = Registry.LocalMachine;
                pos = 2;
                // ReadSubTree opens the subkey for reading only.
                RegistryKey rk2 = rk1.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                pos = 3;
                object zap = rk2.GetValue("swyxserver", "localhost");
                pos = 4;
                result = zap.ToString();
                pos = 5;
                rk2.Close();
                pos = 6;
                rk1.Close();
                pos = 7;
            }
            catch (Exception e)
            {
                global_log_to_file(string.Format("Error in getting registryvalue swyxserverstring pos {0} error {1}", pos, e.Message), 4000);
                result = "localhost";
            }

            return result;
        }

        /// <summary>
        /// Same search as get_bedrijfslogo but for images\VG1000.png, with one log entry on entry
        /// and code 5002 on failure. y_vglogo and zoom_vglogo are left as passed.
        /// </summary>
        private bool get_vglogo(ref string vglogo, ref float y_vglogo, ref float zoom_vglogo)
        {
            global_log_to_file("bedrijfslogo nieuwe stijl", 5000, 4);
            string tmpstr = string.Empty;

            tmpstr = get_registry_installationpath();
            if (!tmpstr.EndsWith("\\")) tmpstr += "\\";
            tmpstr += "images\\VG1000.png";

            if (File.Exists(tmpstr))
            {
                vglogo = tmpstr;
                return true;
            }
            else
            {
                global_log_to_file(string.Format("Error getting vglogo {0}.", tmpstr), 5002);
                return false;
            }



        }

        /// <summary>
        /// Runs the three maintenance steps when today's day of month differs from that of the
        /// lastcheck field, then moves lastcheck to the current time.
        /// </summary>
        void do_cleaning()
        {
            bool var = false;
            DateTime today = DateTime.Now;

            // A month change with the same day number only moves lastcheck forward; it does not
            // run the steps.
            if (today.Month != lastcheck.Month)
                var = true;
            // For example, with lastcheck on the 3rd and now on the 4th, the steps run in the
            // order shown and lastcheck is set to now, so later calls on the 4th do nothing.
            if (today.Day != lastcheck.Day)
            {
                update_hanging_lines();
                do_privacy_things();
                update_userslog();
                var = true;
            }
            // lastcheck is read again from the clock rather than reusing today, so it reflects the
            // time after the maintenance calls returned.
            if (var)
                lastcheck = DateTime.Now;
        }

        /// <summary>
        /// When input contains svg(n), the whole input is replaced by text n from get_tekst in the
        /// global language. Only the first "svg(" and the first ")" after it are used. So "svg(14)"
        /// yields text 14 ("Answered" in English), and "Total: svg(49)" yields only text 49. Input
        /// without the tag, without a closing bracket or with a non-numeric id comes back
        /// unchanged.
        /// </summary>
        public string replace_svgtag(string input)
        {
            int textpos; int rightpos; int svgid;
            string result = input;
            textpos = input.IndexOf("svg(");
            if (textpos >= 0)
            {
                rightpos = input.IndexOf(")", textpos);
                if (rightpos >= 0)
                {
                    //check if its a number
                    try
                    {
                        // The +4 skips the four characters of "svg(". For "svg(14)", textpos is 0
                        // and rightpos is 6, so Substring(4, 2) gives "14".
                        svgid = Convert.ToInt32(input.Substring(textpos + 4, rightpos - textpos - 4));
                        result = get_tekst(svgid);
                    }
                    catch (Exception)
                    {
                        result = input;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up text nr in the array chosen by globlanguage: 4 Italian, 3 French, 2 Dutch, 1
        /// English, and 0 or any other value German. Numbers above 65 get a placeholder text
        /// instead and are logged with code 1001. When globlanguage is outside 0-2, that
        /// placeholder is returned without logging.
        /// </summary>
        public string get_tekst(long nr)
        {
            string result = string.Empty;
            // This bound follows the array length, since the arrays hold entries 0 through 65.
            if (nr > 65)
            {
                result = "Geen tekst";
                try
                {
                    switch (globlanguage)
                    {
                        case 0:
                            result = "Geen tekst";
                            break;
                        case 1:
                            result = "No text";
                            break;
                        case 2:
                            result = "Keine text";
                            break;
                        default:
                            result = "No text";
                            return result;
                    }
                    global_log_to_file(string.Format("get text {0} error", nr), 1001);
                    return result;
                }
                catch (Exception)
                {
                    global_log_to_file(string.Format("get text {0} error", nr), 1002);
                    return result;
                }

            }
            else
            {
                try
                {
                    switch (globlanguage)
                    {
                        case 4:
                            return italiano[nr];
                        case 3:
                            return francais[nr];
                        case 2:
                            return dutch[nr];
                        case 1:
                            return english[nr];
                        case 0:
                            return german[nr];
                        default:
                            return german[nr];
                    }
                }
                catch (Exception)
                {
                    // Logs code 1003, then returns the German entry for the same number.
                    global_log_to_file(string.Format("get text {0} error", nr), 1003);
                    return german[nr];
                }
            }
        }

        // weekday/month text in the report language, same numbering as the VG_ tags above
        private string get_tekst_language(long nr, int language)
        {
            // Unlike get_tekst, the language comes from the caller, and unknown values, including
            // 1, fall back to English rather than German. The codes match those of
            // replace_VisualGroups_tags.
            switch (language)
            {
                case 0: return german[nr];
                case 2: return dutch[nr];
                case 3: return francais[nr];
                case 4: return italiano[nr];
                default: return english[nr];
            }
        }

        public void update_hanging_lines()
        {

        }

        /// <summary>
        /// Draws textsentence as one line at the left edge of the current page at y. First it
        /// starts a new A4 page with a header when y is past 97% of the usable height and the
        /// document has fewer than 10 pages. page and y are passed by reference, so the caller
        /// continues on the new page and below the text. The header parameters are forwarded to
        /// create_header.
        /// </summary>
        private void create_extrainfo(PdfDocument doc, ref PdfPageBase page, ref float y, Spire.Pdf.Graphics.PdfMargins margin, int reporttype,
            int repcolumns, List<STATQUEUE> livi, int startrow, int endrow, DateTime starttime, DateTime endtime,
            int frequency, string headtext, STATQUEUE stattotal, STATQUEUE metroblockheader, string bedrijfslogo, float y_bedrijfslogo, float zoom_bedrijfslogo,
            int queuenameid, string textsentence, bool lastrowfont, bool schedulemode)
        {
            float dottedline_xleft, dottedline_xright, maxlegal;
            int view_kiritki = 0;
            dottedline_xleft = 0;
            dottedline_xright = 0;
            // maxlegal is the page height minus the bottom margin. With, say, a usable height of
            // 800 and a bottom margin of 40 it is 760, and a new page starts once y exceeds 737.2.
            maxlegal = page.Canvas.ClientSize.Height - margin.Bottom;
            try
            {
                // At 10 pages or more no page is added, so the text is drawn at y on the current
                // page even past the limit.
                if (y > maxlegal * 0.97 && doc.Pages.Count < 10)
                {
                    //new page
                    page = doc.Pages.Add(PdfPageSize.A4, margin);
                    // create_header draws the header on the fresh page and sets y below it through
                    // the ref parameter.
                    create_header(page, margin, ref y, ref dottedline_xleft, ref dottedline_xright, starttime, endtime, frequency, headtext,
                        stattotal, metroblockheader, bedrijfslogo, y_bedrijfslogo, zoom_bedrijfslogo, queuenameid, schedulemode);
                }

                float fontsize;
                // A last-row call uses the 7-point font; other calls use 9-point.
                if (lastrowfont)
                    fontsize = 7;
                else
                    fontsize = 9;



                PdfTrueTypeFont myfont;
                myfont = new PdfTrueTypeFont(new Font("Calibri", fontsize, FontStyle.Regular));
                PdfTrueTypeFont myfont2;
                myfont2 = new PdfTrueTypeFont(new Font("Calibri", fontsize, FontStyle.Underline));
                PdfStringFormat alignright = new PdfStringFormat(PdfTextAlignment.Left);
                global_log_to_file(string.Format("Create_extrainfo no links found in  {0})", textsentence), 1700, 4);
                // Drawn at x 0 of the page's client area, one point below y.
                page.Canvas.DrawString(textsentence, myfont, PdfBrushes.Black, 0, y + 1, alignright);

                // Normal rows advance y by 20 points plus the font height. A last-row call leaves
                // y where it was.
                if (!lastrowfont)
                    y = y + 20 + myfont.Height;
            }
            catch (Exception ex)
            {
                // Drawing errors are logged, not rethrown, so the report continues with page and y
                // as they were at the failure.
                global_log_to_file(string.Format("Error in create_extrainfo (linkstatus = {0}):{1}", view_kiritki, ex.Message), 1700);
            }
        }

        // closing note of a report (text 44) below the last table, on a new page when it does not fit above the page footer
        private void create_lastinfo(PdfDocument doc, ref PdfPageBase page, ref float y, Spire.Pdf.Graphics.PdfMargins margin, int reporttype,
            int repcolumns, List<STATQUEUE> livi, int startrow, int endrow, DateTime starttime, DateTime endtime,
            int frequency, string headtext, STATQUEUE stattotal, STATQUEUE metroblockheader, string bedrijfslogo, float y_bedrijfslogo, float zoom_bedrijfslogo,
            int queuenameid, string textsentence, bool lastrowfont, bool schedulemode)
        {
            float dottedline_xleft = 0, dottedline_xright = 0;
            try
            {
                // The font size follows the same 7/9-point choice as create_extrainfo.
                PdfTrueTypeFont myfont = new PdfTrueTypeFont(new Font("Calibri", lastrowfont ? 7 : 9, FontStyle.Regular));
                PdfStringFormat alignleft = new PdfStringFormat(PdfTextAlignment.Left);
                // Each '\n' starts a new drawn line, so a text without newlines is drawn as a
                // single line.
                string[] lines = textsentence.Split('\n');
                // The whole block must fit above a 32-point strip at the page bottom. With y 700,
                // two lines and a font height of 12 it needs 734, which exceeds the 728 limit of a
                // page with client height 760, so a new page starts. Unlike create_extrainfo,
                // there is no page-count limit here.
                if (y + 10 + lines.Length * myfont.Height > page.Canvas.ClientSize.Height - 32)
                {
                    page = doc.Pages.Add(PdfPageSize.A4, margin);
                    create_header(page, margin, ref y, ref dottedline_xleft, ref dottedline_xright, starttime, endtime, frequency, headtext,
                        stattotal, metroblockheader, bedrijfslogo, y_bedrijfslogo, zoom_bedrijfslogo, queuenameid, schedulemode);
                }
                // A 10-point gap separates the note from what was drawn above, including the
                // header on a fresh page.
                y += 10;
                foreach (string line in lines)
                {
                    page.Canvas.DrawString(line, myfont, PdfBrushes.DarkGray, 0, y, alignleft);
                    // y ends below the last line, so the caller can keep drawing after the note.
                    y += myfont.Height;
                }
                global_log_to_file(string.Format("create_lastinfo reporttype {0}: {1}", reporttype, textsentence), 1701, 4);
            }
            catch (Exception ex)
            {
                // Errors are logged with code 1702, not rethrown.
                global_log_to_file(string.Format("Error in create_lastinfo: {0}", ex.Message), 1702);
            }
        }

        // report texts by number (get_tekst, svg(n) tags): 1-3 report kind, 4-9 header labels, 10/11 head texts, 19/20 page x of y,
        // 24-30 weekdays, 31-42 months, 43 file name of the overall report, 44 closing note, 50 missed calls (type 5), 54 "on request";
        // the others are column labels for the svg(n) tags of svg_sp_queuepdfreport
        static string[] german = {
            /*  0 */ "", "Tagesbericht", "Wochenbericht", "Monatsbericht", "Bericht", "Erstellung", "Geplant", "Beginn des Zeitraums", "Ende des Zeitraums", "Erstellt am",
            /* 10 */ "Warteschlange", "Alle Warteschlangen", "Warteschlange", "Anrufe", "Angenommen", "Nicht angenommen", "Rechtzeitig angenommen", "Durchschnittliche Wartezeit", "Längste Wartezeit", "Seite",
            /* 20 */ "von", "Intervall", "Datum", "Agent", "Montag", "Dienstag", "Mittwoch", "Donnerstag", "Freitag", "Samstag",
            /* 30 */ "Sonntag", "Januar", "Februar", "März", "April", "Mai", "Juni", "Juli", "August", "September",
            /* 40 */ "Oktober", "November", "Dezember", "Übersicht", "Dieser Bericht wurde automatisch von Swyx VisualGroups erstellt. Alle Zeiten sind Ortszeiten des Servers.", "Angemeldet", "Gesprächszeit", "Anrufkategorie", "Nicht kategorisiert", "Gesamt",
            /* 50 */ "Verpasste Anrufe:", "Servicelevel", "Abgebrochen", "Rückrufe", "Auf Anfrage", "Wartezeit", "Durchschnittliche Gesprächszeit", "Stunde", "Prozentsatz", "Tag",
            /* 60 */ "Nachbearbeitungszeit", "Besetzt", "Verfügbar", "Verpasste Anrufe", "Ausgehende Anrufe", "Gesamte Anmeldezeit" };
        /// <summary>
        /// Every language array must keep the same 66 entries in the same order, because one index
        /// selects the same text in all languages and get_tekst's bound of 65 assumes that length.
        /// Adding a text means adding it to all five arrays and raising that bound.
        /// </summary>
        static string[] english = {
            /*  0 */ "", "Daily report", "Weekly report", "Monthly report", "Report", "Generation", "Scheduled", "Period start", "Period end", "Created on",
            /* 10 */ "Queue", "All queues", "Queue", "Calls", "Answered", "Not answered", "Answered in time", "Average waiting time", "Longest waiting time", "Page",
            /* 20 */ "of", "Interval", "Date", "Agent", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday",
            /* 30 */ "Sunday", "January", "February", "March", "April", "May", "June", "July", "August", "September",
            /* 40 */ "October", "November", "December", "Overview", "This report was generated automatically by Swyx VisualGroups. All times are local times of the server.", "Logged in", "Talk time", "Call category", "Not categorised", "Total",
            /* 50 */ "Missed calls:", "Service level", "Abandoned", "Callbacks", "On request", "Waiting time", "Average talk time", "Hour", "Percentage", "Day",
            /* 60 */ "Wrap-up time", "Busy", "Available", "Missed calls", "Outgoing calls", "Total login time" };
        /// <summary>
        /// Dutch weekday and month names are stored in lower case, unlike German and English. The
        /// _cap tags pass them on as stored.
        /// </summary>
        static string[] dutch = {
            /*  0 */ "", "Dagrapportage", "Weekrapportage", "Maandrapportage", "Rapportage", "Aanmaak", "Gepland", "Begin van de periode", "Einde van de periode", "Gemaakt op",
            /* 10 */ "Wachtrij", "Alle wachtrijen", "Wachtrij", "Gesprekken", "Beantwoord", "Niet beantwoord", "Op tijd beantwoord", "Gemiddelde wachttijd", "Langste wachttijd", "Pagina",
            /* 20 */ "van", "Interval", "Datum", "Agent", "maandag", "dinsdag", "woensdag", "donderdag", "vrijdag", "zaterdag",
            /* 30 */ "zondag", "januari", "februari", "maart", "april", "mei", "juni", "juli", "augustus", "september",
            /* 40 */ "oktober", "november", "december", "Overzicht", "Deze rapportage is automatisch gemaakt door Swyx VisualGroups. Alle tijden zijn lokale tijden van de server.", "Aangemeld", "Gesprekstijd", "Gesprekscategorie", "Niet gecategoriseerd", "Totaal",
            /* 50 */ "Gemiste gesprekken:", "Serviceniveau", "Afgebroken", "Terugbelverzoeken", "Op aanvraag", "Wachttijd", "Gemiddelde gesprekstijd", "Uur", "Percentage", "Dag",
            /* 60 */ "Nawerktijd", "Bezet", "Beschikbaar", "Gemiste gesprekken", "Uitgaande gesprekken", "Totale aanmeldtijd" };
        /// <summary>
        /// French also stores weekdays and months in lower case; its index 20 word joins the page
        /// numbers.
        /// </summary>
        static string[] francais = {
            /*  0 */ "", "Rapport journalier", "Rapport hebdomadaire", "Rapport mensuel", "Rapport", "Création", "Planifié", "Début de la période", "Fin de la période", "Créé le",
            /* 10 */ "File d'attente", "Toutes les files d'attente", "File d'attente", "Appels", "Répondus", "Non répondus", "Répondus à temps", "Temps d'attente moyen", "Temps d'attente maximal", "Page",
            /* 20 */ "sur", "Intervalle", "Date", "Agent", "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi",
            /* 30 */ "dimanche", "janvier", "février", "mars", "avril", "mai", "juin", "juillet", "août", "septembre",
            /* 40 */ "octobre", "novembre", "décembre", "Vue d'ensemble", "Ce rapport a été généré automatiquement par Swyx VisualGroups. Toutes les heures sont les heures locales du serveur.", "Connecté", "Durée de conversation", "Catégorie d'appel", "Non catégorisé", "Total",
            /* 50 */ "Appels manqués :", "Niveau de service", "Abandonnés", "Rappels", "Sur demande", "Temps d'attente", "Durée moyenne de conversation", "Heure", "Pourcentage", "Jour",
            /* 60 */ "Temps de post-traitement", "Occupé", "Disponible", "Appels manqués", "Appels sortants", "Durée totale de connexion" };
        /// <summary>
        /// Italian is language code 4 in get_tekst, get_tekst_language and
        /// replace_VisualGroups_tags.
        /// </summary>
        static string[] italiano = {
            /*  0 */ "", "Rapporto giornaliero", "Rapporto settimanale", "Rapporto mensile", "Rapporto", "Creazione", "Pianificato", "Inizio del periodo", "Fine del periodo", "Creato il",
            /* 10 */ "Coda", "Tutte le code", "Coda", "Chiamate", "Risposte", "Senza risposta", "Risposte in tempo", "Tempo di attesa medio", "Tempo di attesa massimo", "Pagina",
            /* 20 */ "di", "Intervallo", "Data", "Agente", "lunedì", "martedì", "mercoledì", "giovedì", "venerdì", "sabato",
            /* 30 */ "domenica", "gennaio", "febbraio", "marzo", "aprile", "maggio", "giugno", "luglio", "agosto", "settembre",
            /* 40 */ "ottobre", "novembre", "dicembre", "Panoramica", "Questo rapporto è stato generato automaticamente da Swyx VisualGroups. Tutti gli orari sono orari locali del server.", "Connesso", "Tempo di conversazione", "Categoria di chiamata", "Non categorizzato", "Totale",
            /* 50 */ "Chiamate perse:", "Livello di servizio", "Abbandonate", "Richiamate", "Su richiesta", "Tempo di attesa", "Tempo medio di conversazione", "Ora", "Percentuale", "Giorno",
            /* 60 */ "Tempo di post-elaborazione", "Occupato", "Disponibile", "Chiamate perse", "Chiamate in uscita", "Tempo totale di connessione" };
    }
}
