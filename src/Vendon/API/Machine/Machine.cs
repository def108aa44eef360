/*
 * A machine of the Vendon account and the products in it, as the Vendon service returns them
 * (snake-case JSON keys reach these properties through Newtonsoft's case-insensitive matching).
 */
using System.Collections.Generic;

namespace zenlera.Vending.Vendon.API.Machine
{
    public class Machine
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Serial { get; set; }
        public string Type { get; set; }
    }

    public class Product
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Artikelnummer in der OL
        /// </summary>
        public string Stock_article { get; set; }
        public decimal Amount { get; set; }
        public decimal Amount_max { get; set; }
        public decimal Amount_critical { get; set; }
        public decimal Amount_standart { get; set; }
        public List<ProductSelection> Selections { get; set; } = new List<ProductSelection>();
    }

    public class ProductSelection
    {
        /// <summary>
        /// Anwahl
        /// </summary>
        public string Selection { get; set; }
        public double? Price { get; set; }
    }
}
