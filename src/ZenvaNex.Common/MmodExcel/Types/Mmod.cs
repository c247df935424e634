/*
 * Flat record for one converted sheet row. Validator.LoadMissingColumns fills and rewrites these
 * fields, so several of them hold derived values rather than raw cell text.
 */
namespace ZenvaNex.Common.MmodExcel.Types {
    public class Mmod {
        /// <summary>
        /// Set by Validator to the record's 1-based position in the converted list.
        /// </summary>
        public int SourceRowIndex { get; set; }
        /// <summary>
        /// Validator pads each Nr field to two characters and then prefixes it with the previous
        /// level's Nr, so each one ends up holding the full key chain.
        /// </summary>
        public string MaerkeNr { get; set; }
        public string Maerke { get; set; }
        public string ModellNr { get; set; }
        public string Modell { get; set; }
        public int Modell_Sort { get; set; }
        public string AarNr { get; set; }
        /// <summary>
        /// Derived by Validator as AarNr plus 1970, or null when AarNr is not an integer.
        /// </summary>
        public string Aar { get; set; }
        public int AarNr_descr_ID { get; set; }
        public string SystypNr { get; set; }
        /// <summary>
        /// Validator copies the padded SystypNr here before SystypNr is prefixed.
        /// </summary>
        public string Systyp { get; set; }
        public string xNr { get; set; }
        public string x { get; set; }
        public int x_descr_ID { get; set; }
        public string Pkt_x { get; set; }
        /// <summary>
        /// Validator replaces null with an empty string.
        /// </summary>
        public string Volym { get; set; }
        public string xxNr { get; set; }
        public string xx { get; set; }
        public int xx_descr_ID { get; set; }
        public string Pkt_xx { get; set; }
        public string Pkt_xxd { get; set; }
        public string xxxNr { get; set; }
        public string xxx { get; set; }
        public int xxx_descr_ID { get; set; }
        public string xxxxNr { get; set; }
        public string xxxx { get; set; }
        public int xxxx_descr_ID { get; set; }
        public string Par_Prot { get; set; }
        public string Blink_Prot { get; set; }
        public string OBD1_Prot { get; set; }
        public string OBD2_Prot { get; set; }
        public string ECU_Par { get; set; }
        public string ECU_Blink { get; set; }
        public string ECU_OBD { get; set; }
        public string NON_EU { get; set; }
    }
}
