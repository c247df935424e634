/*
 * Checks that six identifier fields of each Mmod row parse as 32-bit integers, and reports every
 * failure as a text table. Validate runs one check per field in a fixed order. Each check collects
 * IdResult entries holding the field name and source row, and the entries are then formatted
 * together. An empty string means every row passed. Call Validate before Dispose, because Dispose
 * drops the row list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenvaNex.Common.MmodExcel.Types;

namespace ZenvaNex.Common.MmodExcel.Validators
{
    public class IdValidator:IDisposable
    {

        private List<Mmod> customMmod;
        int value = 0;

        public IdValidator(List<Mmod> mModRows)
        {
            this.customMmod = mModRows;
        }

        /// <summary>
        /// Results are grouped by field, not by row, so a row failing both MaerkeNr and AarNr
        /// appears twice, with the ModellNr failures between them.
        /// </summary>
        public string Validate()
        {

            List<IdResult> Results = new List<IdResult>();

            //do validation
            Results.AddRange(ValidateMaerkeNr());
            Results.AddRange(ValidateModellNr());
            Results.AddRange(ValidateAarNr());
            Results.AddRange(ValidatexNr());
            Results.AddRange(ValidatexxNr());
            Results.AddRange(ValidatexxxNr());

            return ResultsOfIdTestsToString(Results);
        }


        public void Dispose()
        {
            if (customMmod != null)
                this.customMmod = null;//will be GCed
        }

        static string ResultsOfIdTestsToString(List<IdResult> items)
        {
            // No failures yields an empty string rather than a table with only its header, so
            // callers can test the result for emptiness.
            if (items.Count == 0)
                return String.Empty;

            StringBuilder builder = new StringBuilder();
            string LineBreak = "---------------------------------------------------------------------";
            builder.AppendLine(LineBreak);
            builder.AppendLine("Excel row \t\t\t Column");
            foreach (IdResult result in items)
            {
                builder.AppendLine();
                builder.AppendLine(String.Format("{0}\t\t\t{1}", result.ErrorRow, result.FieldName));
                builder.AppendLine(LineBreak);
            }
            return builder.ToString();
        }

        private List<IdResult> ValidateMaerkeNr()
        {
            // TryParse rejects null, empty or non-numeric text and values outside the int range.
            // So "12" passes, while "12a" or "3000000000" is reported with the row's
            // SourceRowIndex.
            return customMmod.Where(c => !int.TryParse(c.MaerkeNr, out value)).Select(r => new IdResult("MaerkeNr", r.SourceRowIndex)).ToList();
        }
        private List<IdResult> ValidateModellNr()
        {
            return customMmod.Where(c => !int.TryParse(c.ModellNr, out value)).Select(r => new IdResult("ModellNr", r.SourceRowIndex)).ToList();
        }
        private List<IdResult> ValidateAarNr()
        {
            return customMmod.Where(c => !int.TryParse(c.AarNr, out value)).Select(r => new IdResult("AarNr", r.SourceRowIndex)).ToList();
        }
        private List<IdResult> ValidatexNr()
        {
            return customMmod.Where(c => !int.TryParse(c.xNr, out value)).Select(r => new IdResult("xNr", r.SourceRowIndex)).ToList();
        }
        private List<IdResult> ValidatexxNr()
        {
            return customMmod.Where(c => !int.TryParse(c.xxNr, out value)).Select(r => new IdResult("xxNr", r.SourceRowIndex)).ToList();
        }
        private List<IdResult> ValidatexxxNr()
        {
            return customMmod.Where(c => !int.TryParse(c.xxxNr, out value)).Select(r => new IdResult("xxxNr", r.SourceRowIndex)).ToList();
        }
   
    }
}
