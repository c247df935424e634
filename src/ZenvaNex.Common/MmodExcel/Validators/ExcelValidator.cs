/*
 * Assigns and checks the Id and Crc columns of an ExcelDataSheet. An Id carries its brand number
 * as Id / 100000, and a Crc is a SHA-1 hex digest over six key columns, Id among them. Validate
 * reads the brand from the first row, gathers the existing ids, and then decides row by row
 * whether to keep an Id or give it a fresh one from GetNextId. Fresh ids come from the counter
 * currentId, which Reset clears, so each validation run numbers from the current maximum. The
 * other Validate methods pass the sheet on to UniqueValidator and IdValidator.
 */
namespace ZenvaNex.Common.MmodExcel.Validators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using ZenvaNex.Common.MmodExcel.Types;

    /// <summary>
    /// Excel sheet validator
    /// </summary>
    public class ExcelValidator : Validator, IDisposable
    {
        /// <summary>
        /// A value of -1 means no id has been handed out since the last Reset.
        /// </summary>
        private int currentId;
        private int _brandId;

        private string idColumnName = "Id";
        private string crcColumnName = "Crc";
        private string brandIdColumName = "MaerkeNr";

        /// <summary>
        /// BrandId used in the sheet
        /// </summary>
        public int BrandId
        {
            get { return _brandId; }
            set { _brandId = value; }
        }

        /// <summary>
        /// The order of these names sets the order in which values are joined before hashing, so
        /// reordering them changes every Crc.
        /// </summary>
        private List<string> crcColumns;

        public ExcelValidator()
        {
            InitCrcColumns();
            Reset();
        }

        /// <summary>
        /// Validate an Excel sheet and setting if the IDs are OK
        /// </summary>
        /// <param name="sheet">The data sheet that has to validated</param>
        public void Validate(ExcelDataSheet sheet)
        {
            // An empty sheet is left untouched, and _brandId keeps its earlier value.
            if (sheet.Count == 0)
                return;

            // Without this, ids would go on counting from the previous sheet's last id.
            Reset();

            const int startIdx = 0;

            //Get indexes of id and crc columns
            int idColumnNumber = sheet.Columns.FindIndex(c => c.ColumnName == idColumnName);
            // FindIndex returns -1 when the column is missing, and the cell writes below then
            // fail.
            int crcColumnNumber = sheet.Columns.FindIndex(c => c.ColumnName == crcColumnName);

            // The ids are collected once before the loop, so ids assigned during the loop are not
            // added to this list; the counter in GetNextId keeps them from repeating.
            List<string> idColumnData = GetIds(sheet, idColumnNumber);
            List<string> duplicates = Duplicates(idColumnData);

            // Every row is judged against the brand of the first row; a null cell converts to 0.
            _brandId = Convert.ToInt32(sheet[0][brandIdColumName].Value);

            //Starting from 0
            for (int i = startIdx;i < sheet.Count;i++)
            {
                string id = Convert.ToString(sheet[i][idColumnName].Value);
                string crc = Convert.ToString(sheet[i][crcColumnName].Value);
                // Computed with the row's current Id, which is part of the hash input.
                string calcCrc = CalculateCrc(sheet[i]);

                // Integer division takes the brand from the id, for example 1200037 / 100000 = 12.
                // With brand 12, an id of 1300001 gives 13 and is replaced. An id that is not
                // numeric makes Convert.ToInt32 throw.
                if (string.IsNullOrEmpty(id) || Convert.ToInt32(id)/100000 != _brandId)
                {
                    // The new Id is written before the Crc is computed, so the stored Crc covers
                    // the new Id.
                    sheet[i].Cells[idColumnNumber].Value = GetNextId(idColumnData);
                    sheet[i].Cells[crcColumnNumber].Value = CalculateCrc(sheet[i]);
                }
                else if (duplicates.Exists(d => d.Equals(id))) //Duplicated IDs, have to check if it is identical content
                {
                    // A row with a duplicated id keeps it only when its stored Crc matches the
                    // recomputed one.
                    if (string.IsNullOrEmpty(crc) || crc != calcCrc)
                    {
                        sheet[i].Cells[idColumnNumber].Value = GetNextId(idColumnData);
                        sheet[i].Cells[crcColumnNumber].Value = CalculateCrc(sheet[i]);
                    }
                }
                else //Not duplicated IDs, persist
                {
                    // A stored Crc that no longer matches means the key columns were edited, so
                    // the row gets a new Id; an empty Crc keeps the Id.
                    if (!string.IsNullOrEmpty(crc) && crc != calcCrc)
                    {
                        sheet[i].Cells[idColumnNumber].Value = GetNextId(idColumnData);
                    }

                    sheet[i].Cells[crcColumnNumber].Value = CalculateCrc(sheet[i]);
                }
            }
        }

        /// <summary>
        /// Validate a sheet if each unique field have only one Id
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public string ValidateUniqueColumns(ExcelDataSheet sheet)
        {
            LoadMissingColumns(sheet);
            using (UniqueValidator validator = new UniqueValidator(customMmod))
            {
                return validator.Validate();
            }
        }

        /// <summary>
        /// Validate a sheet if is there any IDs mised
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public string ValidateIdColumns(ExcelDataSheet sheet)
        {
            // The numbers as they stand in the sheet: LoadMissingColumns pads and joins them
            List<Mmod> rows = sheet.ConvertTo(new Mmod(), false, true);
            // Row numbers are 1-based in sheet order, so IdValidator can report which row an issue
            // came from.
            for (int i = 0; i < rows.Count; i++) rows[i].SourceRowIndex = i + 1;
            using (IdValidator validator = new IdValidator(rows))
            {
                return validator.Validate();
            }
        }

        /// <summary>
        /// Reset the modell internal variables before a new validation
        /// </summary>
        public void Reset()
        {
            currentId = -1;
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Column names become null, so the instance cannot validate again after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (crcColumns != null)
            {
                crcColumns.Clear();
                crcColumns = null;
            }

            currentId = -1;
            _brandId = -1;

            idColumnName = null;
            crcColumnName = null;
            brandIdColumName = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Auxiliary Functions

        private void InitCrcColumns()
        {
            crcColumns = new List<string>();

            crcColumns.Add("MaerkeNr");
            crcColumns.Add("ModellNr");
            crcColumns.Add("AarNr");
            crcColumns.Add("SystypNr");
            crcColumns.Add("x");
            crcColumns.Add("Id");
        }

        /// <summary>
        /// Only the first call after Reset scans ids; later calls add 1. For example, with brand 12
        /// and ids 1200005 and 1200009, the first call returns 1200010 and the next returns
        /// 1200011.
        /// </summary>
        public int GetNextId(List<string> ids)
        {
            if (currentId != -1)
            {
                currentId++;
            }
            else //First calculation
            {
                // Ids of other brands are ignored; if none belong to this brand, numbering starts
                // at brand * 100000, such as 1200000 for brand 12.
                if (ids.Count == 0)
                    currentId = _brandId * 100000;
                else
                    currentId = ids.Where(r => !string.IsNullOrEmpty(r) && Convert.ToInt32(r)/100000 == _brandId)
                                   .Select(m => (Int32.Parse(m) + 1))
                                   .DefaultIfEmpty(_brandId * 100000)
                                   .Max();
            }

            return currentId;
        }

        public List<string> Duplicates(List<string> columnData)
        {
            // Returns each non-empty value that occurs more than once, listed a single time;
            // ["5","7","5"] gives ["5"]. Every element is compared with every other, so time grows
            // with the square of the row count.
            return columnData.FindAll(i => columnData.FindAll(j => j == i && !string.IsNullOrEmpty(j)).Count() > 1).Distinct().ToList();
        }

        public string CalculateCrc(ExcelDataRow row)
        {
            string crcString = string.Empty;

            foreach (string c in crcColumns)
            {
                // The values are joined with no separator, so the hash depends on the values and
                // on their order.
                crcString = crcString + Convert.ToString(row[c].Value);
            }

            // step 1, calculate SHA1 hash from input
            var sha1 = new SHA1CryptoServiceProvider();
            sha1.ComputeHash(StrToByteArray(crcString));
            // step 2, convert byte array to hex string
            byte[] hash = sha1.Hash;
            StringBuilder sb = new StringBuilder();

            foreach (byte t in hash)
            {
                // "X1" sets a minimum of one digit, so a byte below 0x10 adds one character and a
                // byte from 0x10 up adds two; the result is 20 to 40 characters long.
                sb.Append(string.Format("{0:X1}", t));
            }

            return sb.ToString();
        }

        static byte[] StrToByteArray(string str)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }

        private List<string> GetIds(ExcelDataSheet sheet, int columnNumber)
        {
            return (from row in sheet.Rows
                    where !string.IsNullOrEmpty(Convert.ToString(row.Cells[columnNumber].Value))
                    select Convert.ToString(row.Cells[columnNumber].Value)).ToList();
        }

        #endregion
    }
}
