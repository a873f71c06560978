/*
 * Documents of one position; getTable returns a new empty list instead of querying, so loading
 * yields no entries.
 */
using System.Collections.Generic;
using Nordator.Mobile.Components.Database;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PositionDocuments : DatabaseObjectList<PositionDocument>
    {
        public PositionDocuments(Position position)
            : base(position)
        {

        }

        protected override List<PositionDocument> getTable()
        {
            return new List<PositionDocument>();
        }

    }
}
