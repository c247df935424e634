/*
 * Base for validators that load sheet rows into Mmod records and normalize their key columns.
 * LoadMissingColumns converts the sheet, pads the code fields, derives the year, and chains each
 * level's code onto its parent's. Each step depends on the ones before it, so their order matters.
 * Dispose drops the loaded list.
 */
using System;
using System.Collections.Generic;
using ZenvaNex.Common.MmodExcel.Types;

namespace ZenvaNex.Common.MmodExcel.Validators {
    public abstract class Validator : IDisposable {
        protected List<Mmod> customMmod;

        public Validator() {
            this.customMmod = new List<Mmod>();
        }

        /// <summary>
        /// Shared scratch value: the TryParse target, then the row counter.
        /// </summary>
        int i = 0;
        protected void LoadMissingColumns(ExcelDataSheet sheet) {
            customMmod = sheet.ConvertTo<Mmod>( new Mmod(), false, true );

            // Pads one-character codes to two, e.g. "7" becomes "07". Every code field must be
            // non-null here, or Length throws.
            customMmod.ForEach(c => c.MaerkeNr = c.MaerkeNr.Length < 2 ? "0" + c.MaerkeNr : c.MaerkeNr);
            customMmod.ForEach(c => c.ModellNr = c.ModellNr.Length < 2 ? "0" + c.ModellNr : c.ModellNr);
            customMmod.ForEach(c => c.AarNr    = c.AarNr.Length < 2    ? "0" + c.AarNr    : c.AarNr);

            customMmod.ForEach(c => c.SystypNr = c.SystypNr.Length < 2 ? "0" + c.SystypNr : c.SystypNr);
            customMmod.ForEach(c => c.xNr = c.xNr.Length < 2 ? "0" + c.xNr : c.xNr);
            customMmod.ForEach(c => c.xxNr = c.xxNr.Length < 2 ? "0" + c.xxNr : c.xxNr);
            customMmod.ForEach(c => c.xxxNr = c.xxxNr.Length < 2 ? "0" + c.xxxNr : c.xxxNr);
            customMmod.ForEach(c => c.xxxxNr = c.xxxxNr.Length < 2 ? "0" + c.xxxxNr : c.xxxxNr);

            // Runs while AarNr is still the bare padded code, e.g. "05" gives "1975".
            customMmod.ForEach(c => c.Aar = int.TryParse(c.AarNr, out i) ? (i + 1970).ToString() : null);
            // Each line uses the field rewritten by the line before. For example, MaerkeNr "01",
            // ModellNr "02" and AarNr "05" become ModellNr "0102" and AarNr "010205".
            customMmod.ForEach(c => c.ModellNr = c.MaerkeNr + c.ModellNr);
            customMmod.ForEach(c => c.AarNr = c.ModellNr + c.AarNr);
            customMmod.ForEach(c => c.Systyp = c.SystypNr);
            customMmod.ForEach(c => c.SystypNr = c.AarNr + c.SystypNr);
            customMmod.ForEach(c => c.xNr = c.SystypNr + c.xNr);
            customMmod.ForEach(c => c.xxNr = c.xNr   + c.xxNr);
            customMmod.ForEach(c => c.xxxNr = c.xxNr   + c.xxxNr);
            customMmod.ForEach(c => c.xxxxNr = c.xxxNr + c.xxxxNr);            
            customMmod.ForEach(c => c.Volym = c.Volym??string.Empty);

            // Restarts the counter so records are numbered 1, 2, 3 in list order.
            i = 1;
            customMmod.ForEach(c => c.SourceRowIndex = i++);
        }

        public void Dispose() {
            if ( customMmod != null )
                customMmod = null;
            GC.SuppressFinalize(this);
        }
    }
}
