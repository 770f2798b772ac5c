/*
 * Filters an in-memory contact table and returns copies of the matching rows sorted by first name,
 * builds an empty email table with the shared email schema, and saves advanced settings.
 * GetContacts builds a DataTable filter expression in one of two ways: a free-text search across
 * many contact columns, or a set of starting letters for the first name. Each value passes through
 * EscapeLikeValue before it goes into a quoted LIKE pattern. The sentinel "#ALL#" in either
 * argument gives an empty filter, which Select treats as matching every row. SaveAdvanceSettings
 * picks between the supplied and the current settings and hands the choice to
 * serializeAdvanceSetting.
 */
using System;
using System.Data;
using System.Text;
using Redemption;
using System.Security;
using log4net;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    // PSTReader64Bit
    public partial class PSTReader64Bit : PSTReaderManager
    {

        /// <summary>
        /// Get conatct list
        /// </summary>
        /// <param name="p_strFilter"></param>
        /// <returns>returns list of conatcts as Datatable object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetContacts(string p_strFirstNameFilter, string p_strAllFieldFilter, DataTable m_dTblObj)
        {
            // An empty filter means no search has been built yet; the check after the branches
            // decides what that means.
            string strFilter = string.Empty;
            DataTable dTbl = new DataTable();

            // The free-text search is built only when the first-name filter is null or empty.
            if (p_strFirstNameFilter == null || p_strFirstNameFilter == string.Empty)
            {

                // For "#ALL#" nothing is built here, so the filter stays empty and the later
                // sentinel check selects every row.
                if ((p_strAllFieldFilter != null) && (p_strAllFieldFilter != string.Empty) && (p_strAllFieldFilter != "#ALL#"))
                {
                    // The value is escaped once and reused in every clause, for example "O'Brien%"
                    // becomes "O''Brien[%]".
                    p_strAllFieldFilter = EscapeLikeValue(p_strAllFieldFilter);
                    // Each clause wraps the value in % on both sides so it matches anywhere in the
                    // column; the clauses are joined with OR, so a match in any one column selects
                    // the row.
                    strFilter = "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Nickname] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Job Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Profession] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Department] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Manager Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Main Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Mobile Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Car Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Radio Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Pager Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Callback Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Telex Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[TTY/TDD Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[ISDN Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Primary Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Email Address 1 Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Ftp Site] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Personal Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Folder Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Creation Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Modification Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Contact Account Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Anniversary] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    // The last clause has no trailing OR, which keeps the expression well formed.
                    strFilter = strFilter + "[Birthday] LIKE '%" + p_strAllFieldFilter + "%'";
                }
            }
            else if (p_strFirstNameFilter != null && p_strFirstNameFilter != string.Empty)
            {
                // Letter filtering runs only when the free-text filter is empty; if both filters
                // are given, nothing is built and the sentinel check decides the result.
                if (p_strAllFieldFilter == null || p_strAllFieldFilter == string.Empty)
                {
                    if (p_strFirstNameFilter != "#ALL#")
                    {

                        // Each character is a separate starting letter, so "AB" gives "[First
                        // Name] LIKE 'A%' OR [First Name] LIKE 'B%'".
                        char[] CharArr = p_strFirstNameFilter.ToCharArray();

                        for (int i = 0; i < CharArr.Length; i++)
                        {
                            // The % sits only at the end, so this is a prefix match on the first
                            // name.
                            strFilter += "[First Name] LIKE '" + EscapeLikeValue(CharArr[i].ToString()) + "%'";

                            // OR goes only between clauses, never after the last one.
                            if (i < CharArr.Length - 1)
                            {
                                strFilter += " OR ";
                            }
                        }
                    }
                }
            }

            // An empty filter here means either a sentinel was passed or there was nothing to
            // search on.
            if (strFilter == string.Empty)
            {
                if (p_strFirstNameFilter == "#ALL#" || p_strAllFieldFilter == "#ALL#")
                {
                    // Select with an empty filter expression returns every row.
                    strFilter = "";
                }
                else
                {
                    // With no usable filter, the result is a new table with no columns and no
                    // rows.
                    return dTbl;
                }
            }

            try
            {
                // If m_dTblObj is null, the table stays column-less and is returned empty.
                dTbl = new DataTable();
                if (m_dTblObj != null)
                    dTbl = m_dTblObj.Clone();

                dTbl.Rows.Clear();

                if (m_dTblObj != null && m_dTblObj.Rows != null)
                {
                    // Rows come back sorted by first name ascending; if the expression cannot be
                    // parsed or evaluated, Select throws and the catch block handles it.
                    DataRow[] dR1 = m_dTblObj.Select(strFilter, "[First Name] ASC");

                    foreach (DataRow dR in dR1)
                    {
                        // ImportRow copies each row into the new table, so changes to the result
                        // do not touch the caller's table.
                        dTbl.ImportRow(dR);
                    }
                }

                return dTbl;
            }
            catch (Exception e)
            {
                // On failure the error is logged and null is returned, so callers must tell null
                // apart from an empty table.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                dTbl = null;
                return dTbl;
            }

        }

        /// <summary>
        /// Escapes a value for use inside a quoted LIKE pattern of a DataTable filter.
        /// </summary>
        private static string EscapeLikeValue(string p_strValue)
        {
            // A wildcard character is wrapped in brackets so it matches literally, and a single
            // quote is doubled so it stays inside the quoted literal; for example "50%" becomes
            // "50[%]".
            StringBuilder sbValue = new StringBuilder();
            foreach (char ch in p_strValue)
            {
                // These four characters have special meaning in a LIKE pattern, so they must be
                // bracketed to be matched as plain text.
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                    sbValue.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    sbValue.Append("''");
                else
                    sbValue.Append(ch);
            }
            return sbValue.ToString();
        }

        /// get emails
        /// <param name="p_strFilter"></param>
        /// <returns>returns list of emails as Datatable object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetEmails(string strFilter)
        {
            if ((strFilter == null) || (strFilter == string.Empty) || (strFilter == "ALL"))
                strFilter = "";

            // The result has the columns of the shared static email table and no rows; the local
            // variable hides that field's name.
            DataTable m_dTblEmail = PSTReaderManager.m_dTblEmail.Clone();
            m_dTblEmail.Rows.Clear();
            return m_dTblEmail;

        }

        /// <summary>
        /// Save Advance Settings.
        /// </summary>
        /// <param name="advSet"></param>
        /// <returns>return a boolean value.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveAdvanceSettings(AdvSettings advSet)
        {
            try
            {
                // By default the current settings object is written again.
                AdvSettings advSettings = AdvSettingsObj;

                // A supplied object replaces the current settings only when its temp directory
                // path is non-null.
                if (advSet.strTempDirPath != null)
                {
                    advSettings = advSet;
                }

                // False is returned only when serialization reports failure.
                if (!serializeAdvanceSetting(advSettings))
                    return false;
            }
            catch (Exception e)
            {
                // An exception is logged here, and execution still reaches the final return true.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }
            return true;
        }

    }// End Class
}
