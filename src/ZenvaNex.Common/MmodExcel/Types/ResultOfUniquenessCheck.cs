/*
 * Holds the result of a uniqueness check: an ID, a field name, a row count and a list of locations
 * where the value occurs.
 */
using System.Collections.Generic;

namespace ZenvaNex.Common.MmodExcel.Types
{
    public class ResultOfUniquenessCheck
    {
        public class Locations
        {
            public int Num { get; set; }
            public string ID { get; set; }
            public string Field { get; set; }

            public override string ToString()
            {
                // With ID "7", Field "Name" and Num 3 this gives "7 | Name  [3]", with two spaces
                // before the bracket.
                return string.Format("{0} | {1}  [{2}]", ID, Field, Num); 
            }
        }

        
        public int NumRows { get; set; }
        public string ID { get; set; }
        public string FieldName { get; set; }

        public List<Locations> LocationInfo { get; set; }
    }
}
