using System;
using System.IO;
using Newtonsoft.Json;
using zenlera.Vending.EVADTSImport;

namespace zenlera.Vending.Example
{
    // Reads the segments of an EVA-DTS audit file into the add-ins' record classes (one class per segment tag).
    internal static class EvaDts
    {
        public static int Show(string path)
        {
            foreach (string segment in File.ReadAllLines(path))
            {
                if (string.IsNullOrWhiteSpace(segment)) continue;
                var reader = new LineReader(segment);
                Type record = typeof(LineReader).Assembly.GetType(typeof(LineReader).Namespace + "." + reader.Tag);
                Console.WriteLine(record == null
                    ? $"{reader.Tag}: (no record class)"
                    : $"{reader.Tag}: {JsonConvert.SerializeObject(Activator.CreateInstance(record, reader))}");
            }
            return 0;
        }
    }
}
