using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using DataFileReader;
using NLog;
using TachiFoxLib.Models.Export.Tachodrive;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// Driver-card files: turns them into card data the way the .ddd import does (DataFileReader,
    /// DriverData, DriverCardDataType.ConvertFrom), for the card read and the restore from the
    /// card archive.
    /// </summary>
    public class DriverCard
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        // The reading time and card number in an archived card file's name.
        private static readonly Regex ArchiveName = new Regex(@"^(\d{8}_\d{6}_[^_]+)_DriverCardData", RegexOptions.IgnoreCase);

        /// <summary>
        /// The folder and flag are those of the card read; the restore needs neither.
        /// </summary>
        public DriverCard(string dataFolder, bool runAsAdministrator)
        {
        }

        /// <summary>
        /// Keeps one path per reading (reading time and card number in the name, the same card file
        /// may lie in several folders), sorted by the reading time.
        /// </summary>
        public static void FilterFilterPathWithTimeStamp(ref string[] paths)
        {
            paths = paths.GroupBy(path =>
                         {
                             string name = Path.GetFileName(path);
                             Match match = ArchiveName.Match(name);
                             return (match.Success ? match.Groups[1].Value : name).ToUpperInvariant();
                         })
                         .OrderBy(group => group.Key, StringComparer.Ordinal)
                         .Select(group => group.First())
                         .ToArray();
        }

        /// <summary>
        /// The card data of the card files: for each file its DriverActivityType, User,
        /// VehiclesUsed and reading date (DateTime); a file that cannot be read adds nothing.
        /// </summary>
        public List<object> RestoreBinaryFiles(string[] files, bool runAsAdministrator)
        {
            List<object> result = new List<object>();
            foreach (string file in files)
            {
                DriverCardDataType data = ReadCardFile(file);
                if (data != null)
                {
                    result.AddRange(new object[] { data.driverActivity, data.driverInfo, data.vehiclesUsed, data.cardReadingDate });
                }
            }

            return result;
        }

        /// <summary>
        /// The card data of a driver-card file; null when it cannot be read.
        /// </summary>
        internal static DriverCardDataType ReadCardFile(string file)
        {
            try
            {
                return DriverCardDataType.ConvertFrom((DriverData)Convert(DriverCardDataFile.Create(), typeof(DriverData), file));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The card file read by the DataFileReader and deserialised as the given type.
        /// </summary>
        internal static object Convert(DataFile dataFile, Type type, string file)
        {
            using (StringWriter xml = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(xml))
                {
                    dataFile.Process(file, writer);
                }

                using (StringReader reader = new StringReader(xml.ToString()))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
        }
    }
}
