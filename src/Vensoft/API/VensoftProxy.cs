/*
 * Transfer types of the Vensoft service: an object of a Vensoft type with its attributes
 * (key account, site, machine), and the product list of a machine.
 */
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Vensoft.API
{
    public static class VensoftProxy
    {
        public class TransferObject
        {
            public long Id { get; set; }
            public long TypeId { get; set; }
            public Attrib[] Attributes { get; set; }
        }

        public class Attrib
        {
            public string Key { get; set; }
            public object Value { get; set; }
        }
    }

    public class CallSetProducts
    {
        /// <summary>
        /// Produkte je Anwahl
        /// </summary>
        public Dictionary<string, CallSetProductsProduct> Products { get; } = new Dictionary<string, CallSetProductsProduct>();
    }

    public class CallSetProductsProduct
    {
        public string ActualAmount { get; set; }
        public string ArticleName { get; set; }
        public string ArticleNum { get; set; }
        public string Choice { get; set; }
        public string MaxAmount { get; set; }
        public string Mdb { get; set; }
        public string Pledge { get; set; }
        public string Price { get; set; }
        public string WarnAmount { get; set; }
    }

    public class VensoftException : Exception
    {
        public VensoftException(string _Message) : base(_Message) { }
    }
}
