/*
 * Nested structs form a tree of fixed GUIDs identifying the vending modules and their parts. Each
 * level has its own Guid field, and child structs are addressed by path, such as
 * ModuleGUID.zenlera.Vending.Automat.Guid. The fields are static readonly because a Guid cannot be
 * a const.
 */
using System;

namespace zenlera.Vending.Core
{
    public struct ModuleGUID
    {
        public struct zenlera
		{
			public static readonly Guid Guid = new Guid("9E9A1EB1-9CDA-4B58-BDAF-864E01B98321");
			public struct Vending
			{
				public static readonly Guid Guid = new Guid("7A4C4838-A85C-4EE2-844C-3DB2F6B9C5CB");
				public struct Service
				{
					public static readonly Guid Guid = new Guid("399F73D7-E70B-44E7-AD46-9B49198DC964");
					/// <summary>
					/// Holds the GUIDs of user properties under the service module rather than a
					/// module GUID of its own.
					/// </summary>
					public struct UserProperties
					{
						public static readonly Guid ArtikelArbeitszeit = new Guid("F9143A92-1A31-4668-82A2-DCEF8D4D5865");
						public static readonly Guid ArtikelFahrzeit = new Guid("A8CDAAB4-161E-4A63-AAC4-A9CBA9A1C5F4");
						public static readonly Guid ArtikelFahrKM = new Guid("9026258A-DC7D-4160-B758-21BC55C68AF5");
						public static readonly Guid PlatzID = new Guid("4F101E8C-B87F-48AF-BF1B-BCDC3DA3404D");
					}
				}

				public struct Automat
				{
					public static readonly Guid Guid = new Guid("D2E84F40-605B-41E4-B0E6-52CCC0C94370");
				}

				public struct Tour
				{
					public static readonly Guid Guid = new Guid("FE314FC2-2457-4295-B36D-55EDCF4C449B");
				}

				public struct Fuellzettel
				{
					public static readonly Guid Guid = new Guid("1AF71FA8-5EFB-4B52-8F21-949ABD48C510");
				}

				public struct Vertrag
				{
					public static readonly Guid Guid = new Guid("5358AE39-D818-4876-BC6D-957089ACF6F9");
				}

				public struct Schnittstelle
                {
					public static readonly Guid Guid = new Guid("351243D9-0B21-489E-92F6-163E550D3E09");
				}
            }
		}
	}
}
