/*
 * Bundles one card insertion: holder, card number, insertion time and odometer. DDDDataSource
 * builds it from a file and VuCardIWData from table rows, and VuCardIWData.Save reads it back part
 * by part when storing it.
 */
using System;

namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// One card insertion in a vehicle unit: who, with which card, when and at which odometer.
    /// </summary>
    public class VuCardIWRecord
    {
        private readonly HolderName _holderName;
        private readonly FullCardNumber _fullCardNumber;
        private readonly TimeReal _cardInsertionTime;
        private readonly OdometerShort _vehicleOdometerValueAtInsertion;

        public VuCardIWRecord(HolderName holderName, FullCardNumber fullCardNumber, TimeReal cardInsertionTime, OdometerShort vehicleOdometerValueAtInsertion)
        {
            // Each null part gets an empty default (empty names, empty card number,
            // default(DateTime), odometer 0), so the getters never return null and Save can chain
            // calls without checks.
            _holderName = holderName ?? new HolderName();
            _fullCardNumber = fullCardNumber ?? new FullCardNumber(string.Empty);
            _cardInsertionTime = cardInsertionTime ?? new TimeReal(default(DateTime));
            _vehicleOdometerValueAtInsertion = vehicleOdometerValueAtInsertion ?? new OdometerShort(0);
        }

        public HolderName getHolderName()
        {
            return _holderName;
        }

        public FullCardNumber getFullCardNumber()
        {
            return _fullCardNumber;
        }

        public TimeReal getCardInsertionTime()
        {
            return _cardInsertionTime;
        }

        public OdometerShort getVehicleOdometerValueAtInsertion()
        {
            return _vehicleOdometerValueAtInsertion;
        }
    }
}
