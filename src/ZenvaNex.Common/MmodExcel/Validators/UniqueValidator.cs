/*
 * Checks a list of Mmod rows for identifiers that are paired with more than one distinct value in
 * a related column, and turns every such conflict into a plain-text report. Validate runs
 * twenty-one checks in a fixed order through ValidateCustomMmod_All. Each check groups rows by an
 * identifier plus one value, then regroups those pairs by identifier and keeps the identifiers
 * with two or more distinct values. ResultsOfUniquenessTestsToString formats the combined list and
 * returns an empty string when nothing conflicts. Every check reads the shared customMmod list, so
 * Validate must run before Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenvaNex.Common.MmodExcel.Types;

namespace ZenvaNex.Common.MmodExcel.Validators
{
    /// <summary>
    /// The only state is the row list, and Dispose only drops that reference. Validate works on an
    /// instance until Dispose is called.
    /// </summary>
    public class UniqueValidator : IDisposable
    {
        /// <summary>
        /// These are the rows under test, read by every check. The field defaults to an empty list,
        /// so an instance built with the parameterless constructor validates to an empty string.
        /// Dispose sets the field to null.
        /// </summary>
        private List<Mmod> customMmod = new List<Mmod>();
        public UniqueValidator() { }
        /// <summary>
        /// Stores the caller's list reference rather than a copy, so rows the caller adds or
        /// changes before Validate are included. If null is passed, Validate throws
        /// ArgumentNullException when the first LINQ grouping runs over it.
        /// </summary>
        public UniqueValidator(List<Mmod> mModRows) { this.customMmod = mModRows; }

        /// <summary>
        /// This is the single entry point: it runs all checks, then formats them. Each call re-runs
        /// every query over the current rows. It returns string.Empty when every identifier maps to
        /// one value in every checked column.
        /// </summary>
        public string Validate()
        {
            return ResultsOfUniquenessTestsToString( ValidateCustomMmod_All() );
        }
        /// <summary>
        /// Dispose only nulls the reference and leaves the list itself to its owner. After this
        /// call, Validate throws because the queries would run over a null source. Calling Dispose
        /// more than once has no further effect.
        /// </summary>
        public void Dispose()
        {
            if ( this.customMmod != null )
                this.customMmod = null;
        }

        /// <summary>
        /// Concatenates the results of all twenty-one checks. The order of the AddRange calls sets
        /// the order of sections in the report: ModellNr checks first, then xNr, xxNr, xxxNr and
        /// xxxxNr. An identifier can appear several times when it conflicts in more than one
        /// column.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_All()
        {
            List<ResultOfUniquenessCheck> returnresult = new List<ResultOfUniquenessCheck>();

            // The two ModellNr-keyed checks (Modell, Modell_Sort) come before the four xNr-keyed
            // ones.
            returnresult.AddRange( ValidateCustomMmod_UniqueModellName() );
            returnresult.AddRange( ValidateCustomMmod_UniqueModellSort() );
            returnresult.AddRange( ValidateCustomMmod_UniquePKTX() );
            returnresult.AddRange( ValidateCustomMmod_UniqueVolym() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXDescriptionID() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXDescription() );
            // The four xxNr-keyed checks follow.
            returnresult.AddRange( ValidateCustomMmod_UniquePKTXX() );
            returnresult.AddRange( ValidateCustomMmod_UniquePKTXXD() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXXDescriptionID() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXXDescription() );
            // Only two checks key on xxxNr.
            returnresult.AddRange( ValidateCustomMmod_UniqueXXXDescriptionID() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXXXDescription() );
            // From here to the end, nine checks all key on xxxxNr.
            returnresult.AddRange( ValidateCustomMmod_UniqueBlinkProt() );
            returnresult.AddRange( ValidateCustomMmod_UniqueECUBlink() );
            returnresult.AddRange( ValidateCustomMmod_UniqueECUOBD() );
            returnresult.AddRange( ValidateCustomMmod_UniqueECUPar() );
            returnresult.AddRange( ValidateCustomMmod_UniqueOBD1Prot() );
            returnresult.AddRange( ValidateCustomMmod_UniqueOBD2Prot() );
            returnresult.AddRange( ValidateCustomMmod_UniqueParProt() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXXXXDescriptionID() );
            returnresult.AddRange( ValidateCustomMmod_UniqueXXXX() );
            return returnresult;
        }

        /// <summary>
        /// Reports each ModellNr that appears with more than one distinct Modell. Example: rows
        /// (A,"X"), (A,"X"), (A,"Y"), (B,"Z") give the pairs {A,X,2}, {A,Y,1} and {B,Z,1}. Only A
        /// has two pairs, so there is one result with NumRows 2 and locations X (2) and Y (1); B is
        /// dropped. Every other check in the class uses this same two-step shape with a different
        /// key and column.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueModellName()
        {
            // The first grouping, on the composite anonymous key, collapses identical (ModellNr,
            // Modell) rows into one Locations entry. Anonymous-type keys compare member by member
            // with Equals. Groups come out in order of first appearance in customMmod.
            var query = from m in this.customMmod
                        group m by new { m.ModellNr, m.Modell } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            // Num is the number of rows that share this exact pair; the report
                            // prints it as the per-value count.
                            Num = g.Count(),
                            ID = g.Key.ModellNr,
                            Field = g.Key.Modell,
                        };
            // The second grouping, by ID, counts distinct values per identifier. Count() > 1 keeps
            // only identifiers with at least two different values, so an identifier repeated on
            // many rows with one value is not reported.
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               // NumRows holds the number of distinct values, not rows; the row
                               // counts are in each location's Num. LocationInfo filters query
                               // again for this ID. Because query is a deferred LINQ expression,
                               // this re-runs the first grouping over customMmod for each reported
                               // ID and keeps first-appearance order.
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Modell",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            // ToList evaluates everything now, while customMmod is still set, so the returned
            // results, including their LocationInfo lists, are fully built.
            return subtable.ToList();
        }
        /// <summary>
        /// Same check with Modell_Sort as the value. Grouping uses the raw Modell_Sort value;
        /// ToString is applied only to build the printed Field.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueModellSort()
        {
            var query = from m in this.customMmod
                        group m by new { m.ModellNr, m.Modell_Sort } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.ModellNr,
                            Field = g.Key.Modell_Sort.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Modell_Sort",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks that each xNr has one Pkt_x. The four xNr checks together cover Pkt_x, Volym,
        /// x_descr_ID and x.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniquePKTX()
        {
            var query = from m in this.customMmod
                        group m by new { m.xNr, m.Pkt_x } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xNr,
                            Field = g.Key.Pkt_x.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Pkt_x",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xNr against Volym. It matches the Pkt_x check apart from the column and the
        /// label.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueVolym()
        {
            var query = from m in this.customMmod
                        group m by new { m.xNr, m.Volym } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xNr,
                            Field = g.Key.Volym.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Volym",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xNr against x_descr_ID. FieldName is the literal label printed after the
        /// identifier in the report, so changing it changes only the text.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXDescriptionID()
        {
            var query = from m in this.customMmod
                        group m by new { m.xNr, m.x_descr_ID } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xNr,
                            Field = g.Key.x_descr_ID.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "x_descr_ID",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xNr against x, the last xNr check; the label "x" is printed as it stands.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXDescription()
        {
            var query = from m in this.customMmod
                        group m by new { m.xNr, m.x } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xNr,
                            Field = g.Key.x.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "x",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }

        /// <summary>
        /// The xxNr checks begin here: each xxNr must carry one Pkt_xx. Rows with equal xxNr share
        /// a group whatever their xNr-level columns hold.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniquePKTXX()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxNr, m.Pkt_xx } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxNr,
                            Field = g.Key.Pkt_xx.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Pkt_xx",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxNr against Pkt_xxd, in the same two-step shape.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniquePKTXXD()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxNr, m.Pkt_xxd } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxNr,
                            Field = g.Key.Pkt_xxd.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Pkt_xxd",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxNr against xx_descr_ID.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXDescriptionID()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxNr, m.xx_descr_ID } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxNr,
                            Field = g.Key.xx_descr_ID.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xx_descr_ID",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxNr against xx, the last of the four xxNr checks.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXDescription()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxNr, m.xx } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxNr,
                            Field = g.Key.xx.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xx",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }

        /// <summary>
        /// Checks xxxNr against xxx_descr_ID.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXXDescriptionID()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxNr, m.xxx_descr_ID } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxNr,
                            Field = g.Key.xxx_descr_ID.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xxx_descr_ID",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxNr against xxx.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXXDescription()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxNr, m.xxx } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxNr,
                            Field = g.Key.xxx.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xxx",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }

        /// <summary>
        /// Checks xxxxNr against Blink_Prot, the first of the nine xxxxNr checks.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueBlinkProt()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.Blink_Prot } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.Blink_Prot.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Blink_Prot",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against ECU_Blink.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueECUBlink()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.ECU_Blink } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.ECU_Blink.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "ECU_Blink",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against ECU_OBD.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueECUOBD()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.ECU_OBD } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.ECU_OBD.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "ECU_OBD",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against ECU_Par.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueECUPar()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.ECU_Par } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.ECU_Par.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "ECU_Par",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against OBD1_Prot.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueOBD1Prot()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.OBD1_Prot } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.OBD1_Prot.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "OBD1_Prot",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against OBD2_Prot.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueOBD2Prot()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.OBD2_Prot } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.OBD2_Prot.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "OBD2_Prot",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against Par_Prot.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueParProt()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.Par_Prot } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.Par_Prot.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "Par_Prot",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }

        /// <summary>
        /// Checks xxxxNr against xxxx_descr_ID.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXXXDescriptionID()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.xxxx_descr_ID } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.xxxx_descr_ID.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xxxx_descr_ID",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }
        /// <summary>
        /// Checks xxxxNr against xxxx. This is the last check ValidateCustomMmod_All runs, so its
        /// results close the report.
        /// </summary>
        private List<ResultOfUniquenessCheck> ValidateCustomMmod_UniqueXXXX()
        {
            var query = from m in this.customMmod
                        group m by new { m.xxxxNr, m.xxxx } into g
                        select new ResultOfUniquenessCheck.Locations
                        {
                            Num = g.Count(),
                            ID = g.Key.xxxxNr,
                            Field = g.Key.xxxx.ToString(),
                        };
            var subtable = from s in query
                           group s by new { s.ID } into g2
                           where g2.Count() > 1
                           select new ResultOfUniquenessCheck
                           {
                               ID = g2.Key.ID,
                               NumRows = g2.Count(),
                               FieldName = "xxxx",
                               LocationInfo = (from k in query where k.ID == g2.Key.ID select k).ToList()
                           };
            return subtable.ToList();
        }

        /// <summary>
        /// Builds the report text. Example for one result with ID A, NumRows 2, field Modell and
        /// locations X (2) and Y (1): a delimiter line, then "A har flera värden (2 st) på Modell",
        /// then "     X (2st)" and "     Y (1st)", a blank line and a closing delimiter. Each later
        /// result reuses the previous closing delimiter as its opening one.
        /// </summary>
        private static string ResultsOfUniquenessTestsToString( List<ResultOfUniquenessCheck> list )
        {

            // An empty list yields string.Empty with no delimiters, so a run with no conflicts
            // produces no text at all.
            if ( list.Count == 0 )
                return ( string.Empty );
            else
            {
                StringBuilder sb = new StringBuilder();
                // This separator is written once before the first result and once after each
                // result, so n results give n + 1 delimiters.
                string delimiter = "---------------------------------------------------------------------";
                sb.Append( delimiter );
                foreach ( ResultOfUniquenessCheck item in list )
                {
                    // Ends the previous delimiter line, because the delimiter is appended without
                    // a newline.
                    sb.AppendLine();
                    sb.Append( item.ID );
                    // Prints the distinct-value count from the check, followed by the column label
                    // taken from FieldName.
                    sb.Append( " har flera värden (" + item.NumRows + " st) på " + item.FieldName );
                    sb.AppendLine();
                    // Each location line is indented five spaces and shows one value and how many
                    // rows carry it. There is no space before "st" here, unlike the header line.
                    foreach ( ResultOfUniquenessCheck.Locations info in item.LocationInfo )
                        sb.AppendLine( "     " + info.Field + " (" + info.Num + "st)" );
                    // Adds a blank line, then the closing delimiter. The delimiter stays
                    // unterminated until the next result's AppendLine, so the returned text ends
                    // with a delimiter and no trailing newline.
                    sb.AppendLine();
                    sb.Append( delimiter );
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns each xxxxNr that occurs on more than one row, in order of first appearance.
        /// Unlike the checks above, it ignores every other column, so an xxxxNr repeated with
        /// identical values is still listed.
        /// </summary>
        private List<string> ValidateCustomMmod_CheckForDublicateRows()
        {
            var query = from c in this.customMmod
                        group c by c.xxxxNr into g
                        where g.Count() > 1
                        select g.Key;

            // Materialises the keys immediately, so the list reflects customMmod at call time.
            // Like the checks, this throws once Dispose has set the field to null.
            return ( query.ToList() );
        }
    }
}
