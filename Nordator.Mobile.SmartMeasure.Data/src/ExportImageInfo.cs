/*
 * Plain holder of an image description and a date, with no database or file behaviour.
 */
using System;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class ExportImageInfo
    {
        #region Constructor
        public ExportImageInfo() { }
        #endregion

        #region Properties

        public string ImageDescription { get; set; }

        public DateTime Date { get; set; }
        #endregion
    }
}
